using UnityEngine;

/// <summary>The front end: the splash with the logos and the main menu.</summary>
public static partial class Scenes
{
	/// <summary>The splash: CameraScript_logos on the camera picks a logo sprite by the screen width and fades it.</summary>
	static void Logos()
	{
		GameObject cam = Build.Camera("Main Camera", true).gameObject;
		foreach (string name in new[] { "Sprite", "SpriteIpad2", "SpriteIpad3" })
			Build.Sprite(Build.Obj(name, cam, 0, 0, 10), Build.Numbers(8));
		Build.Text("New Text", Build.Text("New Text", cam).gameObject);
		cam.AddComponent<CameraScript_logos>();
	}

	/// <summary>
	/// The main menu: MainMenu's panels lie 7 units apart on x and the buttons slide the menu by whole steps:
	/// main 0, options 7, languages 14, profile slots 21, sound 28, difficulty 35, profile reset 42, confirm 49.
	/// The labels MainMenu fills are left blank; the others hold their text.
	/// </summary>
	static void Menu()
	{
		Build.Camera("Main Camera", true);
		Build.Obj("background_music").AddComponent<IncreasingVolume>();
		GameObject menu = Build.Obj("MainMenu");
		GameObject main = Build.Obj("ButtonsMain", menu);
		Labelled(main, "Campaign", menu, "GoToCampaign", "", 1);
		Labelled(main, "Options", menu, "GoLeft", "1", 0);
		Labelled(main, "Credits", menu, "LoadCredits", "", -1);
		Difficulty(Build.Obj("Difficulty level2", menu, 0, -2.5f), menu);

		GameObject options = Build.Obj("ButtonsOptions", menu, 7);
		Labelled(options, "Language", menu, "GoLeft", "1", 2);
		Labelled(options, "Profiles", menu, "GoLeft", "2", 1, "Profiles");
		Labelled(options, "Sounds", menu, "GoLeft", "3", 0);
		Labelled(options, "Difficulty", menu, "GoLeft", "4", -1);
		Labelled(options, "Profile", menu, "GoLeft", "5", -2);
		Labelled(options, "Back", menu, "GoRight", "1", -3);

		GameObject languages = Build.Obj("ButtonsLanguages", menu, 14);
		Labelled(languages, "en", menu, "ChangeButtonsLanguage", "en", 1, "English");
		Labelled(languages, "de", menu, "ChangeButtonsLanguage", "de", 0, "Deutsch");
		Labelled(languages, "Back", menu, "GoRight", "1", -1);

		// A slot that is not "Empty" slides two panels right, back to the options.
		GameObject slots = Build.Obj("ProfileSlots", menu, 21);
		for (int i = 1; i <= 6; i++)
			Labelled(slots, i.ToString(), menu, "InputProfileName", i.ToString(), 3 - i, i == 1 ? "Profile 1" : "Empty");

		GameObject sound = Build.Obj("Sound", menu, 28);
		Labelled(sound, "1", menu, "SetSound", "Music", 1);
		Labelled(sound, "2", menu, "SetSound", "SoundFx", 0);
		Labelled(sound, "Back", menu, "GoRight", "3", -1);

		// Reached from the options and, on a first campaign after a reset, from the main panel (GoLeft 5).
		GameObject difficulty = Build.Obj("Difficulty level", menu, 35);
		Difficulty(difficulty, menu);
		Labelled(difficulty, "Back", menu, "GoRight", "5", -2);

		GameObject reset = Build.Obj("ProfileReset", menu, 42);
		Labelled(reset, "1", menu, "GoLeft", "1", 0);
		Labelled(reset, "Back", menu, "GoRight", "5", -1);

		GameObject confirm = Build.Obj("ConfirmProfileReset", menu, 49);
		Build.Text("text", confirm, "", 0, 1);
		Build.Text("ButtonGraphic", Build.Button("1", confirm, menu, "ClearProfile", "").gameObject);
		Labelled(confirm, "Back", menu, "GoRight", "1", -1);

		Build.Text("NA", Build.Obj("ButtonsCredits", menu, -7));
		menu.AddComponent<MainMenu>();
	}

	/// <summary>A button sending method(arg) to the menu, with its label in a child TextMesh.</summary>
	static void Labelled(GameObject panel, string name, GameObject menu, string method, string arg, float y, string text = "")
	{
		Build.Text("text", Build.Button(name, panel, menu, method, arg, 0, y).gameObject, text);
	}

	/// <summary>A difficulty chooser: its label, and Next/Prev with the prestige and supply sprites.</summary>
	static void Difficulty(GameObject panel, GameObject menu)
	{
		Build.Text("ButtonGraphic", Build.Obj("1", panel));
		Build.Sprite(Build.Obj("ButtonGraphic", Build.Button("Next", panel, menu, "SetDifficulty", "1", 1).gameObject),
			"pr_easy", "pr_normal", "pr_wargamer");
		Build.Sprite(Build.Obj("ButtonGraphic", Build.Button("Prev", panel, menu, "SetDifficulty", "-1", -1).gameObject),
			"rs_easy", "rs_normal", "rs_wargamer");
	}
}
