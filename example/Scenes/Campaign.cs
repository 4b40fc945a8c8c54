using System;
using UnityEngine;

/// <summary>
/// Campaign missions beyond Brest: Mogilev (turns, the AI, objectives, victory and defeat), Smolensk (the staff
/// car's documents, the rocket launcher, the boss tank, the plane, flanking and surrender) and Sevastopol (the
/// railway gun's cut-scene when Gara falls).
/// </summary>
public static class Campaign
{
	const WarUnit.Nation German = WarUnit.Nation.German, Russian = WarUnit.Nation.Russian;
	const ObjectivesManager.ObjectiveType ConquerCity = ObjectivesManager.ObjectiveType.ConquerCity,
		CaptureTowns = ObjectivesManager.ObjectiveType.CaptureTowns, KillUnit = ObjectivesManager.ObjectiveType.KillUnit;

	/// <summary>Registers the missions (after those already registered) and the rocket the launcher fires.</summary>
	public static void Register()
	{
		Host.RegisterScene("mission_05_Mogilev", () => MissionScene.Make(Mogilev));
		Host.RegisterScene("mission_07_Smolensk_city", SmolenskCity);
		Host.RegisterScene("mission_14_Sevastopol", Sevastopol);
		Host.RegisterResource("Effects/Katusha", () =>
		{
			GameObject rocket = Build.Obj("Katusha");
			rocket.AddComponent<MeshRenderer>();
			Build.Obj("Katusha_fire", rocket).AddComponent<MeshRenderer>();
			rocket.AddComponent<KatushaFire>();
			return rocket;
		});
	}

