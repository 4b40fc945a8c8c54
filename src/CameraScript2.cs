using UnityEngine;

public class CameraScript2 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Follows the main camera every frame at 1/1.1 of its size. Example: a main camera at 1.1
		// gives this camera 1.
		camera.orthographicSize = Camera.main.orthographicSize/1.1f;
	}
}
