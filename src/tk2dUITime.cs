/*
 * Gives a frame delta that ignores timeScale; call Init first, then Update once per frame.
 */
using UnityEngine;

public static class tk2dUITime {
	static double lastRealTime = 0;
	static float _deltaTime = 1 / 60.0f;
	public static float deltaTime { get { return _deltaTime; } }
	
	public static void Init() {
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}
	
	public static void Update() {
		float realTime = Time.realtimeSinceStartup;
		if (Time.timeScale < 0.001f) {
			// Nearly paused, real elapsed time is used, capped at 1/15 s.
			_deltaTime = Mathf.Min(0.066666670f, (float)(realTime - lastRealTime));
		}
		else {
			// Undoes scaling: at timeScale 0.5 a 0.01 delta becomes 0.02.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		lastRealTime = realTime;
	}
} 
