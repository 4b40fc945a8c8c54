using UnityEngine;

public class WorldToHex : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Editor-only marker: a half-transparent red 0.1 cube at this position.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(0.10f, 0.10f, 0.10f));
	}
	
}
