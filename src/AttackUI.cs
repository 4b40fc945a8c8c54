using UnityEngine;

/// <summary>
/// On a unit that may be attacked: the losses the selected unit's attack would cause it, and those
/// its return fire would cause the attacker. The values come from the attacker (the "enemy" here).
/// </summary>
public class AttackUI : MonoBehaviour
{
	public void SetParams(float enemyHP, float enemyAttack, float enemySize, WarUnit.UnitType enemyUnitType, bool isEntrenched, float enemyDefenseMultiplier, bool brokenArrow) {
		WarUnit unit = transform.parent.GetComponent<WarUnit>();
		WarUnit attacker = HexMap.Instance.selectedUnit;

		// As in RecieveDamage: damage per soldier times the rounded-up size, divided by the
		// defence of the hex, by 1.25 when entrenched and by the defence multiplier.
		float damage = enemyAttack * Mathf.CeilToInt(enemySize) / HexMap.Instance.GetDefenseBonusAtHex(unit.row, unit.column);
		if (unit.IsEntrenched) damage /= 1.25f;
		damage /= unit.AttackModifiers.DefenseMultiplier;
		float predictedLosses = Mathf.Min(unit.unitSize, damage / unit.Health);

		int distance = unit.distanceFromDoer != 10000 ? unit.distanceFromDoer : 1;
		float returnDamage;
		if (enemyUnitType == WarUnit.UnitType.Tank)
			returnDamage = unit.DamageTank(distance);
		else if (enemyUnitType == WarUnit.UnitType.Infantry)
			returnDamage = unit.DamageInfantry(distance);
		else
			returnDamage = unit.DamageArtilery(distance);
		returnDamage *= Mathf.CeilToInt(unit.unitSize - predictedLosses);
		if (attacker != null) returnDamage /= HexMap.Instance.GetDefenseBonusAtHex(attacker.row, attacker.column);
		if (isEntrenched) returnDamage /= 1.25f;
		returnDamage /= enemyDefenseMultiplier;
		float predictedReturnLosses = Mathf.Min(enemySize, returnDamage / enemyHP);

		SetText("losses", "-" + predictedLosses.ToString("0.#"));
		SetText("returnLosses", "-" + predictedReturnLosses.ToString("0.#"));
	}

	void SetText(string child, string text) {
		Transform t = transform.FindChild(child);
		t.GetComponent<TextMesh>().text = text;
	}
}
