using UnityEngine;

/// <summary>Registers every scene in build order (the order is the level index) and the resources the game loads.</summary>
public static partial class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("password", Password);
		Host.RegisterScene("logos", Logos);
		Host.RegisterScene("main_menu", Menu);
		Host.RegisterScene("credits", Credits);
		Host.RegisterScene("Level_Select", LevelSelectScene);
		Host.RegisterScene("transitScene", TransitScene);
		Host.RegisterScene("mission_01_Brest", () => MissionScene.Make(MissionScene.Brest));
		RegisterLoadingScreens();
		// the profiles PlayerProfile keeps: room for the menu's six slots, none made yet
		Host.RegisterResource("CampaignProfile", () => new CampaignProfiles { noOfProfiles = -1, profiles = new CampaignProfiles.CampaignProfile[6] });
		MissionScene.RegisterResources();
		Host.RegisterScene("mission_02_Alitus", MissionScene.MakeAlitus);
		Host.RegisterScene("mission_04_Brody", SupplyMission.Make);
		SupplyMission.RegisterResources();
		Campaign.Register();
		Host.RegisterScene("tutorial", Extras.MakeTutorial);
	}

	/// <summary>The password screen, where the game starts: GamePassword draws it with the GUI.</summary>
	static void Password()
	{
		Build.Camera("Main Camera", true);
		Build.Obj("GamePassword").AddComponent<GamePassword>();
	}

	/// <summary>The credits: a scrolling text with the end-game movie and a back button on the UI camera.</summary>
	static void Credits()
	{
		Build.Camera("Main Camera", true);
		GameObject scroll = Build.Obj("Credits");
		GameObject movie = Build.Obj("movie0", scroll);
		movie.SetActive(false);
		CreditsScroll credits = scroll.AddComponent<CreditsScroll>();
		credits.movie0 = movie;
		Build.Text("text", scroll, "Credits");
		Camera ui = Build.Camera("CreditsUICamera", false, 1, 1 << 11);
		ui.gameObject.AddComponent<CreditsUICamera>();
		Build.Button("Back", ui.gameObject, ui.gameObject, "ReturnToMainMenu", "").gameObject.layer = 11;
	}
}
