using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tooltip data of a unit, a hex or a button, shown by TooltipHandler when the object is held.
/// </summary>
public class ObjectHandler : MonoBehaviour
{
	public List<TooltipHandler.Info> infos;
	// Seconds a touch must stay on the object before its tooltip shows.
	public float delay = 0.3f;
	public string Object_Name;
	// For a reinforcement button: the unit it buys.
	public WarUnit thisUnit;

	void Start() {
		ShowTooltipChild(false);
	}

	/// <summary>
	/// For a reinforcement button, the infos describe the unit it buys.
	/// </summary>
	public void UpdateTooltipInfo() {
		if (thisUnit == null) return;
		infos = new List<TooltipHandler.Info>();
		infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Title, thisUnit.name));
		infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Armored " + thisUnit.tankDamage[0]));
		infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Infantry " + thisUnit.infantryDamage[0]));
		infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "HP/unit " + thisUnit.health));
	}

	/// <summary>
	/// On focus the object refreshes its infos (units and hexes build them in their own
	/// UpdateTooltipInfo) and shows its "Tooltip" child.
	/// </summary>
	public void Focus(bool focus) {
		if (focus) {
			gameObject.SendMessage("UpdateTooltipInfo", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("UpdateTooltipInfoFocus", SendMessageOptions.DontRequireReceiver);
		} else {
			gameObject.SendMessage("UpdateTooltipInfoLostFocus", SendMessageOptions.DontRequireReceiver);
		}
		ShowTooltipChild(focus);
	}

	void ShowTooltipChild(bool show) {
		Transform tooltip = transform.FindChild("Tooltip");
		if (tooltip != null) tooltip.gameObject.SetActive(show);
	}
}
