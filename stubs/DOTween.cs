// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases, loops and the shortcut extensions the scripts use, advanced by GameLoop.OnUpdate.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
	// A tween of one value: the start is read when it first plays, then `at(start, easedProgress)` is set each frame.
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly Func<T1> _get;
		readonly Action<T1> _set;
		readonly Func<T1, float, T1> _at;
		readonly float _duration;
		T1 _from;

		internal TweenerCore(object target, Func<T1> get, Action<T1> set, Func<T1, float, T1> at, float duration)
		{
			this.target = target;
			_get = get;
			_set = set;
			_at = at;
			_duration = duration;
		}

		internal override float Duration => _duration;
		internal override void Startup() => _from = _get();
		internal override void Apply(float pos, int loop) => _set(_at(_from, _duration > 0f ? TweenMath.Eval(ease, pos / _duration) : 1f));
	}
}

namespace DG.Tweening
{
	/// <summary>
	/// Only these eases exist here, while DOTween's Ease has many more, such as InCubic and
	/// InOutQuad.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, OutCubic, InOutSine, InCirc, InBack, OutBack, OutElastic, OutBounce }

	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal object target;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool active = true, started;
		internal float elapsed;
		internal Action onComplete;

		internal Tween() => DOTween.Add(this);

		internal abstract float Duration { get; }
		internal float Full => loops < 0 ? Duration : Duration * loops;
		// Safe mode: a tween on a destroyed object dies.
		internal virtual bool Dead => target is UnityEngine.Object o && o == null;
		internal virtual void Startup() { }
		internal abstract void Apply(float pos, int loop);

		// Moves to `time` since start (all loops); true once the last loop has ended (within Eps, as frame times add up in floats).
		internal const float Eps = 1e-4f;

