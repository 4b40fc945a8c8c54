using UnityEngine;

/// <summary>
/// The battle mission mission_02_Alitus: terrain of every kind the rules treat apart, a sapper, a medic,
/// artillery on both sides, units with Entrench, Transport, Smoke, Ambush, Heal and the attack abilities of
/// the abilities table, fog over two hexes and an Undo button;
/// and the hex features the map letters '~' (water), 'c' (coast), 'w' (barbed wire) and '*' (a hidden
/// mine) stand for.
/// </summary>
public static partial class MissionScene
{
	/// <summary>Rows 0-1: the infantry ground (hidden mines at (0,2) and (1,0), a minefield, wire, a river);
	/// rows 2-4: the tank fight (the rifles with a howitzer beside them, the Maxim behind them, the militia
	/// on its hill); rows 5-6: the ambush, the medics and three units around the T-26. Fog covers (2,0)
	/// and (2,1) until the motorised rifles mount their trucks.</summary>
	public static readonly MissionLayout Alitus = new MissionLayout
	{
		Map = new[]
		{
			"..*~~c.f..",
			"*m.w~c..h.",
			"..f#..f...",
			"..........",
			".sxh...f..",
			"...w....h.",
			"..f...s#..",
		},
		Cities = new[] { MissionLayout.SiteAt("Alytus", 3, 8, Russian, 300) },
		Units = new[]
		{
			MissionLayout.UnitAt("Pz38t", 3, 2),
			MissionLayout.UnitAt("Inf_Grenadiers", 1, 2),
			MissionLayout.UnitAt("Inf_Pioniere", 0, 0),
			MissionLayout.UnitAt("Inf_Sanitaeter", 6, 1),
			MissionLayout.UnitAt("Inf_Jaeger", 6, 0),
			MissionLayout.UnitAt("Inf_Schuetzen", 5, 5),
			MissionLayout.UnitAt("Pz38t", 5, 4),
			MissionLayout.UnitAt("Art_leFH18", 6, 4),
			MissionLayout.UnitAt("Inf_Strelki", 3, 3),
			MissionLayout.UnitAt("Art_M30", 2, 4),
			MissionLayout.UnitAt("Maxim", 3, 4),
			MissionLayout.UnitAt("Inf_Opolchenie", 4, 3),
			MissionLayout.UnitAt("T26", 6, 5),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, false, "Alytus"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies, false),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.UseTransport, true),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150) },
		Cash = 400,
		MaximumTurns = 12,
	};

	static readonly (int row, int column)[] AlitusFog = { (2, 0), (2, 1) };

	/// <summary>The mission, then what only it has: the truck sprites of the Transport ability, the fog
	/// that mounting the trucks (objective 2) lifts, and the Undo button on the GUI camera.</summary>
	public static void MakeAlitus()
	{
		Make(Alitus);
		Build.Sprite(Build.Obj("Transport", (Transform)null, 0, -50), Build.Numbers(6));

		// a cloud in front of each fogged hex: its collider hides the hex from highlights and paths
		FogOfWar fog = Build.Obj("FogOfWar").AddComponent<FogOfWar>();
		fog.unitsUnderFog = new WarUnit[0];
		foreach ((int row, int column) in AlitusFog)
		{
			GameObject cloud = Build.Obj("Fog" + (row * Alitus.Map[0].Length + column), fog.gameObject);
			cloud.transform.position = HexPosition(row, column) + new Vector3(0, 0, -4.5f);
			cloud.AddComponent<MeshRenderer>();
			cloud.AddComponent<BoxCollider>().size = new Vector3(HexWidth * 0.8f, HexHeight * 0.8f, 0.2f);
		}
		GameObject.Find("ObjectivesManager").GetComponent<ObjectivesManager>().objectives[2].fogUncovered = fog;

		GameObject gui = GameObject.Find("CameraGUI");
		tk2dUIItem undo = Build.Button("Undo", gui, GameObject.Find("UndoSystem"), "Undo", null, 1.3f, -0.55f);
		undo.transform.localPosition += new Vector3(0, 0, 10);
		Size(undo, 0.25f, 0.12f);
		Build.Text("text", undo.gameObject, "Undo");
		OnGuiLayer(undo.gameObject);
	}

	/// <summary>What a map letter adds to its hex besides the terrain: water and coast flags, a barbed wire
	/// object, or a hidden mine whose "Diffusable" child (the tap target that defuses it) shows only when
	/// a sapper stands next to it.</summary>
	static void Features(GameObject hex, Hexagon1 h, char letter)
	{
		if (letter == '~') h.isWater = true;
		else if (letter == 'c') h.isCoast = true;
		else if (letter == 'w') Build.Sprite(h.barbedWire = Build.Obj("BarbedWire", hex, 0, 0, -0.5f), "barbed_wire");
		else if (letter == '*')
		{
			GameObject mine = h.hiddenLandMine = Build.Obj("LandMine", hex, 0, 0, -0.5f);
			Build.Sprite(mine, "landmine");
			GameObject defuse = Build.Obj("Diffusable", mine);
			Build.Sprite(defuse, "defuse");
			defuse.AddComponent<BoxCollider>().size = new Vector3(HexWidth * 0.8f, HexHeight * 0.8f, 0.05f);
			defuse.SetActive(false);
		}
	}
}
