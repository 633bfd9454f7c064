// The host: it plays Unity's part for the scripts in src/. It registers the two scenes as their scene
// files would hold them, reads what the player does from standard input, feeds touches to EasyTouch,
// runs the frames and prints the picture of the screen.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public static class Program {
	// The menu's buttons, each calling manager's method of that name.
	static readonly string[] buttons = { "openMenu", "mute", "changeHand", "reStart", "close" };
	// The dealt pieces: each tag that manager.isOver knows but "dot", which the bomb wears, with the
	// cells of the shape that its first branch there tests, as x, y pairs from the piece's root.
	static readonly string[] tags = { "i2", "i3", "i4", "c", "o", "l", "j", "t" };
	static readonly int[][] shapes = {
		new[]{ 0, 0, 1, 0 }, new[]{ -1, 0, 0, 0, 1, 0 }, new[]{ -1, 0, 0, 0, 1, 0, 2, 0 }, new[]{ 0, 0, 1, 0, 0, 1 },
		new[]{ 0, 0, 1, 0, 0, 1, 1, 1 }, new[]{ 0, 0, -1, 0, -1, 1, -1, 2 }, new[]{ 0, 0, 1, 0, 1, 1, 1, 2 }, new[]{ 0, 0, -1, 1, 0, 1, 1, 1 } };

	public static void Main(){
		PlayerPrefs.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blocks-prefs"));
		Launch();
		Console.Write(Engine.Render());
		string line;
		while(!Engine.quit && (line = Console.ReadLine()) != null){
			Do(line);
			if(!Engine.quit){
				Console.Write(Engine.Render());
			}
		}
	}

	// Loads the start scene and runs its first second.
	public static void Launch(){
		Engine.Register("start", StartScene);
		Engine.Register("game", GameScene);
		Engine.Load("start");
		Second();
	}

	// One thing the player does: tap X Y, drag X1 Y1 X2 Y2 (screen pixels) or click BUTTON; then a
	// second of frames.
	public static void Do(string line){
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] n = w.Skip(1).Select(s => float.TryParse(s, out float f) ? f : float.NaN).ToArray();
		if((w.Length == 3 && w[0] == "tap" || w.Length == 5 && w[0] == "drag") && !n.Any(float.IsNaN)){
			EasyTouch.TouchDown(new Vector2(n[0], n[1]));
			if(w[0] == "drag"){
				EasyTouch.TouchMove(new Vector2(n[2], n[3]));
			}
			EasyTouch.TouchUp(new Vector2(n[n.Length - 2], n[n.Length - 1]));
		}else if(w.Length == 2 && w[0] == "click" && buttons.Contains(w[1])){
			GameObject.Find("scriptHolder")?.SendMessage(w[1]);
		}else{
			Console.WriteLine("tap X Y | drag X1 Y1 X2 Y2 | click " + string.Join("|", buttons));
			return;
		}
		Second();
	}

	static void Second(){
		for(int i = 0; i < 50 && !Engine.quit; i++){
			Engine.Frame(0.02f);
		}
	}

	// Board cell (x, y) is at world (x * 0.53, y * 0.53): the 400×640 window shows it at pixel
	// (40x + 20, 40y + 260), with the tray below it.
	static void AddCamera(){
		Camera cam = Make<Camera>("Main Camera", 2.385f, 0.795f, -10f);
		cam.orthographicSize = 4.24f;
		cam.gameObject.AddComponent<ScreenSet>();
	}

	static T Make<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component, new(){
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, z);
		return g.AddComponent<T>();
	}

	static Sprite Art(string name) => new Sprite{ name = name };
	static AudioClip Sound(string name) => new AudioClip{ name = name };

	static void StartScene(){
		AddCamera();
		SpriteRenderer cover = Make<SpriteRenderer>("cover", 2.12f, 2.12f);
		start s = cover.gameObject.AddComponent<start>();
		s.sprites = new[]{ Art("cover"), Art("tutorial") };
		cover.sprite = s.sprites[0];
		cover.gameObject.AddComponent<QuickTap>().method = "touch";
	}

	static void GameScene(){
		AddCamera();
		GameObject holder = new GameObject("scriptHolder");
		holder.AddComponent<AudioSource>();
		manager m = holder.AddComponent<manager>();
		m.currentScore = Make<Text>("currentScore");
		m.currentScore.text = "0";
		m.bestScore = Make<Text>("bestScore");
		m.gameOver = Make<Text>("gameOver");
		m.gameOver.text = "Game Over";
		m.gameOver.transform.localScale = Vector3.zero;
		m.musicControl = Make<Image>("musicControl", 3.71f, 4.77f);
		m.handDirection = Make<Image>("handDirection", 4.24f, 4.77f);
		m.menu = Make<Image>("menu", 6.5f, -3.1f);
		m.targetMenu = Make<Image>("targetMenu", 3.9f, -3.1f);
		m.rect = Make<Image>("rect", 2.12f, 2.12f);
		m.leftHand = Art("leftHand");
		m.rightHand = Art("rightHand");
		m.music = Art("music");
		m.noMusic = Art("noMusic");
		m.color = new[]{ Art("red"), Art("green"), Art("purple"), Art("yellow") };
		m.audioClip = new[]{ Sound("clear"), Sound("drop"), Sound("game over"), Sound("error") };
		m.type = new GameObject[9];
		for(int i = 0; i < tags.Length; i++){
			m.type[i] = Prefab(tags[i], shapes[i], null);
			m.type[i].AddComponent<dragEnd>();
			m.type[i].AddComponent<QuickTap>().method = "tap";
		}
		m.type[8] = Prefab("dot", new[]{ 0, 0 }, Art("bomb"));
		m.type[8].AddComponent<bomb>();
	}

	static GameObject Prefab(string tag, int[] cells, Sprite sprite){
		GameObject root = new GameObject(tag){ tag = tag };
		for(int i = 0; i < cells.Length; i += 2){
			SpriteRenderer cell = Make<SpriteRenderer>("cell", cells[i] * 0.53f, cells[i + 1] * 0.53f);
			cell.sprite = sprite;
			cell.transform.SetParent(root.transform);
		}
		root.AddComponent<QuickDrag>().method = "over";
		QuickLongTap begin = root.AddComponent<QuickLongTap>();
		begin.method = "touchBegin";
		begin.atStart = true;
		root.AddComponent<QuickLongTap>().method = "touchOver";
		return Engine.Asset(root);
	}
}
