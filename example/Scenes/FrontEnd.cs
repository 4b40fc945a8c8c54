using UnityEngine;

/// <summary>The front end: the splash with the logos.</summary>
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
}
