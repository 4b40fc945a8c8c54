/*
 * Hides or shows a unit against fog. DoCheck casts a 10-unit ray along the object's local back
 * direction. A hit disables its mesh renderer and the UnitParamsUI child, and a miss re-enables
 * both. The editor gizmo draws that same ray in red.
 */
using UnityEngine;

public class CheckForFog : MonoBehaviour {
	public float checkPeriod = 5;
	float startTime;
	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {

	}
	public void DoCheck(){
		startTime = Time.time;
		Ray ray = new Ray(transform.position,new Vector3(0,0,-1));
		if(Physics.Raycast(transform.position,transform.TransformDirection(Vector3.back),10))
		{
			gameObject.GetComponent<MeshRenderer>().enabled = false;		
			gameObject.transform.FindChild("UnitParamsUI").gameObject.SetActive(false);		
		}
		else
		{
			gameObject.GetComponent<MeshRenderer>().enabled = true;		
			gameObject.transform.FindChild("UnitParamsUI").gameObject.SetActive(true);		
		}
	}
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.red;
		Vector3 direction = transform.TransformDirection(Vector3.back) * 10;
		Gizmos.DrawRay(transform.position,direction);
	}
}
