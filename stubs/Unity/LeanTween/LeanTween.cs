// Stand-in for LeanTween (DentedPixel): a small working tween engine run by the frame loop on a hidden "~LeanTween" object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only some of LeanTween's ease types, in another order, so their int values are not the
/// library's.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInSine, easeOutSine, easeInOutSine,
	easeInQuad, easeOutQuad,
	easeInCubic, easeOutCubic, easeInOutCubic,
	easeInQuart, easeInQuint,
	easeInExpo, easeOutExpo,
	easeOutBack, easeOutBounce
}

public class LTDescr
{
	internal GameObject gameObject;
	internal bool bound;
	internal bool removed, paused, initialized;
	internal float time, passed;
	internal float direction = 1f;
	internal bool pingPong;
	internal int loopCount;                 // ping-pong: halves left (-1 = forever)
	internal LeanTweenType easeType = LeanTweenType.linear;
	internal Action onComplete;
	internal Action init;                   // reads the start value when the tween starts
	internal Action<float> apply;           // applies an eased ratio

	public LTDescr setEase(LeanTweenType easeType) { this.easeType = easeType; return this; }

	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

	public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }

	public LTDescr setLoopPingPong(int loops)
	{
		pingPong = true;
		loopCount = loops == -1 ? -1 : loops * 2;
		return this;
	}

	// Advances by dt; true when the tween has finished.
	internal bool Step(float dt)
	{
		if (paused) return false;
		if (!initialized)
		{
			initialized = true;
			if (init != null) init();
		}
		passed += dt * direction;
		bool ended = direction > 0f ? passed >= time : passed <= 0f;
		float ratio = time <= 0f ? (direction > 0f ? 1f : 0f) : Math.Clamp(passed / time, 0f, 1f);
		if (apply != null) apply(LeanTweenEase.Evaluate(easeType, ratio));
		if (!ended) return false;
		if (!pingPong || loopCount == 1) return true;
		if (loopCount > 1) loopCount--;
		direction = -direction;
		passed = direction > 0f ? 0f : time;
		return false;
	}
}

public class LTSeq
{
	float totalDelay;

	public LTSeq append(float delay)
	{
		totalDelay += delay;
		return this;
	}

	public LTSeq append(Action callback)
	{
		LeanTween.delayedCall(totalDelay, callback);
		return this;
	}
}

