using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// mission_04_Brody, the supply and economy mission: the supply bar's reinforcements (two by rail or
/// city, paratroopers and an air strike), a medic and a supply truck among worn-down units, an AA gun,
/// a station and two depots, and cities held by each side. Also the planes, the paratrooper and the
/// effects they load.
/// </summary>
public static class SupplyMission
{
	const WarUnit.Nation German = WarUnit.Nation.German, Russian = WarUnit.Nation.Russian;

	public static readonly MissionLayout Brody = new MissionLayout
	{
		Map = new[]
		{
			".........",
			".....f...",
			".........",
			"......h..",
			".........",
			".f.......",
			"...s.....",
			".........",
		},
		Cities = new[]
		{
			MissionLayout.SiteAt("Radziwillow", 1, 0, German),
			MissionLayout.SiteAt("Brody", 2, 4, Russian, 300),
			MissionLayout.SiteAt("Leszniow", 5, 5, Russian, 150),
		},
		Stations = new[] { MissionLayout.SiteAt("Krasne_Station", 4, 0, German, 100) },
		Depots = new[]
		{
			MissionLayout.SiteAt("Field_Depot", 1, 4, German, 50),
			MissionLayout.SiteAt("Brody_Depot", 4, 4, Russian, 120),
		},
		Units = new[]
		{
			MissionLayout.UnitAt("Inf_Sanitaeter", 2, 1),
			MissionLayout.UnitAt("Sup_OpelBlitz", 3, 2),
			MissionLayout.UnitAt("Inf_Grenadiers", 2, 2),
			MissionLayout.UnitAt("Inf_Mg34", 3, 1),
			MissionLayout.UnitAt("Pz38t", 4, 2),
			MissionLayout.UnitAt("Art_leFH18", 0, 8),
			MissionLayout.UnitAt("AA_61K", 7, 2),
			MissionLayout.UnitAt("Inf_Strelki", 2, 6),
			MissionLayout.UnitAt("T26", 5, 7),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, false, "Brody"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, false, "Brody_Depot"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.CaptureTowns, true, "Brody", "Leszniow"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ResupplyOneUnit, true),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.UseOneAirStrike, true),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.RecruitUnit, true),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150), ("Pz38t", 500), ("Inf_Paratrooper", 250), ("Air_Bf109f", 300) },
		Cash = 1000,
		MaximumTurns = 15,
		MaximumUnits = 7,
	};

	/// <summary>Units that start the mission worn down (row, column, strength, ammo, fuel; -1 keeps the
	/// full value): the MG team and the howitzer, far from the medics and the truck, need both.</summary>
	static readonly (int row, int column, float size, int ammo, int fuel)[] Worn =
	{
		(2, 2, 8, -1, -1),
		(3, 1, 4, 4, -1),
		(4, 2, -1, 3, 5),
		(0, 8, 7, 2, -1),
	};

	/// <summary>The hexes paratroopers may jump on. The AA gun at (7,2) covers (3,3); the supply plane's
	/// way to (1,7) passes within reach of the gun, its ways to (0,2) and (0,3) don't.</summary>
	static readonly (int row, int column)[] DropZone = { (0, 2), (0, 3), (1, 7), (3, 3) };

	/// <summary>The map lies this far toward the camera, so that its units (one nearer than their hex)
	/// stand at the supply plane's flying height, -4: an AA gun reaches a plane within 1 unit, in 3D.</summary>
	const float Depth = -3f;

	public static void Make()
	{
		MissionScene.Make(Brody);
		foreach (string root in new[] { "HexMap", "Cities", "RailStations", "SupplyDepots", "Units" })
			GameObject.Find(root).transform.position += new Vector3(0, 0, Depth);

		HexMap map = GameObject.Find("HexMap").GetComponent<HexMap>();
		foreach (var (row, column) in DropZone)
			map.transform.FindChild("Hexagon" + (row * map.columns + column)).GetComponent<Hexagon1>().isParatroop = true;

		foreach (UnitManager.Unit u in GameObject.Find("UnitManager").GetComponent<UnitManager>().units)
			foreach (var w in Worn)
				if ((int)u.position.x == w.row && (int)u.position.y == w.column)
				{
					WornUnit worn = u.unit.gameObject.AddComponent<WornUnit>();
					(worn.size, worn.ammo, worn.fuel) = (w.size, w.ammo, w.fuel);
				}

		AudioSource crash = Build.Obj("plane_crash").AddComponent<AudioSource>();
		crash.clip = new AudioClip { name = "plane_crash" };
		crash.playOnAwake = false;
	}

	/// <summary>The planes the supply bar sends (each with its six heading sprites), the paratrooper
	/// the supply plane drops, and the flak and capture effects.</summary>
	public static void RegisterResources()
	{
		Host.RegisterResource("FighterPlane", () =>
		{
			GameObject plane = Build.Obj("FighterPlane");
			Build.Sprite(plane, Build.Numbers(6));
			plane.AddComponent<FighterPlane>().destination = new List<Vector2>();
			return plane;
		});
		Host.RegisterResource("SupplyPlane_2", () =>
		{
			GameObject plane = Build.Obj("SupplyPlane_2");
			Build.Sprite(plane, Build.Numbers(6));
			plane.AddComponent<SupplyPlane>().destination = new List<Vector2>();
			return plane;
		});
		Host.RegisterResource("ParatroopersAir", () =>
		{
			GameObject para = Build.Obj("ParatroopersAir");
			Build.Sprite(para, "parachute");
			para.AddComponent<SupplyParatrooper>();
			return para;
		});
		foreach (string effect in new[] { "Flak", "ConquerCity" })
		{
			string name = effect;
			Host.RegisterResource("Effects/" + name, () => Build.Obj(name));
		}
	}
}

/// <summary>
/// A scene unit that starts the mission worn down by earlier fighting. WarUnit's Awake takes the
/// inspector's strength, ammo and fuel as the unit's full values, so the wear comes after it.
/// </summary>
public class WornUnit : MonoBehaviour
{
	public float size = -1;
	public int ammo = -1, fuel = -1;

	void Awake()
	{
		WarUnit unit = GetComponent<WarUnit>();
		if (size >= 0) unit.unitSize = unit.unitSizeAux = size;
		if (ammo >= 0) unit.ammo = ammo;
		if (fuel >= 0) unit.fuel = fuel;
	}
}
