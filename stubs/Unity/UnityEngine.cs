// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement). It is not
// Unity: it holds only the members that src/ calls, and Engine.cs beside it plays the player's part.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		// Equal within Unity's tolerance: a squared distance under 1e-10.
		public static bool operator ==(Vector3 a, Vector3 b){
			Vector3 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
		}
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public static class Mathf {
		public static float Abs(float f) => System.Math.Abs(f);
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public class Object {
		public string name;
		bool destroyed;

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		// Copies a GameObject with its children and components, and wakes the copy.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject copy = Copy(original as GameObject, null);
			copy.transform.position = position;
			Engine.Wake(copy.GetComponentsInChildren<MonoBehaviour>());
			return copy as T;
		}

		static GameObject Copy(GameObject original, Transform parent){
			GameObject copy = new GameObject(original.name){ tag = original.tag };
			copy.transform.position = original.transform.position;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.SetParent(parent);
			foreach(Component c in original.components.Where(c => !(c is Transform))){
				Component field = (Component)c.MemberwiseClone();
				field.gameObject = copy;
				copy.components.Add(field);
			}
			foreach(Transform child in original.transform.children){
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		// A GameObject goes with its children and components; a component leaves its GameObject.
		public static void Destroy(Object o){
			if(o == null){
				return;
			}
			o.destroyed = true;
			if(o is GameObject g){
				foreach(Transform child in g.transform.children.ToArray()){
					Destroy(child.gameObject);
				}
				g.transform.SetParent(null);
				g.components.ForEach(c => c.destroyed = true);
				Engine.objects.Remove(g);
			}else{
				((Component)o).gameObject.components.Remove((Component)o);
			}
		}
	}

	public class GameObject : Object {
		public string tag;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name){
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		// Live scene objects only.
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);

		public T AddComponent<T>() where T : Component, new(){
			T c = new T{ gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		// Its own first, then each child's, depth first.
		public T[] GetComponentsInChildren<T>() => GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

		// Calls the method of that name on each script of this object.
		public void SendMessage(string method){
			foreach(MonoBehaviour b in GetComponents<MonoBehaviour>()){
				Engine.Call(b, method);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Transform : Component {
		Vector3 world;
		public Vector3 localScale = Vector3.one;
		public Transform parent;
		internal List<Transform> children = new List<Transform>();

		// The world position; setting it moves the children along.
		public Vector3 position {
			get => world;
			set {
				Vector3 d = value - world;
				world = value;
				children.ForEach(c => c.position += d);
			}
		}

		public void SetParent(Transform p){
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
		}

		// Turns about z, counter-clockwise for a positive angle: the children's world positions turn
		// about this one.
		public void Rotate(Vector3 euler){
			double a = euler.z * System.Math.PI / 180;
			float cos = (float)System.Math.Cos(a), sin = (float)System.Math.Sin(a);
			foreach(Transform t in GetComponentsInChildren<Transform>().Skip(1)){
				Vector3 d = t.world - world;
				t.world = new Vector3(world.x + d.x * cos - d.y * sin, world.y + d.x * sin + d.y * cos, t.world.z);
			}
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	// Orthographic: orthographicSize is half the screen's height in world units.
	public class Camera : Component {
		public float orthographicSize = 5;
		public static Camera main => Engine.objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		float unit => 2 * orthographicSize / Screen.height;

		// Pixels in, z the distance from the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p){
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p){
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
		}
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;
		public static void SetResolution(int w, int h, bool full){ width = w; height = h; fullScreen = full; }
	}

	// Kept in a file, so that they last from one launch to the next.
	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, string> prefs;

		// For the host: reads the file, where every change is then saved.
		public static void Load(string path){
			file = path;
			prefs = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		}

		public static int GetInt(string key, int d) => prefs.TryGetValue(key, out string v) ? int.Parse(v) : d;
		public static string GetString(string key, string d) => prefs.TryGetValue(key, out string v) ? v : d;
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void SetString(string key, string value){
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
		}
	}

	public static class Application {
		public static void Quit() => Engine.quit = true;
	}

	// Art and sound are placeholders with a name only.
	public class Sprite : Object {}
	public class AudioClip : Object {}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	// There is no sound device: the render shows the volume and the clip played last.
	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Component {
		public static AudioClip played;
		public AudioClip clip;
		public void Play() => played = clip;
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text;
	}

	public class Image : MonoBehaviour {
		public Sprite sprite;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Takes effect at the end of the frame.
		public static void LoadScene(string name) => Engine.pending = name;
	}
}
