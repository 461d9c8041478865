// Stand-in for the DOTween tweening package (DG.Tweening), which cannot be had here. Written from the
// game's calls only: tweens run on scaled time through DOTween.Tick (called once a frame by UnityEngine.Host),
// wait out their delay, read the target's value when they begin, set it every tick, set the end value
// exactly when they end and then call onComplete. A tween whose target was destroyed stops silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only six eases exist in this stub, while DOTween's Ease enum has many more, such as InQuad,
	/// OutBounce and InOutElastic.
	/// </summary>
	public enum Ease { Linear, OutSine, InQuint, OutQuint, InOutQuart, OutBack }

	/// <summary>
	/// Only Fast exists in this stub, while DOTween also has FastBeyond360, WorldAxisAdd and
	/// LocalAxisAdd; the mode arguments below are ignored.
	/// </summary>
	public enum RotateMode { Fast }

	public class Tween
	{
		public TweenCallback onComplete;
		internal UnityEngine.Object target;
		internal bool hasTarget;
		internal float duration, delay, elapsed;
		internal Ease? ease;                     // null: the package's default curve (out-quad)
		internal Func<Action<float>> begin;      // reads the start value, returns the setter of eased progress
		internal Action<float> apply;
		internal bool killed;

		public Tween SetEase(Ease e) { ease = e; return this; }
		public Tween SetDelay(float d) { delay = d; return this; }
		public Tween OnComplete(TweenCallback callback) { onComplete = callback; return this; }

		internal bool TargetGone { get { return hasTarget && target == null; } }

		internal float Curve(float t)
		{
			if (t >= 1f) return 1f;
			double x = t;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
				case Ease.InQuint: return (float)Math.Pow(x, 5);
				case Ease.OutQuint: return (float)(1 - Math.Pow(1 - x, 5));
				case Ease.InOutQuart: return (float)(x < 0.5 ? 8 * Math.Pow(x, 4) : 1 - Math.Pow(-2 * x + 2, 4) / 2);
				case Ease.OutBack: { const double c1 = 1.70158, c3 = c1 + 1; return (float)(1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2)); }
				default: return (float)(1 - (1 - x) * (1 - x));
			}
		}

		// Sets the end value and calls onComplete (the tween must have been removed already).
		internal void Finish()
		{
			if (apply == null) apply = begin();
			apply(1f);
			if (onComplete != null) onComplete();
		}
	}

	public class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		public static Tween To(Action<float> setter, float startValue, float endValue, float duration)
		{
			return Add(null, duration, () => e => setter(Lerp(startValue, endValue, e)));
		}

		internal static Tween Add(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			var t = new Tween { target = target, hasTarget = (object)target != null, duration = duration, begin = begin };
			tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t) { t.killed = true; tweens.Remove(t); }

		internal static int KillTarget(UnityEngine.Object target, bool complete)
		{
			var hit = tweens.FindAll(t => (object)t.target == (object)target);
			foreach (var t in hit) { Remove(t); if (complete) t.Finish(); }
			return hit.Count;
		}

		// One frame of scaled time; tweens made during this call wait for the next one.
		internal static void Tick(float scaledDelta)
		{
			foreach (var t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.TargetGone) { Remove(t); continue; }
				t.elapsed += scaledDelta;
				if (t.elapsed < t.delay) continue;
				if (t.apply == null) t.apply = t.begin();
				float p = t.duration <= 0f ? 1f : Math.Min(1f, (t.elapsed - t.delay) / t.duration);
				if (p < 1f) { t.apply(t.Curve(p)); continue; }
				Remove(t);
				t.Finish();
			}
		}

		internal static void Reset()
		{
			foreach (var t in tweens) t.killed = true;
			tweens.Clear();
		}

		internal static float Lerp(float a, float b, float e) { return e == 1f ? b : a + (b - a) * e; }
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return e == 1f ? b : a + (b - a) * e; }
		internal static Vector2 Lerp(Vector2 a, Vector2 b, float e) { return e == 1f ? b : a + (b - a) * e; }

		static float ShortDelta(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		// Euler-angle rotation toward `end` the shortest way on each axis (RotateMode.Fast, the only mode).
		internal static Func<Action<float>> Rotate(Func<Vector3> get, Action<Quaternion> set, Vector3 end)
		{
			return () => {
				Vector3 s = get();
				Vector3 d = new Vector3(ShortDelta(s.x, end.x), ShortDelta(s.y, end.y), ShortDelta(s.z, end.z));
				return e => set(Quaternion.Euler(e == 1f ? end : s + d * e));
			};
		}

		internal static Quaternion Slerp(Quaternion a, Quaternion b, float e)
		{
			if (e == 1f) return b;
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float sign = 1f;
			if (dot < 0) { dot = -dot; sign = -1f; }
			double wa, wb;
			if (dot > 0.9995) { wa = 1 - e; wb = e; }
			else
			{
				double th = Math.Acos(dot), sn = Math.Sin(th);
				wa = Math.Sin((1 - e) * th) / sn; wb = Math.Sin(e * th) / sn;
			}
			wb *= sign;
			double x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
			double n = Math.Sqrt(x * x + y * y + z * z + w * w);
			return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
		}

		// Damped oscillation around zero that is back at zero at the end.
		internal static float Punch(float e, int vibrato)
		{
			return e >= 1f ? 0f : (float)((1 - e) * Math.Sin(e * Math.Max(1, vibrato) * Math.PI));
		}

		internal static readonly System.Random random = new System.Random();
	}

	public static class ShortcutExtensions
	{
		static Tween Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float end, float duration)
		{
			return DOTween.Add(target, duration, () => {
				float s = get().a;
				return e => { Color c = get(); c.a = DOTween.Lerp(s, end, e); set(c); };
			});
		}

		static Tween V3(Transform t, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end, float duration)
		{
			return DOTween.Add(t, duration, () => {
				Vector3 s = get(), to = end(s);
				return e => set(DOTween.Lerp(s, to, e));
			});
		}

		// Transform
		public static Tween DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
		{ return V3(t, () => t.position, v => t.position = v, s => endValue, duration); }

		/// <summary>
		/// snapping is ignored throughout this stub, unlike DOTween, which rounds to whole values.
		/// The whole vector is written with x and z held at their start values, where DOTween
		/// changes only y and leaves the other axes as they stand each frame.
		/// </summary>
		public static Tween DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{ return V3(t, () => t.position, v => t.position = v, s => new Vector3(s.x, endValue, s.z), duration); }

		public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
		{ return V3(t, () => t.localPosition, v => t.localPosition = v, s => endValue, duration); }

		public static Tween DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{ return V3(t, () => t.localPosition, v => t.localPosition = v, s => new Vector3(s.x, endValue, s.z), duration); }

		public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
		{ return V3(t, () => t.localScale, v => t.localScale = v, s => endValue, duration); }

		public static Tween DOScale(this Transform t, float endValue, float duration)
		{ return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }

		/// <summary>
		/// As with DOMoveY, y and z stay at their start values here, where DOTween changes x alone.
		/// </summary>
		public static Tween DOScaleX(this Transform t, float endValue, float duration)
		{ return V3(t, () => t.localScale, v => t.localScale = v, s => new Vector3(endValue, s.y, s.z), duration); }

		/// <summary>
		/// elasticity is ignored and the punch follows a damped sine, unlike DOTween, which builds
		/// its punch path from vibrato and elasticity.
		/// </summary>
		public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return DOTween.Add(t, duration, () => {
				Vector3 s = t.localScale;
				return e => t.localScale = e >= 1f ? s : s + punch * DOTween.Punch(e, vibrato);
			});
		}

		public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return DOTween.Add(t, duration, DOTween.Rotate(() => t.eulerAngles, q => t.rotation = q, endValue)); }

		public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return DOTween.Add(t, duration, DOTween.Rotate(() => t.localEulerAngles, q => t.localRotation = q, endValue)); }

		public static Tween DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
		{
			return DOTween.Add(t, duration, () => {
				Quaternion s = t.rotation;
				return e => t.rotation = DOTween.Slerp(s, endValue, e);
			});
		}

		// Kills the tweens whose target is this object; returns how many.
		public static int DOKill(this Component target, bool complete = false)
		{ return DOTween.KillTarget(target, complete); }

		// RectTransform
		static Tween V2(RectTransform t, Func<Vector2> get, Action<Vector2> set, Func<Vector2, Vector2> end, float duration)
		{
			return DOTween.Add(t, duration, () => {
				Vector2 s = get(), to = end(s);
				return e => set(DOTween.Lerp(s, to, e));
			});
		}

		public static Tween DOAnchorMin(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
		{ return V2(t, () => t.anchorMin, v => t.anchorMin = v, s => endValue, duration); }

		public static Tween DOAnchorMax(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
		{ return V2(t, () => t.anchorMax, v => t.anchorMax = v, s => endValue, duration); }

		/// <summary>
		/// Here too y is held at its start value, where DOTween changes only x.
		/// </summary>
		public static Tween DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
		{ return V2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, s => new Vector2(endValue, s.y), duration); }

		public static Tween DOPunchAnchorPos(this RectTransform t, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			return DOTween.Add(t, duration, () => {
				Vector2 s = t.anchoredPosition;
				return e => t.anchoredPosition = e >= 1f ? s : s + punch * DOTween.Punch(e, vibrato);
			});
		}

		// Fades
		public static Tween DOFade(this Graphic g, float endValue, float duration)
		{ return Fade(g, () => g.color, c => g.color = c, endValue, duration); }

		public static Tween DOFade(this SpriteRenderer r, float endValue, float duration)
		{ return Fade(r, () => r.color, c => r.color = c, endValue, duration); }

		public static Tween DOFade(this CanvasGroup g, float endValue, float duration)
		{
			return DOTween.Add(g, duration, () => {
				float s = g.alpha;
				return e => g.alpha = DOTween.Lerp(s, endValue, e);
			});
		}

		// Camera
		public static Tween DOFieldOfView(this Camera c, float endValue, float duration)
		{
			return DOTween.Add(c, duration, () => {
				float s = c.fieldOfView;
				return e => c.fieldOfView = DOTween.Lerp(s, endValue, e);
			});
		}

		// Random offsets up to `strength` on each axis, shrinking to none when fadeOut; back at the start at the end.
		public static Tween DOShakePosition(this Camera c, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			// randomness and vibrato are ignored and a new offset is drawn every frame, unlike
			// DOTween, where they shape the direction and number of shakes.
			return DOTween.Add(c, duration, () => {
				Transform t = c.transform;
				Vector3 s = t.localPosition;
				Func<float> r = () => (float)(DOTween.random.NextDouble() * 2 - 1);
				return e => t.localPosition = e >= 1f ? s : s + new Vector3(r(), r(), r()) * (strength * (fadeOut ? 1f - e : 1f));
			});
		}
	}

	public static class TweenExtensions
	{
		// Stops the tween (a null tween is allowed); with complete, sets its end value and calls onComplete.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed) return;
			DOTween.Remove(t);
			if (complete) t.Finish();
		}
	}
}
