// Stand-in for the game engine (UnityEngine): Application, Time, PlayerPrefs, Resources, Debug, Screen,
// Input, Physics and Gizmos, on the simulated clock and the input the host feeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Application
	{
		public static void LoadLevel(string name) { SceneLoader.Request(name, null); }
		public static void LoadLevel(int index)
		{
			string name = SceneLoader.NameOf(index);
			if (name == null) Debug.LogError("Level index " + index + " couldn't be loaded because it has not been added to the build settings.");
			else SceneLoader.Request(name, null);
		}
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			SceneLoader.Request(levelName, op);
			return op;
		}
		public static void Quit() { Host.QuitRequested = true; }
		public static bool isLoadingLevel { get { return SceneLoader.IsLoading; } }
		/// <summary>
		/// Always true here, while in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int loadedLevel { get { return SceneLoader.currentIndex; } }
		public static string loadedLevelName { get { return SceneLoader.current; } }

		/// <summary>The folder named by GAME_DATA_DIR, else a folder under the user's local application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "hexwar");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}

	public sealed class Time
	{
		static float scaled, unscaled, delta, scale = 1f;
		internal static bool inFixed;
		internal static void Reset() { scaled = unscaled = delta = 0; scale = 1f; inFixed = false; maximumDeltaTime = 1f / 3f; }
		internal static void BeginFrame(float dt)
		{
			unscaled += dt;
			delta = Math.Min(dt, maximumDeltaTime) * scale;
			scaled += delta;
		}
		public static float time { get { return scaled; } }
		public static float deltaTime { get { return inFixed ? Engine.FixedStep * scale : delta; } }
		/// <summary>
		/// Sums the frame times fed to BeginFrame, so it follows the simulated clock instead of the
		/// wall clock that Unity reports, and timeScale does not touch it.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath, written at the end of each frame that changed it.</summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static bool dirty;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}
		static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
			{
				string kind = kv.Value.GetProperty("t").GetString();
				JsonElement v = kv.Value.GetProperty("v");
				values[kv.Key] = kind == "i" ? v.GetInt32() : kind == "f" ? v.GetSingle() : (object)v.GetString();
			}
		}
		internal static void Reload() { values = null; dirty = false; }
		internal static void Flush()
		{
			if (!dirty) return;
			dirty = false;
			var doc = Values.ToDictionary(kv => kv.Key, kv => new Dictionary<string, object> {
				{ "t", kv.Value is int ? "i" : kv.Value is float ? "f" : "s" }, { "v", kv.Value } });
			File.WriteAllText(FilePath, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
		}
		/// <summary>Host: every key and value, for printing.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All { get { return Values.OrderBy(kv => kv.Key, StringComparer.Ordinal); } }

		static void Set(string key, object value) { Values[key] = value; dirty = true; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); dirty = true; }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public sealed class Resources
	{
		/// <summary>The text file Resources/&lt;path&gt;.txt beside the build, else what the host registered, else null.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Host.loadedResources.TryGetValue(path, out Object cached) && cached != null && systemTypeInstance.IsInstanceOfType(cached))
				return cached;
			Object found = null;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar) + ".txt");
			if (File.Exists(file)) found = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			else if (Host.resources.TryGetValue(path, out Func<Object> make)) found = Host.MakeAsset(make);
			if (found == null || !systemTypeInstance.IsInstanceOfType(found)) return null;
			Host.loadedResources[path] = found;
			return found;
		}
		/// <summary>
		/// Frees nothing and returns an operation that is already done, whereas Unity's call
		/// unloads unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, prog = 1 }; }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Host.Write(message?.ToString() ?? "Null"); }
		/// <summary>
		/// The context is ignored; in Unity it only marks the object to highlight in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
		/// <summary>
		/// Draws nothing, where Unity draws the line in the editor's scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to, Color color) { }
		/// <summary>The host plays a release build.</summary>
		public static bool isDebugBuild { get { return false; } }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Settable, starting at 960×640; Unity's Screen.width and Screen.height are read-only and
		/// give the real window size.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None, Escape, R }

	/// <summary>What the host feeds for the next frame. A touch is also reported as the mouse (button 0), as on a device.</summary>
	public sealed class Input
	{
		internal static Touch[] touches = new Touch[0];
		static readonly HashSet<string> held = new HashSet<string>(), released = new HashSet<string>();
		static Vector3 lastPosition;

		internal static void Reset()
		{
			touches = new Touch[0]; held.Clear(); released.Clear();
			lastPosition = Vector3.zero;
		}
		internal static void Press(string key) { held.Add(key); }
		/// <summary>After a frame: held keys are released (seen by GetKeyUp in the next frame), touches end.</summary>
		internal static void EndFrame()
		{
			released.Clear();
			foreach (string k in held) released.Add(k);
			held.Clear();
			if (touches.Length > 0) lastPosition = touches[0].position;
			touches = new Touch[0];
		}
		static string Name(KeyCode k) { return k.ToString().ToLowerInvariant(); }

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(string name) { return held.Contains(name.ToLowerInvariant()); }
		public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(Name(key)); }

		public static Vector3 mousePosition
		{
			get { return touches.Length > 0 ? (Vector3)touches[0].position : lastPosition; }
		}
		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && touches.Length > 0 && (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled);
		}
	}

	public sealed class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			return Raycast(new Ray(origin, direction), out RaycastHit _, distance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out RaycastHit _, distance, layerMask);
		}
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray, out RaycastHit _, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		/// <summary>The nearest enabled collider on an active object in the layer mask that the ray meets within distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			// Only the collider is filled in, and point, normal and distance stay at their
			// defaults, unlike Unity, which reports them for the nearest hit.
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					if (!(c is Collider col) || !col.enabled) continue;
					// Each collider is tested as its bounds box, not its shape, and a ray that
					// starts inside the box hits it at distance 0, whereas Unity does not detect
					// colliders that contain the ray's origin.
					if (!Intersect(ray, col.bounds, out float d) || d > distance || d >= best) continue;
					best = d;
					hitInfo = new RaycastHit { collider = col };
				}
			}
			return best != float.MaxValue;
		}

		static bool Intersect(Ray ray, Bounds b, out float dist)
		{
			float tmin = 0, tmax = float.MaxValue;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-8f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) { dist = 0; return false; }
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { dist = 0; return false; }
			}
			dist = tmin;
			return true;
		}
	}

	/// <summary>Editor drawing; nothing is drawn.</summary>
	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
