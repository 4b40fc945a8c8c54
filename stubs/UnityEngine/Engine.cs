// Stand-in for the game engine (UnityEngine): the frame loop, the script lifecycle, coroutines, invokes,
// messages by name and scene loading, run on a simulated clock that the host advances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int yieldFrame, yieldFixedStep;
		internal float resumeAt;
	}
	public class AsyncOperation : YieldInstruction
	{
		internal float prog;
		public bool isDone { get; internal set; }
		public float progress { get { return prog; } }
	}

	/// <summary>The engine's own bookkeeping; the host drives it through <see cref="Host"/>.</summary>
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingWake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<Component, Flags> state = new Dictionary<Component, Flags>();
		internal static bool Building, MakingAsset;
		internal static int frame, fixedStep;
		static int order;

		class Flags { public bool awoken, started, live; }
		static Flags F(Component c)
		{
			if (!state.TryGetValue(c, out Flags f)) state[c] = f = new Flags();
			return f;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); pendingWake.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); state.Clear();
			Building = MakingAsset = false;
			frame = fixedStep = 0;
		}

		internal static void Register(GameObject go)
		{
			go.order = order++;
			if (!go.isAsset) objects.Add(go);
		}
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
		}

		// ---- lifecycle -------------------------------------------------------------------------
		internal static void ComponentAdded(Component c)
		{
			if (c.go.isAsset) return;
			if (Building) pendingWake.Add(c);
			else if (c.go.activeInHierarchy) Wake(c);
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed || c.go.isAsset || !c.go.activeInHierarchy) return;
			Flags f = F(c);
			if (!f.awoken)
			{
				f.awoken = true;
				if (c is MonoBehaviour) Message(c, "Awake");
			}
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (!f.live && (!(c is Behaviour b) || b.enabled))
			{
				f.live = true;
				if (c is MonoBehaviour) Message(c, "OnEnable");
			}
		}

		static void Sleep(Component c, bool destroying)
		{
			Flags f = F(c);
			if (f.live)
			{
				f.live = false;
				if (c is MonoBehaviour) Message(c, "OnDisable");
			}
			if (c is MonoBehaviour m && (destroying || !c.go.activeInHierarchy)) StopCoroutines(m);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			List<Component> all = new List<Component>();
			Subtree(go.transform, all);
			foreach (Component c in all)
			{
				if (nowActive)
				{
					if (Building) { if (!pendingWake.Contains(c)) pendingWake.Add(c); }
					else Wake(c);
				}
				else Sleep(c, false);
			}
		}
		static void Subtree(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			foreach (Transform c in t.children.ToArray()) Subtree(c, list);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || b.go.isAsset || !b.go.activeInHierarchy) return;
			Flags f = F(b);
			if (!f.awoken) return;
			if (b.enabled && !f.live) { f.live = true; if (b is MonoBehaviour) Message(b, "OnEnable"); }
			else if (!b.enabled && f.live) { f.live = false; if (b is MonoBehaviour) Message(b, "OnDisable"); }
		}

		static bool Runs(MonoBehaviour m)
		{
			return !m.destroyed && m.enabled && state.TryGetValue(m, out Flags f) && f.live && m.go.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour m) list.Add(m);
			return list;
		}

		static void Each(string message, bool startedOnly)
		{
			foreach (MonoBehaviour m in Behaviours())
			{
				if (!Runs(m)) continue;
				if (startedOnly && !F(m).started) continue;
				Message(m, message);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour m in Behaviours())
			{
				if (!Runs(m)) continue;
				Flags f = F(m);
				if (f.started) continue;
				f.started = true;
				object r = Message(m, "Start");
				if (r is IEnumerator e) StartCoroutine(m, e);
			}
		}

		// ---- the frame -------------------------------------------------------------------------
		internal const float FixedStep = 0.02f;
		static float fixedAccum;

		internal static void Frame(float dt)
		{
			frame++;
			Time.BeginFrame(dt);
			RunStarts();
			fixedAccum += dt * Time.timeScale;
			while (fixedAccum >= FixedStep - 1e-6f)
			{
				fixedAccum -= FixedStep;
				fixedStep++;
				Time.inFixed = true;
				Each("FixedUpdate", true);
				ResumeCoroutines(true);
				Time.inFixed = false;
			}
			RunStarts();
			Each("Update", true);
			RunInvokes();
			ResumeCoroutines(false);
			Each("LateUpdate", true);
			GUI.BeginFrame();
			Each("OnGUI", true);
			GUI.EndFrame();
			EndOfFrame();
			Input.EndFrame();
		}

		static void EndOfFrame()
		{
			foreach (var d in destroyQueue.ToArray())
			{
				if (d.due > Time.time) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			SceneLoader.EndOfFrame();
			// Changed PlayerPrefs reach the disk at the end of the same frame, where Unity waits
			// for PlayerPrefs.Save or quitting.
			PlayerPrefs.Flush();
		}

		internal static void QueueDestroy(Object obj, float delay = 0)
		{
			// Destroying an asset GameObject is silently skipped, whereas Unity refuses it with an
			// error.
			if (obj is GameObject go && go.isAsset) return;
			destroyQueue.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				List<Component> all = new List<Component>();
				Subtree(go.transform, all);
				foreach (Component c in all) Sleep(c, true);
				foreach (Component c in all) if (state.TryGetValue(c, out Flags f) && f.awoken && c is MonoBehaviour) Message(c, "OnDestroy");
				MarkDestroyed(go.transform);
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				// A Transform is silently left alone, whereas Unity logs an error instead of
				// destroying it.
				if (c is Transform) return;
				Sleep(c, true);
				if (state.TryGetValue(c, out Flags f) && f.awoken && c is MonoBehaviour) Message(c, "OnDestroy");
				c.destroyed = true;
				c.go.components.Remove(c);
				state.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void MarkDestroyed(Transform t)
		{
			foreach (Transform c in t.children.ToArray()) MarkDestroyed(c);
			t.gameObject.destroyed = true;
			foreach (Component c in t.gameObject.components) { c.destroyed = true; state.Remove(c); }
			objects.Remove(t.gameObject);
		}

		// ---- calls by name ---------------------------------------------------------------------
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type t, string name)
		{
			if (methodCache.TryGetValue((t, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
				foreach (MethodInfo mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !list.Any(x => SameSignature(x, mi))) list.Add(mi);
			return methodCache[(t, name)] = list.ToArray();
		}
		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
		}

		static object Message(Component c, string name) { return CallMethod(c, name, null, false); }

		/// <summary>Calls the method of that name (private ones too) with no argument or with <paramref name="arg"/>.</summary>
		internal static object CallMethod(Component c, string name, object arg, bool withArg, bool quietIfMissing = true)
		{
			MethodInfo best = null;
			object[] args = null;
			foreach (MethodInfo mi in Methods(c.GetType(), name))
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (withArg && ps.Length >= 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))
					&& ps.Skip(1).All(p => p.IsOptional))
				{
					best = mi;
					args = new object[ps.Length];
					args[0] = arg;
					for (int i = 1; i < ps.Length; i++) args[i] = ps[i].DefaultValue;
					break;
				}
				if (ps.All(p => p.IsOptional) && best == null)
				{
					best = mi;
					args = ps.Select(p => p.DefaultValue).ToArray();
				}
			}
			if (best == null)
			{
				if (!quietIfMissing) Debug.LogError("SendMessage " + name + " has no receiver on " + c.name);
				return null;
			}
			try { return best.Invoke(c, args); }
			catch (TargetInvocationException e) { Host.ReportException(e.InnerException ?? e, c, name); }
			return null;
		}

		internal static bool HasMethod(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		/// <summary>Sends a message to every script on the object, as the engine's SendMessage does.</summary>
		internal static bool SendMessage(GameObject go, string method, object arg, bool requireReceiver = true)
		{
			bool any = false;
			if (go == null) return false;
			// Inactive objects get the message too, while Unity does not send messages to inactive
			// objects.
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && HasMethod(m, method))
				{
					any = true;
					CallMethod(m, method, arg, arg != null);
				}
			if (!any && requireReceiver) Debug.LogError("SendMessage " + method + " has no receiver on " + go.name);
			return any;
		}

		// ---- invokes and coroutines --------------------------------------------------------------
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add((owner, method, Time.time + delay));
		}
		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (inv.owner == null) { invokes.Remove(inv); continue; }
				if (inv.due > Time.time) continue;
				invokes.Remove(inv);
				CallMethod(inv.owner, inv.method, null, false, false);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (routine == null || owner == null || !owner.go.activeInHierarchy)
			{
				if (owner != null && !owner.go.activeInHierarchy)
					Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner)) { co.done = true; coroutines.Remove(co); }
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Host.ReportException(e, co.owner, "coroutine"); more = false; }
			if (!more)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.wait = co.routine.Current;
			co.yieldFrame = frame;
			co.yieldFixedStep = fixedStep;
			if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
		}

		static void ResumeCoroutines(bool fixedPhase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.go.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				bool ready;
				switch (co.wait)
				{
					case WaitForFixedUpdate _: ready = fixedPhase && fixedStep > co.yieldFixedStep; break;
					case WaitForSeconds _: ready = !fixedPhase && Time.time >= co.resumeAt - 1e-5f; break;
					case Coroutine other: ready = !fixedPhase && other.done; break;
					case AsyncOperation op: ready = !fixedPhase && op.isDone; break;
					// Any other value, a nested IEnumerator included, just waits one frame,
					// whereas Unity runs a yielded IEnumerator as a nested coroutine and resumes
					// when it ends.
					default: ready = !fixedPhase && frame > co.yieldFrame; break;
				}
				if (ready) Step(co);
			}
		}

		internal static void WakePending()
		{
			List<Component> list = new List<Component>(pendingWake);
			pendingWake.Clear();
			list.Sort((a, b) => a.go.order != b.go.order ? a.go.order.CompareTo(b.go.order) : a.go.components.IndexOf(a).CompareTo(b.go.components.IndexOf(b)));
			foreach (Component c in list) Wake(c);
		}
	}
}