static class LeanTweenEase
{
	internal static float Evaluate(LeanTweenType type, float t)
	{
		const float c1 = 1.70158f;
		switch (type)
		{
			case LeanTweenType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
			case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
			case LeanTweenType.easeInOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - MathF.Pow(1f - t, 3f);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(-2f * t + 2f, 3f) / 2f;
			case LeanTweenType.easeInQuart: return t * t * t * t;
			case LeanTweenType.easeInQuint: return t * t * t * t * t;
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
			case LeanTweenType.easeOutBack: return 1f + (c1 + 1f) * MathF.Pow(t - 1f, 3f) + c1 * MathF.Pow(t - 1f, 2f);
			case LeanTweenType.easeOutBounce:
				const float n1 = 7.5625f, d1 = 2.75f;
				if (t < 1f / d1) return n1 * t * t;
				if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
				if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
				t -= 2.625f / d1;
				return n1 * t * t + 0.984375f;
			default: return t;
		}
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween runner;

	// The frame loop: advances every tween by the game's delta time.
	void Update()
	{
		if (this != runner) return;
		float dt = Time.deltaTime;
		foreach (LTDescr d in tweens.ToArray())
		{
			if (d.removed) continue;
			if (d.bound && d.gameObject == null)
			{
				Remove(d);
				continue;
			}
			bool done;
			// A tween that throws is dropped and the error logged; LeanTween's own update loop has
			// no such guard.
			try
			{
				done = d.Step(dt);
			}
			catch (Exception e)
			{
				Remove(d);
				Debug.LogException(e);
				continue;
			}
			if (!done) continue;
			Remove(d);
			if (d.onComplete == null) continue;
			try
			{
				d.onComplete();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	static void Remove(LTDescr d)
	{
		d.removed = true;
		tweens.Remove(d);
	}

	static LTDescr Push(GameObject go, bool bind, float time, Action init, Action<float> apply)
	{
		if (runner == null)
		{
			tweens.Clear(); // a runner that is gone took its world with it
			GameObject host = new GameObject("~LeanTween");
			DontDestroyOnLoad(host);
			runner = host.AddComponent<LeanTween>();
		}
		LTDescr d = new LTDescr { gameObject = go, bound = bind, time = time };
		if (bind && go == null)
			Debug.LogError("LeanTween: tween on a missing GameObject; it only completes");
		else
		{
			d.init = init;
			d.apply = apply;
		}
		tweens.Add(d);
		return d;
	}

	static float Lerp(float a, float b, float r) { return a + (b - a) * r; }

	static Vector3 Lerp(Vector3 a, Vector3 b, float r) { return new Vector3(Lerp(a.x, b.x, r), Lerp(a.y, b.y, r), Lerp(a.z, b.z, r)); }

	static LTDescr TweenVector(GameObject go, float time, Func<Vector3> read, Action<Vector3> write, Vector3 to)
	{
		Vector3 from = Vector3.zero;
		return Push(go, true, time, () => from = read(), r => write(Lerp(from, to, r)));
	}

	static LTDescr TweenFloat(GameObject go, float time, Func<float> read, Action<float> write, float to)
	{
		float from = 0f;
		return Push(go, true, time, () => from = read(), r => write(Lerp(from, to, r)));
	}

	// One axis (0 = x, 1 = y) of a position that read gives and write sets.
	static LTDescr TweenAxis(GameObject go, float time, Func<Vector3> read, Action<Vector3> write, int axis, float to)
	{
		return TweenFloat(go, time, () => read()[axis], v =>
		{
			Vector3 p = read();
			p[axis] = v;
			write(p);
		}, to);
	}

	// Shortest way round, as LeanTween turns angles.
	static float ClosestRot(float from, float to)
	{
		float minusWhole = 0f - (360f - to);
		float plusWhole = 360f + to;
		float toDiffAbs = Math.Abs(to - from);
		float minusDiff = Math.Abs(minusWhole - from);
		float plusDiff = Math.Abs(plusWhole - from);
		if (toDiffAbs < minusDiff && toDiffAbs < plusDiff) return to;
		return minusDiff < plusDiff ? minusWhole : plusWhole;
	}

	static LTDescr TweenEuler(GameObject go, float time, Func<Vector3> read, Action<Vector3> write, Vector3 to)
	{
		Vector3 from = Vector3.zero, end = to;
		return Push(go, true, time, () =>
		{
			from = read();
			end = new Vector3(ClosestRot(from.x, to.x), ClosestRot(from.y, to.y), ClosestRot(from.z, to.z));
		}, r => write(Lerp(from, end, r)));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return TweenVector(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, to);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		return TweenAxis(gameObject, time, () => gameObject.transform.position, p => gameObject.transform.position = p, 0, to);
	}

	public static LTDescr moveX(RectTransform rectTrans, float to, float time)
	{
		return TweenFloat(rectTrans == null ? null : rectTrans.gameObject, time, () => rectTrans.anchoredPosition.x, v =>
		{
			rectTrans.anchoredPosition = new Vector2(v, rectTrans.anchoredPosition.y);
		}, to);
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		return TweenAxis(gameObject, time, () => gameObject.transform.position, p => gameObject.transform.position = p, 1, to);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		return TweenVector(gameObject, time, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v, to);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		return TweenAxis(gameObject, time, () => gameObject.transform.localPosition, p => gameObject.transform.localPosition = p, 0, to);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		return TweenAxis(gameObject, time, () => gameObject.transform.localPosition, p => gameObject.transform.localPosition = p, 1, to);
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		return TweenEuler(gameObject, time, () => gameObject.transform.eulerAngles, v => gameObject.transform.eulerAngles = v, to);
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		return TweenEuler(gameObject, time, () => gameObject.transform.localEulerAngles, v => gameObject.transform.localEulerAngles = v, to);
	}

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		float from = 0f, end = to;
		return Push(gameObject, true, time, () =>
		{
			from = gameObject.transform.eulerAngles.z;
			end = ClosestRot(from, to);
		}, r =>
		{
			Vector3 e = gameObject.transform.eulerAngles;
			gameObject.transform.eulerAngles = new Vector3(e.x, e.y, Lerp(from, end, r));
		});
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return TweenVector(gameObject, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, to);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return TweenVector(rectTrans == null ? null : rectTrans.gameObject, time, () => rectTrans.localScale, v => rectTrans.localScale = v, to);
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		return TweenFloat(gameObject, time, () => gameObject.transform.localScale.y, v =>
		{
			Vector3 s = gameObject.transform.localScale;
			gameObject.transform.localScale = new Vector3(s.x, v, s.z);
		}, to);
	}

	// Fades a CanvasGroup on the object if it has one, else the sprites and images (not texts) of the object and its children.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		// LeanTween itself fades a CanvasGroup only through alphaCanvas, not through alpha.
		return TweenFloat(gameObject, time, () => ReadAlpha(gameObject.transform), v => WriteAlpha(gameObject.transform, v), to);
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return TweenFloat(rectTrans == null ? null : rectTrans.gameObject, time, () => ReadAlpha(rectTrans), v => WriteAlpha(rectTrans, v), to);
	}

	// Fades the Text of the object and of its children.
	public static LTDescr textAlpha(RectTransform rectTrans, float to, float time)
	{
		return TweenFloat(rectTrans == null ? null : rectTrans.gameObject, time, () =>
		{
			Text text = Find<Text>(rectTrans);
			return text != null ? text.color.a : 1f;
		}, v => ForTexts(rectTrans, t => t.color = new Color(t.color.r, t.color.g, t.color.b, v)), to);
	}

	// Colours the Text of the object and of its children.
	public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
	{
		Color from = Color.white;
		return Push(rectTrans == null ? null : rectTrans.gameObject, true, time, () =>
		{
			Text text = Find<Text>(rectTrans);
			from = text != null ? text.color : Color.white;
		}, r => ForTexts(rectTrans, t => t.color = new Color(Lerp(from.r, to.r, r), Lerp(from.g, to.g, r), Lerp(from.b, to.b, r), Lerp(from.a, to.a, r))));
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Push(gameObject, true, time, null, r => callOnUpdate(Lerp(from, to, r)));
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Push(null, false, delayTime, null, null).setOnComplete(callback);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Push(gameObject, true, delayTime, null, null).setOnComplete(callback);
	}

	public static LTSeq sequence()
	{
		return new LTSeq();
	}

	public static void cancel(GameObject gameObject)
	{
		if ((object)gameObject == null) return;
		foreach (LTDescr d in tweens.ToArray())
			if ((object)d.gameObject == (object)gameObject) Remove(d);
	}

	public static bool isTweening(GameObject gameObject)
	{
		// A null object gives false here; LeanTween's isTweening(null) tells whether any tween is
		// running.
		if ((object)gameObject == null) return false;
		foreach (LTDescr d in tweens)
			if ((object)d.gameObject == (object)gameObject) return true;
		return false;
	}

	public static void resume(GameObject gameObject)
	{
		foreach (LTDescr d in tweens)
			if ((object)d.gameObject == (object)gameObject) d.paused = false;
	}

	public static void pauseAll()
	{
		foreach (LTDescr d in tweens) d.paused = true;
	}

	public static void resumeAll()
	{
		foreach (LTDescr d in tweens) d.paused = false;
	}

	// Only components the object really has (GetComponent would give a scene placeholder a new blank one).
	static T Find<T>(Transform t) where T : Component
	{
		T[] found = t.GetComponents<T>();
		return found.Length > 0 ? found[0] : null;
	}

	static float ReadAlpha(Transform t)
	{
		CanvasGroup group = Find<CanvasGroup>(t);
		if (group != null) return group.alpha;
		SpriteRenderer sprite = Find<SpriteRenderer>(t);
		if (sprite != null) return sprite.color.a;
		Graphic graphic = Find<Graphic>(t);
		if (graphic != null) return graphic.color.a;
		return 1f;
	}

	static void WriteAlpha(Transform t, float a)
	{
		CanvasGroup group = Find<CanvasGroup>(t);
		if (group != null)
		{
			group.alpha = a;
			return;
		}
		WriteAlphaRecursive(t, a);
	}

	static void WriteAlphaRecursive(Transform t, float a)
	{
		SpriteRenderer sprite = Find<SpriteRenderer>(t);
		if (sprite != null) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a);
		Graphic graphic = Find<Graphic>(t);
		if (graphic != null && !(graphic is Text)) graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, a);
		for (int i = 0; i < t.childCount; i++) WriteAlphaRecursive(t.GetChild(i), a);
	}

	static void ForTexts(Transform t, Action<Text> action)
	{
		Text text = Find<Text>(t);
		if (text != null) action(text);
		for (int i = 0; i < t.childCount; i++) ForTexts(t.GetChild(i), action);
	}
}