		internal bool Goto(float time)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			float d = Duration;
			bool done = loops >= 0 && time + Eps >= d * loops;
			int loop = done ? Math.Max(loops - 1, 0) : d > 0f ? (int)(time / d) : 0;
			float pos = done ? d : Math.Min(time - loop * d, d);
			Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? d - pos : pos, loop);
			return done;
		}

		internal void End()
		{
			Stop();
			onComplete?.Invoke();
		}

		void Stop()
		{
			active = false;
			DOTween.Remove(this);
		}

		// Completing does nothing to endless loops; they are only killed.
		public void Kill(bool complete = false)
		{
			if (!active)
				return;
			if (complete && loops >= 0)
			{
				Goto(Full);
				End();
			}
			else
				Stop();
		}

		public bool IsActive() => active;
	}

	public abstract class Tweener : Tween
	{
	}

	public sealed class Sequence : Tween
	{
		sealed class Part
		{
			public float at;
			public Tween tween;
			public Action callback;
			public bool done;
		}

		readonly List<Part> _parts = new List<Part>();
		float _lastAt, _pos = -1f;
		int _loop;

		internal Sequence()
		{
		}

		internal override float Duration
		{
			get
			{
				float d = 0f;
				foreach (var p in _parts)
					d = Math.Max(d, p.at + (p.tween?.Full ?? 0f));
				return d;
			}
		}

		internal override bool Dead => _parts.Exists(p => p.tween != null && p.tween.Dead);

		public Sequence Append(Tween t) => Add(Duration, t, null);
		public Sequence Join(Tween t) => Add(_lastAt, t, null);
		public Sequence AppendCallback(Action callback) => Add(Duration, null, callback);

		Sequence Add(float at, Tween t, Action callback)
		{
			if (t != null)
			{
				DOTween.Remove(t);
				_lastAt = at;
			}
			_parts.Add(new Part { at = at, tween = t, callback = callback });
			return this;
		}

		// Parts run in the order they were added, so a part starting where another ends reads its start value after it.
		internal override void Apply(float pos, int loop)
		{
			// The sequence's own ease is never read here, so SetEase on a Sequence changes
			// nothing, while DOTween eases the sequence's whole timeline with it.
			if (loop != _loop)
			{
				_loop = loop;
				_pos = -1f;
				for (int i = _parts.Count - 1; i >= 0; i--)
				{
					_parts[i].done = false;
					if (_parts[i].tween?.started == true)
						_parts[i].tween.Goto(0f);
				}
			}
			foreach (var p in _parts)
			{
				if (p.callback != null)
				{
					if (p.at > _pos + Eps && p.at <= pos + Eps)
						p.callback();
				}
				else if (!p.done && pos >= p.at && p.tween.Goto(pos - p.at))
				{
					p.done = true;
					p.tween.onComplete?.Invoke();
				}
			}
			_pos = pos;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> _tweens = new List<Tween>();

		static DOTween()
		{
			GameLoop.OnUpdate += Update;
			GameLoop.OnClear += () =>
			{
				foreach (var t in _tweens)
					t.active = false;
				_tweens.Clear();
			};
		}

		internal static void Add(Tween t) => _tweens.Add(t);
		internal static void Remove(Tween t) => _tweens.Remove(t);

		// Tweens made during this update wait for the next one.
		static void Update()
		{
			foreach (var t in _tweens.ToArray())
			{
				if (!t.active)
					continue;
				if (t.Dead)
					t.Kill();
				else if (t.Goto(t.elapsed += Time.deltaTime))
					t.End();
			}
		}

		public static Sequence Sequence() => new Sequence();

		public static TweenerCore<float, float, FloatOptions> To(Func<float> getter, Action<float> setter, float endValue, float duration)
			=> new(null, getter, setter, (a, e) => a + (endValue - a) * e, duration);

		public static TweenerCore<Color, Color, ColorOptions> To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
			=> new(null, getter, setter, (a, e) => new Color(a.r + (endValue.r - a.r) * e, a.g + (endValue.g - a.g) * e, a.b + (endValue.b - a.b) * e, a.a + (endValue.a - a.a) * e), duration);

		// Only tweens playing on their own: those inside a sequence belong to it.
		public static void Kill(object targetOrId, bool complete = false)
		{
			foreach (var t in _tweens.ToArray())
				if (t.target == targetOrId)
					t.Kill(complete);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, Action action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		// Tweens play as soon as they are made.
		public static T Play<T>(this T t) where T : Tween => t;
	}

	public static class ShortcutExtensions
	{
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 end, float duration)
			=> new(t, () => t.localScale, v => t.localScale = v, (a, e) => a + (end - a) * e, duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float end, float duration)
			=> t.DOScale(new Vector3(end, end, end), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 end, float duration)
			=> new(t, () => t.localPosition, v => t.localPosition = v, (a, e) => a + (end - a) * e, duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform t, float end, float duration)
			=> new(t, () => t.localPosition, v => t.localPosition = v, (a, e) =>
			{
				var p = t.localPosition;
				p.y = a.y + (end - a.y) * e;
				return p;
			}, duration);

		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity)
			=> new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localScale, v => t.localScale = v, (a, e) => a + punch * TweenMath.Punch(e, vibrato, elasticity), duration);

		/// <summary>
		/// snapping is ignored, and randomness only sets a fixed turn between points, so a shake
		/// always follows the same path. DOTween picks random directions and rounds to whole values
		/// when snapping is set.
		/// </summary>
		public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
			=> new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localPosition, v => t.localPosition = v,
				(a, e) => a + (Vector3)TweenMath.Shake(e, duration, new Vector2(strength, strength), vibrato, randomness, fadeOut), duration);

		public static void DOKill(this Transform t, bool complete = false) => DOTween.Kill(t, complete);

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform t, Vector2 end, float duration)
			=> new(t, () => t.anchoredPosition, v => t.anchoredPosition = v, (a, e) => a + (end - a) * e, duration);

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform t, float end, float duration)
			=> new(t, () => t.anchoredPosition, v => t.anchoredPosition = v, (a, e) =>
			{
				var p = t.anchoredPosition;
				p.x = a.x + (end - a.x) * e;
				return p;
			}, duration);

		/// <summary>
		/// As in DOShakePosition, snapping is ignored and the path has no random part, unlike
		/// DOTween.
		/// </summary>
		public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, Vector2 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
			=> new TweenerCore<Vector2, Vector2, VectorOptions>(t, () => t.anchoredPosition, v => t.anchoredPosition = v,
				(a, e) => a + TweenMath.Shake(e, duration, strength, vibrato, randomness, fadeOut), duration);

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup g, float end, float duration)
			=> new(g, () => g.alpha, v => g.alpha = v, (a, e) => a + (end - a) * e, duration);

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer r, float end, float duration)
			=> new(r, () => r.color, c => r.color = c, (a, e) => TweenMath.Alpha(r.color, a.a + (end - a.a) * e), duration);

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text x, float end, float duration)
			=> new(x, () => x.color, c => x.color = c, (a, e) => TweenMath.Alpha(x.color, a.a + (end - a.a) * e), duration);
	}

	static class TweenMath
	{
		internal static float Eval(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return t * (2f - t);
				case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case Ease.InOutSine: return (1f - MathF.Cos(MathF.PI * t)) / 2f;
				case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
				case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
				case Ease.OutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
				case Ease.OutElastic: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f) + 1f;
			}
			// OutBounce
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
				return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f)
				return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}

		internal static Color Alpha(Color c, float a)
		{
			c.a = a;
			return c;
		}

		// A decaying oscillation that starts and ends at 0; elasticity scales the swings back past the start.
		internal static float Punch(float e, int vibrato, float elasticity)
		{
			float s = MathF.Sin(e * MathF.PI * Math.Max(vibrato, 1)) * (1f - e);
			return s < 0f ? s * elasticity : s;
		}

		// Offset along a path of vibrato points per second, each turned (180 - randomness / 2) degrees from the last,
		// shrinking to nothing if fadeOut; it starts and ends at 0.
		internal static Vector2 Shake(float e, float duration, Vector2 strength, int vibrato, float randomness, bool fadeOut)
		{
			int n = Math.Max(2, (int)(vibrato * duration));
			Vector2 Point(int k)
			{
				if (k <= 0 || k >= n)
					return Vector2.zero;
				float angle = k * (MathF.PI - randomness * MathF.PI / 360f), amp = fadeOut ? 1f - (float)k / n : 1f;
				return new Vector2(MathF.Cos(angle) * strength.x * amp, MathF.Sin(angle) * strength.y * amp);
			}
			float x = e * n;
			int i = Math.Min((int)x, n - 1);
			return Point(i) + (Point(i + 1) - Point(i)) * (x - i);
		}
	}
}
