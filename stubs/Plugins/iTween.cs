// Replacement for the tween plug-in: a small working tween component with the calls the game makes
// (Hash, MoveTo, MoveBy, RotateTo, ScaleTo, FadeTo). Each call adds one iTween component to the
// target, which eases the value over "time" (1 s when none is given) after "delay", then removes
// itself and sends "oncomplete" to "oncompletetarget" (or the tweened object).
// Ease types: linear, easeIn/Out/InOutSine, easeIn/Out/InOutQuad, easeIn/Out/InOutExpo; an empty or
// unknown name eases as easeOutExpo. "ignoretimescale" runs on unscaled time (also while
// Time.timeScale is 0). "islocal" works on local position/rotation. MoveBy offsets in world space.
// A tween that starts cancels a running tween of the same kind on the same object.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each tween is one component: it takes its start values in Begin, blends toward the goal by the
/// eased share of elapsed time in each Update, and at the end destroys itself before the callback.
/// Unlike the library, it ignores "speed", "looptype", "onstart", "onupdate" and
/// "oncompleteparams", and FadeTo reads "alpha" but not "amount".
/// </summary>
public class iTween : MonoBehaviour
{
	enum Kind { Move, MoveBy, Rotate, Scale, Fade }

	Kind kind;
	Hashtable args;
	float time = 1f, delay, elapsed;
	bool started, stopped, isLocal, realtime;
	Func<float, float> ease;
	Vector3 from, to;
	Renderer[] renderers;
	float[] fromAlpha;
	float toAlpha;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i].ToString()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade); }

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) h[e.Key.ToString()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = h;
		t.time = Num(h, "time", 1f);
		t.delay = Num(h, "delay", 0f);
		t.isLocal = h["islocal"] is bool l && l;
		t.realtime = h["ignoretimescale"] is bool r && r;
		t.ease = Ease(h["easetype"] as string);
		if (t.delay <= 0f) t.Begin();
	}

	static float Num(Hashtable h, string key, float fallback)
	{
		object v = h[key];
		return v == null ? fallback : Convert.ToSingle(v);
	}

	static Vector3 Override(Vector3 v, Hashtable h)
	{
		return new Vector3(Num(h, "x", v.x), Num(h, "y", v.y), Num(h, "z", v.z));
	}

	void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.started && !other.stopped && other.kind == kind)
			{
				other.stopped = true;
				Destroy(other);
			}
		Transform t = transform;
		switch (kind)
		{
			case Kind.Move:
				from = isLocal ? t.localPosition : t.position;
				to = from;
				object p = args["position"];
				if (p is Vector3 v) to = v;
				else if (p is Transform pt) to = isLocal ? pt.localPosition : pt.position;
				to = Override(to, args);
				break;
			case Kind.MoveBy:
				// The library's MoveBy defaults to the object's local axes, but this one always
				// offsets in world space.
				from = t.position;
				to = from + new Vector3(Num(args, "x", 0f), Num(args, "y", 0f), Num(args, "z", 0f));
				break;
			case Kind.Rotate:
				from = isLocal ? t.localEulerAngles : t.eulerAngles;
				to = Override(from, args);
				// shortest way round for every axis
				to = new Vector3(from.x + Delta(from.x, to.x), from.y + Delta(from.y, to.y), from.z + Delta(from.z, to.z));
				break;
			case Kind.Scale:
				from = t.localScale;
				to = args["scale"] is Vector3 s ? s : from;
				to = Override(to, args);
				break;
			case Kind.Fade:
				renderers = GetComponentsInChildren<Renderer>();
				fromAlpha = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
					fromAlpha[i] = renderers[i].material.color.a;
				toAlpha = Num(args, "alpha", 0f);
				break;
		}
	}

	static float Delta(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	void Update()
	{
		if (stopped) return;
		float dt = realtime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0f) return;
			Begin();
			dt = -delay;
		}
		elapsed += dt;
		float f = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
		Apply(f >= 1f ? 1f : ease(f));
		if (f >= 1f) Finish();
	}

	void Apply(float k)
	{
		Transform t = transform;
		Vector3 v = from + (to - from) * k;
		switch (kind)
		{
			case Kind.Move:
				if (isLocal) t.localPosition = v; else t.position = v;
				break;
			case Kind.MoveBy:
				t.position = v;
				break;
			case Kind.Rotate:
				if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v;
				break;
			case Kind.Scale:
				t.localScale = v;
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null) continue;
					Color c = renderers[i].material.color;
					c.a = fromAlpha[i] + (toAlpha - fromAlpha[i]) * k;
					renderers[i].material.color = c;
				}
				break;
		}
	}

	void Finish()
	{
		stopped = true;
		Destroy(this);
		string method = args["oncomplete"] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		if (receiver == null) receiver = gameObject;
		receiver.SendMessage(method);
	}

	static Func<float, float> Ease(string name)
	{
		const float HalfPi = (float)(Math.PI / 2);
		switch ((name ?? "").ToLowerInvariant())
		{
			case "linear": return t => t;
			case "easeinsine": return t => 1f - MathF.Cos(t * HalfPi);
			case "easeoutsine": return t => MathF.Sin(t * HalfPi);
			case "easeinoutsine": return t => (1f - MathF.Cos(t * MathF.PI)) / 2f;
			case "easeinquad": return t => t * t;
			case "easeoutquad": return t => 1f - (1f - t) * (1f - t);
			case "easeinoutquad": return t => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case "easeinexpo": return t => t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
			case "easeinoutexpo":
				return t => t <= 0f ? 0f : t >= 1f ? 1f
					: t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
			// Ease names the library has beyond those listed, such as spring or bounce, also fall
			// here.
			default: return t => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t); // easeOutExpo
		}
	}
}
