/*
 * Plays the Brest mission, a few others and the tutorial through the Play harness. It checks the
 * in-game menu (pause, objectives, restart, save, load and leaving), the battle's camera, combat
 * log, tooltips and effects, and the tutorial's gated steps, hints and mines.
 * MissionPlay.StartMission takes each battle past its briefing and the supply bar sweep before the
 * checks begin. Save and load go through SaveData.xml in Application.persistentDataPath. Each test
 * starts from the empty save folder Play gives it, so a Load only sees what that same test wrote.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The in-game menu: pause, objectives, restart, save and load, quit (J38-J42, J14).</summary>
public class InGameMenuTests : MissionPlay
{
	/// <summary>
	/// activeInHierarchy, not activeSelf, so an object counts as hidden when any parent is off.
	/// </summary>
	static bool Active(string path) { return Obj(path).activeInHierarchy; }

	[Fact]
	public void PauseStopsTimeHidesTheBarAndDeselectsAndResumeBringsAllBack()
	{
		StartMission();
		// The tank is selected first so the pause can be seen to drop the selection.
		Do("tap Units/Pz38t");
		Assert.True(Obj("Units/Pz38t").GetComponent<WarUnit>().IsSelected);
		Do("click IGMButton");
		// Pause sets Time.timeScale to 0 and turns off both the supply bar and the end-turn
		// button.
		Assert.Equal(0, Time.timeScale);
		Assert.True(Active("igmButtons"));
		Assert.False(Active("CameraGUI/SupplyDepotBar2") || Active("CameraGUI/EndTurnButton"));
		Assert.False(Obj("Units/Pz38t").GetComponent<WarUnit>().IsSelected);
		// a tap on a unit while paused selects nothing
		Do("tap Units/Inf_Grenadiers");
		Assert.Null(InputManager.Instance.selectedUnit);
		Do("click Resume");
		Assert.Equal(1, Time.timeScale);
		Assert.True(InputManager.Instance.IsInputEnabled && Active("CameraGUI/SupplyDepotBar2") && Active("CameraGUI/EndTurnButton"));
		Assert.False(Active("igmButtons"));

		// an open supply bar is closed before it is hidden
		Do("click CameraGUI/SupplyDepotBar2/ButtonGraphic_", "wait 0.5");
		// The bar's own button has opened it, and after 0.5 s isEnabled reads true.
		Assert.True(SupplyDepotBar.Instance.isEnabled);
		Do("click IGMButton");
		// Pausing closes the open bar rather than only hiding it, so isEnabled drops to false.
		Assert.False(SupplyDepotBar.Instance.isEnabled);
		Do("click Resume", "wait 0.5");
		// After Resume and the bar's wait, input is on again.
		Assert.True(InputManager.Instance.IsInputEnabled);
		NoExceptions();
	}

	[Fact]
	public void SixteenPausesDoNotWinAndTheEndScreenRestartsThroughTransit()
	{
		StartMission();
		// Sixteen presses of the menu button must neither show a victory nor mark Brest won.
		for (int i = 0; i < 16; i++) Do("click IGMButton");
		Do("wait 2");
		Assert.False(Active("ObjectivesManager/VictoryDecisive") || Active("ObjectivesManager/victoryText"));
		Assert.Equal(0, PlayerPrefs.GetInt(Brest));
		// Win is a coroutine started on the ObjectivesManager; the 2 s wait runs it, after which
		// the victory text shows and the Brest key reads 1.
		ObjectivesManager.Instance.StartCoroutine(ObjectivesManager.Instance.Win());
		Do("wait 2");
		Assert.True(Active("ObjectivesManager/victoryText"));
		Assert.Equal(1, PlayerPrefs.GetInt(Brest));
		// Restart from the victory text reloads Brest with timeScale back at 1.
		Do("click ObjectivesManager/victoryText/restart", "wait 0.2");
		Assert.Equal(Brest, Scene);
		Assert.Equal(1, Time.timeScale);
		NoExceptions();
	}

	[Fact]
	public void ObjectivesShowEachStateAndBackOnlyClosesThemMidMission()
	{
		StartMission();
		// Zhabinka taken, Brest not
		HumanPlayer.Instance.AddCity(Obj("Cities/Zhabinka").GetComponent<City>());
		Do("wait 0.1", "click IGMButton", "click Objectives");
		Assert.True(Active("Briefing"));
		Assert.False(Active("Briefing/start") || Active("IGMButton"));
		// A done objective is drawn at _BlendFactor 1 and an open one at 0.3.
		Assert.Equal(1, Obj("Briefing/Obj2").GetComponent<Renderer>().material.GetFloat("_BlendFactor"), 3);
		Assert.Equal(0.3f, Obj("Briefing/Obj0").GetComponent<Renderer>().material.GetFloat("_BlendFactor"), 3);
		Assert.Equal("Capture the town of Zhabinka (Optional) ", Obj("Briefing/Obj2/New Text").GetComponent<TextMesh>().text);
		// Mid-mission, Back only closes the briefing and brings back the menu button, and the
		// scene stays Brest.
		Do("click Briefing/back");
		Assert.Equal(Brest, Scene);
		Assert.False(Active("Briefing"));
		Assert.True(Active("IGMButton"));
		NoExceptions();
	}

	[Fact]
	public void RestartReloadsTheSameMissionUnpaused()
	{
		StartMission();
		// The move to Hexagon36 shifts the tank's column from 3 to 4, which Restart must undo.
		Do("tap Units/Pz38t", "tap HexMap/Hexagon36", "wait 2");
		Assert.Equal(4, Obj("Units/Pz38t").GetComponent<WarUnit>().column);
		Do("click IGMButton", "click Restart", "wait 0.1");
		Assert.Equal(Brest, Scene);
		Assert.Equal(1, Time.timeScale);
		// The reload puts the tank back in column 3 and shows the briefing again.
		Assert.Equal(3, Obj("Units/Pz38t").GetComponent<WarUnit>().column);
		Assert.True(Active("Briefing"));
		NoExceptions();
	}

	[Fact]
	public void SaveAndExitWritesTheGameAndLoadBringsItBack()
	{
		// Difficulty 1 is set before the mission starts, so the 1002 cash checked below already
		// includes whatever that level adds.
		PlayerPrefs.SetInt("Difficulty", 1);
		StartMission();
		HumanPlayer.Instance.AddCity(Obj("Cities/Zhabinka").GetComponent<City>());
		// A move and then an attack on the T-26 leave damage, spent ammo and fuel, and a finished
		// attack to be saved.
		Do("tap Units/Pz38t", "tap HexMap/Hexagon36", "wait 2", "tap Units/Soviet/T26", "wait 4");
		WarUnit tank = Obj("Units/Pz38t").GetComponent<WarUnit>(), enemy = Obj("Units/Soviet/T26").GetComponent<WarUnit>();
		// The tank's and the enemy's state as one tuple, compared whole after the load.
		var before = (tank.unitSize, tank.ammo, tank.fuel, tank.movementLeft, tank.isDoneAttackingThisTurn, enemy.unitSize);
		// Both units are below size 10, so the fight left damage to restore.
		Assert.True(before.Item1 < 10 && before.isDoneAttackingThisTurn && before.Item6 < 10);
		Assert.Equal(1002, HumanPlayer.Instance.cash);

		Do("click IGMButton", "click SaveExit");
		Assert.Equal("Level_Select", Scene);
		// SaveExit writes SaveData.xml and lands on the map, where Load is now enabled.
		string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "SaveData.xml"));
		Assert.Contains("<levelName>mission_01_Brest</levelName>", file);
		// The captured cities are listed in order: Terespol, held from the start, then Zhabinka.
		Assert.Contains("<citiesConqueredByPlayer><string>Terespol</string><string>Zhabinka</string></citiesConqueredByPlayer>", file);
		Assert.True(Obj("UICamera/Load").GetComponent<tk2dUIItem>().IsEnabled);

		Do("click UICamera/Load", "wait 0.1");
		Assert.Equal(Brest, Scene);
		Assert.True(Active("Briefing"));
		// a Load left at its briefing is not restored into a mission the map starts anew
		Do("click Briefing/back", "wait 0.1", "click LevelSelect/mission_01_Brest", "wait 1");
		// Brest started from the map after backing out of a Load has a fresh tank, back at column
		// 3.
		Assert.Equal((Brest, 3), (Scene, Obj("Units/Pz38t").GetComponent<WarUnit>().column));
		// Load again, and this time Start enters the saved battle.
		Do("click Briefing/back", "wait 0.1", "click UICamera/Load", "wait 0.1");
		Do("click Briefing/start", "wait 2.5");
		tank = Obj("Units/Pz38t").GetComponent<WarUnit>();
		enemy = Obj("Units/Soviet/T26").GetComponent<WarUnit>();
		// All six saved values match, and the tank is at (4, 4) both in its own fields and in the
		// map's lookup.
		Assert.Equal(before, (tank.unitSize, tank.ammo, tank.fuel, tank.movementLeft, tank.isDoneAttackingThisTurn, enemy.unitSize));
		Assert.Equal((4, 4), (tank.row, tank.column));
		Assert.Same(tank, HexMap.Instance.GetWarUnitAtPos(4, 4));
		// Eight units in all, the four a side the mission started with, so the load neither lost
		// nor doubled any.
		Assert.Equal(8, HumanPlayer.Instance.unitsUnderControl.Count + AIPlayer.Instance.unitsUnderControl.Count);
		// the saved cash, without the easy difficulty's bonus a second time
		Assert.Equal(1002, HumanPlayer.Instance.cash);
		Assert.Contains(Obj("Cities/Terespol").GetComponent<City>(), HumanPlayer.Instance.citiesUnderControl);
		// Objective 2, the Zhabinka capture, is done again from the loaded city list.
		Assert.True(ObjectivesManager.Instance.objectives[2].IsDone);
		// the truck still stands: its objective is bound to the loaded unit, not left to a destroyed one
		Assert.False(ObjectivesManager.Instance.objectives[1].IsDone);
		Assert.False(ObjectivesManager.Instance.objectives[0].IsDone);
		// LoadedLevel reads 0 once the load has finished.
		Assert.Equal(0, PlayerPrefs.GetInt("LoadedLevel"));

		// a win drops the save: Load is off again
		ObjectivesManager.Instance.StartCoroutine(ObjectivesManager.Instance.Win());
		// Continue on the victory text returns to the map.
		Do("wait 2", "click ObjectivesManager/victoryText/continue", "wait 0.1");
		Assert.Equal("Level_Select", Scene);
		Assert.False(Obj("UICamera/Load").GetComponent<tk2dUIItem>().IsEnabled);
		NoExceptions();
	}

	[Fact]
	public void AfterALoadNoMissionCountsAnObjectiveDone()
	{
		// a target the load does not bind again would be left destroyed, and its objective done
		string done = "";
		// Four more missions are saved and loaded right after their start, with no move made, so
		// none of their first three objectives should read done.
		foreach (string mission in new[] { "mission_02_Alitus", "mission_04_Brody", "mission_05_Mogilev", "mission_07_Smolensk_city" })
		{
			StartMission(mission);
			Do("click IGMButton", "click SaveExit", "click UICamera/Load", "wait 0.1", "click Briefing/start", "wait 2.5");
			Assert.Equal(mission, Scene);
			// Each done objective adds "mission index; " to the string, so an empty string at the
			// end means none was done.
			done += string.Concat(Enumerable.Range(0, 3).Where(i => ObjectivesManager.Instance.objectives[i].IsDone).Select(i => mission + " " + i + "; "));
		}
		Assert.Equal("", done);
		NoExceptions();
	}

	[Fact]
	public void MainMenuGoesToTheLevelSelectWithoutSaving()
	{
		StartMission();
		// the menu's buttons are hidden until the game is paused
		Do("click MainMenu");
		Assert.Equal(Brest, Scene);
		// Once paused, MainMenu goes to the map with time at 1, writes no save file and leaves
		// Load off.
		Do("click IGMButton", "click MainMenu", "wait 0.1");
		Assert.Equal("Level_Select", Scene);
		Assert.Equal(1, Time.timeScale);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "SaveData.xml")));
		Assert.False(Obj("UICamera/Load").GetComponent<tk2dUIItem>().IsEnabled);
		// The loading screen object is still present on the map after leaving the mission.
		Assert.NotNull(GameObject.Find("LoadingScreen"));
		NoExceptions();
	}
}

/// <summary>The battle's view: camera, combat log, tooltips and the attack border (J44, J45, J49, J52).</summary>
public class BattleViewTests : MissionPlay
{
	static Camera Main { get { return Camera.main; } }
	/// <summary>
	/// Rounds to two decimals so camera positions can be compared as exact tuples.
	/// </summary>
	static float Round(float f) { return (float)System.Math.Round(f, 2); }

	[Fact]
	public void PinchesZoomAndSwipesPanWithinTheLimitsAndTheAiTurnIsFollowed()
	{
		StartMission();
		// The battle camera starts at orthographic size 1.
		Assert.Equal(1, Main.orthographicSize, 3);
		Do("pinch 480 600 100 500", "pinch 480 600 100 500", "pinch 480 600 100 500");
		// spreading the fingers zooms in, down to the floor of 0.6
		Assert.Equal(0.6f, Main.orthographicSize, 3);
		// Each diagonal drag pans the camera, which stops where the zoomed view meets the map's
		// limits.
		Do("drag 200 600 800 100");
		Assert.Equal((4.5f, 0.65f), (Round(Main.transform.position.x), Round(Main.transform.position.y)));
		Do("drag 800 100 100 600");
		Assert.Equal((5.75f, -0.19f), (Round(Main.transform.position.x), Round(Main.transform.position.y)));
		// pinching together zooms out, no further than the map allows
		Do("pinch 480 600 500 100", "pinch 480 600 500 100", "pinch 480 600 500 100", "wait 0.5");
		Assert.InRange(Main.orthographicSize, 0.9f, 1.05f);

		// Zooming in and panning away before ending the turn means the camera's return near x 5
		// shows that it followed the attack.
		Do("pinch 480 600 100 500", "pinch 480 600 100 500", "drag 200 600 800 100", "click CameraGUI/EndTurnButton");
		// the T-26 fires on the tank and the camera goes to it; then the banner shows the next turn
		for (int i = 0; i < 40 && !HumanPlayer.Instance.Active; i++) Do("wait 0.25");
		Assert.InRange(Main.transform.position.x, 4.9f, 5.3f);
		Assert.Equal("2/15", Obj("Main Camera/EndTurnFlag/number").GetComponent<TextMesh>().text);
		// The banner reads turn 2 of 15 and its _Alpha is above 1 while it shows.
		Assert.True(Obj("Main Camera/EndTurnFlag").GetComponent<Renderer>().material.GetFloat("_Alpha") > 1);
		NoExceptions();
	}

	[Fact]
	public void TheCombatLogShowsEachAttackAndItsArrowSlidesIt()
	{
		StartMission();
		// the log starts tucked away, its up arrow shown
		Assert.Equal(104, Console.Instance.x);
		Do("tap Units/Pz38t", "tap HexMap/Hexagon36", "wait 2", "tap Units/Soviet/T26", "wait 4");
		// The attack line is found by its wording among the drawn GUI entries.
		string log = Host.GuiDrawn.First(l => l.Contains("attacked"));
		Assert.Contains("Panzer 38(t) attacked T-26 from 100m", log);
		Assert.Contains("T-26 retaliated Panzer 38(t)", log);
		Do("gui [up]", "wait 1");
		Assert.Equal(0, Console.Instance.x);
		Assert.Contains("button: [down]", Host.GuiDrawn);
		// paused, the log is not drawn, so its arrow cannot be pressed
		Do("click IGMButton", "gui [down]", "click Resume", "wait 1");
		Assert.Equal(0, Console.Instance.x);
		Do("gui [down]", "wait 1");
		Assert.Equal(104, Console.Instance.x);
		NoExceptions();
	}

	[Fact]
	public void AHeldTouchShowsTheTooltipOfAUnitAHexAndASupplyButton()
	{
		StartMission();
		// a Russian unit's tooltip waits 0.6 s
		Do("hold Units/Soviet/T26 0.4");
		Assert.False(Obj("Units/Soviet/T26/Tooltip").activeSelf);
		Do("hold Units/Soviet/T26 1");
		Assert.True(Obj("Units/Soviet/T26/Tooltip").activeSelf);
		Assert.Contains("label: HP/unit                     130", Host.GuiDrawn);
		// Once the hold ends, the tooltip is gone within 0.1 s.
		Do("wait 0.1");
		Assert.False(Obj("Units/Soviet/T26/Tooltip").activeSelf);
		Do("hold HexMap/Hexagon2 0.5");
		// A hex tooltip draws the terrain name and its defense bonus as its first two labels.
		Assert.Equal(new[] { "label: Forest", "label: Bonus defense +25%" }, Host.GuiDrawn.Take(2));
		// Supply button 1 shows its value against infantry, and button 0 shows the resupply title.
		Do("hold CameraGUI/SupplyDepotBar2/bkg/1 0.5");
		Assert.True(Obj("CameraGUI/SupplyDepotBar2/bkg/1/Tooltip").activeSelf);
		Assert.Contains("label: vs Infantry 40", Host.GuiDrawn);
		Do("hold CameraGUI/SupplyDepotBar2/bkg/0 0.5");
		Assert.Equal("Resupply unit", Obj("CameraGUI/SupplyDepotBar2/bkg/0/Tooltip/Title/text").GetComponent<TextMesh>().text);
		Assert.True(Obj("CameraGUI/SupplyDepotBar2/bkg/0/Tooltip").activeSelf);
		NoExceptions();
	}

	[Fact]
	public void TheAttackBorderFadesTheMenuMusicFadesInUnlessOffAndCloudsDrift()
	{
		StartMission();
		Do("tap Units/Pz38t", "wait 1.2");
		// The border's _Alpha is sampled at 1.2 s, mid-fade; 1.5 s later it has settled at about
		// 0.34.
		float half = Obj("Vector Spline").GetComponent<Renderer>().material.GetFloat("_Alpha");
		Do("wait 1.5");
		Assert.InRange(half, 0.5f, 0.95f);
		Assert.Equal(0.34f, Obj("Vector Spline").GetComponent<Renderer>().material.GetFloat("_Alpha"), 2);

		Start("main_menu");
		AudioSource music = Obj("background_music").GetComponent<AudioSource>();
		// Menu music fades in to 0.05 volume within 5 s; with Music at -1 it stays silent at
		// volume 0.
		Do("wait 5");
		Assert.Equal(0.05f, music.volume, 2);
		PlayerPrefs.SetInt("Music", -1);
		Start("main_menu");
		Do("wait 5");
		Assert.False(Obj("background_music").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0, Obj("background_music").GetComponent<AudioSource>().volume);

		Start("tutorial");
		Do("wait 7");
		// Clouds are found by their component among all objects; the first one drifts 0.2 units in
		// x over 1 s while y stays fixed.
		Cloud[] clouds = Host.Objects.Select(o => o.GetComponent<Cloud>()).Where(c => c != null).ToArray();
		Assert.True(clouds.Length >= 2);
		Vector3 at = clouds[0].transform.position;
		Do("wait 1");
		Assert.Equal(at.x + 0.2f, clouds[0].transform.position.x, 3);
		Assert.Equal(at.y, clouds[0].transform.position.y, 3);
		NoExceptions();
	}
}

/// <summary>The tutorial: its steps, its hints and its mines (J48, J49, S7).</summary>
public class TutorialTests : Play
{
	/// <summary>
	/// The tutorial's current step index.
	/// </summary>
	static int Step { get { return Tutorial.Instance.currentStep; } }

	void StartTutorial()
	{
		Start("tutorial");
		// Half a second is enough because the tutorial has no supply bar sweep.
		Do("click Briefing/start", "wait 0.5");
	}

	[Fact]
	public void TheTutorialTakesOnlyThePressItsStepAsksFor()
	{
		Start("Level_Select");
		Do("click UICamera/Tutorial", "wait 0.2");
		Assert.Equal("tutorial", Scene);
		Do("click Briefing/start");
		// no supply bar sweep: input is on at once
		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.Contains("label: Tap your pioneers.", Host.GuiDrawn);
		// The Grenadiers are not the unit the step asks for, so the step stays 0 and nothing is
		// selected.
		Do("tap Units/Inf_Grenadiers");
		Assert.Equal(0, Step);
		Assert.Null(HexMap.Instance.selectedUnit);
		Do("tap Units/Inf_Pioneers");
		Assert.Equal(1, Step);
		Assert.Equal("Inf_Pioneers", HexMap.Instance.selectedUnit.name);
		// Hexagon17 is not the hex the step asks for, so the step stays 1 until the move to
		// Hexagon18.
		Do("tap HexMap/Hexagon17", "wait 2");
		Assert.Equal(1, Step);
		Do("tap HexMap/Hexagon18", "wait 2");
		Assert.Equal((2, 2), (HexMap.Instance.selectedUnit.row, HexMap.Instance.selectedUnit.column));
		// After the move, the mine on Hexagon19 has an active Diffusable child; tapping it
		// advances to step 3 and destroys the LandMine object.
		Assert.True(Obj("HexMap/Hexagon19/LandMine/Diffusable").activeInHierarchy);
		Do("tap HexMap/Hexagon19/LandMine/Diffusable");
		Assert.Equal(3, Step);
		Assert.Null(Obj("HexMap/Hexagon19/LandMine"));
		// the steps are done: any press goes through
		Do("tap Units/Inf_Grenadiers", "tap Units/Inf_Grenadiers");
		Assert.Equal("Inf_Grenadiers", HexMap.Instance.selectedUnit.name);
		NoExceptions();
	}

	[Fact]
	public void EachHintShowsOnceForItsKey()
	{
		// Two rounds in one test: PlayerPrefs carry over between the rounds, so the hints shown in
		// round 0 are marked as seen and round 1 shows none.
		for (int round = 0; round < 2; round++)
		{
			StartTutorial();
			int from = Host.Log.Count;
			Do("tap Units/Inf_Pioneers", "tap HexMap/Hexagon18", "wait 2", "tap HexMap/Hexagon19/LandMine/Diffusable",
				"tap Units/Inf_Grenadiers", "tap Units/Inf_Grenadiers", "tap HexMap/Hexagon26", "wait 2");
			string[] hints = Host.Log.Skip(from).Where(l => l.StartsWith("[hint]")).ToArray();
			if (round == 0)
				Assert.Equal(new[] { "[hint] Defuse: Tap the mine to defuse it.", "[hint] Terrain bonus: The terrain gives this unit extra defence." }, hints);
			else
				Assert.Empty(hints);
		}
		// The bubbleInfo keys mark each hint as already shown.
		Assert.Equal(1, PlayerPrefs.GetInt("bubbleInfo_Defuse"));
		Assert.Equal(1, PlayerPrefs.GetInt("bubbleInfo_TerrainBonus"));
		NoExceptions();
	}

	[Fact]
	public void ADefusedMineStaysGoneAfterTwoLoadsAndARevealedOneShows()
	{
		StartTutorial();
		Do("tap Units/Inf_Pioneers", "tap HexMap/Hexagon18", "wait 2", "tap HexMap/Hexagon19/LandMine/Diffusable");
		// Save and load right after the defuse.
		Do("click IGMButton", "click SaveExit", "click UICamera/Load", "wait 0.1");
		Assert.Equal("tutorial", Scene);
		Assert.Null(Obj("HexMap/Hexagon19/LandMine"));
		// Hex (2, 3) no longer counts as a hidden mine, while the mine on Hexagon35 is shown.
		Assert.False(HexMap.Instance.IsHiddenMineHex(2, 3));
		Assert.True(Obj("HexMap/Hexagon35/LandMine").activeSelf);
		Assert.Equal((2, 2), (Obj("Units/Inf_Pioneers").GetComponent<WarUnit>().row, Obj("Units/Inf_Pioneers").GetComponent<WarUnit>().column));
		// the next save still lists the defused mine
		Do("click IGMButton", "click SaveExit", "click UICamera/Load", "wait 0.1");
		// After the second round trip, Hexagon19 still has no mine.
		Assert.Null(Obj("HexMap/Hexagon19/LandMine"));
		NoExceptions();
	}
}
