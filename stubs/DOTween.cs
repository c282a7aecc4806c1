// Stand-in for DOTween and DOTween Pro (DG.Tweening): tweens and sequences that run on the player
// loop, in scaled time or (after SetUpdate(true)) unscaled time, with delay, loops, relative end
// values, eases by name and their callbacks, the shortcut extensions the game calls, and the
// DOTweenAnimation component. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
	using DG.Tweening.Core;

	public delegate void TweenCallback();
	public enum Ease { Linear, InQuad, OutQuad, InCubic, InOutBounce, Flash }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast }

	public class Tween
	{
		internal float duration, delay, delayDone, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool unscaled, relative, autoKill = true, playing = true, started, killed, backwards, complete;
		internal Action setup;
		internal Action<float> apply;
		internal TweenCallback onStart, onUpdate, onComplete;

		internal Tween() { DOTween.Add(this); }
		float Total { get { return loops < 0 ? float.MaxValue : duration * loops; } }

		internal void Tick(float scaled, float unscaledDt)
		{
			if (killed || !playing) return;
			float d = unscaled ? unscaledDt : scaled;
			if (!started)
			{
				if (!backwards)
				{
					delayDone += d;
					if (delayDone < delay) return;
					d = delayDone - delay;
				}
				Begin();
			}
			position = Mathf.Clamp(position + (backwards ? -d : d), 0f, Total);
			Apply();
			onUpdate?.Invoke();
			if (killed) return;
			if (!backwards && position >= Total) Finish();
			else if (backwards && position <= 0f) playing = false;
		}

		internal void Begin()
		{
			if (started) return;
			started = true;
			setup?.Invoke();
			onStart?.Invoke();
		}

		internal void Apply()
		{
			if (apply == null) return;
			float t = 1f;
			if (duration > 0f)
			{
				int loop = Math.Min((int)(position / duration), loops < 0 ? int.MaxValue : loops - 1);
				t = (position - loop * duration) / duration;
				if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			}
			apply(DOTween.Evaluate(ease, Mathf.Clamp01(t)));
		}

		internal void Finish()
		{
			if (loops < 0) return;
			Begin();
			position = Total;
			Apply();
			playing = false;
			complete = true;
			onComplete?.Invoke();
			if (autoKill) killed = true;
		}
	}

	public class Tweener : Tween { }
	public class Sequence : Tween { }

	public static class DOTween
	{
		static readonly List<Tween> all = new List<Tween>();
		static DOTween() { Engine.tweens = Update; }
		internal static void Add(Tween t) { all.Add(t); }
		static void Update(float dt, float udt)
		{
			foreach (Tween t in all.ToArray()) t.Tick(dt, udt);
			all.RemoveAll(t => t.killed);
		}

		internal static float Evaluate(Ease e, float t)
		{
			switch (e)
			{
				// Flash is plain linear in this stub. In DOTween, it is a distinct ease that makes
				// the value flash back and forth on its way to the end.
				case Ease.Linear: case Ease.Flash: return t;
				case Ease.InQuad: return t * t;
				case Ease.InCubic: return t * t * t;
				case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
				default: return 1 - (1 - t) * (1 - t);
			}
		}

		static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1 / d) return n * t * t;
			if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
			if (t < 2.5 / d) return n * (t -= 2.25f / d) * t + 0.9375f;
			return n * (t -= 2.625f / d) * t + 0.984375f;
		}

		public static Sequence Sequence() { return new Sequence(); }

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			var t = new Tweener { duration = duration };
			float from = startValue, to = endValue;
			t.setup = () => { if (t.relative) to = from + endValue; };
			t.apply = k => setter(from + (to - from) * k);
			return t;
		}

		internal static Tweener Vector(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool angles = false)
		{
			var t = new Tweener { duration = duration };
			Vector3 from = Vector3.zero, to = end;
			t.setup = () =>
			{
				from = get();
				to = t.relative ? from + end : end;
				if (angles) to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
			};
			t.apply = k => set(from + (to - from) * k);
			return t;
		}

		internal static Tweener Float(Func<float> get, Action<float> set, float end, float duration)
		{
			var t = new Tweener { duration = duration };
			float from = 0, to = end;
			t.setup = () => { from = get(); to = t.relative ? from + end : end; };
			t.apply = k => set(from + (to - from) * k);
			return t;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = type; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { t.relative = relative; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
		public static T OnStart<T>(this T t, TweenCallback a) where T : Tween { t.onStart = a; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback a) where T : Tween { t.onUpdate = a; return t; }
		public static T OnComplete<T>(this T t, TweenCallback a) where T : Tween { t.onComplete = a; return t; }
	}

	public static class TweenExtensions
	{
		/// <summary>Kills the tween; with complete it first jumps to the end and fires OnComplete. A null tween is ignored.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed) return;
			if (complete && !t.complete) t.Finish();
			t.killed = true;
		}
		public static bool IsPlaying(this Tween t) { return t != null && !t.killed && t.playing; }
		public static T Play<T>(this T t) where T : Tween { if (t != null && !t.killed) { t.backwards = false; t.playing = true; } return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform tr, Vector3 end, float d) { return DOTween.Vector(() => tr.localScale, v => tr.localScale = v, end, d); }
		public static Tweener DOScaleZ(this Transform tr, float end, float d) { return DOTween.Float(() => tr.localScale.z, z => tr.localScale = new Vector3(tr.localScale.x, tr.localScale.y, z), end, d); }
		/// <summary>
		/// The snapping argument is ignored in this stub. In DOTween, passing true rounds the
		/// tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform tr, Vector3 end, float d, bool snapping = false) { return DOTween.Vector(() => tr.position, v => tr.position = v, end, d); }
		public static Tweener DOLocalMove(this Transform tr, Vector3 end, float d, bool snapping = false) { return DOTween.Vector(() => tr.localPosition, v => tr.localPosition = v, end, d); }
		public static Tweener DORotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast) { return DOTween.Vector(() => tr.eulerAngles, v => tr.eulerAngles = v, end, d, mode == RotateMode.Fast); }
		public static Tweener DOFade(this UnityEngine.UI.Graphic g, float end, float d) { return DOTween.Float(() => g.color.a, a => g.color.a = a, end, d); }
		public static Tweener DOFade(this Material m, float end, float d) { return DOTween.Float(() => m.color.a, a => m.color.a = a, end, d); }
	}

	public enum DOTweenAnimationType { LocalMove, Fade }

	/// <summary>A tween set up in the inspector on a target, played by the game through its DO methods.</summary>
	public class DOTweenAnimation : MonoBehaviour
	{
		public DOTweenAnimationType animationType;
		public Component target;
		public float duration = 0.3f, endValueFloat;
		public Vector3 endValueV3;
		public int loops = 1;
		public LoopType loopType;
		Tween tween;

		Tween Get()
		{
			if (tween != null) return tween;
			Component c = target != null ? target : this;
			// Fade casts the target to a UI Graphic, so any other target fails here. A
			// DOTweenAnimation can also fade other targets, such as a SpriteRenderer or a
			// CanvasGroup.
			if (animationType == DOTweenAnimationType.Fade) tween = ((UnityEngine.UI.Graphic)c).DOFade(endValueFloat, duration);
			else tween = c.transform.DOLocalMove(endValueV3, duration);
			tween.SetLoops(loops, loopType).SetAutoKill(false);
			// The tween is built paused and waits for the DO methods to play it, since the stub
			// has no autoPlay. A DOTweenAnimation by default plays by itself when the scene
			// starts.
			tween.playing = false;
			return tween;
		}

		void Awake() { Get(); }

		public void DOPlay() { Get().Play(); }
		public void DOPlayForward() { Get().Play(); }
		public void DOPlayBackwards()
		{
			Tween t = Get();
			if (!t.started) return;
			t.backwards = true;
			t.playing = true;
			t.complete = false;
		}
		public void DORewind()
		{
			Tween t = Get();
			if (t.started) { t.position = 0; t.Apply(); }
			t.playing = t.complete = t.backwards = false;
			t.delayDone = 0;
		}
		/// <summary>
		/// fromHere is ignored here. In DOTween, true makes the restart begin from the target's
		/// current state rather than the recorded start.
		/// </summary>
		public void DORestart(bool fromHere = false)
		{
			DORewind();
			Get().Play();
		}
	}
}
