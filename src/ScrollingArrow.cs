using UnityEngine;

/// <summary>
/// An attack arrow laid from origin to target: centred between them, turned toward the target and
/// stretched along x to their distance.
/// </summary>
public class ScrollingArrow : MonoBehaviour
{
	public void SetTarget(Vector3 target, Vector3 origin) {
		Vector3 dir = target - origin;
		transform.position = (origin + target) / 2f + new Vector3(0, 0, -2f);
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, Utils.AngleSigned(new Vector3(1, 0, 0), dir, new Vector3(0, 0, 1))));
		transform.localScale = new Vector3(dir.magnitude, transform.localScale.y, transform.localScale.z);
	}
}
