// Stand-in for iTween: tweens of position, rotation, scale and values, run by an iTween component on the
// target, on the engine's (simulated, scaled) clock, calling onupdate/oncomplete by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInExpo, easeOutExpo, easeOutCirc, easeInOutCirc, easeInOutQuint, easeInBack, easeOutBack, easeInOutBack, easeOutBounce }
	public enum LoopType { none, pingPong }

	enum Kind { Move, MoveBy, Rotate, Scale, Value, Shake }

	Kind kind;
	Hashtable args;
	string tweenName;
	float duration, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	bool running, forward = true, done;
	Vector3 from, to;
	Vector3[] path;
	float valueFrom, valueTo;
	Vector3 shakeOrigin, shakeAmount;
	Vector3 movedSoFar;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 original = target.transform.localScale;
		target.transform.localScale = (Vector3)args["scale"];
		Hashtable copy = (Hashtable)args.Clone();
		copy["scale"] = original;
		Launch(target, copy, Kind.Scale);
	}
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Finish(false);
	}
	public static void StopByName(string name)
	{
		foreach (GameObject go in new List<GameObject>(Host.Objects))
			foreach (iTween t in go.GetComponents<iTween>())
				if (t.tweenName == name) t.Finish(false);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.tweenName = args["name"] as string;
		t.delay = Num(args, "delay", 0);
		t.duration = Num(args, "time", 1);
		// Only an EaseType value is read here; an ease given as a string, which iTween also
		// accepts, is ignored and the default is kept.
		if (args["easetype"] is EaseType e) t.ease = e;
		else if (kind == Kind.Shake) t.ease = EaseType.linear;
		// Only a LoopType value is read here; a loop type given as a string, which iTween also
		// accepts, is ignored and the tween does not loop.
		if (args["looptype"] is LoopType l) t.loop = l;
		if (t.delay <= 0) t.Begin();
	}

	static float Num(Hashtable args, string key, float fallback)
	{
		object v = args[key];
		return v == null ? fallback : Convert.ToSingle(v);
	}

	IEnumerable<iTween> Siblings()
	{
		foreach (iTween t in GetComponents<iTween>()) if (t != this && t.running && !t.done) yield return t;
	}

	void Begin()
	{
		// the newest tween of a kind wins, as when the plug-in settles conflicts between tweens
		foreach (iTween other in Siblings())
			if (Group(other.kind) == Group(kind)) other.Finish(false);
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Move:
				from = tr.position;
				if (args["path"] is Vector3[] p)
				{
					path = new Vector3[p.Length + 1];
					path[0] = from;
					Array.Copy(p, 0, path, 1, p.Length);
					to = p[p.Length - 1];
				}
				else to = args["position"] is Transform target ? target.position : (Vector3)args["position"];
				break;
			case Kind.MoveBy:
				from = Vector3.zero;
				to = (Vector3)args["amount"];
				break;
			case Kind.Rotate:
				from = tr.eulerAngles;
				to = (Vector3)args["rotation"];
				for (int i = 0; i < 3; i++) to = Set(to, i, from.Get(i) + Mathf.DeltaAngle(from.Get(i), to.Get(i)));
				break;
			case Kind.Scale:
				from = tr.localScale;
				to = (Vector3)args["scale"];
				break;
			case Kind.Value:
				valueFrom = Num(args, "from", 0);
				valueTo = Num(args, "to", 1);
				break;
			case Kind.Shake:
				shakeOrigin = tr.position;
				shakeAmount = args["amount"] is Vector3 a ? a : new Vector3(Num(args, "x", 0), Num(args, "y", 0), Num(args, "z", 0));
				break;
		}
		if (args.ContainsKey("speed") && !args.ContainsKey("time"))
			duration = Length() / Math.Max(0.0001f, Num(args, "speed", 1));
		running = true;
	}

	static int Group(Kind k) { return k == Kind.MoveBy ? (int)Kind.Move : (int)k; }
	static Vector3 Set(Vector3 v, int i, float value) { if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value; return v; }

	float Length()
	{
		if (path == null) return Vector3.Distance(from, to);
		float len = 0;
		for (int i = 1; i < path.Length; i++) len += Vector3.Distance(path[i - 1], path[i]);
		return len;
	}

	Vector3 PathPoint(float t)
	{
		float target = Length() * t;
		for (int i = 1; i < path.Length; i++)
		{
			float seg = Vector3.Distance(path[i - 1], path[i]);
			if (target <= seg || i == path.Length - 1)
				return Vector3.Lerp(path[i - 1], path[i], seg <= 0 ? 1 : target / seg);
			target -= seg;
		}
		return to;
	}

	void Update()
	{
		if (done) return;
		if (!running)
		{
			delay -= Time.deltaTime;
			if (delay > 0) return;
			Begin();
		}
		elapsed += Time.deltaTime;
		float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
		Apply(Ease(forward ? t : 1 - t));
		if (t < 1) return;
		if (loop == LoopType.none) { Finish(true); return; }
		elapsed = 0;
		if (loop == LoopType.pingPong) forward = !forward;
	}

	void Apply(float k)
	{
		Transform tr = transform;
		switch (kind)
		{
			// A path is followed along straight segments at an even speed, whereas iTween moves
			// along a curved spline through the path points.
			case Kind.Move: tr.position = path != null ? PathPoint(k) : from + (to - from) * k; break;
			case Kind.MoveBy:
				Vector3 now = to * k;
				Space space = args["space"] is Space s ? s : Space.Self;
				tr.Translate(now - movedSoFar, space);
				movedSoFar = now;
				break;
			case Kind.Rotate: tr.eulerAngles = from + (to - from) * k; break;
			case Kind.Scale: tr.localScale = from + (to - from) * k; break;
			case Kind.Value:
				// Here onupdate is called only for value tweens, and onstart is never called;
				// iTween calls onupdate on every update of any tween kind and supports onstart.
				Call("onupdate", "onupdatetarget", valueFrom + (valueTo - valueFrom) * k);
				break;
			case Kind.Shake:
				float left = 1 - k;
				tr.position = left <= 0 ? shakeOrigin : shakeOrigin + new Vector3(
					UnityEngine.Random.Range(-1f, 1f) * shakeAmount.x * left,
					UnityEngine.Random.Range(-1f, 1f) * shakeAmount.y * left,
					UnityEngine.Random.Range(-1f, 1f) * shakeAmount.z * left);
				break;
		}
	}

	void Call(string key, string targetKey, object value)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[targetKey] as GameObject ?? gameObject;
		Engine.SendMessage(target, method, value ?? args[key + "params"]);
	}

	void Finish(bool complete)
	{
		if (done) return;
		done = true;
		running = false;
		Destroy(this);
		if (complete) Call("oncomplete", "oncompletetarget", null);
	}

	float Ease(float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
			case EaseType.easeInOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 + 16 * Mathf.Pow(t - 1, 5);
			case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
			case EaseType.easeOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
			case EaseType.easeInOutBack:
				{
					float s2 = s * 1.525f;
					return t < 0.5f ? (2 * t) * (2 * t) * ((s2 + 1) * 2 * t - s2) / 2
						: ((2 * t - 2) * (2 * t - 2) * ((s2 + 1) * (2 * t - 2) + s2) + 2) / 2;
				}
			case EaseType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
		return t;
	}
}

static class iTweenExtensions
{
	internal static float Get(this Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
}
