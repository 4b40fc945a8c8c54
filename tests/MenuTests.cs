/*
 * Exercises the logo splash and the main menu: the fade timing and the skip tap, the menu's
 * sliding panels, and the difficulty, music and effects toggles. It also covers language, the
 * profile slots and reset, and the buttons that leave the scene. Settings the menu writes to
 * PlayerPrefs are checked right away and again after the menu is loaded a second time.
 */
using UnityEngine;
using Xunit;

public class SplashTests : Play
{
	[Fact]
	public void LogoFadesThenTheMenuLoads()
	{
		Start("logos");
		Do("wait 1.25");
		// At 1.25 s the logo is partway through its fade, so _Alpha lies strictly between 0 and 1.
		float alpha = Obj("Main Camera/Sprite").GetComponent<Renderer>().material.GetFloat("_Alpha");
		Assert.InRange(alpha, 0.01f, 0.99f);
		Assert.False(Obj("Main Camera/SpriteIpad2").activeSelf);
		Do("wait 1");
		Assert.Equal("logos", Scene);
		// By 2.25 s the sprite has switched to id 7 while the scene is still logos; the menu loads
		// a second later.
		Assert.Equal(7, Obj("Main Camera/Sprite").GetComponent<tk2dSprite>().spriteId);
		Do("wait 1");
		Assert.Equal("main_menu", Scene);
		NoExceptions();
	}

	[Fact]
	public void ClickSkipsToTheMenu()
	{
		Start("logos");
		// A tap right at the start skips the rest of the splash.
		Do("tap 480 320", "wait 0.1");
		Assert.Equal("main_menu", Scene);
	}
}

public class MainMenuTests : Play
{
	/// <summary>
	/// The menu root's x tells which panel is in view; the panels sit 7 units apart.
	/// </summary>
	static float MenuX { get { return Obj("MainMenu").transform.position.x; } }
	static string Text(string path) { return Obj(path).GetComponentInChildren<TextMesh>().text; }

	[Fact]
	public void ArrowsSlideSevenUnitsAStep()
	{
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Options");
		// Options moves the root one step, to -7; Profile jumps six steps, to -42; Back returns to
		// -7.
		Assert.Equal(-7, MenuX, 3);
		Do("click MainMenu/ButtonsOptions/Profile");
		Assert.Equal(-42, MenuX, 3);
		Do("click MainMenu/ProfileReset/Back");
		Assert.Equal(-7, MenuX, 3);
		NoExceptions();
	}

	[Fact]
	public void CampaignLoadsLevelSelect()
	{
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Campaign", "wait 0.1");
		Assert.Equal("Level_Select", Scene);
		// the loading screen made by the menu is found by its name and carried along
		Assert.NotNull(GameObject.Find("LoadingScreen"));
		NoExceptions();
	}

