using UnityEngine;

/// <summary>
/// The tutorial scene: a small mission built like the others, with hidden mines, drifting clouds and the
/// Tutorial steps that gate the player's presses (select the pioneers, move them up, defuse the mine).
/// </summary>
public static class Extras
{
	const WarUnit.Nation German = WarUnit.Nation.German, Russian = WarUnit.Nation.Russian;

	public static readonly MissionLayout Tutorial = new MissionLayout
	{
		Map = new[]
		{
			"........",
			"..f.....",
			"...*....",
			"....h...",
			"...*....",
			"........",
		},
		Cities = new[]
		{
			MissionLayout.SiteAt("Kobryn", 2, 6, Russian, 200),
			MissionLayout.SiteAt("Pinsk", 5, 6, Russian, 100),
		},
		Units = new[]
		{
			MissionLayout.UnitAt("Inf_Pioneers", 2, 1),
			MissionLayout.UnitAt("Inf_Grenadiers", 4, 1),
			MissionLayout.UnitAt("Inf_Strelki", 3, 4),
			MissionLayout.UnitAt("Art_M30", 2, 7),
		},
		Objectives = new[]
		{
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, false, "Kobryn"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.ConquerCity, true, "Pinsk"),
			MissionLayout.Objective(ObjectivesManager.ObjectiveType.UseEntrench, true),
		},
		Reinforcements = new[] { ("Inf_Grenadiers", 150) },
		Cash = 300,
		MaximumTurns = 10,
	};

	/// <summary>The steps: the object each press must hit, and the text that asks for it.</summary>
	static readonly (string target, string text)[] Steps =
	{
		("Inf_Pioneers", "Tutorial_step0"),
		("Hexagon18", "Tutorial_step1"),
		("Diffusable", "Tutorial_step2"),
	};

	public static void MakeTutorial()
	{
		MissionScene.Make(Tutorial);

		Tutorial tutorial = Build.Obj("Tutorial").AddComponent<Tutorial>();
		tutorial.steps = System.Array.ConvertAll(Steps, s => new Tutorial.Step { target = s.target, textKey = s.text });

		// clouds come from the left of the map and drift right
		CloudSpawner spawner = Build.Obj("CloudSpawner", (Transform)null, 3.2f, 0.2f, -5).AddComponent<CloudSpawner>();
		spawner.spawnTime = 2;
		spawner.cloud = Host.MakeAsset(() =>
		{
			GameObject cloud = Build.Obj("Cloud");
			Build.Sprite(cloud, "cloud");
			Cloud c = cloud.AddComponent<Cloud>();
			c.direction = new Vector3(1, 0, 0);
			c.speed = 20;
			return c;
		});
	}
}
