using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mission's layout: the map, the cities, stations and depots, the units, the objectives and the
/// reinforcements. <see cref="MissionScene.Make"/> builds a mission scene from it.
/// </summary>
public class MissionLayout
{
	/// <summary>One string a row (row = x, from the top), one letter a column (column = y, from the left);
	/// the letters are the keys of <see cref="MissionScene.Terrain"/>. Every row has the same length.</summary>
	public string[] Map;
	public Site[] Cities = new Site[0], Stations = new Site[0], Depots = new Site[0];
	public Placement[] Units = new Placement[0];
	public Goal[] Objectives = new Goal[0];
	/// <summary>The supply bar's rows (and the stations' offer): unit prefab names and costs.</summary>
	public (string unit, int cost)[] Reinforcements = new (string, int)[0];
	public int Cash = 500, MaximumTurns = 20, MaximumUnits = 20;

	public class Site
	{
		public string Name;
		public int Row, Column;
		public WarUnit.Nation Nation;
		public int Income = 100;
	}

	/// <summary>A unit of the kind <see cref="Unit"/> (a name in <see cref="UnitPrefabs.All"/>) on a hex.</summary>
	public class Placement
	{
		public string Unit;
		public int Row, Column;
	}

	/// <summary>An objective: ConquerCity names a city, station or depot; CaptureTowns names cities;
	/// KillUnit names units (every placed unit of those names): after a load only the names UnitManager binds again
	/// stay targets (Officer_Car in objective 0, Truck1..Truck4 in objective 1), the others count as destroyed.</summary>
	public class Goal
	{
		public ObjectivesManager.ObjectiveType Type;
		public string[] Targets;
		public bool Optional;
	}

	public static Site SiteAt(string name, int row, int column, WarUnit.Nation nation, int income = 100)
	{
		return new Site { Name = name, Row = row, Column = column, Nation = nation, Income = income };
	}
	public static Placement UnitAt(string unit, int row, int column) { return new Placement { Unit = unit, Row = row, Column = column }; }
	public static Goal Objective(ObjectivesManager.ObjectiveType type, bool optional, params string[] targets)
	{
		return new Goal { Type = type, Optional = optional, Targets = targets };
	}
}

/// <summary>
/// The mission scenes: every root the mission scripts look up, built from a <see cref="MissionLayout"/>.
/// Objects are made in wake order: an object another script's Awake asks for is made first.
/// </summary>
public static partial class MissionScene
{
	const WarUnit.Nation German = WarUnit.Nation.German, Russian = WarUnit.Nation.Russian;

	/// <summary>The letters of a layout's map: the hex type and its defence bonus (100 = none).</summary>
	public static readonly Dictionary<char, (HexMap.HexType type, int defense)> Terrain = new Dictionary<char, (HexMap.HexType, int)>
	{
		{ '.', (HexMap.HexType.Grasslands, 100) },
		{ 'h', (HexMap.HexType.Hills, 150) },
		{ 'f', (HexMap.HexType.Forest, 125) },
		{ 's', (HexMap.HexType.Swamp, 80) },
		{ 'm', (HexMap.HexType.Minefields, 100) },
		{ 'x', (HexMap.HexType.Hedgehogs, 100) },
		{ '#', (HexMap.HexType.Blocked, 100) },
		{ '_', (HexMap.HexType.BlackFuckingHole, 100) },
		// grassland hexes with a feature (see Features): water, coast, barbed wire, a hidden mine
		{ '~', (HexMap.HexType.Grasslands, 100) },
		{ 'c', (HexMap.HexType.Grasslands, 100) },
		{ 'w', (HexMap.HexType.Grasslands, 100) },
		{ '*', (HexMap.HexType.Grasslands, 100) },
	};

	/// <summary>Hex (0,0) sits here; columns go right 0.3 apart, rows go down 0.22 apart, odd rows half a
	/// column to the right (an odd row's diagonal neighbours are at column+1, an even row's at column-1).</summary>
	static readonly Vector3 MapOrigin = new Vector3(4f, 1f, 0f);
	const float HexWidth = 0.3f, HexHeight = 0.22f;

