using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The unit prefabs: one builder makes a unit (a WarUnit with every child it and its UnitInterface look
/// up) from a spec, for the missions' scene units and for the prefabs under Units/Allies (German) and
/// Units/Axis (Russian) that a saved game is rebuilt from.
/// </summary>
public static class UnitPrefabs
{
	/// <summary>What makes one kind of unit. The damage tables are indexed by range: entry i is the
	/// damage per soldier at distance i+1, so their lengths are the ranges.</summary>
	public class Spec
	{
		public string Name, Title;
		public WarUnit.Nation Nation;
		public WarUnit.UnitType Type;
		public float[] TankDamage, InfantryDamage, ArtileryDamage;
		public int Movement = 2, Ammo = 8, Fuel = 0;
		public float Health = 100, Accuracy = 80;
		public WarUnit.SpecialAbilities Ability1 = WarUnit.SpecialAbilities.None, Ability2 = WarUnit.SpecialAbilities.None;
		public bool CannotShootAfterMove, IsMedic, IsSapper, IsAntiAerial;
		/// <summary>The AI's order of targets; null gives no AIController (the unit holds its place).</summary>
		public AIController.TargetType[] AttackPriority;
		public int DetectionRange = 5, OptimalRange = 1;
		/// <summary>Sprite names this kind needs beyond every unit's (the supply bar's paratrooper icon).</summary>
		public string[] ExtraSprites = new string[0];
		/// <summary>Anything else the kind needs on its unit (a script, a fire effect), or null.</summary>
		public System.Action<WarUnit> Setup;

		public string Folder { get { return Nation == WarUnit.Nation.German ? "Units/Allies/" : "Units/Axis/"; } }
	}

	const WarUnit.Nation German = WarUnit.Nation.German, Russian = WarUnit.Nation.Russian;
	const WarUnit.UnitType Tank = WarUnit.UnitType.Tank, Infantry = WarUnit.UnitType.Infantry, Artilery = WarUnit.UnitType.Artilery;

	/// <summary>Every unit kind; each is registered as a prefab under its folder and name.</summary>
	public static readonly List<Spec> All = new List<Spec>
	{
		new Spec { Name = "Inf_Grenadiers", Title = "Grenadiers", Nation = German, Type = Infantry, Movement = 2, Ammo = 8,
			InfantryDamage = new[] { 40f, 20f }, TankDamage = new[] { 15f }, ArtileryDamage = new[] { 30f },
			Ability1 = WarUnit.SpecialAbilities.Entrench, Ability2 = WarUnit.SpecialAbilities.ATGrenade },
		new Spec { Name = "Inf_Mg34", Title = "MG 34 team", Nation = German, Type = Infantry, Movement = 2, Ammo = 10,
			InfantryDamage = new[] { 55f, 35f }, TankDamage = new[] { 5f }, ArtileryDamage = new[] { 35f, 20f },
			Ability1 = WarUnit.SpecialAbilities.Suppressive, Ability2 = WarUnit.SpecialAbilities.Entrench },
		new Spec { Name = "Pz38t", Title = "Panzer 38(t)", Nation = German, Type = Tank, Movement = 3, Ammo = 8, Fuel = 15, Health = 150,
			TankDamage = new[] { 45f, 30f }, InfantryDamage = new[] { 40f, 25f }, ArtileryDamage = new[] { 50f, 30f },
			Ability1 = WarUnit.SpecialAbilities.APCR, Ability2 = WarUnit.SpecialAbilities.March },
		new Spec { Name = "Art_leFH18", Title = "10.5 cm leFH 18", Nation = German, Type = Artilery, Movement = 1, Ammo = 6, Fuel = 10, Health = 80,
			Accuracy = 70, CannotShootAfterMove = true,
			TankDamage = new[] { 20f, 30f, 30f }, InfantryDamage = new[] { 35f, 45f, 45f }, ArtileryDamage = new[] { 25f, 35f, 35f },
			Ability1 = WarUnit.SpecialAbilities.Barrage, Ability2 = WarUnit.SpecialAbilities.Entrench },

		new Spec { Name = "Inf_Strelki", Title = "Rifle squad", Nation = Russian, Type = Infantry, Movement = 2, Ammo = 8, Accuracy = 70,
			InfantryDamage = new[] { 35f, 15f }, TankDamage = new[] { 10f }, ArtileryDamage = new[] { 25f },
			AttackPriority = new[] { AIController.TargetType.Infantry, AIController.TargetType.Artilery, AIController.TargetType.Tank, AIController.TargetType.SupplyTruck },
			DetectionRange = 5, OptimalRange = 1 },
		new Spec { Name = "T26", Title = "T-26", Nation = Russian, Type = Tank, Movement = 3, Ammo = 8, Fuel = 15, Health = 130, Accuracy = 70,
			TankDamage = new[] { 40f, 25f }, InfantryDamage = new[] { 35f, 20f }, ArtileryDamage = new[] { 45f, 25f },
			AttackPriority = new[] { AIController.TargetType.Tank, AIController.TargetType.Infantry, AIController.TargetType.Artilery, AIController.TargetType.SupplyTruck },
			DetectionRange = 6, OptimalRange = 1 },
		new Spec { Name = "Maxim", Title = "Maxim MG", Nation = Russian, Type = Infantry, Movement = 1, Ammo = 10, Accuracy = 70,
			InfantryDamage = new[] { 50f, 30f }, TankDamage = new[] { 5f }, ArtileryDamage = new[] { 30f, 15f } },
		new Spec { Name = "Truck1", Title = "Supply truck", Nation = Russian, Type = Tank, Movement = 3, Ammo = 2, Fuel = 20, Health = 60,
			TankDamage = new[] { 2f }, InfantryDamage = new[] { 5f }, ArtileryDamage = new[] { 2f } },
		new Spec { Name = "Art_M30", Title = "122 mm M-30", Nation = Russian, Type = Artilery, Movement = 1, Ammo = 6, Fuel = 10, Health = 80,
			Accuracy = 65, CannotShootAfterMove = true,
			TankDamage = new[] { 20f, 30f, 30f }, InfantryDamage = new[] { 35f, 45f, 45f }, ArtileryDamage = new[] { 25f, 35f, 35f } },
		new Spec { Name = "Inf_Pioneers", Title = "Pioneers", Nation = German, Type = Infantry, Movement = 2, Ammo = 6, IsSapper = true,
			InfantryDamage = new[] { 30f }, TankDamage = new[] { 20f }, ArtileryDamage = new[] { 25f },
			Ability1 = WarUnit.SpecialAbilities.Entrench },

		// medics and supply trucks are both isMedic: their first ability stays on while they move
		new Spec { Name = "Inf_Sanitaeter", Title = "Medics", Nation = German, Type = Infantry, Movement = 2, Ammo = 4, IsMedic = true,
			InfantryDamage = new[] { 10f }, TankDamage = new[] { 2f }, ArtileryDamage = new[] { 5f },
			Ability1 = WarUnit.SpecialAbilities.Heal },
		new Spec { Name = "Sup_OpelBlitz", Title = "Supply truck", Nation = German, Type = Tank, Movement = 3, Ammo = 4, Fuel = 20, Health = 80,
			IsMedic = true, InfantryDamage = new[] { 5f }, TankDamage = new[] { 1f }, ArtileryDamage = new[] { 2f },
			Ability1 = WarUnit.SpecialAbilities.Supply },
		new Spec { Name = "Inf_Paratrooper", Title = "Paratroopers", Nation = German, Type = Infantry, Movement = 2, Ammo = 8,
			InfantryDamage = new[] { 45f, 20f }, TankDamage = new[] { 15f }, ArtileryDamage = new[] { 35f },
			Ability1 = WarUnit.SpecialAbilities.Charge, Ability2 = WarUnit.SpecialAbilities.ATGrenade, ExtraSprites = new[] { "inf_pratroopers_supply" } },
		// the supply bar's air strike: only its icon is used, the fighter is the FighterPlane prefab
		new Spec { Name = "Air_Bf109f", Title = "Bf 109 F", Nation = German, Type = Tank, Movement = 0, Ammo = 1,
			TankDamage = new[] { 150f }, InfantryDamage = new[] { 150f }, ArtileryDamage = new[] { 150f } },
		new Spec { Name = "AA_61K", Title = "61-K AA gun", Nation = Russian, Type = Artilery, Movement = 1, Ammo = 8, Fuel = 10, Health = 80,
			Accuracy = 60, IsAntiAerial = true,
			TankDamage = new[] { 25f, 10f }, InfantryDamage = new[] { 30f, 15f }, ArtileryDamage = new[] { 30f, 15f } },

		// mission_02_Alitus: a sapper, an ambusher (and the medics above), motorised rifles and the Soviet militia
		new Spec { Name = "Inf_Pioniere", Title = "Pioneers", Nation = German, Type = Infantry, Movement = 2, Ammo = 6, IsSapper = true,
			InfantryDamage = new[] { 40f }, TankDamage = new[] { 20f }, ArtileryDamage = new[] { 30f },
			Ability1 = WarUnit.SpecialAbilities.Smoke, Ability2 = WarUnit.SpecialAbilities.Incendiary },
		new Spec { Name = "Inf_Jaeger", Title = "Jaeger", Nation = German, Type = Infantry, Movement = 2, Ammo = 8, Accuracy = 85,
			InfantryDamage = new[] { 45f, 30f, 20f }, TankDamage = new[] { 10f }, ArtileryDamage = new[] { 25f },
			Ability1 = WarUnit.SpecialAbilities.Ambush, Ability2 = WarUnit.SpecialAbilities.Snipe },
		new Spec { Name = "Inf_Schuetzen", Title = "Motorised rifles", Nation = German, Type = Infantry, Movement = 2, Ammo = 8,
			InfantryDamage = new[] { 30f, 15f }, TankDamage = new[] { 10f }, ArtileryDamage = new[] { 20f },
			Ability1 = WarUnit.SpecialAbilities.Transport, Ability2 = WarUnit.SpecialAbilities.Charge },
		new Spec { Name = "Inf_Opolchenie", Title = "Militia", Nation = Russian, Type = Infantry, Movement = 1, Ammo = 6, Health = 25, Accuracy = 60,
			InfantryDamage = new[] { 25f }, TankDamage = new[] { 5f }, ArtileryDamage = new[] { 15f },
			AttackPriority = new[] { AIController.TargetType.SupplyTruck, AIController.TargetType.Infantry, AIController.TargetType.Artilery, AIController.TargetType.Tank },
			DetectionRange = 5, OptimalRange = 1 },

		// the campaign's further kinds (Campaign.cs): an ambusher, the plane, the railway gun; the AI's
		// cavalry (medics first), fast tank (artillery first), workers' battalion and border guards (weak: they flee in the
		// open and dig in on cover), the rocket launcher, the boss tank and the staff car
		new Spec { Name = "Inf_Gebirgsjaeger", Title = "Mountain troops", Nation = German, Type = Infantry, Movement = 2, Ammo = 8,
			InfantryDamage = new[] { 45f, 25f }, TankDamage = new[] { 15f }, ArtileryDamage = new[] { 30f },
			Ability1 = WarUnit.SpecialAbilities.Ambush, Ability2 = WarUnit.SpecialAbilities.Entrench },
		new Spec { Name = "Fw190", Title = "Fw 190", Nation = German, Type = Tank, Movement = 4, Ammo = 6, Fuel = 20, Health = 90,
			TankDamage = new[] { 35f, 20f }, InfantryDamage = new[] { 40f, 25f }, ArtileryDamage = new[] { 40f, 25f } },
		new Spec { Name = "Gustav", Title = "80 cm Gustav", Nation = German, Type = Artilery, Movement = 0, Ammo = 4, Health = 300,
			TankDamage = new[] { 80f, 80f, 80f, 80f, 80f, 80f }, InfantryDamage = new[] { 80f, 80f, 80f, 80f, 80f, 80f },
			ArtileryDamage = new[] { 80f, 80f, 80f, 80f, 80f, 80f }, Setup = w => w.gameObject.AddComponent<GustavScript>() },
		new Spec { Name = "Kavaleriya", Title = "Cavalry", Nation = Russian, Type = Infantry, Movement = 4, Ammo = 6, Accuracy = 70,
			InfantryDamage = new[] { 35f }, TankDamage = new[] { 5f }, ArtileryDamage = new[] { 40f },
			AttackPriority = new[] { AIController.TargetType.SupplyTruck, AIController.TargetType.Infantry, AIController.TargetType.Artilery, AIController.TargetType.Tank },
			DetectionRange = 9, OptimalRange = 1 },
		new Spec { Name = "BT7", Title = "BT-7", Nation = Russian, Type = Tank, Movement = 4, Ammo = 8, Fuel = 20, Health = 110, Accuracy = 70,
			TankDamage = new[] { 35f, 20f }, InfantryDamage = new[] { 30f, 15f }, ArtileryDamage = new[] { 50f, 25f },
			AttackPriority = new[] { AIController.TargetType.Artilery, AIController.TargetType.Tank, AIController.TargetType.Infantry, AIController.TargetType.SupplyTruck },
			DetectionRange = 11, OptimalRange = 1 },
		new Spec { Name = "Inf_Rabochie", Title = "Workers' battalion", Nation = Russian, Type = Infantry, Movement = 2, Ammo = 4, Health = 25, Accuracy = 60,
			InfantryDamage = new[] { 20f }, TankDamage = new[] { 2f }, ArtileryDamage = new[] { 10f },
			AttackPriority = new[] { AIController.TargetType.Infantry, AIController.TargetType.Tank, AIController.TargetType.Artilery, AIController.TargetType.SupplyTruck },
			DetectionRange = 2, OptimalRange = 1 },
		new Spec { Name = "Inf_Pogranichniki", Title = "Border guards", Nation = Russian, Type = Infantry, Movement = 2, Ammo = 4, Health = 25, Accuracy = 60,
			InfantryDamage = new[] { 20f }, TankDamage = new[] { 2f }, ArtileryDamage = new[] { 10f },
			AttackPriority = new[] { AIController.TargetType.Infantry, AIController.TargetType.Tank, AIController.TargetType.Artilery, AIController.TargetType.SupplyTruck },
			DetectionRange = 2, OptimalRange = 1 },
		new Spec { Name = "Katusha", Title = "BM-13 rockets", Nation = Russian, Type = Artilery, Movement = 2, Ammo = 4, Fuel = 10, Health = 60, Accuracy = 100,
			TankDamage = new[] { 10f, 10f, 10f }, InfantryDamage = new[] { 10f, 10f, 10f }, ArtileryDamage = new[] { 10f, 10f, 10f },
			AttackPriority = new[] { AIController.TargetType.Infantry, AIController.TargetType.Tank, AIController.TargetType.Artilery, AIController.TargetType.SupplyTruck },
			DetectionRange = 3, OptimalRange = 3, Setup = w => w.fireEffectName = "Katusha" },
		new Spec { Name = "Kv1Boss", Title = "KV-1", Nation = Russian, Type = Tank, Movement = 2, Ammo = 10, Fuel = 20, Health = 200, Accuracy = 75,
			TankDamage = new[] { 40f, 25f }, InfantryDamage = new[] { 30f, 15f }, ArtileryDamage = new[] { 40f, 25f },
			AttackPriority = new[] { AIController.TargetType.Tank, AIController.TargetType.Infantry, AIController.TargetType.Artilery, AIController.TargetType.SupplyTruck },
			DetectionRange = 4, OptimalRange = 1 },
		new Spec { Name = "Officer_Car", Title = "Staff car", Nation = Russian, Type = Tank, Movement = 3, Ammo = 1, Fuel = 10, Health = 30,
			TankDamage = new[] { 1f }, InfantryDamage = new[] { 1f }, ArtileryDamage = new[] { 1f } },
	};

	public static Spec Find(string name)
	{
		Spec spec = All.Find(s => s.Name == name);
		if (spec == null) throw new KeyNotFoundException("No unit kind named " + name);
		return spec;
	}

	/// <summary>Registers each kind as a prefab (made on first load, kept out of the scene).</summary>
	public static void Register()
	{
		foreach (Spec spec in All)
		{
			Spec s = spec;
			Host.RegisterResource(s.Folder + s.Name, () => Make(s));
		}
	}

	/// <summary>The registered prefab of that kind, for inspector fields that hold a unit prefab.</summary>
	public static WarUnit Prefab(string name)
	{
		Spec spec = Find(name);
		return ((GameObject)Resources.Load(spec.Folder + spec.Name)).GetComponent<WarUnit>();
	}

	// Sprite names of a unit: facings "0".."5" (the name is the fire point index), walk frames "6".."11",
	// the frames of the special units up to "35", then the named frames.
	static readonly string[] UnitSprites = Names(36, "dead", "cammo", "ab_sniper", "icon");
	// Ability button frames by the ids UnitInterface sets, then the transport pair.
	static readonly string[] AbilitySprites = {
		"abil_march", "abil_barrage", "abil_apcr", "abil_suppressive", "abil_heal", "abil_supply", "abil_transportdn",
		"abil_charge", "abil_smoke", "abil_atgrenade", "abil_10", "abil_11", "abil_snipe", "abil_incendiary", "abil_entrench",
		"abil_15", "abil_16", "abil_ambush", "abil_none", "abil_transportup" };

	static string[] Names(int count, params string[] more)
	{
		List<string> names = new List<string>(Build.Numbers(count));
		names.AddRange(more);
		return names.ToArray();
	}

	/// <summary>Makes a unit of that kind: the root with WarUnit, sprite and collider, and its children.</summary>
	public static GameObject Make(Spec s)
	{
		GameObject unit = Build.Obj(s.Name);
		BoxCollider box = unit.AddComponent<BoxCollider>();
		box.size = new Vector3(0.24f, 0.2f, 0.1f);
		Build.Sprite(unit, s.ExtraSprites.Length == 0 ? UnitSprites : UnitSprites.Concat(s.ExtraSprites).ToArray());

		WarUnit w = unit.AddComponent<WarUnit>();
		w.nationType = s.Nation;
		w.unitType = s.Type;
		w.movementRange = s.Movement;
		w.health = s.Health;
		w.ammo = s.Ammo;
		w.fuel = s.Fuel;
		w.successRatePercent = s.Accuracy;
		w.tankDamage = s.TankDamage;
		w.infantryDamage = s.InfantryDamage;
		w.artileryDamage = s.ArtileryDamage;
		w.Ability1 = s.Ability1;
		w.Ability2 = s.Ability2;
		w.cannotShootAfterMove = s.CannotShootAfterMove;
		w.isMedic = s.IsMedic;
		w.isSapper = s.IsSapper;
		w.isAntiAerial = s.IsAntiAerial;
		w.movementSound = string.Empty;
		w.fireEffectName = s.Type == Infantry ? "RifleFire" : "CannonFire";
		w.levels = new WarUnit.Levels[0];
		if (s.AttackPriority != null)
		{
			AIController ai = unit.AddComponent<AIController>();
			ai.attackPriority = s.AttackPriority;
			ai.detectionRange = s.DetectionRange;
			ai.optimalRange = s.OptimalRange;
		}

		// the tooltip: its title is the name the combat log prints
		GameObject tooltip = Build.Obj("Tooltip", unit, 0.2f, 0.25f, -3);
		Build.Text("text", Build.Obj("Title", tooltip), s.Title);
		Build.Text("0", tooltip, "", 0, -0.05f);

		Build.Sprite(Build.Obj("Entrench", unit, 0, -0.05f), "entrench");
		Interface(unit, w);

		GameObject modifiers = Build.Obj("Modifiers", unit);
		foreach (string m in new[] { "Ammo", "Gas", "Suppressed", "Fatigued" })
			Build.Obj(m, modifiers).AddComponent<MeshRenderer>();
		foreach (string m in new[] { "ATGrenade", "APCR", "Charge", "Bombard" })
			Build.Obj(m, unit).AddComponent<MeshRenderer>();
		Build.Text("cost", Build.Obj("SupplyCost", unit), "");

		GameObject ui = Build.Obj("UnitParamsUI", unit, 0, -0.08f);
		for (int i = 1; i <= 3; i++) Build.Sprite(Build.Obj("rank" + i, ui), "rank");
		Build.Obj("life_bar", ui).AddComponent<tk2dSlicedSprite>();
		Build.Text("no1_text", ui, "1");
		Build.Text("no2_text", ui, "0");

		GameObject attack = Build.Obj("AttackUI", unit, 0, 0.08f);
		attack.AddComponent<AttackUI>();
		Build.Text("losses", attack);
		Build.Text("returnLosses", attack);

		// a fire point for each facing, turning around the unit, with its muzzle
		GameObject firePoints = Build.Obj("FirePoints", unit);
		for (int i = 0; i < 12; i++)
		{
			float a = i * Mathf.PI / 6;
			GameObject point = Build.Obj("FirePoint" + i, firePoints, 0.08f * Mathf.Cos(a), 0.08f * Mathf.Sin(a));
			Build.Obj("muzzle", point, 0.02f * Mathf.Cos(a), 0.02f * Mathf.Sin(a));
		}
		if (s.Setup != null) s.Setup(w);
		return unit;
	}

	/// <summary>The unit's panel (shown while it is selected, on the GUI layer): the two ability buttons, the
	/// damage texts and the fuel bar.</summary>
	static void Interface(GameObject unit, WarUnit w)
	{
		GameObject panel = Build.Obj("Interface", unit);
		panel.layer = 11;
		panel.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.28f, 0.02f);
		panel.AddComponent<UnitInterface>().aTexture = Build.Texture("bar");
		for (int i = 1; i <= 2; i++)
		{
			tk2dUIItem button = Build.Button("Ability" + i, panel, unit, "TriggerAbility" + i, null, 0.2f + 0.23f * i);
			Build.Sprite(Build.Obj("ButtonGraphic", button.gameObject), AbilitySprites).gameObject.layer = 11;
		}
		Build.Text("att_cannon_text", Build.Obj("att_cannon", panel, -0.3f, 0.05f), "");
		Build.Text("att_rifle_text", Build.Obj("att_rifle", panel, -0.3f, -0.05f), "");
		Build.Obj("fuel", panel, 0.2f, -0.1f);
		foreach (Transform t in panel.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = 11;
	}
}
