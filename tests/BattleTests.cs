using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle jobs on mission_02_Alitus (see MissionScene.Alitus for the map): each test starts the battle
/// and plays it with taps, as a player does.
/// </summary>
public class BattleTests : MissionPlay
{
	const string Alitus = "mission_02_Alitus";

	static WarUnit At(int row, int column) { return HexMap.Instance.GetWarUnitAtPos(row, column); }
	static string Hex(int row, int column) { return "HexMap/Hexagon" + (row * 10 + column); }
	static int Sprite(int row, int column) { return HexMap.Instance.hexagons[row, column].sprite.spriteId; }
	static string Log
	{
		get { return (string)typeof(Console).GetField("consoleOutput", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Console.Instance) ?? ""; }
	}

	/// <summary>Adjacent attacks always hit; with the critical-hit guards set, no attack rolls a critical
	/// either, so the damage is certain. A German hit that is no critical clears the German guard.</summary>
	static void NoCriticals()
	{
		PlayerPrefs.SetInt("criticalHitGerman", 1);
		PlayerPrefs.SetInt("criticalHitRussian", 1);
	}

	[Fact]
	public void J19_ATapSelectsAUnitAnotherDeselectsItAndTheNextUnitButtonCycles()
	{
		StartMission(Alitus);
		WarUnit tank = At(3, 2);
		Do("tap " + Hex(3, 2), "wait 0.2");
		Assert.Same(tank, HexMap.Instance.selectedUnit);
		Assert.True(tank.transform.FindChild("Interface").gameObject.activeSelf);
		Assert.Equal(tank.transform.position.x, SelectedUnitPrefab.Instance.transform.position.x, 3);
		Assert.Equal(new[] { 0, 0, 2, 2, 11 }, new[] { Sprite(3, 1), Sprite(3, 0), Sprite(3, 3), Sprite(4, 3), Sprite(3, 4) });

		// a tap on a hex out of reach deselects the unit when the finger lifts
		Do("tap " + Hex(0, 9));
		Assert.Null(HexMap.Instance.selectedUnit);
		Assert.False(tank.transform.FindChild("Interface").gameObject.activeSelf);
		Assert.Equal(new[] { 3, 3, 3 }, new[] { Sprite(3, 1), Sprite(3, 3), Sprite(3, 4) });
		Assert.Null(SelectedUnitPrefab.Instance.GetSelected());

		// the next-unit button: the first unit that can act, then the one after it
		Do("gui \"\"", "wait 0.3");
		Assert.Same(tank, HexMap.Instance.selectedUnit);
		Do("gui \"\"", "wait 0.3");
		Assert.Same(At(1, 2), HexMap.Instance.selectedUnit);
		Assert.False(tank.IsSelected);
		NoExceptions();
	}