	public static Vector3 HexPosition(int row, int column)
	{
		return MapOrigin + new Vector3(column * HexWidth + (row % 2) * HexWidth / 2, -row * HexHeight, 0);
	}

	// HexMap.HighlightHex shows ids 0 (move), 2 (attack), 3 (plain), 4 (supply), 7 (special attack) and 11
	// (attack through partial sight).
	static readonly string[] HexSprites = {
		"hex_move", "hex_friend", "hex_attack", "hex_plain", "hex_supply", "hex_5", "hex_6", "hex_special",
		"hex_8", "hex_9", "hex_10", "hex_attack_partial" };

	/// <summary>Resources a mission loads: the unit prefabs, effects, and the console's skin and textures.</summary>
	public static void RegisterResources()
	{
		UnitPrefabs.Register();
		foreach (string effect in new[] { "Shrapnel", "SmokeHurt", "Parachute_diamond", "PlaneShoot", "RifleFire", "CannonFire",
			"CannonFire1", "Promotion", "SmokeScreen" })
		{
			string name = effect;
			Host.RegisterResource("Effects/" + name, () => Build.Obj(name));
		}
		Host.RegisterResource("Effects/FireBurning", () =>
		{
			GameObject fire = Build.Obj("FireBurning");
			Build.Obj("Smoke", fire);
			return fire;
		});
		Host.RegisterResource("UI/ConsoleSkin", () => new GUISkin { name = "ConsoleSkin" });
		foreach (string texture in new[] { "bg_combatlog", "up", "down" })
		{
			string name = texture;
			Host.RegisterResource("UI/" + name, () => Build.Texture(name, 16, 16));
		}
	}

