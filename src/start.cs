/*
 * Shows an intro sprite, then a tutorial sprite on touch, then loads the game scene; a saved
 * "start" flag skips this on later launches.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class start : MonoBehaviour{

	public Sprite[] sprites;

	//无感重开
	private void Awake(){
		if(PlayerPrefs.GetInt("start",0) == 1){
			SceneManager.LoadScene("game");
		}
	}

	//变那张有教学的图片
	public void touch(){
		if(GetComponent<SpriteRenderer>().sprite == sprites[0]){
			GetComponent<SpriteRenderer>().sprite = sprites[1];
		}
		else{
			SceneManager.LoadScene("game");
			PlayerPrefs.SetInt("start",1);
		}
	}
}
