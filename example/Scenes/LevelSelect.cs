using UnityEngine;

/// <summary>The campaign map (Level_Select), the transit scene and the loading-screen prefabs.</summary>
public static partial class Scenes
{
	/// <summary>The map spans limit1 (top-left) to limit2 (bottom-right); the main camera shows 3 by 2 of it.</summary>
	const float MapLeft = -4, MapTop = 3, MapRight = 4, MapBottom = -3;

	/// <summary>The loading screen MainMenu makes from "LoadingScreen" and InGameMenu and ObjectivesManager from
	/// "UI/LoadingScreen": the same prefab, its art blank.</summary>
	static void RegisterLoadingScreens()
	{
		foreach (string path in new[] { "LoadingScreen", "UI/LoadingScreen" })
			Host.RegisterResource(path, LoadingScreenPrefab);
	}

	static Object LoadingScreenPrefab()
	{
		GameObject go = Build.Obj("LoadingScreen");
		LoadingScreen screen = go.AddComponent<LoadingScreen>();
		screen.loadingTexture = Build.Texture("loading");
		screen.loadingTexture2 = Build.Texture("loading_bar", 287, 96);
		screen.buttonTextureLeft = Build.Texture("button_left");
		screen.buttonTextureRight = Build.Texture("button_right");
		screen.skin = new GUISkin { name = "LoadingScreenSkin" };
		screen.tipsTexture = new Texture[18];
		for (int i = 0; i < 18; i++) screen.tipsTexture[i] = Build.Texture("tip" + i);
		return go;
	}

	/// <summary>The campaign map: a button for each campaign mission (hidden until won or next), the prestige
	/// total, Load and Delete buttons on the UI camera, and the act 2 and act 3 purchase panels.</summary>
	static void LevelSelectScene()
	{
		Camera main = Build.Camera("Main Camera", true);
		GameObject cam = main.gameObject;
		Build.Sprite(Build.Obj("EndTurnFlag", cam, 0, 0, 10), "0", "1");
		Build.Text("MessageText", cam);
		CameraScript cameraScript = cam.AddComponent<CameraScript>();
		cameraScript.limit1 = Build.Obj("limit1", (Transform)null, MapLeft, MapTop).transform;
		cameraScript.limit2 = Build.Obj("limit2", (Transform)null, MapRight, MapBottom).transform;
		cam.AddComponent<InputManagerLvlSelect>();

		GameObject map = Build.Obj("LevelSelect");
		LevelSelect levelSelect = map.AddComponent<LevelSelect>();
		levelSelect.currentProfile = new CampaignProfiles.CampaignProfile();
		CampaignProfiles.CampaignProfile.Missions[] missions = levelSelect.currentProfile.missions;
		for (int i = 0; i < missions.Length; i++)
		{
			// six to a row, from the top-left of the map
			GameObject mission = Build.Button(missions[i].mission, map, map, "Load", missions[i].mission,
				MapLeft + 0.5f + (i % 6) * 1.4f, MapTop - 0.6f - (i / 6) * 1.6f).gameObject;
			Build.Sprite(Build.Obj("background_lines", mission), "lines");
			GameObject graphic = Build.Obj("ButtonGraphic", mission);
			Build.Sprite(graphic, "mission");
			for (int k = 0; k < 3; k++) Build.Sprite(Build.Obj("Obj" + k, graphic, -0.2f + k * 0.2f, -0.3f), Build.Numbers(4));
		}

		Camera ui = Build.Camera("UICamera", false, 1, 1 << 11);
		ui.gameObject.layer = 11;
		ui.gameObject.AddComponent<LevelSelectUICamera>();
		Build.Text("PrestigeText", ui.gameObject, "", -1, 0.9f).gameObject.layer = 11;
		Build.Button("Load", ui.gameObject, map, "Load", "loadMission", 1.2f, -0.8f);
		Build.Button("Delete", ui.gameObject, map, "Load", "DELETE", -1.2f, -0.8f);
		Build.Button("Tutorial", ui.gameObject, map, "Load", "tutorial", 0, -0.8f);

		levelSelect.act2 = PurchasePanel("act2", cam, map);
		levelSelect.act3 = PurchasePanel("act3", cam, map);
	}

	/// <summary>A purchase offer in front of the map camera, hidden until LevelSelect shows it. The store is not
	/// part of the game; its one button asks to restore purchases.</summary>
	static GameObject PurchasePanel(string name, GameObject camera, GameObject levelSelect)
	{
		GameObject panel = Build.Obj(name, camera, 0, 0, 10);
		Build.Button("Restore", panel, levelSelect, "RestorePurchase", "", 0, -0.5f);
		panel.SetActive(false);
		return panel;
	}

	/// <summary>The scene between the map and a mission: Transit loads what PlayerPrefs name.</summary>
	static void TransitScene()
	{
		Build.Obj("Transit").AddComponent<Transit>();
	}
}
