/*
 * These tests drive the mission_04_Brody mission through scripted taps, clicks and waits, then
 * read cash, unit fields, hex sprite ids and objective flags to check each supply action's cost
 * and effect. Each test starts the mission fresh with StartMission, acts through Do or Choose, and
 * ends with NoExceptions so that a logged exception fails it. The static helpers resolve scene
 * paths to components, and RunUntil advances simulated frames until a plane or drop object has
 * gone. Expected cash values are traced from a starting 1000, except where the difficulty test
 * sets the starting cash by preference.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The supply and economy jobs on mission_04_Brody: heal, resupply, reinforcements,
/// paratroopers, air strikes, stations and depots, captures.</summary>
public class SupplyTests : MissionPlay
{
	/// <summary>
	/// Bar is the scene path of the supply bar, used as the prefix for its open button and its slot
	/// items under bkg.
	/// </summary>
	const string Brody = "mission_04_Brody", Bar = "CameraGUI/SupplyDepotBar2";

	/// <summary>
	/// Looks a scene object up by path through Obj and returns its WarUnit component, so a wrong
	/// path fails at the component access.
	/// </summary>
	static WarUnit Unit(string path) { return Obj(path).GetComponent<WarUnit>(); }
	/// <summary>
	/// Builds a hexagon's object name from its row-major index: with 10 columns, for example, row 2
	/// and column 3 would give Hexagon23.
	/// </summary>
	static string Hex(int row, int column) { return "HexMap/Hexagon" + (row * HexMap.Instance.columns + column); }
	/// <summary>
	/// Reads the sprite id of the hexagon's sprite, so the tests can tell whether an action has
	/// marked a hex alike or unlike its neighbours.
	/// </summary>
	static int HexSprite(int row, int column) { return HexMap.Instance.hexagons[row, column].sprite.spriteId; }
	static float Cash { get { return HumanPlayer.Instance.cash; } }
	/// <summary>
	/// Reads the cost text shown over a unit while a heal or resupply is picked, as a string, so it
	/// is compared with string values.
	/// </summary>
	static string Shown(string unit) { return Obj(unit + "/SupplyCost/cost").GetComponent<TextMesh>().text; }
	static bool Done(int objective) { return ObjectivesManager.Instance.objectives[objective].IsDone; }
	/// <summary>
	/// Reports whether the supply bar slot's tk2dUIItem accepts input, so a slot that is shown but
	/// greyed out reads false.
	/// </summary>
	static bool Enabled(int slot) { return Obj(Bar + "/bkg/" + slot).GetComponent<tk2dUIItem>().IsEnabled; }

	/// <summary>Opens the supply bar and presses slot i (its input lock lasts 0.25 s).</summary>
	void Choose(int slot) { Do("click " + Bar + "/ButtonGraphic_", "wait 0.3", "click " + Bar + "/bkg/" + slot); }

	/// <summary>
	/// Steps the host one frame at a time until done returns true or the simulated time reaches
	/// seconds; it does not fail on a timeout, so the asserts that follow catch a plane or drop
	/// that never finished.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Host.FrameTime) Host.Frame();
	}

	[Fact]
	public void MedicsHealDamagedUnitsInReachForTheirPowerAndTurn()
	{
		StartMission(Brody);
		WarUnit mg = Unit("Units/Inf_Mg34"), gren = Unit("Units/Inf_Grenadiers"), howitzer = Unit("Units/Art_leFH18");
		Do("tap Units/Inf_Sanitaeter", "click Units/Inf_Sanitaeter/Interface/Ability1");
		Assert.Equal((4, 4, 3), (HexSprite(3, 1), HexSprite(2, 2), HexSprite(0, 8)));
		Assert.Equal("100", Shown("Units/Inf_Grenadiers"));

		// the MG team misses six: the medics' power of 3 heals three at 50 a man
		Do("tap Units/Inf_Mg34");
		// Assert.Equal on value tuples compares every field at once. The 150 charged is three men
		// at 50, and a healed unit has its movement set to -3 and its attack spent for the turn.
		Assert.Equal((7f, 850f, -3, true), (mg.unitSize, Cash, mg.movementLeft, mg.isDoneAttackingThisTurn));
		Do("tap Units/Inf_Grenadiers");
		// The grenadiers' shown cost of 100 is charged in full, 850 - 100 = 750, and they come
		// back to a size of 10.
		Assert.Equal((10f, 750f), (gren.unitSize, Cash));
		// the howitzer, out of reach, is not healed
		Do("tap Units/Art_leFH18");
		Assert.Equal((7f, 750f), (howitzer.unitSize, Cash));
		NoExceptions();
	}

	[Fact]
	public void TheHealCostShownIsTheCostCharged()
	{
		StartMission(Brody);
		Do("tap Units/Inf_Sanitaeter", "click Units/Inf_Sanitaeter/Interface/Ability1");
		string shown = Shown("Units/Inf_Mg34");
		Do("tap Units/Inf_Mg34");
		// Turns the amount actually charged, for example 1000 - 850 = 150, into text so it can be
		// matched with the cost shown before the tap.
		Assert.Equal((1000 - Cash).ToString(), shown);
		NoExceptions();
	}

	[Fact]
	public void ResupplyByTheTruckAndByTheBarChargesWhatTheUnitShows()
	{
		StartMission(Brody);
		WarUnit pz = Unit("Units/Pz38t"), howitzer = Unit("Units/Art_leFH18");
		Do("tap Units/Sup_OpelBlitz", "click Units/Sup_OpelBlitz/Interface/Ability1");
		Assert.Equal(("60", "30"), (Shown("Units/Pz38t"), Shown("Units/Inf_Mg34")));
		Assert.Equal(3, HexSprite(0, 8));
		Do("tap Units/Pz38t");
		// The truck's resupply charges the 60 shown, 1000 - 60 = 940, and also spends the panzer's
		// movement for the turn.
		Assert.Equal((8, 15, 940f, -3), (pz.ammo, pz.fuel, Cash, pz.movementLeft));

		// the bar reaches every own unit, the far howitzer too, and counts for ResupplyOneUnit
		Choose(0);
		Assert.Equal("30", Shown("Units/Art_leFH18"));
		Do("tap Units/Art_leFH18");
		// The bar's resupply charges the 30 shown, 940 - 30 = 910, and completes objective 3.
		Assert.Equal((6, 910f, true), (howitzer.ammo, Cash, Done(3)));
		// a unit with full ammo is not highlighted: the tap closes the bar and costs nothing
		Do("tap Units/Inf_Grenadiers", "wait 0.5");
		Assert.False(SupplyDepotBar.Instance.isEnabled);
		Assert.Equal(910f, Cash);
		NoExceptions();
	}

	[Fact]
	public void ReinforcementsSpawnNextToOwnedCitiesAndStationsUntilTheCap()
	{
		StartMission(Brody);
		Choose(2);
		// around Krasne station (4,0) and Radziwillow (1,0), not around Russian Brody (2,4)
		foreach (var (r, c) in new[] { (3, 0), (5, 0), (4, 1), (0, 0), (0, 1), (1, 1), (2, 0) })
			Assert.Equal(4, HexSprite(r, c));
		Assert.Equal((3, 3), (HexSprite(2, 3), HexSprite(2, 5)));

		Do("tap " + Hex(2, 3));
		Assert.Null(HexMap.Instance.GetWarUnitAtPos(2, 3));
		Do("tap " + Hex(4, 1), "wait 0.2");
		WarUnit pz = HexMap.Instance.GetWarUnitAtPos(4, 1);
		// Buying the panzer at (4,1) costs 500, 1000 - 500 = 500. The new unit cannot act on its
		// first turn, and objective 5 is done.
		Assert.Equal(("Pz38t", 500f, -3, true, true), (pz.name, Cash, pz.movementLeft, pz.isDoneAttackingThisTurn, Done(5)));
		Assert.Contains(pz, HumanPlayer.Instance.unitsUnderControl);
		Assert.False(pz.transform.FindChild("Interface/Ability1").GetComponent<tk2dUIItem>().IsEnabled);

		// seven units is the cap: every reinforcement but the last (the air strike) is off
		Do("click " + Bar + "/ButtonGraphic_", "wait 0.3");
		Choose(1);
		// Slot 0 stays on after the cap, so only slots 1 to 3 are shut by the unit count.
		Assert.Equal(new[] { true, false, false, false, true }, Enumerable.Range(0, 5).Select(Enabled));
		NoExceptions();
	}

	[Fact]
	public void TheCapHoldsWithTheBarOpen()
	{
		StartMission(Brody);
		Choose(1);
		Do("tap " + Hex(4, 1), "wait 0.3");
		// Buying a unit while the bar is open must recount its slots at once, without waiting for
		// the bar to be reopened.
		Assert.Equal(new[] { true, false, false, false, true }, Enumerable.Range(0, 5).Select(Enabled));
		NoExceptions();
	}

	[Fact]
	public void ParatroopersJumpOnTheChosenHexUnlessTheGunOnTheWayShootsThePlane()
	{
		StartMission(Brody);
		Choose(3);
		Assert.Equal((4, 4, 4), (HexSprite(0, 2), HexSprite(0, 3), HexSprite(1, 7)));
		// (3,3) is a drop hex under the AA gun's cover
		Assert.Equal(3, HexSprite(3, 3));
		Do("tap " + Hex(3, 3));
		// Tapping an unmarked hex launches no plane and leaves the bar waiting for a valid hex.
		Assert.Null(Obj("SupplyPlane_2(Clone)"));

		Do("tap " + Hex(0, 2), "wait 0.3");
		// Each paratrooper drop costs 250, 1000 - 250 = 750, and the bar closes after the choice.
		Assert.Equal(750f, Cash);
		Assert.False(SupplyDepotBar.Instance.isEnabled);
		// the way to (1,7) passes the AA gun at (7,2)
		Choose(3);
		Do("tap " + Hex(1, 7));
		// Waits up to 60 simulated seconds for both the plane and the falling paratroopers to
		// disappear, since the drop lands only after the flight ends.
		RunUntil(() => Obj("SupplyPlane_2(Clone)") == null && Obj("ParatroopersAir(Clone)") == null, 60);
		Do("wait 0.1");

		WarUnit para = HexMap.Instance.GetWarUnitAtPos(0, 2);
		Assert.Equal(("Inf_Paratrooper", 10f, -3), (para.name, para.unitSize, para.movementLeft));
		Assert.Contains(para, HumanPlayer.Instance.unitsUnderControl);
		// Reads the log to see which way the AA gun's shot went, so the test checks the matching
		// outcome either way: a unit at (1,7) on a miss, or the crash sound on a hit.
		bool missed = Host.Log.Contains("[text] Miss");
		Assert.Equal(missed, HexMap.Instance.GetWarUnitAtPos(1, 7) != null);
		Assert.Equal(!missed, Obj("plane_crash").GetComponent<AudioSource>().isPlaying);
		// Both drops are charged when ordered, whatever happens to the second plane, 750 - 250 =
		// 500.
		Assert.Equal(500f, Cash);
		NoExceptions();
	}

	[Fact]
	public void AUnitBoughtWhileThePlaneFliesLeavesTheDropToTheParatroopers()
	{
		StartMission(Brody);
		Choose(3);
		Do("tap " + Hex(0, 2), "wait 0.3");
		Choose(1);
		Do("tap " + Hex(4, 1));
		RunUntil(() => Obj("ParatroopersAir(Clone)") == null && Obj("SupplyPlane_2(Clone)") == null, 60);
		Do("wait 0.1");
		Assert.Equal("Inf_Paratrooper", HexMap.Instance.GetWarUnitAtPos(0, 2).name);
		NoExceptions();
	}

	[Fact]
	public void WithSoundEffectsOffThePlaneTheGunShootsDownCrashesSilently()
	{
		// The preference is set before the mission starts so that the mission picks it up.
		PlayerPrefs.SetInt("SoundFx", -1);
		StartMission(Brody);
		Choose(3);
		Do("tap " + Hex(1, 7));
		RunUntil(() => Obj("SupplyPlane_2(Clone)") == null, 60);
		Assert.DoesNotContain("[text] Miss", Host.Log);
		Assert.False(Obj("plane_crash").GetComponent<AudioSource>().isPlaying);
		NoExceptions();
	}

	[Fact]
	public void AnAirStrikeDamagesTheChosenEnemiesAndCountsWhenThePlaneIsBack()
	{
		StartMission(Brody);
		WarUnit rifles = Unit("Units/Soviet/Inf_Strelki"), tank = Unit("Units/Soviet/T26");
		Choose(4);
		Assert.True(HexMap.Instance.IsHighlightedSupplyHex(2, 6) && HexMap.Instance.IsHighlightedSupplyHex(5, 7));
		// an own unit is no target: the bar closes
		Do("tap Units/Inf_Grenadiers", "wait 0.5");
		Assert.Equal((false, 1000f), (SupplyDepotBar.Instance.isEnabled, Cash));
		Assert.Null(Obj("FighterPlane(Clone)"));

		Choose(4);
		Do("tap Units/Soviet/Inf_Strelki", "wait 0.5");
		Choose(4);
		Do("tap Units/Soviet/T26");
		// Each air strike costs 300, 1000 - 300 - 300 = 400. Objective 4 stays open until the
		// fighter plane has left the scene.
		Assert.Equal(400f, Cash);
		Assert.False(Done(4));
		RunUntil(() => Obj("FighterPlane(Clone)") == null, 60);
		Assert.True(rifles.unitSize < 10 && tank.unitSize < 10);
		Assert.True(Done(4));
		NoExceptions();
	}

	[Fact]
	public void StationsAndDepotsOpenOnATapAndSellTheirItems()
	{
		StartMission(Brody);
		Do("tap " + Hex(4, 0));
		Assert.Equal("500", Obj("RailStations/Krasne_Station/Item1/reinf_cost").GetComponent<TextMesh>().text);
		Do("click RailStations/Krasne_Station/Item1");
		Assert.Equal(4, HexSprite(4, 1));
		// (2,3) is not next to the station: nothing is bought, the station closes
		Do("tap " + Hex(2, 3));
		Assert.Null(HexMap.Instance.GetWarUnitAtPos(2, 3));
		// A wrong hex both closes the station's items and clears the marking at (4,1) without
		// charging anything.
		Assert.Equal((false, 3, 1000f), (Obj("RailStations/Krasne_Station/Item0").activeSelf, HexSprite(4, 1), Cash));

		Do("tap " + Hex(4, 0), "click RailStations/Krasne_Station/Item0", "tap " + Hex(4, 1), "wait 0.1");
		// Item 0 at the station costs 150, 1000 - 150 = 850.
		Assert.Equal(850f, Cash);
		Assert.Contains(HexMap.Instance.GetWarUnitAtPos(4, 1), HumanPlayer.Instance.unitsUnderControl);

		// the field depot: ammo for the panzer, strength for the MG team
		WarUnit pz = Unit("Units/Pz38t"), mg = Unit("Units/Inf_Mg34");
		Do("tap " + Hex(1, 4), "click SupplyDepots/Field_Depot/Item0");
		Assert.Equal(4, HexSprite(4, 2));
		Do("tap Units/Pz38t");
		// Depot ammo costs 30, 850 - 30 = 820, and using it closes the depot's items.
		Assert.Equal((4, 820f, false), (pz.ammo, Cash, Obj("SupplyDepots/Field_Depot/Item0").activeSelf));
		Do("tap " + Hex(1, 4), "click SupplyDepots/Field_Depot/Item2", "tap Units/Inf_Mg34");
		// Depot strength adds one man to the MG team, from 4 to 5, for 50, 820 - 50 = 770.
		Assert.Equal((5f, 770f), (mg.unitSize, Cash));
		NoExceptions();
	}

	[Fact]
	public void OpeningTheBarOrEndingTheTurnClosesAnOpenDepot()
	{
		StartMission(Brody);
		Do("tap " + Hex(1, 4), "click " + Bar + "/ButtonGraphic_", "wait 0.3");
		Assert.False(Obj("SupplyDepots/Field_Depot/Item0").activeSelf);
		Do("click " + Bar + "/ButtonGraphic_", "wait 0.3", "tap " + Hex(1, 4), "click EndTurnButton", "wait 0.1");
		// The depot must also close when control passes to the AI at the end of the turn.
		Assert.True(AIPlayer.Instance.Active);
		Assert.False(Obj("SupplyDepots/Field_Depot/Item0").activeSelf);
		NoExceptions();
	}

	[Fact]
	public void AUnitBoughtAtAStationLoadsBackByNameWithEverySovietUnit()
	{
		StartMission(Brody);
		Do("tap " + Hex(4, 0), "click RailStations/Krasne_Station/Item0", "tap " + Hex(4, 1), "wait 0.1",
			"click IGMButton", "click SaveExit", "click UICamera/Load", "wait 0.1", "click Briefing/start", "wait 2.5");
		Assert.Equal("Inf_Grenadiers", HexMap.Instance.GetWarUnitAtPos(4, 1).name);
		// After saving and loading, the bought unit is found again by its name and none of the
		// three Soviet units is lost.
		Assert.Equal(3, AIPlayer.Instance.unitsUnderControl.Count);
		NoExceptions();
	}

	[Fact]
	public void AnEnemyDepotStaysShut()
	{
		StartMission(Brody);
		Do("tap " + Hex(4, 4));
		Assert.False(Obj("SupplyDepots/Brody_Depot/Item0").activeSelf);
		NoExceptions();
	}

	[Theory]
	[InlineData(1, 1550, 465)]
	[InlineData(2, 1000, 300)]
	[InlineData(3, 750, 225)]
	public void MovingOntoAnEnemyCityOrDepotCapturesItForCashByDifficulty(int difficulty, float start, float forBrody)
	{
		// Difficulty is written before StartMission because it sets the starting cash checked on
		// the next line.
		PlayerPrefs.SetInt("Difficulty", difficulty);
		StartMission(Brody);
		Assert.Equal(start, Cash);
		// the medics enter Radziwillow, already German: no cash
		Do("tap Units/Inf_Sanitaeter", "tap " + Hex(1, 0), "wait 2");
		Assert.Equal((1, 0, start), (Unit("Units/Inf_Sanitaeter").row, Unit("Units/Inf_Sanitaeter").column, Cash));

		City brody = Obj("Cities/Brody").GetComponent<City>();
		Do("tap Units/Inf_Grenadiers", "tap " + Hex(2, 4));
		RunUntil(() => brody.isOccupied, 3);
		Assert.NotNull(Obj("ConquerCity(Clone)"));
		// Brody pays 30% of the starting cash: 1550 gives 465, 1000 gives 300, 750 gives 225. The
		// city also switches its marker sprite and completes objective 0.
		Assert.Equal((WarUnit.Nation.German, "Sel_small_2", start + forBrody, true),
			(brody.occupyingNation, brody.transform.FindChild("pulsating_target").GetComponent<tk2dSprite>().CurrentSprite.name, Cash, Done(0)));

		// a depot pays its income unscaled
		Do("tap Units/Pz38t", "tap " + Hex(4, 4), "wait 2");
		SupplyDepot depot = Obj("SupplyDepots/Brody_Depot").GetComponent<SupplyDepot>();
		// The depot adds a flat 120 on top of the city's payment, at every difficulty.
		Assert.Equal((WarUnit.Nation.German, start + forBrody + 120), (depot.occupyingNation, Cash));
		NoExceptions();
	}

	[Fact]
	public void UnaffordableRowsAreOffWhenTheBarOpens()
	{
		StartMission(Brody);
		// With 280 cash, the slots costing 500 and 300 are off, while the 250 paratrooper slot
		// stays on.
		HumanPlayer.Instance.cash = 280;
		Choose(1);
		Assert.Equal(new[] { true, true, false, true, false }, Enumerable.Range(0, 5).Select(Enabled));
		NoExceptions();
	}

	[Fact]
	public void ClosingTheBarBySelectingAUnitEndsInTheClosedArrow()
	{
		StartMission(Brody);
		tk2dSprite arrow = Obj(Bar + "/ButtonGraphic_").GetComponent<tk2dSprite>();
		Do("click " + Bar + "/ButtonGraphic_", "wait 0.5");
		Assert.Equal("down", arrow.CurrentSprite.name);
		Do("tap Units/Pz38t", "wait 0.5");
		// Selecting a unit closes the bar through its normal closing path, so the arrow goes back
		// from "down" to "up".
		Assert.Equal((false, "up"), (SupplyDepotBar.Instance.isEnabled, arrow.CurrentSprite.name));
		NoExceptions();
	}
}
