// Replacement for DOTween, outside code that can't be had here: a small working tween engine with only the members
// that the game's scripts call. It runs on the engine's frames, from a MonoBehaviour on a hidden GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

public enum Ease { Linear, InBack, OutBack, OutBounce, OutElastic, InElastic }

public delegate void TweenCallback();

public class Tween {
	internal Transform target;
	internal float duration, delay, elapsed;
	internal int loops = 1;
	internal Ease ease;
	internal TweenCallback onComplete;
	internal Action begin;
	internal Action<float> apply;
	internal bool started, done;

	// Moves the tween to t seconds after it was started; it reads its start value once its delay is over.
	internal virtual void goTo(float t) {
		if (done || t < delay) return;
		if (!started) { started = true; begin(); }
		var x = duration <= 0 ? loops : Math.Min(loops, (t - delay) / duration);
		apply(x >= loops ? 1 : evaluate(x % 1));
		if (x < loops) return;
		done = true;
		onComplete?.Invoke();
	}

	float evaluate(float p) {
		const float s = 1.70158f;
		const double c = 2 * Math.PI / 3;
		switch (ease) {
			case Ease.InBack: return p * p * ((s + 1) * p - s);
			case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
			case Ease.OutBounce: return bounce(p);
			case Ease.OutElastic: return p == 0 ? 0 : (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * c) + 1);
			case Ease.InElastic: return p == 0 ? 0 : (float)(-Math.Pow(2, 10 * p - 10) * Math.Sin((p * 10 - 10.75) * c));
			default: return p;
		}
	}

	static float bounce(float p) {
		const float n = 7.5625f, d = 2.75f;
		if (p < 1 / d) return n * p * p;
		if (p < 2 / d) return n * (p -= 1.5f / d) * p + 0.75f;
		if (p < 2.5f / d) return n * (p -= 2.25f / d) * p + 0.9375f;
		return n * (p -= 2.625f / d) * p + 0.984375f;
	}
}

public class Sequence : Tween {
	readonly List<(float at, Tween tween)> parts = new List<(float at, Tween tween)>();

	public Sequence Insert(float atPosition, Tween t) {
		DOTween.tweens.Remove(t);
		parts.Add((atPosition, t));
		return this;
	}

	// Starts with the tween added before it.
	public Sequence Join(Tween t) { return Insert(parts.Count == 0 ? 0 : parts[parts.Count - 1].at, t); }

	internal override void goTo(float t) {
		if (done) return;
		foreach (var part in parts) part.tween.goTo(t - part.at);
		if (!parts.TrueForAll(part => part.tween.done)) return;
		done = true;
		onComplete?.Invoke();
	}
}

public static class DOTween {
	internal static List<Tween> tweens = new List<Tween>();
	static GameObject host;

	public static global::DG.Tweening.Sequence Sequence() { return add(new Sequence()); }

	internal static T add<T>(T t) where T : Tween {
		if (host == null) {
			host = new GameObject("[DOTween]");
			host.AddComponent<DOTweenComponent>();
		}
		tweens.Add(t);
		return t;
	}

	internal static void update() {
		foreach (var t in tweens.ToArray()) {
			t.elapsed += Time.deltaTime;
			t.goTo(t.elapsed);
		}
		tweens.RemoveAll(t => t.done);
	}
}

class DOTweenComponent : MonoBehaviour {
	void Update() { DOTween.update(); }
}

public static class TweenSettingsExtensions {
	public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
	public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
	public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
	public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
}

public static class ShortcutExtensions {
	// A tween of a vector that changes only the axes it names (x = 1, y = 2, z = 4).
	static Tween to(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, int axes = 7) {
		var start = new Vector3();
		var t = new Tween { target = target, duration = duration };
		t.begin = () => start = get();
		t.apply = p => {
			var v = get();
			if ((axes & 1) != 0) v.x = lerp(start.x, end.x, p);
			if ((axes & 2) != 0) v.y = lerp(start.y, end.y, p);
			if ((axes & 4) != 0) v.z = lerp(start.z, end.z, p);
			set(v);
		};
		return DOTween.add(t);
	}

	static float lerp(float a, float b, float p) { return p == 1 ? b : a + (b - a) * p; }

	public static Tween DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
		return to(t, duration, () => t.position, v => t.position = v, endValue);
	}

	public static Tween DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) {
		return to(t, duration, () => t.position, v => t.position = v, new Vector3(0, endValue, 0), 2);
	}

	public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
		return to(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);
	}

	public static Tween DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) {
		return to(t, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(endValue, 0, 0), 1);
	}

	public static Tween DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) {
		return to(t, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(0, endValue, 0), 2);
	}

	public static Tween DOScale(this Transform t, Vector3 endValue, float duration) {
		return to(t, duration, () => t.localScale, v => t.localScale = v, endValue);
	}

	public static Tween DOScale(this Transform t, float endValue, float duration) {
		return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
	}

	public static Tween DOScaleX(this Transform t, float endValue, float duration) {
		return to(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(endValue, 0, 0), 1);
	}

	public static Tween DOScaleY(this Transform t, float endValue, float duration) {
		return to(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(0, endValue, 0), 2);
	}

	// Shakes the position in random directions, less and less with fadeOut, and ends where it began.
	public static Tween DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) {
		var start = new Vector3();
		var random = new System.Random();
		var angle = 0.0;
		var tween = new Tween { target = t, duration = duration };
		tween.begin = () => start = t.position;
		tween.apply = p => {
			angle += Math.PI + (random.NextDouble() - 0.5) * randomness * Math.PI / 90;
			var r = p <= 0 || p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
			t.position = start + new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, 0);
		};
		return DOTween.add(tween);
	}

	// Punches the anchored position towards punch and back, vibrato times, and ends where it began.
	public static Tween DOPunchAnchorPos(this RectTransform t, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) {
		var start = new Vector2();
		var tween = new Tween { target = t, duration = duration };
		tween.begin = () => start = t.anchoredPosition;
		tween.apply = p => {
			var swing = (float)Math.Sin(p * Math.PI * vibrato);
			var f = (1 - p) * (swing < 0 ? swing * elasticity : swing);
			t.anchoredPosition = new Vector2(start.x + punch.x * f, start.y + punch.y * f);
		};
		return DOTween.add(tween);
	}

	// Puts the target's tweens back at their start and ends them.
	public static int DORewind(this Transform t, bool includeDelay = true) {
		var rewound = 0;
		foreach (var tween in DOTween.tweens) {
			if (tween.target != t) continue;
			if (tween.started) tween.apply(0);
			tween.done = true;
			rewound++;
		}
		return rewound;
	}
}
}
