using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the tooltip of the object under a held touch. The object needs an ObjectHandler; once the
/// touch has stayed on it for the handler's delay, its "Tooltip" child is shown and, when isGui
/// is set, its infos are drawn with the GUI. Lifting the finger hides it again.
/// </summary>
public class TooltipHandler : MonoBehaviour
{
	public enum Styles
	{
		SmallInfo,
		Title,
		Stats,
		Information
	}

	public class Info
	{
		public Styles style;
		public string text;

		public Info(Styles style, string text) {
			this.style = style;
			this.text = text;
		}
	}

	public bool isGui;
	// A touch that moves more than this many pixels is a swipe, not a hold.
	public float moveTolerance = 10f;

	ObjectHandler pressed;
	ObjectHandler shown;
	float pressTime;
	Vector2 pressPosition;

	void Update() {
		if (Input.touchCount != 1) {
			Hide();
			return;
		}
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began) {
			Hide();
			pressed = FindHandler(touch.position);
			pressTime = Time.realtimeSinceStartup;
			pressPosition = touch.position;
		} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled
			|| Vector2.Distance(touch.position, pressPosition) > moveTolerance) {
			Hide();
			pressed = null;
		} else if (pressed != null && shown == null && Time.realtimeSinceStartup - pressTime >= pressed.delay) {
			shown = pressed;
			shown.Focus(true);
		}
	}

	void Hide() {
		if (shown != null) shown.Focus(false);
		shown = null;
	}

	/// <summary>
	/// GUI objects (seen by this camera) come before the map (seen by the main camera).
	/// </summary>
	ObjectHandler FindHandler(Vector2 screenPoint) {
		Camera[] cameras = { GetComponent<Camera>(), Camera.main };
		foreach (Camera cam in cameras) {
			if (cam == null) continue;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(screenPoint), out hit, 200f, cam.cullingMask)) {
				ObjectHandler handler = hit.collider.GetComponent<ObjectHandler>();
				if (handler != null) return handler;
			}
		}
		return null;
	}

	void OnGUI() {
		if (!isGui || shown == null || shown.infos == null) return;
		float y = Input.mousePosition.y;
		Rect line = new Rect(Input.mousePosition.x + 20, Screen.height - y, 260, 22);
		foreach (Info info in shown.infos) {
			GUI.Label(line, info.text);
			line.y += 22;
		}
	}
}
