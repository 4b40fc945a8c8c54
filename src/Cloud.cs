using UnityEngine;

public class Cloud : MonoBehaviour {
	public Vector3 direction = new Vector3(1,1,0);
	public float speed = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves direction*speed/100 units per second. Example: with the defaults, that is 0.01 per
		// second on x and y.
		transform.position = transform.position+direction*speed*Time.deltaTime/100;
	}
}