	/// <summary>The first mission: an 8×8 map on the Bug, four units a side.</summary>
	public static readonly MissionLayout Brest = new MissionLayout
	{
		Map = new[]
		{
			"..f..h..",
			".f...f..",
			"..h....f",
			"........",
			"...s....",
			".f....h.",
			"...ff...",
			"h.......",
		},
		Cities = new[]
		{
			MissionLayout.SiteAt("Terespol", 3, 0, German),
			MissionLayout.SiteAt("Brest", 3, 6, Russian, 300),
			MissionLayout.SiteAt("Zhabinka", 6, 6, Russian, 150),
		},
		Stations = new[] { MissionLayout.SiteAt("Terespol_Station", 5, 0, German, 100) },
		Depots = new[] { MissionLayout.SiteAt("Brest_Depot", 1, 6, Russian, 100) },
		Units = new[]
		{
			MissionLayout.UnitAt("Inf_Grenadiers", 3, 1),
			MissionLayout.UnitAt("Inf_Mg34", 2, 2),
			MissionLayout.UnitAt("Pz38t", 4, 3),
			MissionLayout.UnitAt("Art_leFH18", 4, 1),
			MissionLayout.UnitAt("Inf_Strelki", 3, 6),
			MissionLayout.UnitAt("Maxim", 2, 5),
			MissionLayout.UnitAt("T26", 4, 5),
			MissionLayout.UnitAt("Truck1", 3, 7),
		},
		// A unit to destroy is named as the game re-binds targets after loading a save: "Truck1".."Truck4"
		// are the second objective's targets in every mission.
		Objectives = new[]
		{
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, false, "Brest"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.KillUnit, false, "Truck1"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.CaptureTowns, true, "Zhabinka"),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150) },
		Cash = 500,
		MaximumTurns = 15,
	};

	/// <summary>Builds a mission scene from a layout. Wake order: the camera (CameraScript) before the map
	/// that asks for it, the sound manager before Player_Human, the abilities table before the units, the
	/// units and ObjectivesManager before UnitManager.</summary>
	public static void Make(MissionLayout m)
	{
		int rows = m.Map.Length, columns = m.Map[0].Length;
		GameObject limits = Build.Obj("MapLimits");
		Transform topLeft = Build.Obj("TopLeft", limits).transform, bottomRight = Build.Obj("BottomRight", limits).transform;
		topLeft.position = HexPosition(0, 0) + new Vector3(-0.4f, 0.25f, 0);
		bottomRight.position = HexPosition(rows - 1, columns - 1) + new Vector3(0.4f, -0.25f, 0);

		tk2dUIItem endTurn = MainCamera((topLeft.position + bottomRight.position) / 2, topLeft, bottomRight);
		CameraGui(m);
		Managers();

		HumanPlayer human = Build.Obj("Player_Human").AddComponent<HumanPlayer>();
		human.nation = German;
		human.cash = m.Cash;
		human.guiSkin = new GUISkin { name = "HumanSkin" };
		Build.Obj("PlayerAI").AddComponent<AIPlayer>().nation = Russian;

		Hexagon1[,] hexes = Map(m, rows, columns);
		endTurn.sendMessageTarget = hexes[0, 0].transform.parent.gameObject;
		Dictionary<string, Component> sites = Sites(m, hexes);
		List<(WarUnit unit, MissionLayout.Placement at)> units = Units(m);
		Objectives(m, hexes, sites, units);

		UnitManager manager = Build.Obj("UnitManager").AddComponent<UnitManager>();
		manager.rows = rows;
		manager.columns = columns;
		manager.units = units.ConvertAll(u => new UnitManager.Unit
		{
			unit = u.unit, position = new Vector2(u.at.Row, u.at.Column), team = u.unit.nationType
		}).ToArray();
	}

	/// <summary>The main camera with CameraScript, the turn banner, the message text, the in-game menu
	/// and, after it (the menu looks the button up before the button moves to the GUI camera), the end
	/// turn button. Returns the button, whose target (the map) is made later.</summary>
	static tk2dUIItem MainCamera(Vector3 center, Transform limit1, Transform limit2)
	{
		Camera cam = Build.Camera("Main Camera", true, 1);
		cam.transform.position = new Vector3(center.x, center.y, -100);
		CameraScript script = cam.gameObject.AddComponent<CameraScript>();
		script.limit1 = limit1;
		script.limit2 = limit2;

		GameObject flag = Build.Obj("EndTurnFlag", cam.gameObject, 0, 0.4f, 10);
		Build.Sprite(flag, "enemy_turn", "your_turn");
		script.endTurnNumber = Build.Text("number", flag, "");
		Build.Text("MessageText", cam.gameObject).transform.localPosition = new Vector3(0, 0.2f, 10);

		GameObject menuObject = Build.Obj("InGameMenu", cam.gameObject, 0, 0.9f, 20);
		menuObject.layer = 11;
		InGameMenu menu = menuObject.AddComponent<InGameMenu>();
		GameObject buttons = Build.Obj("igmButtons", menuObject, 0, -1, 5);
		buttons.layer = 11;
		// the first four labels are set by InGameMenu from the language file
		string[] names = { "Objectives", "Resume", "Surrender", "SaveExit", "MainMenu", "Restart" };
		string[] labels = { "", "", "", "", "Level select", "Restart" };
		TextMesh[] texts = new TextMesh[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			tk2dUIItem button = Build.Button(names[i], buttons, menuObject, names[i], "", -0.75f + 0.3f * i, 0.2f);
			Size(button, 0.28f, 0.12f);
			texts[i] = Build.Text("text", button.gameObject, labels[i]);
		}
		menu.igmButtons = buttons;
		menu.objectives = texts[0];
		menu.resume = texts[1];
		menu.surrender = texts[2];
		menu.saveexit = texts[3];
		buttons.SetActive(false);
		Size(Build.Button("IGMButton", menuObject, menuObject, "Pause", ""), 0.15f, 0.1f);

		GameObject end = Build.Obj("EndTurnButton", cam.gameObject, 1.3f, -0.85f, 10);
		end.layer = 11;
		tk2dUIItem endTurn = end.AddComponent<tk2dUIItem>();
		end.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.02f);
		endTurn.SendMessageOnClickMethodName = "EndTurn";
		endTurn.SendMessageOnClickArgument = "";
		end.AddComponent<EndButtonPosition>();
		// sprite 17 is the "objectives done" frame
		List<string> frames = new List<string>();
		for (int i = 0; i < 17; i++) frames.Add("end_turn_" + i);
		frames.Add("end_turn_done");
		Build.Sprite(Build.Obj("ButtonGraphic", end), frames.ToArray());
		OnGuiLayer(menuObject);
		OnGuiLayer(end);
		return endTurn;
	}

	/// <summary>The GUI camera (layer 11) with the two supply bars; the second one is shown when the
	/// mission starts.</summary>
	static void CameraGui(MissionLayout m)
	{
		Camera gui = Build.Camera("CameraGUI", false, 1, 1 << 11, -10);
		SupplyBar("SupplyDepotBar", gui.gameObject, m);
		SupplyBar("SupplyDepotBar2", gui.gameObject, m).SetActive(false);
		OnGuiLayer(gui.gameObject);
	}

	/// <summary>A supply bar: its arrow button (with the cash), and in bkg the slots 0 (resupply) to 11
	/// (reinforcements), each a button with a tweened graphic and its cost; slot 12 is a spare graphic.</summary>
	static GameObject SupplyBar(string name, GameObject gui, MissionLayout m)
	{
		GameObject bar = Build.Obj(name, gui, 0, -0.925f, 10);
		bar.layer = 11;
		bar.AddComponent<BoxCollider>();
		tk2dUIItem arrow = Build.Button("ButtonGraphic_", bar, bar, "Toggle", "FinishToggle", 0.6f, 0.12f);
		Size(arrow, 0.2f, 0.12f);
		Build.Sprite(arrow.gameObject, "up", "down");
		Build.Text("cash", arrow.gameObject, "");

		GameObject bkg = Build.Obj("bkg", bar, 0, -0.06f);
		bkg.layer = 11;
		bkg.AddComponent<BoxCollider>().size = new Vector3(1.7f, 0.16f, 0.02f);
		// behind its slots, so a held touch reaches the slot's tooltip
		bkg.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0.03f);
		for (int i = 0; i <= 12; i++)
		{
			GameObject slot;
			tk2dUIItem item = null;
			if (i < 12)
			{
				item = Build.Button(i.ToString(), bkg, bar, "Clicked", i.ToString(), -0.78f + 0.13f * i, 0);
				Size(item, 0.12f, 0.12f);
				slot = item.gameObject;
			}
			else slot = Build.Obj("12", bkg, -0.78f + 0.13f * i, 0);
			GameObject graphic = Build.Obj("ButtonGraphic", slot);
			graphic.AddComponent<tk2dUITweenItem>().uiItem = item;
			Build.Sprite(graphic, i == 0 ? "resupply" : "empty");
			Build.Text("cost", graphic, "");
		}

		SupplyDepotBar supply = bar.AddComponent<SupplyDepotBar>();
		supply.bkg = bkg.transform;
		supply.reinforcements = Array.ConvertAll(m.Reinforcements, r => new SupplyDepotBar.UnitReinforcements
		{
			unit = UnitPrefabs.Prefab(r.unit), cost = r.cost
		});
		return bar;
	}

	/// <summary>The singletons the battle scripts ask for, and the templates they clone by name.</summary>
	static void Managers()
	{
		// HumanPlayer's Awake asks for the sound manager, the units' Awake for the abilities table.
		GameObject sound = Build.Obj("SoundManager");
		sound.AddComponent<SoundManager>().clips = Array.ConvertAll(new[] {
			"airplane", "planeshoot", "crash_3", "machine_gun", "Grenade Explosion-SoundBible.com-2100581469", "die_explosion",
			"tank_move2", "march", "Reload", "SuppressionFire", "Sniper", "Smoke", "Molotov", "Entrench", "Cammouflage", "AtGrenade" },
			n => new AudioClip { name = n });
		Build.Obj("AbilitiesManager").AddComponent<AbilitiesManager>().abilities = Abilities();
		Build.Obj("ScrollTextManager").AddComponent<ScrollTextManager>().skin = new GUISkin { name = "ScrollTextSkin" };
		Build.Obj("BubbleInfo").AddComponent<BubbleInfo>();
		Build.Obj("UndoSystem").AddComponent<UndoSystem>();

		// ten attack arrows, parked away from the map
		GameObject pool = Build.Obj("PoolManager");
		PoolManager pm = pool.AddComponent<PoolManager>();
		for (int i = 0; i < pm.arrows.Length; i++)
		{
			pm.arrows[i] = Build.Obj("Arrow" + i, pool, 100, 100).AddComponent<ScrollingArrow>();
			pm.arrows[i].gameObject.AddComponent<MeshRenderer>();
		}

		GameObject marker = Build.Obj("SelectedUnitPrefab", (Transform)null, 0, -50);
		Build.Sprite(marker, "select_fire_a", "select_fire_b", "select_move_a", "select_move_b");
		marker.AddComponent<tk2dSpriteAnimator>();
		marker.AddComponent<SelectedUnitPrefab>();

		Build.Obj("InputManager").AddComponent<InputManager>();

		// the tooltip templates, kept out of sight
		GameObject ability = Build.Obj("Tooltip_Ability", (Transform)null, 0, -50);
		Build.Text("text", Build.Obj("Title", ability), "");
		Build.Text("0", ability, "", 0, -0.05f);
		TextMesh second = Build.Text("2", ability, "", 0, -0.1f);
		MeshRenderer bg = Build.Obj("bg", second.gameObject).AddComponent<MeshRenderer>();
		bg.enabled = false;
		GameObject promotion = Build.Obj("Tooltip_Promotion", (Transform)null, 0, -50);
		Build.Text("text", Build.Obj("Title", promotion), "");
		Build.Text("0", promotion, "", 0, -0.05f);
		Build.Text("1", promotion, "", 0, -0.1f);
	}

	/// <summary>One row per ability. Entrench, Ambush, Transport, Heal, Supply and None act in WarUnit
	/// itself and keep neutral rows.</summary>
	static AbilitiesManager.Ability[] Abilities()
	{
		List<AbilitiesManager.Ability> rows = new List<AbilitiesManager.Ability>();
		foreach (WarUnit.SpecialAbilities a in Enum.GetValues(typeof(WarUnit.SpecialAbilities)))
			rows.Add(new AbilitiesManager.Ability { AbilityName = a });
		AbilitiesManager.Ability Row(WarUnit.SpecialAbilities a) { return rows[(int)a]; }

		var apcr = Row(WarUnit.SpecialAbilities.APCR);
		apcr.isAPCRAttack = apcr.isSpecialAbility = true;
		apcr.DamageMultiplierTank = 1.5f; apcr.AmmoMultiplier = 2;
		var grenade = Row(WarUnit.SpecialAbilities.ATGrenade);
		grenade.isATGrenadeAttack = grenade.isSpecialAbility = true;
		grenade.RangeTank = 1; grenade.RangeInfantry = 1; grenade.DamageMultiplierTank = 3f; grenade.SuccessRate = 90;
		var barrage = Row(WarUnit.SpecialAbilities.Barrage);
		barrage.isBarrageAttack = barrage.isSpecialAbility = true;
		barrage.DamageMultiplierTank = 0.8f; barrage.DamageMultiplierInfantry = 0.8f; barrage.AmmoMultiplier = 2;
		var charge = Row(WarUnit.SpecialAbilities.Charge);
		charge.isChargeAttack = charge.isSpecialAbility = charge.canRunAndGun = true;
		charge.RangeTank = 1; charge.RangeInfantry = 1; charge.DamageMultiplierInfantry = 1.5f; charge.DefenseMultiplier = 0.8f; charge.MovementBonus = 1;
		var fire = Row(WarUnit.SpecialAbilities.Incendiary);
		fire.isIncendiaryAttack = fire.isSpecialAbility = true;
		fire.RangeTank = 1; fire.RangeInfantry = 1; fire.DamageMultiplierTank = 1.25f; fire.DamageMultiplierInfantry = 1.75f;
		var march = Row(WarUnit.SpecialAbilities.March);
		march.MovementBonus = 2;
		var snipe = Row(WarUnit.SpecialAbilities.Snipe);
		snipe.isSniperAttack = snipe.isSpecialAbility = true;
		snipe.RangeInfantry = 2; snipe.DamageMultiplierInfantry = 1.5f; snipe.SuccessRate = 95;
		var suppress = Row(WarUnit.SpecialAbilities.Suppressive);
		suppress.isSuppressiveAttack = suppress.isSpecialAbility = true;
		suppress.DamageMultiplierTank = 0.3f; suppress.DamageMultiplierInfantry = 0.5f; suppress.AmmoMultiplier = 2;
		return rows.ToArray();
	}

	/// <summary>The map: HexMap with its hexes, each with its terrain, a sprite (plain), an animation, a
	/// collider on layer 0 and a tooltip handler.</summary>
	static Hexagon1[,] Map(MissionLayout m, int rows, int columns)
	{
		GameObject mapObject = Build.Obj("HexMap");
		HexMap map = mapObject.AddComponent<HexMap>();
		map.rows = rows;
		map.columns = columns;
		map.matBorderMove = new Material { name = "BorderMove" };
		map.matBorderAerial = new Material { name = "BorderAerial" };
		tk2dSpriteCollectionData sprites = tk2dSpriteCollectionData.Create("hexes", HexSprites);
		Hexagon1[,] hexes = new Hexagon1[rows, columns];
		for (int r = 0; r < rows; r++)
		{
			if (m.Map[r].Length != columns) throw new ArgumentException("Row " + r + " of the map has not " + columns + " hexes");
			for (int c = 0; c < columns; c++)
			{
				GameObject hex = Build.Obj("Hexagon" + (r * columns + c), mapObject);
				hex.transform.position = HexPosition(r, c);
				hex.AddComponent<tk2dSprite>().SetSprite(sprites, 3);
				hex.AddComponent<MeshRenderer>();
				hex.AddComponent<Animation>();
				hex.AddComponent<BoxCollider>().size = new Vector3(HexWidth, HexHeight, 0.05f);
				Hexagon1 h = hexes[r, c] = hex.AddComponent<Hexagon1>();
				(h.hexType, h.defenseBonus) = Terrain[m.Map[r][c]];
				Features(hex, h, m.Map[r][c]);
				hex.AddComponent<ObjectHandler>();
			}
		}
		return hexes;
	}

	/// <summary>The roots Cities, RailStations and SupplyDepots with a child for each site, linked to its hex.
	/// Stations offer the layout's reinforcements that come by rail; depots ammo, fuel and strength
	/// (shown with the first reinforcement's icon).</summary>
	static Dictionary<string, Component> Sites(MissionLayout m, Hexagon1[,] hexes)
	{
		Dictionary<string, Component> sites = new Dictionary<string, Component>();
		GameObject cities = Build.Obj("Cities");
		foreach (MissionLayout.Site s in m.Cities)
		{
			City city = Build.Obj(s.Name, cities).AddComponent<City>();
			city.occupyingNation = s.Nation;
			city.incomeOnCapture = s.Income;
			GameObject target = Build.Obj("pulsating_target", city.gameObject);
			target.AddComponent<Animation>();
			Build.Sprite(target, "Sel_small", "Sel_small_2");
			hexes[s.Row, s.Column].city = city;
			sites[s.Name] = city;
		}

		WarUnit[] offer = Array.ConvertAll(m.Reinforcements, r => UnitPrefabs.Prefab(r.unit));
		// paratroopers and the air strike come by air, not by rail
		var byRail = Array.FindAll(m.Reinforcements, r => r.unit != "Inf_Paratrooper" && r.unit != "Air_Bf109f");
		GameObject stations = Build.Obj("RailStations");
		foreach (MissionLayout.Site s in m.Stations)
		{
			RailStation station = Build.Obj(s.Name, stations).AddComponent<RailStation>();
			station.transform.position = HexPosition(s.Row, s.Column);
			station.occupyingNation = s.Nation;
			station.incomeOnCapture = s.Income;
			station.reinforcements = Array.ConvertAll(byRail, r => UnitPrefabs.Prefab(r.unit));
			station.reinforcementsCosts = Array.ConvertAll(byRail, r => r.cost);
			for (int i = 0; i < byRail.Length; i++) Build.Text("reinf_cost", SiteButton(station.gameObject, i));
			hexes[s.Row, s.Column].station = station;
			sites[s.Name] = station;
		}

		GameObject depots = Build.Obj("SupplyDepots");
		foreach (MissionLayout.Site s in m.Depots)
		{
			SupplyDepot depot = Build.Obj(s.Name, depots).AddComponent<SupplyDepot>();
			depot.transform.position = HexPosition(s.Row, s.Column);
			depot.occupyingNation = s.Nation;
			depot.incomeOnCapture = s.Income;
			WarUnit icon = offer.Length > 0 ? offer[0] : null;
			depot.reinforcements = new[] { icon, icon, icon };
			depot.reinforcementsCosts = new[] { 30, 30, 50 };
			for (int i = 0; i < 3; i++) SiteButton(depot.gameObject, i);
			hexes[s.Row, s.Column].depot = depot;
			sites[s.Name] = depot;
		}
		return sites;
	}

	/// <summary>A station's or depot's purchase button Item{i} (hidden until the site is opened): it sends
	/// Clicked(i) to the site. InputManager keeps an open station open on a tap of a name like "Item".</summary>
	static GameObject SiteButton(GameObject site, int i)
	{
		GameObject button = Build.Obj("Item" + i, site);
		button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
		tk2dUIItem item = button.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = site;
		item.SendMessageOnClickMethodName = "Clicked";
		item.SendMessageOnClickArgument = i;
		Build.Sprite(Build.Obj("ButtonGraphic", button), "icon");
		return button;
	}

	/// <summary>The units, German ones under Units and Russian ones under Units/Soviet (where a saved game
	/// puts them), each on its hex.</summary>
	static List<(WarUnit, MissionLayout.Placement)> Units(MissionLayout m)
	{
		GameObject root = Build.Obj("Units");
		GameObject soviet = Build.Obj("Soviet", root);
		List<(WarUnit, MissionLayout.Placement)> units = new List<(WarUnit, MissionLayout.Placement)>();
		foreach (MissionLayout.Placement p in m.Units)
		{
			UnitPrefabs.Spec spec = UnitPrefabs.Find(p.Unit);
			GameObject go = UnitPrefabs.Make(spec);
			go.transform.parent = (spec.Nation == German ? root : soviet).transform;
			go.transform.position = HexPosition(p.Row, p.Column) + new Vector3(-0.01f, 0, -1);
			WarUnit unit = go.GetComponent<WarUnit>();
			unit.row = p.Row;
			unit.column = p.Column;
			units.Add((unit, p));
		}
		return units;
	}

	/// <summary>ObjectivesManager (it moves under the GUI camera) with its objectives, the victory message,
	/// the briefing (objective rows, legend, start and back buttons) and the victory panel.</summary>
	static void Objectives(MissionLayout m, Hexagon1[,] hexes, Dictionary<string, Component> sites,
		List<(WarUnit unit, MissionLayout.Placement at)> units)
	{
		GameObject root = Build.Obj("ObjectivesManager");
		ObjectivesManager om = root.AddComponent<ObjectivesManager>();
		om.maximumTurns = m.MaximumTurns;
		om.maximumUnitsForPlayer = m.MaximumUnits;
		om.guiSkin = new GUISkin { name = "BriefingSkin" };
		om.briefingRect2 = new Rect(10, 0, 0, 0);
		om.objectives = Array.ConvertAll(m.Objectives, g =>
		{
			var o = (ObjectivesManager.Objective)Activator.CreateInstance(typeof(ObjectivesManager.Objective), true);
			o.objectiveType = g.Type;
			o.optional = g.Optional;
			o.targetUnit = new WarUnit[0];
			o.targetCities = new ObjectivesManager.Objective.TargetCities[0];
			if (g.Type == ObjectivesManager.ObjectiveType.ConquerCity)
			{
				MissionLayout.Site s = Array.Find(m.Cities, x => x.Name == g.Targets[0]) ?? Array.Find(m.Stations, x => x.Name == g.Targets[0])
					?? Array.Find(m.Depots, x => x.Name == g.Targets[0]);
				o.hexToConquer = hexes[s.Row, s.Column];
			}
			else if (g.Type == ObjectivesManager.ObjectiveType.CaptureTowns)
				o.targetCities = Array.ConvertAll(g.Targets, t => new ObjectivesManager.Objective.TargetCities { city = (City)sites[t] });
			else if (g.Type == ObjectivesManager.ObjectiveType.KillUnit)
				o.targetUnit = units.FindAll(u => Array.IndexOf(g.Targets, u.at.Unit) >= 0).ConvertAll(u => u.unit).ToArray();
			return o;
		});

		Build.Text("text", Build.Obj("VictoryDecisive", root, 0, 0.3f, -6), "");

		GameObject briefing = om.Briefing = Build.Obj("Briefing", root, 0, 0, 0);
		briefing.AddComponent<MeshRenderer>();
		Build.Obj("ScrollableArea", briefing, 0.2f, 0).AddComponent<tk2dUIScrollableArea>();
		Size(Build.Button("start", briefing, root, "StartMission", "", 1.1f, -0.8f), 0.4f, 0.15f);
		Size(Build.Button("back", briefing, root, "BackToLevelSelect", "", -1.1f, -0.8f), 0.4f, 0.15f);
		ObjectiveRows(briefing, m.Objectives.Length);
		GameObject legend = Build.Obj("Legend", briefing, 1.0f, 0.6f);
		om.legend1Title = Build.Text("legend1Title", legend, "", 0, 0);
		om.legend1Desc = Build.Text("legend1Desc", legend, "", 0, -0.08f);
		om.legend2Title = Build.Text("legend2Title", legend, "", 0, -0.2f);
		om.legend2Desc = Build.Text("legend2Desc", legend, "", 0, -0.28f);
		om.legend3Title = Build.Text("legend3Title", legend, "", 0, -0.4f);
		om.legend3Desc = Build.Text("legend3Desc", legend, "", 0, -0.48f);

		GameObject victory = om.victoryText = Build.Obj("victoryText", root, 0, 0, -7);
		victory.AddComponent<MeshRenderer>();
		ObjectiveRows(victory, m.Objectives.Length);
		GameObject stats1 = Build.Obj("Statistics1", victory, -0.5f, -0.3f);
		foreach (string t in new[] { "DamageDoneText", "DamageReceivedText", "UnitsKilledText", "UnitsLostText" })
			Build.Text(t, stats1, "", 0, -0.08f * stats1.transform.childCount);
		GameObject stats2 = Build.Obj("Statistics2", victory, 0.3f, -0.3f);
		Build.Text("ReinforcementText", stats2, "");
		Build.Text("TurnsText", stats2, "", 0, -0.08f);
		Build.Text("PrestigeText", Build.Obj("Statistics3", victory, 0.3f, -0.5f), "");
		Size(Build.Button("continue", victory, root, "BackToLevelSelect", "", 1.1f, -0.8f), 0.4f, 0.15f);
		Size(Build.Button("restart", victory, root, "RestartMission", "", -1.1f, -0.8f), 0.4f, 0.15f);
		victory.SetActive(false);
		OnGuiLayer(root);
	}

	/// <summary>The rows Obj0..Obj{n-1} of the briefing and the victory panel: a renderer (dimmed while not
	/// done), the text and the "completed" mark.</summary>
	static void ObjectiveRows(GameObject panel, int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject row = Build.Obj("Obj" + i, panel, -0.9f, 0.6f - 0.15f * i);
			row.AddComponent<MeshRenderer>();
			Build.Text("New Text", row, "", 0.1f, 0);
			Build.Sprite(Build.Obj("completed", row, 5, 0), "completed");
		}
	}

	static void Size(tk2dUIItem button, float width, float height)
	{
		button.GetComponent<BoxCollider>().size = new Vector3(width, height, 0.02f);
	}

	static void OnGuiLayer(GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = 11;
	}
}
