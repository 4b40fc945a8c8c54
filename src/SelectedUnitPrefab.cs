using UnityEngine;

/// <summary>
/// The selection marker, on the scene object "SelectedUnitPrefab". It stays active (units clone
/// it by name) and is shown or hidden through its renderer; while something is selected it
/// follows it.
/// </summary>
public class SelectedUnitPrefab : MonoBehaviour
{
	static SelectedUnitPrefab instance;

	public static SelectedUnitPrefab Instance {
		get {
			return instance;
		}
	}

	GameObject selected;

	void Awake() {
		instance = this;
		Deselect();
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
		if (renderer != null) renderer.enabled = true;
	}

	public void Deselect() {
		selected = null;
		if (renderer != null) renderer.enabled = false;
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
