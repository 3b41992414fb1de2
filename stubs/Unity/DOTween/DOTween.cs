// Stand-in for DOTween (DG.Tweening): tweens, sequences and shortcuts, run by the frame loop on a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only a few of DOTween's Ease values exist in this stub, so code that names any other ease
	/// will not compile here.
	/// </summary>
	public enum Ease { Linear, OutSine, InOutSine, InQuad, OutQuad, InOutQuart, InExpo, OutExpo, OutBack, InOutBack }

	/// <summary>
	/// DOTween also has LoopType.Yoyo, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart, Incremental }

	public enum RotateMode { Fast, FastBeyond360 }

	public abstract class Tween
	{
		internal TweenCallback onComplete;
		internal Sequence owner;
		internal bool killed;
		internal float elapsed;

		// Length of the whole tween in seconds (delay and loops included); infinite for endless loops.
		internal abstract float FullDuration { get; }

		// Puts the tween at time t from its start; true when it has reached its end.
		internal abstract bool Goto(float t);

		internal abstract bool TargetGone { get; }

		internal void Complete()
		{
			killed = true;
			if (onComplete == null) return;
			try
			{
				onComplete();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public class Tweener : Tween
	{
		internal float duration, delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal UnityEngine.Object target;
		internal Action init;
		internal Action<float> apply;   // applies a position in change units (loop index + eased ratio for incremental loops)
		bool started;

		internal override float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
		}

		internal override bool TargetGone
		{
			get { return target == null; }
		}

		internal override bool Goto(float t)
		{
			t -= delay;
			if (t < 0f) return false;
			if (!started)
			{
				started = true;
				init();
			}
			int loop;
			float ratio;
			bool end = false;
			if (duration <= 0f)
			{
				loop = loops < 0 ? 0 : loops - 1;
				ratio = 1f;
				end = loops >= 0;
			}
			else
			{
				loop = (int)(t / duration);
				ratio = (t - loop * duration) / duration;
				if (loops >= 0 && loop >= loops)
				{
					loop = loops - 1;
					ratio = 1f;
					end = true;
				}
			}
			float eased = DOTweenEase.Evaluate(ease, ratio);
			apply(loopType == LoopType.Incremental ? loop + eased : eased);
			return end;
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Entry
		{
			public float time;
			public Tween tween;
			public TweenCallback callback;
			public bool done;
		}

		readonly List<Entry> entries = new List<Entry>();
		float duration, lastAppendTime;
		bool locked;   // once it has started playing, nothing more can be added (as in DOTween)

		internal override float FullDuration
		{
			get { return duration; }
		}

		internal override bool TargetGone
		{
			get { return false; }
		}

		// Adds a tween at the end of the sequence.
		public Sequence Append(Tween t)
		{
			if (killed || locked || t == null || t.owner != null || t.killed || float.IsInfinity(t.FullDuration))
			{
				Debug.LogWarning("DOTween: a tween cannot be added to a Sequence that has started or ended; it plays on its own");
				return this;
			}
			DOTween.Remove(t);
			t.owner = this;
			entries.Add(new Entry { time = duration, tween = t });
			lastAppendTime = duration;
			duration += t.FullDuration;
			return this;
		}

		// Calls back at the time of the last appended tween.
		public Sequence JoinCallback(TweenCallback callback)
		{
			if (killed || locked)
			{
				Debug.LogWarning("DOTween: a callback cannot be added to a Sequence that has started or ended");
				return this;
			}
			entries.Add(new Entry { time = lastAppendTime, callback = callback });
			return this;
		}

		internal override bool Goto(float t)
		{
			locked = true;
			foreach (Entry e in entries.ToArray())
			{
				if (e.done || t < e.time) continue;
				if (e.callback != null)
				{
					e.done = true;
					e.callback();
					continue;
				}
				if (e.tween.TargetGone)
				{
					e.done = true;
					continue;
				}
				if (e.tween.Goto(t - e.time))
				{
					e.done = true;
					e.tween.Complete();
				}
			}
			return t >= duration;
		}
	}

	/// <summary>
	/// In DOTween this is a static class and a separate component drives the updates; here the same
	/// class is also the MonoBehaviour runner on the "[DOTween]" object.
	/// </summary>
	public class DOTween : MonoBehaviour
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTween runner;

		// Makes a new empty Sequence; it starts on the next frame.
		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			Add(s);
			return s;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
			{
				tweens.Clear(); // a runner that is gone took its world with it
				GameObject host = new GameObject("[DOTween]");
				DontDestroyOnLoad(host);
				runner = host.AddComponent<DOTween>();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		void Update()
		{
			if (this != runner) return;
			float dt = Time.deltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed || t.owner != null) continue;
				if (t.TargetGone)
				{
					t.killed = true;
					tweens.Remove(t);
					continue;
				}
				t.elapsed += dt;
				bool end;
				try
				{
					end = t.Goto(t.elapsed);
				}
				catch (Exception e)
				{
					t.killed = true;
					tweens.Remove(t);
					Debug.LogException(e);
					continue;
				}
				if (!end) continue;
				tweens.Remove(t);
				t.Complete();
			}
		}

		internal static Tweener To(UnityEngine.Object target, float duration, Action<Tweener> init, Action<float> apply)
		{
			Tweener t = new Tweener { target = target, duration = duration, apply = apply };
			t.init = () => init(t);
			return Add(t);
		}
	}

	static class DOTweenEase
	{
		internal static float Evaluate(Ease ease, float t)
		{
			const float c1 = 1.70158f;
			switch (ease)
			{
				case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
				case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
				case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - MathF.Pow(-2f * t + 2f, 4f) / 2f;
				case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
				case Ease.OutBack: return 1f + (c1 + 1f) * MathF.Pow(t - 1f, 3f) + c1 * MathF.Pow(t - 1f, 2f);
				case Ease.InOutBack:
					const float c2 = c1 * 1.525f;
					return t < 0.5f
						? MathF.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2) / 2f
						: (MathF.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
				default: return t;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// DOTween declares SetEase, SetLoops and SetDelay as generic extensions on any Tween,
		/// Sequences included; this stub accepts only a Tweener, so a Sequence cannot take an ease,
		/// loops or a delay here.
		/// </summary>
		public static Tweener SetEase(this Tweener t, Ease ease)
		{
			t.ease = ease;
			return t;
		}

		// loops: number of plays, -1 for endless.
		public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType)
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static Tweener SetDelay(this Tweener t, float delay)
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static float Lerp(float a, float b, float r) { return a + (b - a) * r; }

		static Vector3 Lerp(Vector3 a, Vector3 change, float r) { return new Vector3(a.x + change.x * r, a.y + change.y * r, a.z + change.z * r); }

		static Tweener Vector(Transform target, float duration, Func<Vector3> read, Action<Vector3> write, Vector3 endValue)
		{
			Vector3 from = Vector3.zero, change = Vector3.zero;
			return DOTween.To(target, duration, t =>
			{
				from = read();
				change = new Vector3(endValue.x - from.x, endValue.y - from.y, endValue.z - from.z);
			}, r => write(Lerp(from, change, r)));
		}

		static Tweener Axis(UnityEngine.Object target, float duration, Func<float> read, Action<float> write, float endValue)
		{
			float from = 0f;
			return DOTween.To(target, duration, t => from = read(), r => write(Lerp(from, endValue, r)));
		}

		static float Shortest(float delta)
		{
			delta %= 360f;
			if (delta > 180f) delta -= 360f;
			if (delta < -180f) delta += 360f;
			return delta;
		}

		static Tweener Euler(Transform target, float duration, Func<Vector3> read, Action<Vector3> write, Vector3 endValue, RotateMode mode)
		{
			Vector3 from = Vector3.zero, change = Vector3.zero;
			return DOTween.To(target, duration, t =>
			{
				from = read();
				change = new Vector3(endValue.x - from.x, endValue.y - from.y, endValue.z - from.z);
				if (mode == RotateMode.Fast) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
			}, r => write(Lerp(from, change, r)));
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, duration, () => target.position, v => target.position = v, endValue);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.position.x, v =>
			{
				Vector3 p = target.position;
				target.position = new Vector3(v, p.y, p.z);
			}, endValue);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.localPosition.x, v =>
			{
				Vector3 p = target.localPosition;
				target.localPosition = new Vector3(v, p.y, p.z);
			}, endValue);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.localPosition.y, v =>
			{
				Vector3 p = target.localPosition;
				target.localPosition = new Vector3(p.x, v, p.z);
			}, endValue);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Euler(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue, mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Euler(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, mode);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			Vector2 from = Vector2.zero;
			return DOTween.To(target, duration, t => from = target.anchoredPosition,
				r => target.anchoredPosition = new Vector2(Lerp(from.x, endValue.x, r), Lerp(from.y, endValue.y, r)));
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return Axis(target, duration, () => target.color.a, v =>
			{
				Color c = target.color;
				target.color = new Color(c.r, c.g, c.b, v);
			}, endValue);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			endValue = Math.Clamp(endValue, 0f, 1f);
			return Axis(target, duration, () => target.fillAmount, v => target.fillAmount = v, endValue);
		}
	}
}
