using UnityEngine;

public static class Utils
{
	/// <summary>
	/// The screen size the GUI is laid out for is 960×640; scaledRect scales from it to these.
	/// </summary>
	public static int customWidth = 960;
	public static int customHeight = 640;

	/// <summary>
	/// The angle from v1 to v2 around the normal n, in degrees from 0 to 360.
	/// </summary>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n) {
		float angle = Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
		return angle < 0 ? angle + 360f : angle;
	}

	public static Rect scaledRect(float x, float y, float width, float height) {
		float sx = customWidth / 960f;
		float sy = customHeight / 640f;
		return new Rect(x * sx, y * sy, width * sx, height * sy);
	}
}