	/// <summary>July 1941 on the Dnieper, 9×10, five turns. The AI's units: cavalry that rides for the medics,
	/// a T-26 after tanks, a BT-7 after artillery, riflemen after infantry, militia in the open and border guards on
	/// a hill (both too weak for the enemy next to them: the militia flee, the guards dig in), and a machine gun
	/// and a howitzer that hold their place.</summary>
	public static readonly MissionLayout Mogilev = new MissionLayout
	{
		Map = new[]
		{
			".........f",
			".x........",
			"..........",
			"..........",
			"..........",
			"..........",
			"m....h....",
			"..........",
			".........f",
		},
		Cities = new[]
		{
			MissionLayout.SiteAt("Mogilev", 4, 5, Russian, 300),
			MissionLayout.SiteAt("Shklov", 2, 2, Russian, 150),
			MissionLayout.SiteAt("Buynichi", 7, 0, German),
		},
		Units = new[]
		{
			MissionLayout.UnitAt("Inf_Sanitaeter", 1, 1),
			MissionLayout.UnitAt("Inf_Gebirgsjaeger", 0, 5),
			MissionLayout.UnitAt("Pz38t", 4, 3),
			MissionLayout.UnitAt("Inf_Mg34", 6, 4),
			MissionLayout.UnitAt("Art_leFH18", 6, 0),
			MissionLayout.UnitAt("Inf_Grenadiers", 8, 3),
			MissionLayout.UnitAt("Kavaleriya", 1, 8),
			MissionLayout.UnitAt("Maxim", 3, 7),
			MissionLayout.UnitAt("T26", 4, 8),
			MissionLayout.UnitAt("Art_M30", 5, 8),
			MissionLayout.UnitAt("BT7", 5, 9),
			MissionLayout.UnitAt("Inf_Strelki", 7, 8),
			MissionLayout.UnitAt("Inf_Pogranichniki", 6, 5),
			MissionLayout.UnitAt("Inf_Rabochie", 8, 4),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(ConquerCity, false, "Mogilev"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.UseEntrench, false),
			MissionLayout.Objective(CaptureTowns, true, "Buynichi", "Shklov"),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150), ("Inf_Mg34", 180) },
		Cash = 500,
		MaximumTurns = 5,
	};

	/// <summary>Smolensk, 9×10: a staff car next to a panzer (its papers open when it dies), a KV-1 with four
	/// enemies around it, a machine gun with three Germans beside it and three more that can close in, a rocket
	/// launcher three hexes from the medics, and a T-26 next to the Fw 190.</summary>
	public static readonly MissionLayout Smolensk = new MissionLayout
	{
		Map = new[]
		{
			"h.........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			".........f",
		},
		Cities = new[] { MissionLayout.SiteAt("Smolensk", 2, 9, Russian, 300) },
		Units = new[]
		{
			MissionLayout.UnitAt("Pz38t", 1, 7),
			MissionLayout.UnitAt("Inf_Grenadiers", 3, 7),
			MissionLayout.UnitAt("Inf_Mg34", 5, 7),
			MissionLayout.UnitAt("Inf_Gebirgsjaeger", 4, 8),
			MissionLayout.UnitAt("Art_leFH18", 4, 6),
			MissionLayout.UnitAt("Inf_Grenadiers", 5, 2),
			MissionLayout.UnitAt("Inf_Mg34", 7, 2),
			MissionLayout.UnitAt("Inf_Grenadiers", 6, 1),
			MissionLayout.UnitAt("Pz38t", 6, 5),
			MissionLayout.UnitAt("Inf_Gebirgsjaeger", 4, 0),
			MissionLayout.UnitAt("Inf_Grenadiers", 7, 0),
			MissionLayout.UnitAt("Inf_Sanitaeter", 3, 4),
			MissionLayout.UnitAt("Fw190", 7, 7),
			MissionLayout.UnitAt("Officer_Car", 1, 8),
			MissionLayout.UnitAt("Kv1Boss", 4, 7),
			MissionLayout.UnitAt("Maxim", 6, 2),
			MissionLayout.UnitAt("Katusha", 0, 3),
			MissionLayout.UnitAt("T26", 7, 8),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(KillUnit, false, "Officer_Car"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.UseAPCR, true),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.DontLooseUnits, true),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150) },
		Cash = 600,
		MaximumTurns = 12,
	};

	/// <summary>Smolensk with what its events need beside the layout: the documents window under the main camera
	/// (hidden), the boss's immobilised sprites, and the Fw 190 as the unit not to lose.</summary>
	static void SmolenskCity()
	{
		MissionScene.Make(Smolensk);
		Build.Obj("SmolenskDocuments", GameObject.Find("Main Camera"), 0, 0, 5).AddComponent<MeshRenderer>().enabled = false;
		GameObject example = Build.Obj("Kv1Boss_Example", (Transform)null, 0, -50);
		string[] frames = Build.Numbers(36);
		Array.Resize(ref frames, 40);
		frames[36] = "dead"; frames[37] = "cammo"; frames[38] = "ab_sniper"; frames[39] = "icon";
		Build.Sprite(example, frames);
		Goal(2).targetUnit = new[] { GameObject.Find("Fw190").GetComponent<WarUnit>() };
	}

	/// <summary>Sevastopol, 16×28: the railway gun waits at hex 15,1 until Gara falls; the panzer beside Gara
	/// (in the middle of the first view) can take it in one move.</summary>
	public static readonly MissionLayout SevastopolLayout = new MissionLayout
	{
		Map = Rows(16, 28, (3, 7, 'h'), (4, 7, 'h'), (10, 10, 'f'), (10, 11, 'f'), (6, 20, 'f')),
		Cities = new[]
		{
			MissionLayout.SiteAt("Gara", 8, 14, Russian, 200),
			MissionLayout.SiteAt("Sevastopol", 7, 24, Russian, 400),
		},
		Units = new[]
		{
			MissionLayout.UnitAt("Gustav", 15, 1),
			MissionLayout.UnitAt("Pz38t", 8, 12),
			MissionLayout.UnitAt("Inf_Grenadiers", 9, 12),
			MissionLayout.UnitAt("Inf_Strelki", 7, 21),
			MissionLayout.UnitAt("T26", 5, 22),
			MissionLayout.UnitAt("Maxim", 7, 23),
			MissionLayout.UnitAt("Art_M30", 9, 25),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(CaptureTowns, false, "Gara", "Sevastopol"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies, true),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.TimeLimit, true),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150), ("Pz38t", 300) },
		Cash = 800,
		MaximumTurns = 15,
	};

	/// <summary>Sevastopol with its time limit: win within ten turns.</summary>
	static void Sevastopol()
	{
		MissionScene.Make(SevastopolLayout);
		Goal(2).turnsLimit = 10;
	}

	static ObjectivesManager.Objective Goal(int i)
	{
		return GameObject.Find("ObjectivesManager").GetComponent<ObjectivesManager>().objectives[i];
	}

	/// <summary>A map of grassland, rows by columns, with the given hexes of other terrain.</summary>
	static string[] Rows(int rows, int columns, params (int row, int column, char terrain)[] marks)
	{
		char[][] map = new char[rows][];
		for (int i = 0; i < rows; i++) map[i] = new string('.', columns).ToCharArray();
		foreach (var m in marks) map[m.row][m.column] = m.terrain;
		return Array.ConvertAll(map, r => new string(r));
	}
}
