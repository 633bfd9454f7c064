/*
 * Runs a 9-by-9 block-placement game. It spawns two pieces into fixed slots, clears full lines and
 * same-coloured 3-by-3 squares from the shared grid.Grid, and scores each cleared cell. It ends
 * the game when neither piece fits anywhere. Start restores the best score, mute and hand settings
 * from PlayerPrefs, places the slots and calls init to spawn the first pair. oneStep clears
 * matches and plays a sound; init refills whichever slot is empty and then runs the game-over
 * check. Static fields keep piece references, hand and mute state shared with other scripts and
 * across scene reloads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class manager : MonoBehaviour {

	public Text gameOver;
	private Vector3 menuOrigin;
	public Text currentScore;
	public Text bestScore;
	public static GameObject next;
	/// <summary>
	/// The two pieces waiting to be placed, slot 0 at position[0] and slot 1 at position[1]; init
	/// refills a slot when its entry compares equal to null, which under Unity's equality also
	/// covers a destroyed object.
	/// </summary>
	public static GameObject[] bricks = new GameObject[2];
	public GameObject[] type;
	public Sprite[] color;
	/// <summary>
	/// 0 puts the current piece on the left and the next on the right, 1 swaps them; saved under
	/// the "hand" key.
	/// </summary>
	public static int hand = 0;
	/// <summary>
	/// 1 means muted, 0 means sound on; mirrored in the PlayerPrefs key "music".
	/// </summary>
	public static int isMuted = 0;
	/// <summary>
	/// Spawn points for slots 0 and 1; they hold the same values as left and right.
	/// </summary>
	public static Vector3[] position = {new Vector3(1.12f,-1.5f,-1f),new Vector3(3.12f,-1.5f,-1f)};
	public static Vector3 left = new Vector3(1.12f,-1.5f,-1f);
	public static Vector3 right = new Vector3(3.12f,-1.5f,-1f);
	private Vector3 scale;
	public Sprite leftHand;
	public Sprite rightHand;
	public Sprite music;
	public Sprite noMusic;
	public Image musicControl;
	public Image menu;
	public Image targetMenu;
	public Image handDirection;
	private	Vector3 menuPosition = new Vector3(3.9f,-3.1f,90f);
	public static Vector3 currentPosition;
	public static Vector3 nextPosition;
	public AudioClip[] audioClip;
	/// <summary>
	/// Set by any clear inside oneStep to choose the clear sound, then reset at its end.
	/// </summary>
	private bool isDeleted;
	public Image rect;

	public void close(){
		Application.Quit();
	}

	public void openMenu(){
		// menuOrigin is the menu's resting position, recorded in Start, so an exact match means the
		// menu is closed and should slide out to targetMenu.
		if(menu.transform.position == menuOrigin){
			menu.transform.DOMove(targetMenu.transform.position,0.5f,false);
		}else{
			menu.transform.DOMove(menuOrigin,0.5f,false);
		}
	}

	//判断游戏是否结束
	public bool isOver(){
		// Returns false at the first empty cell where either piece fits in any orientation the
		// branches test, and true only after all 81 cells have been tried for both pieces. For
		// example a "c" piece fits at empty (4,4) if (5,4) and (4,5) are also empty. Each bounds
		// check comes before the grid reads in its && chain, so short-circuiting keeps every index
		// within 0..8.
		foreach(GameObject brick in bricks){
			for(int i = 0; i < 9; ++i){
				for(int j = 0; j < 9; ++j){
					if(grid.Grid[i,j] == null){
						//1*1方块
						if(brick.tag == "dot"){
							return false;
						}
						//2*1方块
						else if(brick.tag == "i2"){
							if(i + 1 < 9 && grid.Grid[i + 1,j] == null){
								return false;
							}else if(j + 1 < 9 && grid.Grid[i,j + 1] == null){
								return false;
							}
						}
						//3*1方块
						else if(brick.tag == "i3"){
							if(i + 2 < 9 && grid.Grid[i + 1,j] == null && grid.Grid[i + 2,j] == null ){
								return false;
							}else if(j + 2 < 9 && grid.Grid[i,j + 1] == null && grid.Grid[i,j + 2] == null){
								return false;
							}
						}
						//4*1方块
						else if(brick.tag == "i4"){
							if(i + 3 < 9 && grid.Grid[i + 1,j] == null && grid.Grid[i + 2,j] == null && grid.Grid[i + 3,j] == null){
								return false;
							}else if(j + 3 < 9 && grid.Grid[i,j + 1] == null && grid.Grid[i,j + 2] == null && grid.Grid[i,j + 3] == null){
								return false;
							}
						}
						//3*1折角
						else if(brick.tag == "c"){
							if(i + 1 < 9 && j + 1 < 9 && grid.Grid[i + 1,j] == null && grid.Grid[i,j + 1] == null){
								return false;
							}else if(i + 1 < 9 && j - 1 > -1 && grid.Grid[i + 1,j] == null && grid.Grid[i,j - 1] == null){
								return false;
							}else if(i - 1 > -1 && j - 1 > -1 && grid.Grid[i - 1,j] == null && grid.Grid[i,j - 1] == null){
								return false;
							}else if(	i - 1 > -1 && j + 1 < 9 && grid.Grid[i - 1,j] == null && grid.Grid[i,j + 1] == null){
								return false;
							}
						}
						//2*2方块
						else if(brick.tag == "o"){
							if(i + 1 < 9 && j + 1 < 9 && grid.Grid[i + 1,j] == null && grid.Grid[i,j + 1] == null && grid.Grid[i + 1, j + 1] == null){
								return false;
							}else if(i + 1 < 9 && j - 1 > -1 && grid.Grid[i + 1,j] == null && grid.Grid[i,j - 1] == null && grid.Grid[i + 1, j - 1] == null){
								return false;
							}else if(i - 1 > -1 && j + 1 < 9 && grid.Grid[i - 1,j] == null && grid.Grid[i,j + 1] == null && grid.Grid[i - 1, j + 1] == null){
								return false;
							}else if(i - 1 > -1 && j - 1 > -1 && grid.Grid[i - 1,j] == null && grid.Grid[i,j - 1] == null && grid.Grid[i - 1, j - 1] == null){
								return false;
							}
						}
						//5格反L
						else if(brick.tag == "l"){
							if(i - 1 > -1 && j + 2 < 9 && grid.Grid[i - 1,j] == null && grid.Grid[i - 1,j + 1] == null && grid.Grid[i - 1, j + 2] == null){
								return false;
							}else if(i + 1 < 9 && j - 2 > -1 && grid.Grid[i + 1,j] == null && grid.Grid[i + 1,j - 1] == null && grid.Grid[i + 1, j - 2] == null){
								return false;
							}else if(i - 2 > -1 && j - 1 > -1 && grid.Grid[i - 2,j - 1] == null && grid.Grid[i - 1,j - 1] == null && grid.Grid[i,j - 1] == null){
								return false;
							}else if(i + 2 < 9 && j + 1 < 9 && grid.Grid[i + 2,j + 1] == null && grid.Grid[i + 1, j + 1] == null && grid.Grid[i, j + 1] == null){
								return false;
							}
						}
						//5格正L
						else if(brick.tag == "j"){
							if(i + 1 < 9 && j + 2 < 9 && grid.Grid[i + 1,j] == null && grid.Grid[i + 1,j + 1] == null && grid.Grid[i + 1, j + 2] == null){
								return false;
							}else if(i - 1 > -1 && j - 2 > -1 && grid.Grid[i - 1,j] == null && grid.Grid[i - 1,j - 1] == null && grid.Grid[i - 1, j - 2] == null){
								return false;
							}else if(i - 2 > -1 && j + 1 < 9 && grid.Grid[i - 2,j + 1] == null && grid.Grid[i - 1,j + 1] == null && grid.Grid[i, j + 1] == null){
								return false;
							}else if(i + 2 < 9 && j - 1 > -1 && grid.Grid[i + 2,j - 1] == null  && grid.Grid[i + 1,j - 1] == null  && grid.Grid[i, j - 1] == null){
								return false;
							}
						}
						//T型
						else if(brick.tag == "t"){
							if(i + 1 < 9 && i - 1 > -1 && j + 1 < 9 && grid.Grid[i - 1, j + 1] == null && grid.Grid[i + 1, j + 1] == null && grid.Grid[i, j + 1] == null){
								return false;
							}else if(i + 1 < 9 && i - 1 > -1 && j - 1 > -1 && grid.Grid[i - 1, j - 1] == null && grid.Grid[i + 1, j - 1] == null && grid.Grid[i, j - 1] == null){
								return false;
							}else if(i + 1 < 9 && j - 1 > -1 && j + 1 < 9 && grid.Grid[i + 1 , j] == null && grid.Grid[i + 1, j + 1] == null && grid.Grid[i + 1, j - 1] == null){
								return false;
							}else if(i - 1 > -1 && j - 1 > -1 && j + 1 < 9 && grid.Grid[i - 1,j] == null && grid.Grid[i - 1, j + 1] == null && grid.Grid[i - 1, j - 1] == null){
								return false;
							}
						}
					}
				}
			}
		}
		return true;
	}

	//游戏结束做的事
	public void over(){
		// Grows the game-over text from its resting scale to full size over half a second.
		gameOver.transform.DOScale(Vector3.one,.5f);
	}

	//mute
	public void mute(){
		// Toggles the icon, global volume, static flag and saved key together so Start restores
		// the same state on the next run.
		if(isMuted == 0){
			musicControl.sprite = noMusic;
			AudioListener.volume = 0;
			isMuted = 1;
			PlayerPrefs.SetInt("music",1);
		}else{
			musicControl.sprite = music;
			AudioListener.volume = 1;
			isMuted = 0;
			PlayerPrefs.SetInt("music",0);
		}
	}

	//手动版
	public void changeHand(){
		// Swaps which slot position is current and which is next, and saves the choice so Start
		// restores the same layout.
		if(hand == 1){
			handDirection.sprite = leftHand;
			hand = 0;
			PlayerPrefs.SetInt("hand",0);
			currentPosition = left;
			nextPosition = right;
		}
		else{
			handDirection.sprite = rightHand;
			hand = 1;
			PlayerPrefs.SetInt("hand",1);
			currentPosition = right;
			nextPosition = left;
		}
	}

	//重开
	public void reStart(){
		SceneManager.LoadScene("game");
	}

	//随机选择一种类型
	private int chooseType(){
		// Random.Range with ints excludes its upper bound, so this returns 0 to type.Length - 2
		// and the last prefab in type is never chosen here.
		return UnityEngine.Random.Range(0,type.Length - 1);
	}

	//随机选择一种颜色
	private int chooseColor(){
		// Returns 0 to 3, so only the first four color sprites are used.
		return UnityEngine.Random.Range(0,4);
	}

	public void init(){
		// Drawn once up front; in the both-empty case it is redrawn after each piece so the two
		// can differ in colour.
		int chooseColorValue = chooseColor();
		if((bricks[0] == null) && (bricks[1] == null)){
			for(int i = 0; i < 2; i++){
				bricks[i] = Instantiate(type[chooseType()],position[i],Quaternion.identity);
				foreach(SpriteRenderer spriteRenderer in bricks[i].GetComponentsInChildren<SpriteRenderer>()){//修改子物体的sprite
					spriteRenderer.sprite = color[chooseColorValue];
				}
				chooseColorValue = chooseColor();
			}
		}else if(bricks[0] == null){
			//更换手板
			if(UnityEngine.Random.Range(0,40) == 0){
				bricks[0] = Instantiate(type[8],position[0],Quaternion.identity);
			}else{
				bricks[0] = Instantiate(type[chooseType()],position[0],Quaternion.identity);
				foreach(SpriteRenderer spriteRenderer in bricks[0].GetComponentsInChildren<SpriteRenderer>()){
					spriteRenderer.sprite = color[chooseColorValue];
				}
			}
		}else if(bricks[1] == null){
			if(UnityEngine.Random.Range(0,40) == 0){
				bricks[1] = Instantiate(type[8],position[1],Quaternion.identity);
			}else{
				bricks[1] = Instantiate(type[chooseType()],position[1],Quaternion.identity);
				foreach(SpriteRenderer spriteRenderer in bricks[1].GetComponentsInChildren<SpriteRenderer>()){
					spriteRenderer.sprite = color[chooseColorValue];
				}
			}
		}
		//游戏结束，更换bgm
		if(isOver()){
			gameObject.GetComponent<AudioSource>().clip = audioClip[2];
			gameObject.GetComponent<AudioSource>().Play();
			over();
		}
	}

	public void addScore(int score){
		// The score lives only in the Text label, so it is parsed, increased and written back;
		// bestScore is saved as a string, matching the GetString read in Start.
		currentScore.text = (int.Parse(currentScore.text) + score).ToString();
		if(int.Parse(currentScore.text) > int.Parse(bestScore.text)){
			bestScore.text = currentScore.text;
			PlayerPrefs.SetString("bestScore",bestScore.text);
		}
	}

	/// <summary>
	/// Waits t seconds before destroying Go, giving the 0.5 s shrink tween in oneStep time to
	/// finish.
	/// </summary>
	public IEnumerator destroy(float t,GameObject Go){
		yield return new WaitForSeconds(t);
		Destroy(Go);
	}

	public void oneStep(){
		int i = 0;
		int j = 0;

		// First pass: for each second index i, walks the first index j and stops at the first
		// empty cell or sprite differing from Grid[0,i]. Reaching j == 8 means all nine match, so
		// the line shrinks, is scheduled for destruction, scores 1 per cell and is nulled at once.
		// Grid[0,i] is only dereferenced after the j == 0 null test has passed.
		for(i = 0; i < 9; ++i){
			for(j = 0; j < 9; ++j){
				if(grid.Grid[j,i] != null && grid.Grid[j,i].gameObject.GetComponent<SpriteRenderer>().sprite == grid.Grid[0,i].gameObject.GetComponent<SpriteRenderer>().sprite){
					if(j == 8){
						isDeleted = true;
						for(int k = 0; k < 9; ++k){
							grid.Grid[k,i].DOScale(Vector3.zero,0.5f);										
							StartCoroutine(destroy(0.5f,grid.Grid[k,i].gameObject));
							addScore(1);
							grid.Grid[k,i] = null;
						}
					}
				}else{
					break;
				}
			}
		}

		//3*3三个
		for(int  m = 0; m < 7; ++m){
			// Second pass: every 3-by-3 block with corner (m,n) from 0 to 6 in each index is
			// scanned row by row. A full block whose sprites all match Grid[m,n] is cleared and
			// scored like a line. Cells nulled by the first pass count as empty here.
			for(int n = 0; n < 7; ++n){
				for(i = m; i < m + 3; ++i){
					for(j = n; j < n + 3; ++j){
						if(grid.Grid[i,j] == null){
							break;
						}
						if(grid.Grid[m,n] != null && grid.Grid[i,j].gameObject.GetComponent<SpriteRenderer>().sprite != grid.Grid[m,n].gameObject.GetComponent<SpriteRenderer>().sprite){
							break;
						}
						if(i == m + 2 && j == n + 2){
							isDeleted = true;
							for(int k = m; k < m + 3; ++k){
								for(int l = n; l < n + 3; ++l){
									grid.Grid[k,l].DOScale(Vector3.zero,0.5f);										
									StartCoroutine(destroy(0.5f,grid.Grid[k,l].gameObject));
									addScore(1);
									grid.Grid[k,l] = null;								
								}
							}
						}
					}
					// Ends the row scan of this block when the inner loop stopped early on an
					// empty or differently coloured cell, so later rows are not checked.
					if(j == n + 3 && grid.Grid[i, j - 1] == null || ((j < n + 3 && grid.Grid[i, j] == null) || (j < n + 3 && grid.Grid[i, j] != null && grid.Grid[m,n] != null && grid.Grid[i, j].gameObject.GetComponent<SpriteRenderer>().sprite != grid.Grid[m,n].gameObject.GetComponent<SpriteRenderer>().sprite))){
						break;
					}
				}
			}
		}

		// Third pass mirrors the first along the other index, comparing each row against
		// Grid[i,0]; cells nulled by earlier passes count as empty here.
		for(i = 0; i < 9; ++i){
			for(j = 0; j < 9; ++j){
				if(grid.Grid[i,j] != null && grid.Grid[i,j].gameObject.GetComponent<SpriteRenderer>().sprite == grid.Grid[i,0].gameObject.GetComponent<SpriteRenderer>().sprite){
					if(j == 8){
						isDeleted = true;
						for(int k = 0; k < 9; ++k){
							grid.Grid[i,k].DOScale(Vector3.zero,0.5f);										
							StartCoroutine(destroy(0.5f,grid.Grid[i,k].gameObject));
							addScore(1);
							grid.Grid[i,k] = null;
						}
					}
				}else{
					break;
				}
			}
		}
		// Clip 0 plays when any pass cleared cells and clip 1 otherwise; isDeleted is reset
		// afterwards so the next call starts at false.
		if(isDeleted){
			gameObject.GetComponent<AudioSource>().clip = audioClip[0];
		}else{
			gameObject.GetComponent<AudioSource>().clip = audioClip[1];
		}
		gameObject.GetComponent<AudioSource>().Play();
		isDeleted = false;
	}

	public void error(){
		// Plays clip 3 on the same AudioSource used for clear sounds and game-over music,
		// replacing whatever clip it held.
		gameObject.GetComponent<AudioSource>().clip = audioClip[3];
		gameObject.GetComponent<AudioSource>().Play();
	}

	private void Start () {
		// Recorded before anything moves the menu, since openMenu treats this exact position as
		// closed.
		menuOrigin = menu.transform.position;
		bestScore.text = PlayerPrefs.GetString("bestScore","0");
		// Saved settings are read back with defaults of 0, meaning left-handed layout and sound on
		// for a first run.
		isMuted = PlayerPrefs.GetInt("music",0);
		hand = PlayerPrefs.GetInt("hand",0);
		if(hand == 0){
			handDirection.sprite = leftHand;
			currentPosition = left;
			nextPosition = right;
		}
		else{
			handDirection.sprite = rightHand;
			currentPosition = right;
			nextPosition = left;
		}
		if(isMuted == 1){
			musicControl.sprite = noMusic;
			AudioListener.volume = 0;
		}
		else{
			musicControl.sprite = music;
			AudioListener.volume = 1;
		}
		// init runs last so the slots and settings are in place; on a fresh scene both bricks
		// entries compare as null and a full pair spawns.
		init();
	}
}
