using System;
using UnityEngine;
using Xunit;

/// <summary>Turns, the AI, objectives, victory and defeat (Mogilev), and the scripted events of Smolensk and
/// Sevastopol.</summary>
public class CampaignTests : MissionPlay
{
	const string Mogilev = "mission_05_Mogilev", Smolensk = "mission_07_Smolensk_city", Sevastopol = "mission_14_Sevastopol";

	static WarUnit Unit(string path) { return Obj(path).GetComponent<WarUnit>(); }
	static string Text(string path) { return Obj(path).GetComponent<TextMesh>().text; }
	static int Distance(WarUnit a, WarUnit b) { return HexMap.Instance.ManhattanDistance(a.row, a.column, b.row, b.column); }
	static bool Pulsing { get { return Obj("EndTurnButton").GetComponent<iTween>() != null; } }

	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Host.FrameTime) Host.Frame();
	}

	void EndTurnAndPlayTheAI()
	{
		Do("click EndTurnButton");
		RunUntil(() => HumanPlayer.Instance.Active, 60);
	}

	/// <summary>Mogilev's first turn: the grenadiers dig in, the medics take Shklov, the panzer Mogilev, the MG the border guards.</summary>
	void TakeMogilev()
	{
		Do("tap HexMap/Hexagon83", "click Units/Inf_Grenadiers/Interface/Ability1",
			"tap HexMap/Hexagon11", "tap HexMap/Hexagon22", "wait 1.5",
			"tap HexMap/Hexagon43", "tap HexMap/Hexagon45", "wait 1.5",
			"tap HexMap/Hexagon64", "tap Units/Soviet/Inf_Pogranichniki", "wait 4");
	}

	[Fact]
	public void EndTurnWaitsForMovingUnitsThenResetsThemAndShowsBothTurnBanners()
	{
		StartMission(Mogilev);
		WarUnit pz = Unit("Units/Pz38t"), art = Unit("Units/Art_leFH18"), medics = Unit("Units/Inf_Sanitaeter");
		tk2dUIItem ability = Obj("Units/Pz38t/Interface/Ability1").GetComponent<tk2dUIItem>();
		Do("tap HexMap/Hexagon43", "tap HexMap/Hexagon33", "click EndTurnButton");
		// the panzer is still on its way: the turn stays
		Assert.True(HumanPlayer.Instance.Active && !pz.IsIdle);
		Assert.False(ability.IsEnabled);
		RunUntil(() => AIPlayer.Instance.Active, 5);
		Assert.True(pz.IsIdle);
		Assert.Equal(-3, pz.movementLeft);
		Do("wait 0.1");
		GameObject flag = Obj("Main Camera/EndTurnFlag");
		Assert.Equal(("enemy_turn", true), (flag.GetComponent<tk2dSprite>().CurrentSprite.name, flag.GetComponent<Renderer>().material.GetFloat("_Alpha") > 1));
		RunUntil(() => HumanPlayer.Instance.Active, 60);

		Assert.Equal(0, HexMap.Instance.currentPlayer);
		Assert.Equal(3, pz.movementLeft);
		Assert.False(pz.isDoneAttackingThisTurn);
		Assert.True(ability.IsEnabled);
		// one move on hedgehogs; a fifth of the strength lost standing on a minefield
		Assert.Equal(1, medics.movementLeft);
		Assert.Equal(8f, art.unitSizeAux, 3);
		Assert.Equal("2/5", Text("Main Camera/EndTurnFlag/number"));
		Assert.Equal("your_turn", Obj("Main Camera/EndTurnFlag").GetComponent<tk2dSprite>().CurrentSprite.name);
		// the turn number fades with its banner
		Assert.Equal(flag.GetComponent<Renderer>().material.GetFloat("_Alpha"), Obj("Main Camera/EndTurnFlag/number").GetComponent<TextMesh>().color.a, 3);
		NoExceptions();
	}

	[Fact]
	public void EndTurnButtonPulsesOnceNoUnitCanMove()
	{
		StartMission(Sevastopol);
		// the railway gun never moves; the panzer and the grenadiers each take a step
		Do("tap HexMap/Hexagon236", "tap HexMap/Hexagon208", "wait 1", "tap HexMap/Hexagon264");
		Assert.False(Pulsing);
		Do("tap HexMap/Hexagon265", "wait 1", "tap HexMap/Hexagon180", "wait 0.5");
		Assert.True(Pulsing);
		EndTurnAndPlayTheAI();
		Assert.False(Pulsing);
		NoExceptions();
	}

	[Fact]
	public void TheAIPicksTargetsByPriorityApproachesFiresEntrenchesFleesAndIsStoppedByAmbushFire()
	{
		StartMission(Mogilev);
		WarUnit medics = Unit("Units/Inf_Sanitaeter"), jaeger = Unit("Units/Inf_Gebirgsjaeger"), pz = Unit("Units/Pz38t"),
			mg = Unit("Units/Inf_Mg34"), art = Unit("Units/Art_leFH18"), grenadiers = Unit("Units/Inf_Grenadiers");
		WarUnit cavalry = Unit("Units/Soviet/Kavaleriya"), bt7 = Unit("Units/Soviet/BT7"), t26 = Unit("Units/Soviet/T26"), rifles = Unit("Units/Soviet/Inf_Strelki"),
			guards = Unit("Units/Soviet/Inf_Pogranichniki"), militia = Unit("Units/Soviet/Inf_Rabochie"),
			maxim = Unit("Units/Soviet/Maxim"), howitzer = Unit("Units/Soviet/Art_M30");
		// the Jaeger hides: the hexes within its rifles' reach are watched
		Do("tap HexMap/Hexagon5", "click Units/Inf_Gebirgsjaeger/Interface/Ability1");
		Assert.True(jaeger.IsCamouflaged);
		Assert.Equal((7, 4, 10, 5, 5), (Distance(cavalry, medics), Distance(cavalry, jaeger), Distance(bt7, art), Distance(t26, pz), Distance(rifles, mg)));

		EndTurnAndPlayTheAI();
		// the cavalry rode for the medics (not the nearer Jaeger) until the ambush stopped it on the first watched hex,
		// (1,6); the doubled shot leaves 1 of its 10, and suppressed it falls back a hex
		Assert.Equal((1, 7, 1f), (cavalry.row, cavalry.column, cavalry.unitSize));
		// the BT-7 went for the guns past the panzer, the T-26 closed to gun range of the panzer, the riflemen on the MG
		Assert.True(Distance(bt7, art) < 10 && Distance(bt7, pz) > 1);
		Assert.Equal(2, Distance(t26, pz));
		Assert.Same(pz, t26.GetComponent<AIController>().target);
		Assert.True(Distance(rifles, mg) < 5);
		// too weak for their neighbours: the guards dig in on their hill, the militia leave the open
		Assert.True(guards.IsEntrenched);
		Assert.Equal((6, 5), (guards.row, guards.column));
		Assert.True(Distance(militia, grenadiers) > 1);
		// no AIController: they hold
		Assert.Equal((3, 7, 5, 8), (maxim.row, maxim.column, howitzer.row, howitzer.column));
		Assert.True(HumanPlayer.Instance.Active);
		Assert.False(AIPlayer.Instance.Active);
		NoExceptions();
	}

	[Fact]
	public void AnAiRetreatStaysWithinItsMovesOnAFreeHexAndARescanThatSeesNoEnemyDropsTheTarget()
	{
		StartMission(Mogilev);
		WarUnit militia = Unit("Units/Soviet/Inf_Rabochie"), grenadiers = Unit("Units/Inf_Grenadiers"), cavalry = Unit("Units/Soviet/Kavaleriya"), jaeger = Unit("Units/Inf_Gebirgsjaeger");
		AIController ai = militia.GetComponent<AIController>();
		HexMap.Instance.SetUnit(militia);
		// fleeing the grenadiers beside them, the militia plan no more than their two moves
		ai.target = grenadiers;
		ai.MoveAtEnemy2(grenadiers.row, grenadiers.column, militia.row, militia.column, -3);
		Assert.Equal(2, HexMap.Instance.ManhattanDistance(militia.row, militia.column, (int)ai.moveTo.x, (int)ai.moveTo.y));
		// after a move, a rescan that sees no enemy leaves no target from an earlier scan to fire on
		ai.detectionRange = 0;
		Assert.False(ai.CheckEnemiesAfterMove());
		Assert.Null(ai.target);
		// the Jaeger on the map's top edge falls back from the cavalry onto a free hex, not off the map
		HexMap.Instance.SetUnit(jaeger);
		Vector2 back = HexMap.Instance.MoveFromTarget(jaeger.row, jaeger.column, cavalry.row, cavalry.column);
		Assert.Equal((int)HexMap.HexHighlight.Empty, HexMap.Instance.IsValidHighlightHex(jaeger.row + (int)back.x, jaeger.column + (int)back.y));
		NoExceptions();
	}

	[Fact]
	public void CompletingTheMainObjectivesWinsRewardsTheMissionAndUnlocksTheNext()
	{
		PlayerPrefs.SetInt("Difficulty", 2);
		PlayerPrefs.SetInt("savedData", 1);
		PlayerPrefs.SetInt("mission_01_Brest", 1);
		StartMission(Mogilev);
		ObjectivesManager.Objective[] goals = ObjectivesManager.Instance.objectives;
		// Buynichi is ours from the start, Shklov not yet: the towns are not all taken
		Assert.False(goals[2].IsDone);
		TakeMogilev();
		Assert.True(goals[0].IsDone && goals[1].IsDone && goals[2].IsDone);
		Assert.Equal("end_turn_done", Obj("EndTurnButton/ButtonGraphic").GetComponent<tk2dSprite>().CurrentSprite.name);

		Do("click EndTurnButton", "wait 0.5");
		Assert.Equal("Decisive victory!", Text("ObjectivesManager/VictoryDecisive/text"));
		Do("wait 2");
		Assert.True(Obj("victoryText").activeSelf);
		for (int i = 0; i < 3; i++) Assert.True(Obj("victoryText/Obj" + i + "/completed").transform.localPosition.x < 1);
		// the statistics count from the player's side: the guards (250 strength) were ours to kill
		Assert.Equal("Damage dealt : 250", Text("victoryText/Statistics1/DamageDoneText"));
		Assert.Equal("Damage received : 0", Text("victoryText/Statistics1/DamageReceivedText"));
		Assert.Equal("Units destroyed : 1", Text("victoryText/Statistics1/UnitsKilledText"));
		Assert.Equal("Units lost : 0", Text("victoryText/Statistics1/UnitsLostText"));
		Assert.Equal("Prestige points : 34", Text("victoryText/Statistics3/PrestigeText"));
		Assert.Equal(1, PlayerPrefs.GetInt(Mogilev));
		for (int i = 0; i < 3; i++) Assert.Equal(2, PlayerPrefs.GetInt("Obj" + i + "_" + Mogilev));
		Assert.Equal(34, PlayerPrefs.GetInt(Mogilev + "_PrestigePoints"));
		Assert.Equal(0, PlayerPrefs.GetInt("savedData"));

		Do("click victoryText/continue", "wait 1");
		Assert.Equal("Level_Select", Scene);
		Assert.True(Obj("LevelSelect/" + Mogilev).activeSelf);
		Assert.Equal("2", Obj("LevelSelect/" + Mogilev + "/ButtonGraphic/Obj2").GetComponent<tk2dSprite>().CurrentSprite.name);
		// two missions won: the third of the campaign opens
		Assert.True(Obj("LevelSelect/mission_04_Brody").activeSelf);
		Assert.Equal("Prestige: 34", Text("UICamera/PrestigeText"));
		NoExceptions();
	}

	[Fact]
	public void PrestigeSubtractsLossesAndReinforcementsScalesByDifficultyAndKeepsTheBest()
	{
		PlayerPrefs.SetInt("Difficulty", 1);
		PlayerPrefs.SetInt(Mogilev + "_PrestigePoints", 20);
		StartMission(Mogilev);
		TakeMogilev();
		// a grenadier squad bought at Buynichi for 150
		Do("click CameraGUI/SupplyDepotBar2/ButtonGraphic_", "wait 1", "click CameraGUI/SupplyDepotBar2/bkg/1", "wait 0.5",
			"tap HexMap/Hexagon61", "wait 1");
		Assert.NotNull(HexMap.Instance.GetWarUnitAtPos(6, 1));
		// and a unit of ours lost
		ObjectivesManager.Instance.UnitDied(HumanPlayer.Instance.nation);
		Do("click EndTurnButton", "wait 2.5");
		Assert.Equal("Reinforcements : 150", Text("victoryText/Statistics2/ReinforcementText"));
		// (1·32 − 1·40 + 250·0.008 − 150·0.04) halved on easy
		Assert.Equal("Prestige points : -6", Text("victoryText/Statistics3/PrestigeText"));
		Assert.Equal(20, PlayerPrefs.GetInt(Mogilev + "_PrestigePoints"));
		NoExceptions();
	}

	[Fact]
	public void ObjectivesWonOnHarderDifficultiesShowAsDoneAndAStoredStarRisesOnlyWhenDoneAgain()
	{
		PlayerPrefs.SetInt("Difficulty", 3);
		PlayerPrefs.SetInt("Obj0_" + Mogilev, 2);
		PlayerPrefs.SetInt("Obj2_" + Mogilev, 1);
		Start(Mogilev);
		Assert.True(Obj("Briefing/Obj0/completed").transform.localPosition.x < 1);
		Assert.False(Obj("Briefing/Obj1/completed").transform.localPosition.x < 1);
		Do("click Briefing/start", "wait 2.5", "tap HexMap/Hexagon83", "click Units/Inf_Grenadiers/Interface/Ability1",
			"tap HexMap/Hexagon43", "tap HexMap/Hexagon45", "wait 1.5",
			"tap HexMap/Hexagon64", "tap Units/Soviet/Inf_Pogranichniki", "wait 4",
			"click EndTurnButton", "wait 2.5");
		Assert.False(ObjectivesManager.Instance.objectives[2].IsDone);
		Assert.Equal(new[] { 3, 3, 1 }, Array.ConvertAll(new[] { 0, 1, 2 }, i => PlayerPrefs.GetInt("Obj" + i + "_" + Mogilev)));
		Assert.True(Obj("victoryText/Obj2/completed").transform.localPosition.x < 1);
		NoExceptions();
	}

	[Fact]
	public void PassingTheTurnLimitFailsTheMissionAndReturnsToTheLevelSelect()
	{
		StartMission(Mogilev);
		for (int turn = 1; turn <= 5; turn++) EndTurnAndPlayTheAI();
		// the sixth turn is the one past the limit: it is still played
		Assert.Equal("6/5", Text("Main Camera/EndTurnFlag/number"));
		Assert.Equal(Mogilev, Scene);
		Do("click EndTurnButton");
		RunUntil(() => ObjectivesManager.Instance.turnsPassed == 6, 60);
		Do("wait 1");
		Assert.Equal("You failed miserably, maggot!.", Text("ObjectivesManager/VictoryDecisive/text"));
		Assert.False(InputManager.Instance.IsInputEnabled);
		Do("wait 8");
		Assert.Equal("Level_Select", Scene);
		NoExceptions();
	}

	[Fact]
	public void SurrenderFailsTheMissionAtOnce()
	{
		StartMission(Mogilev);
		Do("click IGMButton", "click InGameMenu/igmButtons/Surrender", "wait 1");
		Assert.Equal("You failed miserably, maggot!.", Text("ObjectivesManager/VictoryDecisive/text"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Obj("InGameMenu/igmButtons").activeSelf);
		Assert.False(InputManager.Instance.IsInputEnabled);
		Do("wait 8");
		Assert.Equal("Level_Select", Scene);
		NoExceptions();
	}

	[Fact]
	public void LeavingTheBriefingGoesToTheLevelSelectOrOnceTheGameIsOverToTheCredits()
	{
		Start(Mogilev);
		Do("click Briefing/back", "wait 1");
		Assert.Equal("Level_Select", Scene);
		PlayerPrefs.SetInt("EndGame", 1);
		Start(Sevastopol);
		Do("click Briefing/back", "wait 1");
		Assert.Equal("credits", Scene);
		NoExceptions();
	}

	[Fact]
	public void TakingGaraRollsTheRailwayGunUpAndHandsInputBack()
	{
		StartMission(Sevastopol);
		WarUnit gustav = Unit("Gustav");
		Assert.Same(gustav, HexMap.Instance.GetWarUnitAtPos(15, 1));
		Do("tap HexMap/Hexagon236", "tap HexMap/Hexagon238", "wait 1.5");
		Assert.True(Obj("Cities/Gara").GetComponent<City>().isOccupied);
		Assert.False(InputManager.Instance.IsInputEnabled);
		Do("wait 1");
		Assert.True(gustav.transform.position.x > 4.9f);
		Do("wait 6");
		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.Equal((15, 27), (gustav.row, gustav.column));
		Assert.Same(gustav, HexMap.Instance.GetWarUnitAtPos(15, 27));
		Assert.Null(HexMap.Instance.GetWarUnitAtPos(15, 1));
		NoExceptions();
	}

	[Fact]
	public void TheBossDeflectsThreeHitsThenStopsFlankedUnitsSurrenderRocketsHitAndThePlaneDodges()
	{
		StartMission(Smolensk);
		WarUnit boss = Unit("Units/Soviet/Kv1Boss"), maxim = Unit("Units/Soviet/Maxim"), fw = Unit("Units/Fw190");
		WarUnit target = HexMap.Instance.GetWarUnitAtPos(3, 4);
		// unhurt, the boss keeps its two moves when a turn resets it
		boss.ResetTurn();
		Assert.Equal(2, boss.movementLeft);
		// four neighbours fire on the boss: three hits glance off, the fourth goes through and wrecks its tracks
		foreach (int attacker in new[] { 37, 57, 48 })
		{
			Do("tap HexMap/Hexagon" + attacker, "tap Units/Soviet/Kv1Boss", "wait 4");
			Assert.Equal(10f, boss.unitSize);
		}
		Assert.Equal(2, boss.movementRange);
		Do("tap HexMap/Hexagon46", "tap Units/Soviet/Kv1Boss", "wait 4");
		Assert.True(boss.unitSize < 10);
		Assert.Equal(-3, boss.movementLeft);
		Assert.Equal("Kv1Boss_Example sprites", boss.sprite.Collection.name);

		// three Germans stand by the machine gun; a fourth flanks it, the sixth makes it give up
		Assert.False(maxim.flanked);
		Do("tap HexMap/Hexagon65", "tap HexMap/Hexagon63", "wait 1.5");
		Assert.True(maxim.flanked);
		Do("tap HexMap/Hexagon40", "tap HexMap/Hexagon51", "wait 1.5");
		Assert.False(maxim.isDying);
		Do("tap HexMap/Hexagon70", "tap HexMap/Hexagon71", "wait 1.5");
		Assert.True(maxim.isDying);
		Do("wait 2");
		Assert.True(maxim == null);

		EndTurnAndPlayTheAI();
		// the rockets: 10 a soldier from the launcher, then 200 from the salvo's last rocket
		Assert.Equal(7f, target.unitSize, 3);
		// the T-26's shot at the plane was dodged (a 60% roll; the tests' seeded rolls dodge)
		Do("wait 1.5");
		Assert.Equal(10f, fw.unitSizeAux);
		Assert.Contains("[text] Dodge", string.Join("\n", Host.Log));
		// the immobile boss fired from where it stood, and stays immobile
		Assert.Equal((4, 7), (boss.row, boss.column));
		Assert.Equal(-3, boss.movementLeft);
		Assert.True(Unit("Units/Inf_Grenadiers").unitSize < 7);
		NoExceptions();
	}

	[Fact]
	public void TheStaffCarsDeathOpensTheDocumentsUntilTheNextTap()
	{
		StartMission(Smolensk);
		Renderer documents = Obj("Main Camera/SmolenskDocuments").GetComponent<Renderer>();
		Do("tap HexMap/Hexagon17", "tap Units/Soviet/Officer_Car");
		RunUntil(() => documents.enabled, 6);
		Assert.True(documents.enabled);
		Assert.False(InputManager.Instance.IsInputEnabled);
		Assert.NotNull(Obj("Units/Soviet/Officer_Car"));
		Do("wait 2");
		Assert.True(documents.enabled);
		Do("tap HexMap/Hexagon55", "wait 0.5");
		Assert.False(documents.enabled);
		Do("wait 1");
		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.Null(Obj("Units/Soviet/Officer_Car"));
		Assert.True(ObjectivesManager.Instance.objectives[0].IsDone);
		NoExceptions();
	}
}
