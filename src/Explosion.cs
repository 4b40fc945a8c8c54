using UnityEngine;

public class Explosion : MonoBehaviour {

	public int force = 1000;
	public float radius = 10.0f;
	public float upwardsForce = 3000.0f;
	public float torque = 50.0f;
	public Rigidbody [] rs;
	public Transform origin;

	private bool done = false;
	private Vector3 [] startPositions;
	// Use this for initialization
	void Start () {
		// Starting local positions are stored so ResetPos can put every body back.
		startPositions = new Vector3[rs.Length];
		for (int i = 0; i < rs.Length; i++) 
		{
			startPositions[i] = rs[i].transform.localPosition;		
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(KeyCode.R) && done == false)
		{
		}
	}
	/// <summary>
	/// Swaps the y and z of dir, places the blast 0.4 toward the camera from target, and offsets
	/// the force origin back by dir/8. Every body is pushed, then reset and stilled after 3 s.
	/// </summary>
	public void SetTarget(Vector3 target, Vector3 dir)
	{
		float a = dir.z;
		dir.z = dir.y;
		dir.y = a;

		transform.position = target + new Vector3(0.0f, 0.0f, -0.4f);
		done = true;
		dir /= 8.0f;
		for (int i = 0; i < rs.Length; i++) 
		{
			rs[i].useGravity = true;
			rs[i].AddExplosionForce(force,transform.position - dir, radius, upwardsForce, ForceMode.Impulse);
			rs[i].angularVelocity = new Vector3(torque,torque,torque);
		}
		GameObject g = new GameObject();
		g.transform.position = origin.position - dir;
		g.name = "KIKI";
		g.transform.parent = transform.parent;
		Destroy(g, 3.0f);
		Invoke("ResetPos",3.0f);
	}

	private void ResetPos()
	{
		done = false;
		for (int i = 0; i < rs.Length; i++) 
		{
			rs[i].useGravity = false;
			rs[i].velocity = Vector3.zero;
			rs[i].angularVelocity = Vector3.zero;
			rs[i].transform.localPosition = startPositions[i];
		}
		transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}
}
