// Stand-in for the Unity player, for the host program: scenes registered by name, the frame loop
// (Awake, Start, Update, coroutines, the pending scene load, game time, quitting) and, in place of the
// renderer, a text picture of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Engine {
		public static float time;
		public static bool quit;
		internal static string pending;
		internal static List<GameObject> objects = new List<GameObject>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<(IEnumerator routine, float wake)> routines = new List<(IEnumerator, float)>();

		// build makes the scene's objects, as its scene file would hold them.
		public static void Register(string name, Action build) => scenes[name] = build;

		// Makes a prefab of go: an asset, not a scene object, that only Instantiate copies.
		public static GameObject Asset(GameObject go){
			foreach(Transform t in go.GetComponentsInChildren<Transform>()){
				objects.Remove(t.gameObject);
			}
			return go;
		}

		// Destroys every object of the scene, builds the named one and wakes it.
		public static void Load(string name){
			objects.ToList().ForEach(Object.Destroy);
			routines.Clear();
			pending = null;
			scenes[name]();
			Wake(Scripts());
		}

		internal static void Wake(MonoBehaviour[] scripts){
			foreach(MonoBehaviour b in scripts){
				Call(b, "Awake");
			}
		}

		public static void Frame(float seconds){
			time += seconds;
			foreach(MonoBehaviour b in Scripts().Where(b => !b.started)){
				b.started = true;
				Call(b, "Start");
			}
			foreach(MonoBehaviour b in Scripts().Where(b => b.started)){
				Call(b, "Update");
			}
			foreach(var r in routines.Where(r => r.wake <= time).ToList()){
				routines.Remove(r);
				Run(r.routine);
			}
			if(pending != null){
				Load(pending);
			}
		}

		static MonoBehaviour[] Scripts() => objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();

		internal static void Call(object o, string method) => o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(o, null);

		// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its game time.
		internal static void Run(IEnumerator routine){
			if(routine.MoveNext()){
				routines.Add((routine, time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
			}
		}

		// Each sprite is a letter, one board cell a character, with the pixels of each row's and
		// column's centre; then the texts, the images and the sound.
		public static string Render(){
			Camera cam = Camera.main;
			float cell = 0.53f * Screen.height / (2 * cam.orthographicSize);
			int columns = (int)(Screen.width / cell), rows = (int)(Screen.height / cell);
			char[,] picture = new char[rows, columns];
			SortedDictionary<char, string> legend = new SortedDictionary<char, string>();
			foreach(SpriteRenderer s in objects.Select(g => g.GetComponent<SpriteRenderer>()).Where(s => s != null && s.sprite != null)){
				Vector3 p = cam.WorldToScreenPoint(s.transform.position);
				int x = (int)Math.Floor(p.x / cell), y = (int)Math.Floor(p.y / cell);
				if(x >= 0 && x < columns && y >= 0 && y < rows){
					picture[y, x] = char.ToUpper(s.sprite.name[0]);
					legend[picture[y, x]] = s.sprite.name;
				}
			}
			StringBuilder text = new StringBuilder($"window {Screen.width}x{Screen.height}{(Screen.fullScreen ? " full screen" : "")}, volume {AudioListener.volume}, last sound: {AudioSource.played?.name ?? "none"}\n");
			for(int digit = 100; digit > 0; digit /= 10){
				text.Append(digit == 100 ? "   x  " : "      ");
				for(int x = 0; x < columns; x++){
					text.Append((int)((x + 0.5f) * cell) / digit % 10);
				}
				text.Append('\n');
			}
			for(int y = rows - 1; y >= 0; y--){
				text.Append($"y{(int)((y + 0.5f) * cell),4} ");
				for(int x = 0; x < columns; x++){
					text.Append(picture[y, x] == 0 ? '.' : picture[y, x]);
				}
				text.Append('\n');
			}
			text.Append(string.Join(", ", legend.Select(l => l.Key + " " + l.Value)) + "\n");
			foreach(GameObject g in objects){
				Text t = g.GetComponent<Text>();
				Image i = g.GetComponent<Image>();
				if(t != null && g.transform.localScale != Vector3.zero){
					text.Append($"{g.name}: {t.text}\n");
				}else if(i != null){
					Vector3 p = cam.WorldToScreenPoint(g.transform.position);
					text.Append($"{g.name}: {i.sprite?.name ?? "-"} at ({p.x:0}, {p.y:0})\n");
				}
			}
			return text.ToString();
		}
	}
}
