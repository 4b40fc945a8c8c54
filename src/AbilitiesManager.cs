using UnityEngine;

/// <summary>
/// The table of special abilities, one row per WarUnit.SpecialAbilities, filled in the scene.
/// WarUnit copies a row into its AttackModifiers when the ability is triggered.
/// </summary>
public class AbilitiesManager : MonoBehaviour
{
	[System.Serializable]
	public class Ability
	{
		public WarUnit.SpecialAbilities AbilityName;
		public bool canRunAndGun;
		public bool isAPCRAttack;
		public bool isATGrenadeAttack;
		public bool isBarrageAttack;
		public bool isIncendiaryAttack;
		public bool isChargeAttack;
		public bool isSpecialAbility;
		public bool isSuppressiveAttack;
		public bool isSniperAttack;
		public int RangeTank;
		public int RangeInfantry;
		public float DamageMultiplierTank = 1f;
		public float DamageMultiplierInfantry = 1f;
		public float SuccessRate = -1f; // -1: the unit's own accuracy
		public float DefenseMultiplier = 1f;
		public int AmmoMultiplier = 1;
		public int MovementBonus;
		public bool MultiplierPersistent;
	}

	public Ability[] abilities = new Ability[0];

	static AbilitiesManager instance;

	public static AbilitiesManager Instance {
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
}
