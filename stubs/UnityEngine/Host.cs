// Stand-in for the game engine (UnityEngine): what the host program (the example, the tests) uses to play
// the engine's part: scene registration and loading, frames, input, GUI presses and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> loadedResources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Every line the game logged (Debug.Log, warnings, errors and exceptions), oldest first.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Exceptions thrown by the game's scripts; the engine logs them and goes on, as the real one does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Where the log is printed (standard output unless set).</summary>
		public static TextWriter Out = Console.Out;
		/// <summary>Called after each scene load with the scene's name.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>The length of one frame in seconds.</summary>
		public static float FrameTime = 1f / 60f;
		public static bool QuitRequested { get; internal set; }

		public static IEnumerable<string> SceneNames { get { return scenes.Select(s => s.name); } }

		/// <summary>Registers a scene builder; the order of registration is the build order (the level index).</summary>
		public static void RegisterScene(string name, Action build) { scenes.Add((name, build)); }

		/// <summary>Registers what Resources.Load(path) gives when no text file has that path. It is made on
		/// first use, as an asset: its objects stay out of the scene until they are instantiated.</summary>
		public static void RegisterResource(string path, Func<Object> make) { resources[path] = make; }

		/// <summary>Makes objects that stay out of the scene (prefabs, templates) until instantiated.</summary>
		public static T MakeAsset<T>(Func<T> make)
		{
			bool was = Engine.MakingAsset;
			Engine.MakingAsset = true;
			try { return make(); }
			finally { Engine.MakingAsset = was; }
		}

		/// <summary>Forgets every object, scene, resource, log line and input; time starts again at 0.
		/// PlayerPrefs are read again from their file.</summary>
		public static void Reset()
		{
			Engine.Reset();
			scenes.Clear(); resources.Clear(); loadedResources.Clear();
			Log.Clear(); Exceptions.Clear();
			QuitRequested = false;
			SceneLoader.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Screen.width = 960; Screen.height = 640;
			PlayerPrefs.Reload();
			SceneLoaded = null;
		}

		/// <summary>Loads a scene by name now (the first registered one when null), as the engine starts a game.</summary>
		public static void Start(string scene = null)
		{
			SceneLoader.LoadNow(scene ?? scenes[0].name);
		}

		public static void Frame() { Engine.Frame(FrameTime); }

		/// <summary>Runs frames for that many seconds of real time.</summary>
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}

		// ---- input ---------------------------------------------------------------------------------
		/// <summary>The touches of the next frame (cleared after it).</summary>
		public static void SetTouches(params Touch[] touches) { Input.touches = touches.ToArray(); }
		/// <summary>Holds a key (a name such as "w" or "escape") down during the next frame; it is released after it.</summary>
		public static void PressKey(string name) { Input.Press(name.ToLowerInvariant()); }

		/// <summary>In the next frame, GUI.Button with this text (or texture name) returns true.</summary>
		public static void PressGui(string text) { GUI.pressed = text; }
		/// <summary>In the next frame, GUI.TextField returns this text.</summary>
		public static void Type(string text) { GUI.typed = text; }
		/// <summary>What OnGUI drew in the last frame, one line an element.</summary>
		public static IReadOnlyList<string> GuiDrawn { get { return GUI.lastFrame; } }

		/// <summary>All objects in the scene, in creation order (inactive ones too).</summary>
		public static IEnumerable<GameObject> Objects { get { return Engine.SceneObjects(); } }

		/// <summary>The object at a path: a name, or names from a root joined by '/'. Inactive objects too.</summary>
		public static GameObject FindAny(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != parts[0]) continue;
				if (parts.Length > 1 && go.transform.parent != null) continue;
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
				if (t != null) return t.gameObject;
			}
			if (parts.Length > 1)
			{
				// a path may also start below the roots
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.name != parts[0]) continue;
					Transform t = go.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
					if (t != null) return t.gameObject;
				}
			}
			return null;
		}

		internal static void Write(string line)
		{
			Log.Add(line);
			Out?.WriteLine(line);
		}

		internal static void ReportException(Exception e, Object context, string where)
		{
			Exceptions.Add(e);
			string at = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault() ?? "";
			Write("Exception: " + e.GetType().Name + ": " + e.Message + " (" + (context != null ? context.name + "." : "") + where + ") " + at);
		}

		internal static void OnSceneLoaded(string name) { SceneLoaded?.Invoke(name); }
	}

	/// <summary>Scene changes: a load asked for during a frame happens at its end.</summary>
	internal static class SceneLoader
	{
		static string pending;
		static AsyncOperation pendingOp;
		static int asyncFrames;
		internal static string current = "";
		internal static int currentIndex = -1;

		internal static void Reset() { pending = null; pendingOp = null; current = ""; currentIndex = -1; }
		internal static bool IsLoading { get { return pending != null; } }

		internal static string NameOf(int index)
		{
			return index >= 0 && index < Host.scenes.Count ? Host.scenes[index].name : null;
		}

		// Scene names are matched regardless of case: the game loads both Level_Select and Level_select.
		internal static void Request(string name, AsyncOperation op)
		{
			if (Host.scenes.All(s => !string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				if (op != null) { op.isDone = true; op.prog = 1; }
				return;
			}
			pending = name;
			pendingOp = op;
			asyncFrames = op != null ? 3 : 0;
		}

		internal static void EndOfFrame()
		{
			if (pending == null) return;
			if (pendingOp != null && asyncFrames-- > 0)
			{
				pendingOp.prog = Math.Min(0.9f, pendingOp.prog + 0.3f);
				return;
			}
			string name = pending;
			AsyncOperation op = pendingOp;
			pending = null; pendingOp = null;
			LoadNow(name);
			if (op != null) { op.prog = 1; op.isDone = true; }
		}

		internal static void LoadNow(string name)
		{
			int index = Host.scenes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
			if (index < 0) throw new ArgumentException("No scene is registered under the name " + name);
			foreach (GameObject go in Engine.SceneObjects().ToArray())
				if (go.transform.parent == null && !go.dontDestroy && !go.destroyed) Engine.DestroyNow(go);
			current = Host.scenes[index].name;
			currentIndex = index;
			Engine.Building = true;
			try { Host.scenes[index].build(); }
			finally { Engine.Building = false; }
			Engine.WakePending();
			Host.OnSceneLoaded(current);
		}
	}
}