	[Fact]
	public void DifficultyStepsWithinOneToThree()
	{
		Start("main_menu");
		// Three presses end at 3, the top of the range.
		Do("click MainMenu/Difficulty level/Next", "click MainMenu/Difficulty level/Next", "click MainMenu/Difficulty level/Next");
		Assert.Equal(3, PlayerPrefs.GetInt("Difficulty"));
		// The button pictures follow the level: the wargamer sprites at 3, the normal ones at 2.
		Assert.Equal("pr_wargamer", Obj("MainMenu/Difficulty level/Next/ButtonGraphic").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("rs_wargamer", Obj("MainMenu/Difficulty level2/Prev/ButtonGraphic").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("Wargamer", Text("MainMenu/Difficulty level2/1"));
		Do("click MainMenu/Difficulty level2/Prev");
		Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
		Assert.Equal("Normal", Text("MainMenu/Difficulty level/1"));
		// the menu loaded again shows the kept difficulty's pictures
		Start("main_menu");
		Assert.Equal("pr_normal", Obj("MainMenu/Difficulty level/Next/ButtonGraphic").GetComponent<tk2dSprite>().CurrentSprite.name);
		NoExceptions();
	}

	[Fact]
	public void MusicAndSoundFxToggle()
	{
		Start("main_menu");
		AudioSource music = Obj("background_music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		// Sound/1 toggles music and Sound/2 sound effects; music off stores -1 in Music and stops
		// the source, while music on stores 0 and plays it again.
		Do("click MainMenu/Sound/1", "click MainMenu/Sound/2");
		Assert.Equal(-1, PlayerPrefs.GetInt("Music"));
		Assert.False(music.isPlaying);
		Assert.Equal("Music Off", Text("MainMenu/Sound/1"));
		Assert.Equal("Sound effects Off", Text("MainMenu/Sound/2"));
		Do("click MainMenu/Sound/1");
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.True(music.isPlaying);
		Assert.Equal("Music On", Text("MainMenu/Sound/1"));
		// with sound effects off, a tank's move in a mission is silent
		Start("mission_01_Brest");
		// The effects setting from the menu carries into the mission, where the tank's AudioSource
		// stays silent through its move.
		Do("click Briefing/start", "wait 2.5", "tap Units/Pz38t", "tap HexMap/Hexagon36", "wait 0.2");
		Assert.False(Obj("Units/Pz38t").audio.isPlaying);
		NoExceptions();
	}

	[Fact]
	public void LanguageRelabelsTheMenuAndIsKept()
	{
		Start("main_menu");
		Do("click MainMenu/ButtonsLanguages/de");
		Assert.Equal("Feldzug", Text("MainMenu/ButtonsMain/Campaign"));
		Assert.Equal("Zurück", Text("MainMenu/Sound/Back"));
		Assert.Equal("Musik An", Text("MainMenu/Sound/1"));
		Assert.Equal("de", PlayerPrefs.GetString("loadedLanguage"));
		// An unknown code logs an error naming its path, and both the labels and loadedLanguage
		// stay German.
		Obj("MainMenu").GetComponent<MainMenu>().ChangeButtonsLanguage("xx");
		Assert.Contains(Host.Log, l => l.StartsWith("Error:") && l.Contains("Languages/xx"));
		Assert.Equal("Feldzug", Text("MainMenu/ButtonsMain/Campaign"));
		Assert.Equal("de", PlayerPrefs.GetString("loadedLanguage"));
		NoExceptions();
	}

	[Fact]
	public void ResetKeepsOnlyThePurchases()
	{
		PlayerPrefs.SetInt("Purchase_Act2", 1);
		PlayerPrefs.SetInt("mission_01_Brest", 1);
		Start("main_menu");
		// Reset removes mission keys and sets Difficulty to 0, yet Purchase_Act2 stays 1 and a
		// Purchase_Act3 key is present.
		Do("click MainMenu/ConfirmProfileReset/1");
		Assert.False(PlayerPrefs.HasKey("mission_01_Brest"));
		Assert.Equal(0, PlayerPrefs.GetInt("Difficulty"));
		Assert.Equal(1, PlayerPrefs.GetInt("Purchase_Act2"));
		Assert.True(PlayerPrefs.HasKey("Purchase_Act3"));
		NoExceptions();
	}

	[Fact]
	public void EmptySlotClearsForInputAnotherSlidesRight()
	{
		Start("main_menu");
		// An empty slot blanks its label and keeps the menu at x 0; slot 1 slides it two 7-unit
		// steps, to 14.
		Do("click MainMenu/ProfileSlots/2");
		Assert.Equal("", Text("MainMenu/ProfileSlots/2"));
		Assert.Equal(0, MenuX, 3);
		Do("click MainMenu/ProfileSlots/1");
		Assert.Equal(14, MenuX, 3);
		NoExceptions();
	}

	[Fact]
	public void ANameTypedInAnEmptySlotMakesAProfileThatTheMenuShowsAgain()
	{
		Start("main_menu");
		// an empty name keeps the input open
		Do("click MainMenu/ProfileSlots/3", "gui Confirm", "wait 0.1");
		Assert.Contains("button: Confirm", Host.GuiDrawn);
		Do("type Hans", "gui Confirm", "wait 0.1");
		Assert.DoesNotContain("button: Confirm", Host.GuiDrawn);
		Assert.Equal("Hans", Text("MainMenu/ProfileSlots/3"));
		// back from the campaign map, the first profile's name fills the first slot
		Do("click MainMenu/ButtonsMain/Campaign", "wait 0.1");
		Start("main_menu");
		Assert.Equal(new[] { "Hans", "Empty" }, new[] { Text("MainMenu/ProfileSlots/1"), Text("MainMenu/ProfileSlots/3") });
		NoExceptions();
	}

	[Fact]
	public void CreditsLoadFromTheMenu()
	{
		Start("main_menu");
		Do("click MainMenu/ButtonsMain/Credits", "wait 0.1");
		Assert.Equal("credits", Scene);
		NoExceptions();
	}

	[Fact]
	public void EscapeQuits()
	{
		Start("main_menu");
		// Escape sets the host's quit flag and moves the main camera to x 1000.
		Do("key escape");
		Assert.True(Host.QuitRequested);
		Assert.Equal(1000, Camera.main.transform.position.x, 3);
	}
}
