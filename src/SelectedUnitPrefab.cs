using UnityEngine;

/// <summary>
/// The selection marker, on the scene object "SelectedUnitPrefab". It stays active and visible,
/// because units clone it by name for their own selection icons: it is shown by putting it on the
/// selected object, which it then follows, and hidden by parking it off the map.
/// </summary>
public class SelectedUnitPrefab : MonoBehaviour
{
	static SelectedUnitPrefab instance;

	public static SelectedUnitPrefab Instance {
		get {
			return instance;
		}
	}

	static readonly Vector3 parked = new Vector3(-1000f, -1000f, 0f);

	GameObject selected;

	/// <summary>
	/// The copies units make run Awake too; only the first marker takes the instance.
	/// </summary>
	void Awake() {
		if (instance == null) {
			instance = this;
			transform.position = parked;
		}
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public void SelectUnit(WarUnit unit) {
		SelectUnit(unit.gameObject);
	}

	public void SelectUnit(GameObject unit) {
		selected = unit;
		transform.position = unit.transform.position + new Vector3(0, 0, 0.1f);
	}

	public void Deselect() {
		selected = null;
		transform.position = parked;
	}

	public GameObject GetSelected() {
		return selected;
	}

	void LateUpdate() {
		if (selected != null) {
			transform.position = selected.transform.position + new Vector3(0, 0, 0.1f);
		}
	}
}
