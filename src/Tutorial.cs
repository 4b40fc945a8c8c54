using UnityEngine;

/// <summary>
/// The tutorial's steps, in the tutorial scene only. Each step names the object (a unit or a hex)
/// the player must press next and the text that says so; other presses on the map are ignored.
/// </summary>
public class Tutorial : MonoBehaviour
{
	[System.Serializable]
	public class Step
	{
		public string target;
		public string textKey;
	}

	public Step[] steps = new Step[0];
	public int currentStep;

	static Tutorial instance;

	/// <summary>
	/// Null outside the tutorial.
	/// </summary>
	public static Tutorial Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// True when the press is on the current step's object, which moves on to the next step.
	/// Once the steps are done every press is allowed.
	/// </summary>
	public bool ValidateClick() {
		if (currentStep >= steps.Length) return true;
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
		if (Physics.Raycast(ray, out hit, 200, 1023) && hit.collider.name == steps[currentStep].target) {
			currentStep++;
			return true;
		}
		return false;
	}

	void OnGUI() {
		if (currentStep < steps.Length) {
			GUI.Label(new Rect(Screen.width / 2 - 200, 20, 400, 60), TextManager.GetText(steps[currentStep].textKey));
		}
	}
}
