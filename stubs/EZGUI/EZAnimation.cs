// Stand-in for EZ GUI's EZAnimation: moves, rotates, scales or fades an object over time with the easing named. Each
// running animation is an EZAnimation component that the starting call adds to the object; it removes itself when done.
// As EZ GUI's animation manager does, one kept object runs every queued animation each frame, whatever the active state
// of the object it moves.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EZAnimation : MonoBehaviour
{
	public enum EASING_TYPE
	{
		Default, Linear,
		QuadraticIn, QuadraticOut, QuadraticInOut, QuadraticOutIn,
		CubicIn, CubicOut, CubicInOut, CubicOutIn,
		QuarticIn, QuarticOut, QuarticInOut, QuarticOutIn,
		QuinticIn, QuinticOut, QuinticInOut, QuinticOutIn,
		SinusoidalIn, SinusoidalOut, SinusoidalInOut, SinusoidalOutIn,
		ExponentialIn, ExponentialOut, ExponentialInOut, ExponentialOutIn,
		CircularIn, CircularOut, CircularInOut, CircularOutIn,
		BackIn, BackOut, BackInOut, BackOutIn,
		BounceIn, BounceOut, BounceInOut, BounceOutIn,
		ElasticIn, ElasticOut, ElasticInOut, ElasticOutIn,
		Spring
	}

	/// <summary>What an animation changes: world position, local rotation (Euler angles), local scale, or the alpha
	/// (in x) of the sprites and texts on the object and its children.</summary>
	public enum ANIM_TYPE { Translation, Rotation, Scale, Fade }

	public delegate void CompletionDelegate(EZAnimation anim);

	public ANIM_TYPE type;
	public EASING_TYPE easing;
	public float duration, delay;
	/// <summary>When set, the animation runs from the value the object has when it starts.</summary>
	public bool fromCurrent;
	/// <summary>When set, "to" is added to the start value rather than reached.</summary>
	public bool relative;
	public Vector3 from, to;
	public CompletionDelegate onStart, onDone;

	float elapsed;
	bool begun, finished;
	readonly List<tk2dBaseSprite> fadeSprites = new List<tk2dBaseSprite>();
	readonly List<SpriteText> fadeTexts = new List<SpriteText>();
	readonly List<float> fadeFrom = new List<float>();

	public bool Running { get { return !finished; } }

	// ---- starting and stopping ----

	/// <summary>Starts an animation on the object, ending any of the same type already running on it.</summary>
	public static EZAnimation Do(GameObject go, ANIM_TYPE type, Vector3 from, Vector3 to, bool fromCurrent, bool relative, float duration, float delay,
		EASING_TYPE easing, CompletionDelegate onStart, CompletionDelegate onDone)
	{
		if (go == null) return null;
		Stop(go, type);
		EZAnimation a = go.AddComponent<EZAnimation>();
		a.type = type; a.from = from; a.to = to; a.fromCurrent = fromCurrent; a.relative = relative;
		a.duration = duration; a.delay = delay; a.easing = easing; a.onStart = onStart; a.onDone = onDone;
		queued.Add(a);
		if (manager == null) {
			GameObject kept = new GameObject("EZAnimationManager");
			DontDestroyOnLoad(kept);
			manager = kept.AddComponent<Manager>();
		}
		return a;
	}

	static readonly List<EZAnimation> queued = new List<EZAnimation>();
	static Manager manager;

	class Manager : MonoBehaviour
	{
		void Update()
		{
			queued.RemoveAll(a => a == null || a.finished);
			foreach (EZAnimation a in queued.ToArray()) a.Tick();
		}
	}

	public static EZAnimation MoveTo(GameObject go, Vector3 position, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Translation, Vector3.zero, position, true, false, duration, delay, easing, onStart, onDone); }
	public static EZAnimation MoveBy(GameObject go, Vector3 offset, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Translation, Vector3.zero, offset, true, true, duration, delay, easing, onStart, onDone); }
	public static EZAnimation MoveFromTo(GameObject go, Vector3 start, Vector3 end, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Translation, start, end, false, false, duration, delay, easing, onStart, onDone); }
	public static EZAnimation RotateTo(GameObject go, Vector3 euler, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Rotation, Vector3.zero, euler, true, false, duration, delay, easing, onStart, onDone); }
	public static EZAnimation RotateBy(GameObject go, Vector3 euler, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Rotation, Vector3.zero, euler, true, true, duration, delay, easing, onStart, onDone); }
	public static EZAnimation RotateFromTo(GameObject go, Vector3 start, Vector3 end, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Rotation, start, end, false, false, duration, delay, easing, onStart, onDone); }
	public static EZAnimation ScaleTo(GameObject go, Vector3 scale, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Scale, Vector3.zero, scale, true, false, duration, delay, easing, onStart, onDone); }
	public static EZAnimation ScaleFromTo(GameObject go, Vector3 start, Vector3 end, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Scale, start, end, false, false, duration, delay, easing, onStart, onDone); }
	/// <summary>Fades the alpha of every tk2d sprite and SpriteText on the object and its children to the value given.</summary>
	public static EZAnimation FadeTo(GameObject go, float alpha, float duration, float delay = 0f, EASING_TYPE easing = EASING_TYPE.Linear, CompletionDelegate onStart = null, CompletionDelegate onDone = null)
	{ return Do(go, ANIM_TYPE.Fade, Vector3.zero, new Vector3(alpha, 0, 0), true, false, duration, delay, easing, onStart, onDone); }

	/// <summary>Ends every animation running on the object where it stands (no completion call).</summary>
	public static void Stop(GameObject go)
	{
		if (go == null) return;
		foreach (EZAnimation a in go.GetComponents<EZAnimation>()) a.Stop();
	}
	public static void Stop(GameObject go, ANIM_TYPE type)
	{
		if (go == null) return;
		foreach (EZAnimation a in go.GetComponents<EZAnimation>()) if (a.type == type) a.Stop();
	}
	public static bool IsAnimating(GameObject go)
	{
		if (go == null) return false;
		foreach (EZAnimation a in go.GetComponents<EZAnimation>()) if (a.Running) return true;
		return false;
	}

	/// <summary>Ends this animation where it stands (no completion call).</summary>
	public void Stop()
	{
		if (finished) return;
		finished = true;
		Destroy(this);
	}

	// ---- running ----

	void Tick()
	{
		if (finished) return;
		if (delay > 0f) {
			delay -= Time.deltaTime;
			if (delay > 0f) return;
		}
		if (!begun) Begin();
		if (finished) return;
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		Apply(Ease(easing, t));
		if (t < 1f) return;
		finished = true;
		Destroy(this);
		if (onDone != null) onDone(this);
	}

	void Begin()
	{
		begun = true;
		if (type == ANIM_TYPE.Fade) {
			foreach (tk2dBaseSprite s in GetComponentsInChildren<tk2dBaseSprite>()) { fadeSprites.Add(s); fadeFrom.Add(fromCurrent ? s.color.a : from.x); }
			foreach (SpriteText s in GetComponentsInChildren<SpriteText>()) { fadeTexts.Add(s); fadeFrom.Add(fromCurrent ? s.color.a : from.x); }
		} else if (fromCurrent) from = Current();
		if (relative) to = from + to;
		if (onStart != null) onStart(this);
	}

	Vector3 Current()
	{
		switch (type) {
			case ANIM_TYPE.Translation: return transform.position;
			case ANIM_TYPE.Rotation: return transform.localEulerAngles;
			default: return transform.localScale;
		}
	}

	void Apply(float k)
	{
		switch (type) {
			case ANIM_TYPE.Translation: transform.position = from + (to - from) * k; break;
			case ANIM_TYPE.Rotation: transform.localRotation = Quaternion.Euler(from + (to - from) * k); break;
			case ANIM_TYPE.Scale: transform.localScale = from + (to - from) * k; break;
			case ANIM_TYPE.Fade:
				int i = 0;
				foreach (tk2dBaseSprite s in fadeSprites) { float a0 = fadeFrom[i++]; if (s != null) { Color c = s.color; c.a = a0 + (to.x - a0) * k; s.color = c; } }
				foreach (SpriteText s in fadeTexts) { float a0 = fadeFrom[i++]; if (s != null) { Color c = s.color; c.a = a0 + (to.x - a0) * k; s.color = c; } }
				break;
		}
	}

	// ---- easing ----

	/// <summary>The part of the way covered at time t (0..1) of the animation: 0 at the start, 1 at the end, and
	/// between (or, for Back, Elastic and Spring, beyond) on the way.</summary>
	public static float Ease(EASING_TYPE easing, float t)
	{
		if (t <= 0f) return 0f;
		if (t >= 1f) return 1f;
		if (easing == EASING_TYPE.Default || easing == EASING_TYPE.Linear) return t;
		if (easing == EASING_TYPE.Spring) return 1f - (float)(Math.Cos(4.5 * Math.PI * t) * Math.Exp(-6.0 * t));
		int family = ((int)easing - (int)EASING_TYPE.QuadraticIn) / 4, shape = ((int)easing - (int)EASING_TYPE.QuadraticIn) % 4;
		Func<float, float> easeIn = x => In(family, x);
		Func<float, float> easeOut = x => 1f - easeIn(1f - x);
		switch (shape) {
			case 0: return easeIn(t);
			case 1: return easeOut(t);
			case 2: return t < 0.5f ? easeIn(t * 2f) / 2f : 0.5f + easeOut(t * 2f - 1f) / 2f;
			default: return t < 0.5f ? easeOut(t * 2f) / 2f : 0.5f + easeIn(t * 2f - 1f) / 2f;
		}
	}

	// The "in" curve of each family, in the enum's order: slow at the start, reaching 1 at x = 1.
	static float In(int family, float x)
	{
		switch (family) {
			case 0: return x * x;
			case 1: return x * x * x;
			case 2: return x * x * x * x;
			case 3: return x * x * x * x * x;
			case 4: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
			case 5: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
			case 6: return 1f - Mathf.Sqrt(1f - x * x);
			case 7: return x * x * (2.70158f * x - 1.70158f);
			case 8: return 1f - BounceOut(1f - x);
			default: return x <= 0f || x >= 1f ? x : -(float)(Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1.075) * 2 * Math.PI / 0.3));
		}
	}

	static float BounceOut(float x)
	{
		if (x < 1f / 2.75f) return 7.5625f * x * x;
		if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
		if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
		x -= 2.625f / 2.75f;
		return 7.5625f * x * x + 0.984375f;
	}
}
