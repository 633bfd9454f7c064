// Replacement for EasyTouch (HedgehogTeam.EasyTouch): the quick gesture components that the game's
// prefabs carry, and the touch input that the host feeds in screen pixels.
using System.Linq;
using UnityEngine;

namespace HedgehogTeam.EasyTouch {
	public class Gesture {
		public Vector2 position;
	}

	// Calls the method of its own GameObject that it names, as a prefab's inspector wires it.
	public class QuickBase : MonoBehaviour {
		public string method;
	}

	// Drags its object along with the finger, and calls its method at the drag's end.
	public class QuickDrag : QuickBase {}

	// Calls its method on a release without a move.
	public class QuickTap : QuickBase {}

	// Calls its method at touch start, or else at a release without a move.
	public class QuickLongTap : QuickBase {
		public bool atStart;
	}

	public static class EasyTouch {
		// The gesture under way.
		public static Gesture current;
		static GameObject picked;
		static bool moved;

		static Vector3 World(Vector2 p) => Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, 0));

		// Picks the nearest sprite within half a cell whose object or parent has a gesture component.
		public static void TouchDown(Vector2 p){
			current = new Gesture{ position = p };
			moved = false;
			Vector3 w = World(p);
			picked = Engine.objects.Select(g => g.GetComponent<SpriteRenderer>())
				.Where(s => s != null && Mathf.Abs(s.transform.position.x - w.x) <= 0.265f && Mathf.Abs(s.transform.position.y - w.y) <= 0.265f)
				.OrderBy(s => Mathf.Abs(s.transform.position.x - w.x) + Mathf.Abs(s.transform.position.y - w.y))
				.Select(s => s.GetComponent<QuickBase>() != null ? s.gameObject : s.transform.parent?.GetComponent<QuickBase>() != null ? s.transform.parent.gameObject : null)
				.FirstOrDefault(g => g != null);
			Send<QuickLongTap>(q => q.atStart);
		}

		public static void TouchMove(Vector2 p){
			Vector3 d = World(p) - World(current.position);
			current.position = p;
			moved = true;
			if(picked?.GetComponent<QuickDrag>() != null){
				picked.transform.position += d;
			}
		}

		public static void TouchUp(Vector2 p){
			current.position = p;
			if(moved){
				Send<QuickDrag>(q => true);
			}else{
				Send<QuickTap>(q => true);
				Send<QuickLongTap>(q => !q.atStart);
			}
			picked = null;
		}

		static void Send<T>(System.Func<T, bool> which) where T : QuickBase {
			foreach(T q in picked?.GetComponents<T>().Where(which) ?? new T[0]){
				picked.SendMessage(q.method);
			}
		}
	}
}
