using UnityEngine;

public class CloudSpawner : MonoBehaviour {
	public Cloud cloud;
	public float spawnTime = 10;
	float startTime;
	// Use this for initialization
	void Start () {
		// startTime is random in [-2*spawnTime, 2*spawnTime). With spawnTime 10, the first cloud
		// appears somewhere between 0 and 30 s.
		startTime = Random.value*spawnTime*4 - 2*spawnTime;
	}
	Cloud spawnedCloud;
	// Update is called once per frame
	void Update () {
		if(Time.time - startTime > spawnTime){
		startTime = Time.time;
		spawnedCloud = Instantiate(cloud,transform.position,Quaternion.identity) as Cloud;}
	}
}
