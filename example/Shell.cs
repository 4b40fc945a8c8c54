/*
 * Drives a running scene from text command lines, acting as a player (clicks, taps, drags, holds,
 * pinches, keys, GUI presses, typing) or as the engine (waiting), or printing state (objects,
 * prefs, scene, drawn GUI). Input commands set touches or keys on Host and then run frames so the
 * scene's scripts react to them. Before each command, a freshly loaded scene first gets its own
 * frame in Settle. A finger left down by hold is lifted before any command other than those that
 * only print. The `held` field carries that pending finger from one Run call to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The typed commands: each plays a player's or the engine's part for some frames and prints what was asked.
/// </summary>
public class Shell
{
	readonly TextWriter output;
	/// <summary>
	/// Set by the Host.SceneLoaded handler and cleared by Settle or by a wait command, so each load
	/// yields at most one settling frame.
	/// </summary>
	bool sceneLoaded;
	/// <summary>Where a held finger rests (see <see cref="Hold"/>), until it is lifted.</summary>
	Vector2? held;

	public Shell(TextWriter output)
	{
		this.output = output;
		Host.SceneLoaded += name => sceneLoaded = true;
	}

	/// <summary>A scene's scripts start in its first frame: input comes after it, as on a device.</summary>
	void Settle()
	{
		// Runs the new scene's first frame before any simulated input reaches it.
		if (sceneLoaded) Host.Frame();
		sceneLoaded = false;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		// wait clears the flag without the extra frame, because Host.Run itself advances time.
		if (cmd == "wait") sceneLoaded = false; else Settle();
		// show, prefs, scene and a bare gui only print, so the finger stays down through them; any
		// other command first sends Ended in a frame of its own.
		if (held.HasValue && cmd != "show" && cmd != "prefs" && cmd != "scene" && !(cmd == "gui" && rest.Length == 0)) Lift();
		switch (cmd)
		{
			// Without an argument, waits one second.
			case "wait": Host.Run(rest.Length > 0 ? F(rest) : 1f); break;
			case "click": Click(rest); break;
			case "tap": Tap(rest); break;
			case "drag":
				{
					// Expects four numbers, from X Y then to X Y; with fewer, indexing the array
					// throws.
					float[] v = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(F).ToArray();
					Drag(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]));
					break;
				}
			case "hold": Hold(rest); break;
			case "pinch":
				{
					float[] v = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(F).ToArray();
					// Center X Y, then the starting and ending distance between the two fingers.
					Pinch(new Vector2(v[0], v[1]), v[2], v[3]);
					break;
				}
			case "key": Host.PressKey(rest); Host.Frame(); Host.Frame(); break;
			case "gui":
				if (rest.Length == 0) foreach (string s in Host.GuiDrawn) output.WriteLine(s);
				else { Host.PressGui(rest == "\"\"" ? "" : rest); Host.Frame(); }
				break;
			case "type": Host.Type(rest); Host.Frame(); break;
			case "show": Show(rest); break;
			case "prefs":
				foreach (var kv in PlayerPrefs.All)
					output.WriteLine(kv.Key + " = " + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
				break;
			case "scene":
				output.WriteLine("scene: " + Application.loadedLevelName);
				output.WriteLine("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
				break;
			default: output.WriteLine("unknown command: " + cmd); break;
		}
	}

	GameObject Find(string path)
	{
		GameObject go = Host.FindAny(path);
		if (go == null) output.WriteLine("no object at " + path);
		return go;
	}

	void Click(string path)
	{
		GameObject go = Find(path);
		if (go == null) return;
		tk2dUIItem item = go.GetComponent<tk2dUIItem>();
		if (item == null) { output.WriteLine(path + " is not a button"); return; }
		item.Click();
		Host.Frame();
	}

	/// <summary>The screen point of an object, seen by the main camera, or by the camera that shows its layer.</summary>
	public static Vector2 ScreenPoint(GameObject go)
	{
		Camera cam = Camera.main;
		// Falls back when there is no main camera or its culling mask lacks the object's layer,
		// e.g. layer 8 is bit 256; it takes the first active camera in Host.Objects whose mask has
		// that bit.
		if (cam == null || (cam.cullingMask & (1 << go.layer)) == 0)
			foreach (GameObject o in Host.Objects)
			{
				Camera c = o.GetComponent<Camera>();
				if (c != null && o.activeInHierarchy && (c.cullingMask & (1 << go.layer)) != 0) { cam = c; break; }
			}
		return cam.WorldToScreenPoint(go.transform.position);
	}

	/// <summary>The pixel X Y, or the screen point of the object at PATH.</summary>
	Vector2? Point(string rest)
	{
		string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// "120 340" becomes pixel (120, 340); anything else, including a path whose first word is
		// not a number, is looked up whole as an object path.
		if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
			return new Vector2(x, F(parts[1]));
		GameObject go = Find(rest);
		return go != null ? ScreenPoint(go) : (Vector2?)null;
	}

	void Tap(string rest)
	{
		Vector2? p = Point(rest);
		if (p == null) return;
		Touch(TouchPhase.Began, p.Value, Vector2.zero);
		Touch(TouchPhase.Ended, p.Value, Vector2.zero);
	}

	/// <summary>A touch that stays still for S seconds (the last word) on a pixel or an object; the finger
	/// stays down through show and gui, and is lifted by the next command that runs frames.</summary>
	void Hold(string rest)
	{
		// The last word is the duration: "Units/Tank 2" holds on Units/Tank for 2 seconds.
		int sp = rest.LastIndexOf(' ');
		Vector2? p = Point(rest.Substring(0, sp));
		if (p == null) return;
		Touch(TouchPhase.Began, p.Value, Vector2.zero);
		// With a FrameTime of 0.02, 0.5 seconds gives 25 Stationary frames; a very short time
		// still gives one.
		int frames = Math.Max(1, (int)Math.Round(F(rest.Substring(sp + 1)) / Host.FrameTime));
		for (int i = 0; i < frames; i++) Touch(TouchPhase.Stationary, p.Value, Vector2.zero);
		// No Ended phase is sent here; Lift sends it later at this same point.
		held = p;
	}

	void Lift()
	{
		Touch(TouchPhase.Ended, held.Value, Vector2.zero);
		held = null;
	}

	/// <summary>Two fingers side by side around a pixel, from one distance apart to another in ten steps.</summary>
	void Pinch(Vector2 center, float from, float to)
	{
		Vector2 half = new Vector2(from / 2, 0);
		Touches(TouchPhase.Began, center - half, center + half, Vector2.zero);
		for (int i = 1; i <= 10; i++)
		{
			// Each step widens half the distance by a twentieth of the change. From 100 to 300 the
			// step is 10, so half grows from 50 to 150 and the fingers end 300 apart.
			Vector2 step = new Vector2((to - from) / 20, 0);
			half += step;
			Touches(TouchPhase.Moved, center - half, center + half, step);
		}
		Touches(TouchPhase.Ended, center - half, center + half, Vector2.zero);
	}

	static void Touches(TouchPhase phase, Vector2 a, Vector2 b, Vector2 step)
	{
		Host.SetTouches(
			new Touch { fingerId = 0, phase = phase, position = a, deltaPosition = Vector2.zero - step, deltaTime = Host.FrameTime, tapCount = 1 },
			new Touch { fingerId = 1, phase = phase, position = b, deltaPosition = step, deltaTime = Host.FrameTime, tapCount = 1 });
		Host.Frame();
	}

	/// <summary>A one-finger swipe: a touch begins, moves in ten steps, and ends.</summary>
	void Drag(Vector2 from, Vector2 to)
	{
		Touch(TouchPhase.Began, from, Vector2.zero);
		Vector2 last = from;
		for (int i = 1; i <= 10; i++)
		{
			// Evenly spaced points with each delta taken from the previous point. From (0,0) to
			// (100,0), every Moved frame advances 10 pixels.
			Vector2 p = from + (to - from) * (i / 10f);
			Touch(TouchPhase.Moved, p, p - last);
			last = p;
		}
		Touch(TouchPhase.Ended, to, Vector2.zero);
	}

	static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
	{
		// Always finger 0 with tapCount 1, one frame per phase, so a tap takes two frames.
		Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta, deltaTime = Host.FrameTime, tapCount = 1 });
		Host.Frame();
	}

	void Show(string path)
	{
		GameObject go = Find(path);
		if (go == null) return;
		Vector3 p = go.transform.position;
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: active={1} position=({2:0.##}, {3:0.##}, {4:0.##})",
			path, go.activeInHierarchy, p.x, p.y, p.z));
		Camera cam = go.GetComponent<Camera>();
		if (cam != null) output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  camera size {0:0.###}", cam.orthographicSize));
		// The true argument includes inactive children, so hidden texts, sprites, sounds and
		// buttons are reported too.
		foreach (TextMesh t in go.GetComponentsInChildren<TextMesh>(true))
			output.WriteLine("  text " + t.name + ": " + t.text.Replace("\n", "\\n"));
		foreach (tk2dBaseSprite s in go.GetComponentsInChildren<tk2dBaseSprite>(true))
			output.WriteLine("  sprite " + s.name + ": " + (s.CurrentSprite != null ? s.CurrentSprite.name : "#" + s.spriteId));
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
			if (r.sharedMaterial != null && r.sharedMaterial.HasProperty("_Alpha"))
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  alpha {0}: {1:0.##}", r.name, r.sharedMaterial.GetFloat("_Alpha")));
		foreach (AudioSource a in go.GetComponentsInChildren<AudioSource>(true))
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  audio {0}: {1}, volume {2:0.###}", a.name, a.isPlaying ? "playing" : "stopped", a.volume));
		foreach (tk2dUIItem b in go.GetComponentsInChildren<tk2dUIItem>(true))
			if (!b.IsEnabled) output.WriteLine("  button " + b.name + ": disabled");
		Renderer own = go.GetComponent<Renderer>();
		if (own != null && !own.enabled) output.WriteLine("  renderer: hidden");
		List<string> children = new List<string>();
		// Lists direct children only, marking those inactive in themselves.
		foreach (Transform c in go.transform) children.Add(c.name + (c.gameObject.activeSelf ? "" : " (inactive)"));
		if (children.Count > 0) output.WriteLine("  children: " + string.Join(", ", children));
	}
}
