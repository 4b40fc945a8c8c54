using UnityEngine;

/// <summary>
/// A unit (an armoured train) that dies at once, without the fade of other units.
/// </summary>
public class SpecialTrain : MonoBehaviour
{
	public void NotifyDeath() {
		WarUnit unit = GetComponent<WarUnit>();
		ScrollTextManager.Instance.ShowDieEffect(transform.position, Vector3.up, unit.unitType != WarUnit.UnitType.Infantry);
		SendMessage("KillUnit", null);
	}
}
