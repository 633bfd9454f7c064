// Replacement for DOTween (DG.Tweening): the two tweens that src/ starts, run as coroutines of the
// Unity stand-in's frame loop.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening {
	public static class ShortcutExtensions {
		public static void DOScale(this Transform t, Vector3 to, float duration) => Engine.Run(Tween(() => t.localScale, v => t.localScale = v, to, duration));
		public static void DOMove(this Transform t, Vector3 to, float duration, bool snapping) => Engine.Run(Tween(() => t.position, v => t.position = v, to, duration));

		// Moves the value to its target as game time passes, and ends exactly on it.
		static IEnumerator Tween(Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration){
			Vector3 from = get();
			float start = Engine.time;
			while(Engine.time < start + duration){
				yield return null;
				set(from + (to - from) * Math.Min(1, (Engine.time - start) / duration));
			}
			set(to);
		}
	}
}
