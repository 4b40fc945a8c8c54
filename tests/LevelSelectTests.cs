/*
 * Checks the campaign map and the transit scene. Each test first seeds PlayerPrefs, then starts a
 * scene that reads those keys. The map reads them to decide which missions show, their star
 * sprites, the prestige total, and whether Load is enabled. The tests also follow a mission click
 * through money crediting and act purchase panels, then through transitScene and the loading
 * screen to the mission. Delete and restore are checked too. TransitTests loads transitScene
 * directly with its Transit and Transit_str keys set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSelectTests : Play
{
	/// <summary>
	/// Reads the sprite name of objective i's star on a mission button; the name is the star count
	/// saved under Obj{i}_{mission}, and "0" when that key is unset.
	/// </summary>
	static string Star(string mission, int i)
	{
		return Obj("LevelSelect/" + mission + "/ButtonGraphic/Obj" + i).GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	/// <summary>
	/// True when the mission's button object is active, that is, shown on the map.
	/// </summary>
	static bool Shown(string mission) { return Obj("LevelSelect/" + mission).activeSelf; }

	[Fact]
	public void MapShowsWonMissionsTheirStarsThePrestigeAndTheNextMission()
	{
		// A mission name set to 1 marks it won, Obj{i}_{mission} holds objective i's stars, and
		// {mission}_PrestigePoints holds the prestige it earned.
		PlayerPrefs.SetInt("mission_01_Brest", 1);
		PlayerPrefs.SetInt("Obj0_mission_01_Brest", 3);
		PlayerPrefs.SetInt("Obj1_mission_01_Brest", 1);
		PlayerPrefs.SetInt("mission_01_Brest_PrestigePoints", 120);
		PlayerPrefs.SetInt("mission_02_Alitus", 1);
		PlayerPrefs.SetInt("Obj2_mission_02_Alitus", 2);
		PlayerPrefs.SetInt("mission_02_Alitus_PrestigePoints", 85);
		Start("Level_Select");
		Do("wait 2");
		// Both won missions show, and so does the one after them (Brody); later ones such as Kursk
		// and Kharcov stay hidden.
		Assert.True(Shown("mission_01_Brest") && Shown("mission_02_Alitus") && Shown("mission_04_Brody"));
		Assert.False(Shown("mission_04_Kursk") || Shown("mission_24_Kharcov"));
		Assert.Equal(new[] { "3", "1", "0", "0", "0", "2" },
			new[] { Star("mission_01_Brest", 0), Star("mission_01_Brest", 1), Star("mission_01_Brest", 2),
				Star("mission_02_Alitus", 0), Star("mission_02_Alitus", 1), Star("mission_02_Alitus", 2) });
		// Prestige is the sum over won missions: 120 + 85 = 205.
		Assert.Equal("Prestige: 205", Obj("UICamera/PrestigeText").GetComponent<TextMesh>().text);
		// the camera goes to the second mission, as far as the map's top edge lets it
		Vector3 cam = Obj("Main Camera").transform.position;
		Assert.InRange(cam.x, -2.2f, -2.0f);
		Assert.Equal(2f, cam.y, 3);
		// no saved game: Load is disabled and a press does nothing
		Do("click UICamera/Load");
		// Without the savedData key the Load button is disabled, so the click above left the scene
		// unchanged.
		Assert.False(Obj("UICamera/Load").GetComponent<tk2dUIItem>().IsEnabled);
		Assert.Equal("Level_Select", Scene);
		NoExceptions();
	}

	[Fact]
	public void AfterFiveWinsNoFurtherMissionIsRevealedAndASaveEnablesLoad()
	{
		// With five wins the map shows Mogilev but not Smolensk road, the mission after it.
		foreach (string m in new[] { "mission_01_Brest", "mission_02_Alitus", "mission_04_Brody", "mission_04_Kursk", "mission_05_Mogilev" })
			PlayerPrefs.SetInt(m, 1);
		// savedData set to 1 is what turns Load on.
		PlayerPrefs.SetInt("savedData", 1);
		Start("Level_Select");
		Assert.True(Shown("mission_05_Mogilev"));
		Assert.False(Shown("mission_06_Smolensk_road"));
		Assert.True(Obj("UICamera/Load").GetComponent<tk2dUIItem>().IsEnabled);
		NoExceptions();
	}

	[Fact]
	public void ASlotWithNoMissionIsSkipped()
	{
		PlayerPrefs.SetInt("mission_01_Brest", 1);
		// Host.Start alone, without Play.Start's extra frame, so the profile can be edited before
		// the first Frame sets up the map.
		Host.Start("Level_Select");
		// Slot 22 now has no mission; the frame must pass over it and still show the other
		// buttons.
		Obj("LevelSelect").GetComponent<LevelSelect>().currentProfile.missions[22].mission = null;
		Host.Frame();
		Assert.True(Shown("mission_01_Brest") && Shown("mission_02_Alitus"));
		NoExceptions();
	}

	[Fact]
	public void KeysAndASwipePanTheCameraWithinTheMapLimits()
	{
		Start("Level_Select");
		Do("wait 2");
		Transform cam = Obj("Main Camera").transform;
		// Eight rounds of d and s push right and down well past the limit, so the camera rests at
		// the clamp.
		for (int i = 0; i < 8; i++) Do("key d", "key s");
		// the view (3 by 2) stops at limit2 (4, -3)
		Assert.Equal(2.5f, cam.position.x, 3);
		Assert.Equal(-2f, cam.position.y, 3);
		// a swipe of 400 px to the right drags the map along: the camera goes 1.25 to the left
		Do("drag 300 320 700 320");
		// 2.5 - 1.25 = 1.25; y stays at -2 because the drag is level.
		Assert.Equal(1.25f, cam.position.x, 3);
		Assert.Equal(-2f, cam.position.y, 3);
		NoExceptions();
	}

	[Fact]
	public void AMissionIsCreditedOnceAndLoadedThroughTransitAndTheLoadingScreen()
	{
		// Money starts at 100 so the credit can be read as a difference.
		PlayerPrefs.SetInt("Money", 100);
		// the menu's loading screen is carried into the map
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Campaign", "wait 0.1");
		List<string> loads = new List<string>();
		// Every scene load from here on is recorded, so the list shows their order.
		Host.SceneLoaded += loads.Add;
		Do("click LevelSelect/mission_01_Brest");
		// 100 + 600: the first start of this mission credits 600.
		Assert.Equal(700, PlayerPrefs.GetInt("Money"));
		Assert.Equal("transitScene", Scene);
		// the first trip of the session draws the bar too, while the mission loads
		Do("wait 0.05");
		Assert.Contains("texture: loading_bar", Host.GuiDrawn);
		Do("wait 0.2");
		Assert.Equal(new[] { "transitScene", "mission_01_Brest" }, loads);
		// back on the map, the same mission pays nothing more; the bar is drawn again
		Start("Level_Select");
		Do("click LevelSelect/mission_01_Brest", "wait 0.05");
		Assert.Equal(700, PlayerPrefs.GetInt("Money"));
		Assert.Contains("texture: loading_bar", Host.GuiDrawn);
		Do("wait 0.2");
		Assert.Equal("mission_01_Brest", Scene);
		// a tip a load: the map, then each trip
		Assert.Equal(3, PlayerPrefs.GetInt("tipsNumber"));
		NoExceptions();
	}

	[Fact]
	public void WithoutALoadingScreenTheMissionLoadsDirectlyWithItsOwnMoney()
	{
		// {mission}_Money holds the mission's own money, and Money ends at that saved 250.
		PlayerPrefs.SetInt("mission_01_Brest_Money", 250);
		Start("Level_Select");
		List<string> loads = new List<string>();
		Host.SceneLoaded += loads.Add;
		// With no loading screen carried from the menu, only the mission loads and transitScene is
		// skipped.
		Do("click LevelSelect/mission_01_Brest", "wait 0.2");
		Assert.Equal(new[] { "mission_01_Brest" }, loads);
		Assert.Equal(250, PlayerPrefs.GetInt("Money"));
		NoExceptions();
	}

	[Fact]
	public void UnboughtActsShowTheirPanelAndLoadNothingAndPayOnce()
	{
		PlayerPrefs.SetInt("mission_12_Demyansk", 1);
		PlayerPrefs.SetInt("mission_21_Kursk", 1);
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Campaign", "wait 0.1");
		// Demyansk and Kursk open the act 2 and act 3 panels and load nothing; after the three
		// clicks Money is 1200, and the later loading click leaves it there.
		Do("click LevelSelect/mission_12_Demyansk", "click LevelSelect/mission_21_Kursk", "click LevelSelect/mission_12_Demyansk", "wait 0.5");
		Assert.Equal("Level_Select", Scene);
		Assert.True(Obj("Main Camera/act2").activeSelf && Obj("Main Camera/act3").activeSelf);
		// While an act panel is up, the UI camera is off.
		Assert.False(Obj("UICamera").activeSelf);
		Assert.Equal(1200, PlayerPrefs.GetInt("Money"));
		// only a store outside the game sets the flag; once it is set the mission loads
		PlayerPrefs.SetInt("Purchase_Act2", 1);
		Do("click LevelSelect/mission_12_Demyansk");
		Assert.Equal("transitScene", Scene);
		// The mission to load reaches transitScene through the Transit_str key.
		Assert.Equal("mission_12_Demyansk", PlayerPrefs.GetString("Transit_str"));
		Assert.Equal(1200, PlayerPrefs.GetInt("Money"));
		NoExceptions();
	}

	[Fact]
	public void DeleteWipesEveryKeyAndPaysNothing()
	{
		PlayerPrefs.SetInt("mission_01_Brest", 1);
		PlayerPrefs.SetInt("Purchase_Act2", 1);
		PlayerPrefs.SetInt("savedData", 1);
		PlayerPrefs.SetInt("Money", 600);
		Start("Level_Select");
		// After two presses of Delete no PlayerPrefs key remains, not even Money or the purchase
		// flag.
		Do("click UICamera/Delete", "click UICamera/Delete", "wait 0.2");
		Assert.Empty(PlayerPrefs.All);
		Assert.Equal("Level_Select", Scene);
		NoExceptions();
	}

	[Fact]
	public void RestorePurchaseOnlyLogs()
	{
		PlayerPrefs.SetInt("mission_12_Demyansk", 1);
		Start("Level_Select");
		// Do returns only the output written during these commands, which holds the restore log
		// line.
		string said = Do("click LevelSelect/mission_12_Demyansk", "click Main Camera/act2/Restore", "wait 0.2");
		Assert.Contains("Restoring purchases", said);
		// Restore writes no purchase flag, so the act 2 panel stays open.
		Assert.Equal(0, PlayerPrefs.GetInt("Purchase_Act2"));
		Assert.True(Obj("Main Camera/act2").activeSelf);
		Assert.Equal("Level_Select", Scene);
		NoExceptions();
	}
}

public class TransitTests : Play
{
	[Fact]
	public void TransitLoadsALevelIndexOrANamedMissionBehindTheLoadingBar()
	{
		// Transit holds a scene index, here the position of credits in Host.SceneNames.
		PlayerPrefs.SetInt("Transit", Host.SceneNames.ToList().IndexOf("credits"));
		Start("transitScene");
		Do("wait 0.1");
		Assert.Equal("credits", Scene);
		// Both keys are reset once used: Transit to -1 and Transit_str to empty.
		Assert.Equal(-1, PlayerPrefs.GetInt("Transit"));
		Assert.Equal("", PlayerPrefs.GetString("Transit_str"));

		// The Campaign click creates the loading screen the bar needs; Transit_str is set only
		// after it.
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Campaign", "wait 0.1");
		PlayerPrefs.SetString("Transit_str", "mission_01_Brest");
		Start("transitScene");
		Do("wait 0.05");
		Assert.Contains("texture: loading_bar", Host.GuiDrawn);
		Do("wait 0.2");
		Assert.Equal("mission_01_Brest", Scene);
		Assert.Equal("", PlayerPrefs.GetString("Transit_str"));
		NoExceptions();
	}

	[Fact]
	public void WithNeitherKeyTransitGoesToTheMenuAndANameWaitsForALoadingScreen()
	{
		// A name with no loading screen: after 0.5 s the scene is still transitScene.
		PlayerPrefs.SetInt("Transit", -1);
		PlayerPrefs.SetString("Transit_str", "mission_01_Brest");
		Start("transitScene");
		Do("wait 0.5");
		Assert.Equal("transitScene", Scene);

		PlayerPrefs.SetInt("Transit", -1);
		Start("transitScene");
		Do("wait 0.1");
		Assert.Equal("main_menu", Scene);
		// nor on a first run, when no key was ever saved
		PlayerPrefs.DeleteAll();
		Start("transitScene");
		Do("wait 0.1");
		Assert.Equal("main_menu", Scene);
		NoExceptions();
	}
}
