// Stand-in for the iTween library: MoveTo and FadeTo tweens run by an iTween component on the target that updates each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	// easeOutExpo is the ease of a tween given no "easetype" (FadeTo's).
	public enum EaseType
	{
		easeInCubic,
		easeOutExpo,
	}

	public enum LoopType
	{
		none,
	}

	// The running tweens, so that a new tween can replace one of the same kind on the same object.
	static List<iTween> running = new List<iTween>();

	// One faded value: a Text colour, a CanvasGroup alpha or a Renderer material colour.
	class Fader
	{
		public float from;
		public Action<float> apply;
	}

	string kind;
	float duration = 1f;
	float delay;
	EaseType easeType = EaseType.easeOutExpo;
	bool isLocal;
	bool ignoreTimeScale;
	Vector3 toPosition;
	float toAlpha;
	string onComplete;
	GameObject onCompleteTarget;

	bool started;
	bool stopped;
	float lastRealTime;
	float waited;
	float elapsed;
	Vector3 fromPosition;
	List<Fader> faders;

	// Pairs of key and value into a Hashtable (the tweens read the keys without regard to case).
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash needs an even number of arguments");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// Moves the object to "position" over "time" seconds (default 1) after "delay", in local space with "islocal",
	// eased by "easetype", on real time with "ignoretimescale"; when done, sends the message "oncomplete" to
	// "oncompletetarget", by default the moved object. "looptype" none is the only kind.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	// Fades the alpha of the object and of its children (UI Text colours, CanvasGroups, renderer materials) to alpha over time seconds.
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		Launch(target, "fade", Hash("alpha", alpha, "time", time));
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;

		// A new tween of a kind replaces the one already running on the object.
		foreach (iTween old in running.ToArray())
		{
			if (old == null || old.stopped || old.kind != kind || old.gameObject != target) continue;
			old.Stop();
		}

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		if (a.Contains("time")) tween.duration = Convert.ToSingle(a["time"]);
		if (a.Contains("delay")) tween.delay = Convert.ToSingle(a["delay"]);
		if (a.Contains("easetype"))
		{
			object ease = a["easetype"];
			tween.easeType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
		}
		if (a.Contains("islocal")) tween.isLocal = (bool)a["islocal"];
		if (a.Contains("ignoretimescale")) tween.ignoreTimeScale = (bool)a["ignoretimescale"];
		if (a.Contains("position")) tween.toPosition = (Vector3)a["position"];
		if (a.Contains("alpha")) tween.toAlpha = Convert.ToSingle(a["alpha"]);
		if (a.Contains("oncomplete")) tween.onComplete = a["oncomplete"] as string;
		tween.onCompleteTarget = a.Contains("oncompletetarget") ? a["oncompletetarget"] as GameObject : target;
		tween.lastRealTime = Time.realtimeSinceStartup;
		running.Add(tween);
	}

	void Stop()
	{
		stopped = true;
		running.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		running.Remove(this);
	}

	void Update()
	{
		if (stopped) return;
		float now = Time.realtimeSinceStartup;
		float dt = ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;

		if (waited < delay)
		{
			waited += dt;
			if (waited < delay) return;
			dt = waited - delay;
		}
		if (!started)
		{
			started = true;
			Begin();
		}
		elapsed += dt;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		Apply(t >= 1f ? 1f : Ease(t));
		if (t >= 1f) Complete();
	}

	// The start values are taken when the tween starts, after its delay.
	void Begin()
	{
		if (kind == "move")
		{
			fromPosition = isLocal ? transform.localPosition : transform.position;
			return;
		}
		faders = new List<Fader>();
		CollectFaders(transform);
	}

	void CollectFaders(Transform t)
	{
		Text text = t.GetComponent<Text>();
		if (text != null)
		{
			faders.Add(new Fader { from = text.color.a, apply = a => { Color c = text.color; c.a = a; text.color = c; } });
		}
		CanvasGroup group = t.GetComponent<CanvasGroup>();
		if (group != null)
		{
			faders.Add(new Fader { from = group.alpha, apply = a => group.alpha = a });
		}
		Renderer rend = t.GetComponent<Renderer>();
		if (rend != null && rend.material != null)
		{
			Material mat = rend.material;
			faders.Add(new Fader { from = mat.color.a, apply = a => { Color c = mat.color; c.a = a; mat.color = c; } });
		}
		foreach (Transform child in t)
		{
			CollectFaders(child);
		}
	}

	// p is the eased fraction: 0 at the start values, 1 at the end values.
	void Apply(float p)
	{
		if (kind == "move")
		{
			Vector3 pos = fromPosition + (toPosition - fromPosition) * p;
			if (isLocal) transform.localPosition = pos;
			else transform.position = pos;
			return;
		}
		foreach (Fader f in faders)
		{
			f.apply(f.from + (toAlpha - f.from) * p);
		}
	}

	float Ease(float t)
	{
		switch (easeType)
		{
		case EaseType.easeInCubic:
			return t * t * t;
		default:
			return 1f - (float)Math.Pow(2.0, -10.0 * t);
		}
	}

	void Complete()
	{
		stopped = true;
		running.Remove(this);
		if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
		{
			onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}
}
