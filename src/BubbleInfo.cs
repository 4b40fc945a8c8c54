using UnityEngine;

/// <summary>
/// One-time hints. A hint is drawn with the GUI beside the point it is about until its OK button
/// is pressed; a newer hint replaces an open one.
/// </summary>
public class BubbleInfo : MonoBehaviour
{
	static BubbleInfo instance;

	/// <summary>
	/// Null in scenes without hints.
	/// </summary>
	public static BubbleInfo Instance {
		get {
			return instance;
		}
	}

	string title;
	string text;
	Vector3 position;
	bool isShowing;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public void ShowText(string text, Vector3 position, string title) {
		this.text = text;
		this.title = title;
		this.position = position;
		isShowing = true;
		Debug.Log("[hint] " + title + ": " + text);
	}

	void OnGUI() {
		if (!isShowing) return;
		Vector3 screen = Camera.main.WorldToScreenPoint(position);
		Rect box = new Rect(screen.x + 20, Screen.height - screen.y - 80, 260, 120);
		GUI.Label(new Rect(box.x, box.y, box.width, 25), title);
		GUI.Label(new Rect(box.x, box.y + 25, box.width, 70), text);
		if (GUI.Button(new Rect(box.x + box.width - 60, box.y + 95, 60, 25), "OK")) {
			isShowing = false;
		}
	}
}