	[Fact]
	public void J20_ATankWalksToATappedHexSpendingMovementAndFuelOnce()
	{
		StartMission(Alitus);
		WarUnit tank = At(3, 2);
		// a tap out of reach moves nothing
		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(1, 0), "wait 1");
		Assert.Same(tank, At(3, 2));

		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(3, 0), "wait 2");
		Assert.Same(tank, At(3, 0));
		Assert.Null(At(3, 2));
		Assert.Equal(HexMap.Instance.GetMapPos(3, 0).x - 0.01f, tank.transform.position.x, 3);
		Assert.Equal(13, tank.fuel);
		Assert.True(tank.movementLeft < 0);
		// no move is offered again this turn
		Assert.Equal(3, Sprite(3, 1));
		Do("tap " + Hex(3, 1), "wait 1");
		Assert.Same(tank, At(3, 0));
		NoExceptions();
	}

	[Fact]
	public void J21_AKillGivesInitiativeThenSupportFireTheHitRetaliationTheLogAndXp()
	{
		StartMission(Alitus);
		NoCriticals();
		WarUnit tank = At(3, 2), militia = At(4, 3), rifles = At(3, 3), howitzer = At(2, 4), t26 = At(6, 5);
		// a tap on an enemy out of range does nothing
		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(6, 5), "wait 1");
		Assert.Equal(10f, t26.unitSize);
		Assert.Same(tank, HexMap.Instance.selectedUnit);

		// the militia on its hill: 40 a soldier × 10 / 1.5 = 266 of its 10 × 25; it fades and is gone
		Do("tap " + Hex(4, 3), "wait 4");
		Assert.Contains("Panzer 38(t) attacked Militia from 100m for 266 damage", Log);
		Assert.True(militia == null);
		Assert.Null(At(4, 3));
		Assert.Equal(400f, PlayerPrefs.GetFloat("Pz38t_XP"));
		Assert.False(tank.isDoneAttackingThisTurn);
		Assert.Contains("[text] Initiative", Host.Log);

		// the howitzer next to the rifles fires in support first; the rifles fire back
		NoCriticals();
		Do("tap " + Hex(3, 3), "wait 6");
		Assert.Contains("[text] Support", Host.Log);
		Assert.Equal(5, howitzer.ammo);
		Assert.Contains("Panzer 38(t) attacked Rifle squad from 100m", Log);
		Assert.Contains("Rifle squad retaliated Panzer 38(t) from 100m", Log);
		Assert.True(rifles.unitSize < 10f);
		Assert.True(tank.isDoneAttackingThisTurn);
		Assert.Equal(tank.xp, PlayerPrefs.GetFloat("Pz38t_XP"));
		Assert.True(tank.xp > 400f);
		NoExceptions();
	}

	[Fact]
	public void J22_AbilityButtonsChangeTheUnitOrItsNextAttack()
	{
		StartMission(Alitus);
		WarUnit grenadiers = At(1, 2), rifles = At(5, 5), pioneers = At(0, 0), gun = At(6, 4), t26 = At(6, 5);
		// the second ability is locked at level 0: a press does nothing
		Do("tap " + Hex(1, 2), "wait 0.2", "click Units/Inf_Grenadiers/Interface/Ability2");
		Assert.False(grenadiers.AttackModifiers.isATGrenadeAttack);
		// Entrench: dug in, the turn over
		Do("click Units/Inf_Grenadiers/Interface/Ability1");
		Assert.True(grenadiers.IsEntrenched);
		Assert.True(grenadiers.transform.FindChild("Entrench").gameObject.activeSelf);
		Assert.True(grenadiers.movementLeft < 0 && grenadiers.isDoneAttackingThisTurn);

		// Transport: on trucks, five hexes of movement, 75 a soldier, nothing to attack
		Do("tap " + Hex(5, 5), "wait 0.2", "click Units/Inf_Schuetzen/Interface/Ability1");
		Assert.Same(Obj("Transport").GetComponent<tk2dSprite>().Collection, rifles.sprite.Collection);
		Assert.Equal(5, rifles.movementLeft);
		Assert.Equal(75f, rifles.Health);
		Assert.Equal(3, Sprite(6, 5));

		// Smoke: a smoke screen that also cuts the unit's own fire to a tenth
		Do("tap " + Hex(0, 0), "wait 0.2", "click Units/Inf_Pioniere/Interface/Ability1", "wait 0.1");
		Assert.True(pioneers.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen));
		Assert.NotNull(pioneers.transform.FindChild("SmokeScreen"));
		Assert.Equal("4", Obj("Units/Inf_Pioniere/Interface/att_rifle/att_rifle_text").GetComponent<TextMesh>().text);

		// Barrage (a row of the abilities table): a special target, two shells, and the T-26 shell-shocked
		NoCriticals();
		Do("tap " + Hex(6, 4), "wait 0.2", "click Units/Art_leFH18/Interface/Ability1");
		Assert.Equal(7, Sprite(6, 5));
		Do("tap " + Hex(6, 5), "wait 5");
		Assert.Contains("10.5 cm leFH 18 attacked T-26 from 100m for 160 damage (Barrage)", Log);
		Assert.Equal(4, gun.ammo);
		Assert.True(t26.combatState.IsEnabled(WarUnit.CombatStates.ShellShocked));
		Assert.DoesNotContain("T-26 retaliated", Log);
		NoExceptions();
	}

	[Fact]
	public void J23_AnAmbushHidesTheUnitAndFiresOnTheAiUnitThatWalksIntoItsWatch()
	{
		StartMission(Alitus);
		NoCriticals();
		WarUnit jaeger = At(6, 0), militia = At(4, 3);
		// next to the militia it may not hide; undo takes it back out of sight
		Do("tap " + Hex(6, 0), "wait 0.2", "tap " + Hex(5, 1), "wait 2", "click Units/Inf_Jaeger/Interface/Ability1");
		Assert.False(jaeger.IsCamouflaged);
		Assert.Equal("Cannot camouflage. Enemies are nearby.", Obj("VictoryDecisive/text").GetComponent<TextMesh>().text);
		Do("click Undo", "click Units/Inf_Jaeger/Interface/Ability1");
		Assert.Same(jaeger, At(6, 0));
		Assert.True(jaeger.IsCamouflaged);
		Assert.Equal("cammo", jaeger.sprite.CurrentSprite.name);
		Assert.True(jaeger.movementLeft < 0);

		// the AI's turn: the militia steps toward the medics, three hexes from the Jaeger, and is shot
		// from hiding with the damage of range 1 doubled by the Ambush (90 a soldier)
		Do("click EndTurnButton", "wait 30");
		Assert.Contains("Jaeger attacked Militia from 300m for 900 damage", Log);
		Assert.True(militia == null);
		Assert.False(jaeger.IsCamouflaged);
		Assert.True(HumanPlayer.Instance.Active);
		NoExceptions();
	}

	[Fact]
	public void J31_MinesHurtGermanUnitsASapperStopsShortOfOneAndDefusesIt()
	{
		StartMission(Alitus);
		WarUnit grenadiers = At(1, 2), pioneers = At(0, 0);
		// through the minefield (a quarter of 10 × 100) onto a hidden mine (500): 7.5 soldiers lost
		Do("tap " + Hex(1, 2), "wait 0.2", "tap " + Hex(1, 0), "wait 2");
		Assert.Same(grenadiers, At(1, 0));
		Assert.Equal(2.5f, grenadiers.unitSize, 3);
		Assert.True(Obj(Hex(1, 0) + "/LandMine").activeSelf);
		// a mine takes the undo away
		Do("click Undo");
		Assert.Same(grenadiers, At(1, 0));

		// a tap out of the sapper's reach moves nothing; to the mine at (0,2) it stops one hex short
		Do("tap " + Hex(0, 0), "wait 0.2", "tap " + Hex(0, 5), "wait 1");
		Assert.Same(pioneers, At(0, 0));
		Assert.False(Obj(Hex(0, 2) + "/LandMine").activeSelf);
		Do("tap " + Hex(0, 0), "wait 0.2", "tap " + Hex(0, 2), "wait 2");
		Assert.Same(pioneers, At(0, 1));
		Assert.Null(At(0, 2));
		Assert.Equal(10f, pioneers.unitSize);
		Assert.True(Obj(Hex(0, 2) + "/LandMine/Diffusable").activeSelf);
		// a tap on it defuses it
		Do("tap " + Hex(0, 2) + "/LandMine/Diffusable", "wait 0.1");
		Assert.Null(Obj(Hex(0, 2) + "/LandMine"));
		Assert.False(HexMap.Instance.IsHiddenMineHex(0, 2));
		NoExceptions();
	}

	[Fact]
	public void J32_FogHidesItsHexesUntilTheObjectiveThatLiftsItIsDone()
	{
		StartMission(Alitus);
		WarUnit tank = At(3, 2);
		Do("tap " + Hex(3, 2), "wait 0.2");
		// (2,1) is two moves away but under the fog: not offered, and a tap on it is taken by the fog
		Assert.Equal(new[] { 3, 0 }, new[] { Sprite(2, 1), Sprite(3, 0) });
		Assert.Empty(HexMap.Instance.Pathfind(3, 2, 2, 1, 3));
		Do("tap " + Hex(2, 1), "wait 1");
		Assert.Same(tank, At(3, 2));
		Assert.Same(tank, HexMap.Instance.selectedUnit);

		// the motorised rifles mounting their trucks (the optional objective) fade the fog in 3 s and open its hexes
		Do("tap " + Hex(5, 5), "wait 0.2", "click Units/Inf_Schuetzen/Interface/Ability1");
		Assert.True(ObjectivesManager.Instance.objectives[2].IsDone);
		Assert.True(Obj("FogOfWar").activeSelf);
		Do("wait 4");
		Assert.False(Obj("FogOfWar").activeSelf);
		Assert.Equal(0f, Obj("FogOfWar/Fog21").GetComponent<Renderer>().material.GetFloat("_BlendFactor"));
		Do("tap " + Hex(3, 2), "wait 0.2");
		Assert.Equal(0, Sprite(2, 1));
		Do("tap " + Hex(2, 1), "wait 2");
		Assert.Same(tank, At(2, 1));
		NoExceptions();
	}

	[Fact]
	public void J46_XpPastLevelOnePromotesTheUnitAndEveryUnitOfItsName()
	{
		StartMission(Alitus);
		NoCriticals();
		WarUnit tank = At(5, 4), other = At(3, 2);
		tk2dUIItem march = tank.transform.FindChild("Interface").FindChild("Ability2").GetComponent<tk2dUIItem>();
		// March (ability 2) is locked at level 0: a press does nothing
		Do("tap " + Hex(5, 4), "wait 0.2");
		march.Click();
		Assert.Equal(0, tank.AttackModifiers.MovementBonus);

		// 45 a soldier × 10 on the T-26 (130 a soldier): 3.46 lost, 155.8 XP, past level1 (100)
		Do("tap " + Hex(6, 5), "wait 5");
		Assert.Equal(45f * 450f / 130f, PlayerPrefs.GetFloat("Pz38t_XP"), 2);
		Assert.Equal(1, tank.Level);
		Assert.Equal(new[] { true, false }, new[] { Rank(tank, 1), Rank(tank, 2) });
		Assert.Contains(Host.Log, l => l.StartsWith("[hint] LevelUp: "));
		Assert.Contains(Host.Objects, o => o.name == "Tooltip_Promotion(Clone)" && o.transform.FindChild("0").GetComponent<TextMesh>().text.Contains("March"));
		Do("tap " + Hex(5, 4), "wait 0.2");
		march.Click();
		Assert.Equal(2, tank.AttackModifiers.MovementBonus);

		// the other Panzer 38(t) shares the XP and the promotion
		Assert.Equal(1, other.Level);
		Assert.True(Rank(other, 1));
		Assert.True(other.transform.FindChild("Interface").FindChild("Ability2").GetComponent<tk2dUIItem>().IsEnabled);
		NoExceptions();
	}

	static bool Rank(WarUnit unit, int i) { return unit.transform.FindChild("UnitParamsUI").FindChild("rank" + i).gameObject.activeSelf; }

	[Fact]
	public void J47_UndoPutsTheLastMovedUnitBackUntilAnAttackOrANewSelection()
	{
		StartMission(Alitus);
		WarUnit gun = At(6, 4), tank = At(3, 2), other = At(5, 4);
		// the howitzer may not fire after a move; undone, it stands, moves and fires as before
		Do("tap " + Hex(6, 4), "wait 0.2", "tap " + Hex(6, 3), "wait 2");
		Assert.Same(gun, At(6, 3));
		Assert.True(gun.isDoneAttackingThisTurn);
		Do("click Undo", "wait 0.1");
		Assert.Same(gun, At(6, 4));
		Assert.Null(At(6, 3));
		Assert.Equal(HexMap.Instance.GetMapPos(6, 4).x - 0.01f, gun.transform.position.x, 3);
		Assert.Equal(new[] { 1, 10 }, new[] { gun.movementLeft, gun.fuel });
		Assert.False(gun.isDoneAttackingThisTurn);
		Assert.Equal(new[] { 0, 2 }, new[] { Sprite(6, 3), Sprite(6, 5) });

		// after an attack there is nothing to undo
		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(3, 1), "wait 2", "tap " + Hex(4, 3), "wait 5", "click Undo");
		Assert.Same(tank, At(3, 1));
		// nor after another unit is selected
		Do("tap " + Hex(5, 4), "wait 0.2", "tap " + Hex(4, 4), "wait 2", "tap " + Hex(1, 2), "wait 0.2", "click Undo");
		Assert.Same(other, At(4, 4));
		// nor after a capture: the rifles on their trucks take Alytus and stay
		Do("tap " + Hex(5, 5), "wait 0.2", "click Units/Inf_Schuetzen/Interface/Ability1", "tap " + Hex(3, 8), "wait 4", "click Undo");
		Assert.NotNull(At(3, 8));
		Assert.Equal(3, Host.Log.FindAll(l => l == "Nothing to undo").Count);
		NoExceptions();
	}

	[Fact]
	public void S10_OnlyEnemiesWithinTheRangeForTheirTypeLightUpAndATapOnAnotherDoesNothing()
	{
		StartMission(Alitus);
		WarUnit grenadiers = At(1, 2), howitzer = At(2, 4);
		// the Grenadiers reach infantry 2 hexes off, artillery 1: the rifles two hexes off light up, the
		// howitzer two hexes off does not
		Do("tap " + Hex(1, 2), "wait 0.2");
		Assert.Equal(new[] { 2, 3 }, new[] { Sprite(3, 3), Sprite(2, 4) });
		Assert.False(howitzer.transform.FindChild("AttackUI").gameObject.activeSelf);
		Do("tap " + Hex(2, 4), "wait 2");
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Cannot attack"));
		Assert.Equal(new[] { 8, 6 }, new[] { grenadiers.ammo, howitzer.ammo });
		Assert.Same(grenadiers, HexMap.Instance.selectedUnit);
		NoExceptions();
	}

	[Fact]
	public void S2_ACriticalSetsItsSidesGuardWhichHoldsBackTheNext()
	{
		StartMission(Alitus);
		// with seed 2 the roll after the hit roll is 40: a critical, × 1.25 (50 × 10 / 1.5 on the hill)
		UnityEngine.Random.InitState(2);
		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(4, 3), "wait 4");
		Assert.Contains("Panzer 38(t) attacked Militia from 100m for 333 damage  (Critical).", Log);
		Assert.Equal(1, PlayerPrefs.GetInt("criticalHitGerman"));
		// the same rolls again: the guard holds the critical back (51 a soldier at level 3), then clears
		UnityEngine.Random.InitState(2);
		Do("tap " + Hex(5, 4), "wait 0.2", "tap " + Hex(6, 5), "wait 5");
		Assert.Contains("Panzer 38(t) attacked T-26 from 100m for 510 damage .", Log);
		Assert.Equal(0, PlayerPrefs.GetInt("criticalHitGerman"));
		NoExceptions();
	}

	[Fact]
	public void S2_TheAisCriticalLeavesNoGuard()
	{
		StartMission(Alitus);
		// with seed 31 the T-26 fires back with a critical: 50 a soldier for its 40
		PlayerPrefs.SetInt("criticalHitGerman", 1);
		UnityEngine.Random.InitState(31);
		Do("tap " + Hex(5, 4), "wait 0.2", "tap " + Hex(6, 5), "wait 5");
		Assert.Contains("T-26 retaliated Panzer 38(t) from 100m for 500 damage", Log);
		Assert.Equal(0, PlayerPrefs.GetInt("criticalHitRussian"));
		NoExceptions();
	}

	[Fact]
	public void AUnitOnAMinefieldLosesAFifthAsItsTurnStarts()
	{
		StartMission(Alitus);
		WarUnit grenadiers = At(1, 2);
		// onto the minefield: a quarter of 10 × 100 leaves 7.5; then a fifth of 7.5 × 100 leaves 6
		Do("tap " + Hex(1, 2), "wait 0.2", "tap " + Hex(1, 1), "wait 2", "click EndTurnButton", "wait 30");
		Assert.Equal(6f, grenadiers.unitSize, 3);
		NoExceptions();
	}

	[Fact]
	public void AfterAGermanMissTheNextGermanShotHitsWithItsDamage()
	{
		StartMission(Alitus);
		NoCriticals();
		// with seed 3 the first roll is 9.4 of 10, a miss at accuracy 80, for the tank and then the Grenadiers
		UnityEngine.Random.InitState(3);
		Do("tap " + Hex(3, 2), "wait 0.2", "tap " + Hex(2, 4), "wait 6");
		Assert.Contains("Panzer 38(t) missed.", Log);
		// the Grenadiers' shot is the hit owed after the miss: 20 a soldier × 10
		UnityEngine.Random.InitState(3);
		Do("tap " + Hex(1, 2), "wait 0.2", "tap " + Hex(3, 3), "wait 6");
		Assert.Contains("Grenadiers attacked Rifle squad from 200m for 200 damage", Log);
		NoExceptions();
	}

	[Fact]
	public void DamageIsHalvedThroughPartialSightAndDividedByEntrenchment()
	{
		StartMission(Alitus);
		NoCriticals();
		WarUnit grenadiers = At(1, 2), pioneers = At(0, 0);
		// the rifles between them leave the tank partial sight of the howitzer: highlight 11, and half
		// of 30 a soldier at range 2; the first roll of seed 1 (4.9 of 10) hits at accuracy 80
		Do("tap " + Hex(3, 2), "wait 0.2");
		Assert.Equal(11, Sprite(2, 4));
		UnityEngine.Random.InitState(1);
		Do("tap " + Hex(2, 4), "wait 6");
		Assert.Contains("Panzer 38(t) attacked(indirect) 122 mm M-30 from 200m for 150 damage", Log);

		// entrenched, a unit takes damage / 1.25: 500 costs the Grenadiers 4 soldiers, the Pioneers 5
		Do("tap " + Hex(1, 2), "wait 0.2", "click Units/Inf_Grenadiers/Interface/Ability1");
		grenadiers.RecieveDamage(500f, false);
		pioneers.RecieveDamage(500f, false);
		Assert.Equal(new[] { 6f, 5f }, new[] { grenadiers.unitSizeAux, pioneers.unitSizeAux });
		NoExceptions();
	}

	[Fact]
	public void PathsKeepTanksOffForestAndHedgehogsInfantryOffWireAndAllOffWaterBlockedAndTakenHexes()
	{
		StartMission(Alitus);
		HexMap map = HexMap.Instance;
		// the tank: forest (2,2), hedgehogs (4,2), the blocked hex (2,3) and the rifles' hex (3,3)
		Do("tap " + Hex(3, 2), "wait 0.2");
		Assert.Equal(new[] { 3, 3, 3 }, new[] { Sprite(2, 2), Sprite(4, 2), Sprite(2, 3) });
		foreach ((int row, int column) in new[] { (2, 2), (4, 2), (2, 3), (3, 3) })
			Assert.Empty(map.Pathfind(3, 2, row, column, 3));
		Assert.Single(map.Pathfind(3, 2, 3, 1, 3));
		// the Grenadiers: forest is open to them, wire (1,3) and water (0,3) are not
		Do("tap " + Hex(1, 2), "wait 0.2");
		Assert.Equal(new[] { 0, 3, 3 }, new[] { Sprite(2, 2), Sprite(1, 3), Sprite(0, 3) });
		Assert.Empty(map.Pathfind(1, 2, 1, 3, 2));
		Assert.Empty(map.Pathfind(1, 2, 0, 3, 2));
		// a tank may drive onto wire, and flattens it
		Do("tap " + Hex(5, 4), "wait 0.2");
		Assert.Equal(0, Sprite(5, 3));
		Do("tap " + Hex(5, 3), "wait 2");
		Assert.Same(At(5, 3), map.selectedUnit);
		Assert.False(map.hexagons[5, 3].isBarbedWire);
		Assert.Null(Obj(Hex(5, 3) + "/BarbedWire"));
		NoExceptions();
	}

	[Fact]
	public void TheThirdRetaliationInATurnBringsCombatFatigue()
	{
		StartMission(Alitus);
		WarUnit t26 = At(6, 5);
		foreach ((int row, int column) in new[] { (6, 4), (5, 5), (5, 4) })
		{
			Assert.False(t26.combatState.IsEnabled(WarUnit.CombatStates.CombatFatigue));
			NoCriticals();
			Do("tap " + Hex(row, column), "wait 0.2", "tap " + Hex(6, 5), "wait 5");
		}
		Assert.Equal(3, Log.Split("T-26 retaliated").Length - 1);
		Assert.True(t26.combatState.IsEnabled(WarUnit.CombatStates.CombatFatigue));
		Assert.False(t26.combatState.IsEnabled(WarUnit.CombatStates.ReturnFire));
		Assert.Contains("[text] CombatFatigue", Host.Log);
		NoExceptions();
	}

	[Fact]
	public void SavedXpGivesRanksTheSecondAbilityMoreHealthAndAtLevelThreeMoreDamage()
	{
		PlayerPrefs.SetFloat("Pz38t_XP", 300);
		PlayerPrefs.SetFloat("Inf_Grenadiers_XP", 200);
		StartMission(Alitus);
		WarUnit tank = At(3, 2), grenadiers = At(1, 2);
		Assert.Equal(new[] { 3, 2 }, new[] { tank.Level, grenadiers.Level });
		Assert.Equal(new[] { true, true, true, true, true, false },
			new[] { Rank(tank, 1), Rank(tank, 2), Rank(tank, 3), Rank(grenadiers, 1), Rank(grenadiers, 2), Rank(grenadiers, 3) });
		Assert.Equal(180f, tank.Health, 3);
		Assert.Equal(120f, grenadiers.Health, 3);
		Do("tap " + Hex(3, 2), "wait 0.2");
		Assert.Equal("46", Obj("Units/Pz38t/Interface/att_rifle/att_rifle_text").GetComponent<TextMesh>().text);
		Do("tap " + Hex(1, 2), "wait 0.2");
		Assert.Equal("40", Obj("Units/Inf_Grenadiers/Interface/att_rifle/att_rifle_text").GetComponent<TextMesh>().text);
		Assert.True(Obj("Units/Inf_Grenadiers/Interface/Ability2").GetComponent<tk2dUIItem>().IsEnabled);
		NoExceptions();
	}
}
