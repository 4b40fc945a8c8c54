/*
 * Flies a rocket from its spawn point toward destination along an arced three-point iTween path,
 * keeping the sprite turned toward its direction of travel. When it gets within 0.1 units of
 * destination, it bursts once, leaves a fire and destroys itself. If index is 6, it also damages a
 * unit found under the impact point.
 */
using UnityEngine;
using System.Collections;

public class KatushaFire : MonoBehaviour {
	public Vector3 destination;
	private float speed = 1f;	
	private Vector3 direction = new Vector3(0, 1, 0);
	private Vector3 lastPos = Vector3.zero;
	private Vector3 movementDirection;
	private Vector3[] path;
	private GameObject rocket_fire;
	private bool notInit;
	private bool isDying;
	public float index;
	
	void Start() {
		isDying = false;
		notInit = true;
		rocket_fire = transform.FindChild("Katusha_fire").gameObject;
		rocket_fire.SetActive(false);
		
		// With a start of (0,0,0) and a destination of (2,0,0), the path is (0,0,0), then
		// (1,0.2,0), then (2.5,-0.1,0). The last point lies beyond the target, so the rocket
		// passes through destination, where the impact check fires.
		path = new Vector3[3];				
		path[0] = transform.position;
		path[1] = (transform.position + destination) / (2f) + new Vector3(0f, 0.2f, 0f);
		movementDirection = destination - path[1];
		path[2] = destination + movementDirection / 2f;
		
		Hashtable hash = new Hashtable();
		hash.Add("path", path);
		hash.Add("speed", 1.3f);
		hash.Add("easetype", iTween.EaseType.easeInOutCirc);
		
		iTween.MoveTo(gameObject, hash);
		
		
		// Aims the sprite along the first leg before the first FixedUpdate, so it does not spawn
		// pointing up.
		movementDirection = path[1] - path[0];
		float angle = Utils.AngleSigned(movementDirection, new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 1f));
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
	}
	
	void FixedUpdate() {
		// Heading comes from the movement since the last step. A zero angle leaves the previous
		// rotation in place.
		if (lastPos != Vector3.zero) {
			movementDirection = transform.position - lastPos;
		}
		lastPos = transform.position;
		
		float angle = Utils.AngleSigned(movementDirection, new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 1f));
		
		if (angle != 0) {
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
		}
		
		if (Vector3.Distance(destination, transform.position) < .1f) {
			// isDying makes the impact run once. The renderer is hidden at once, the fire appears
			// after 0.1 s and the object is destroyed after 0.2 s.
			if (isDying == false) {
				isDying = true;
				Instantiate(Resources.Load("Effects/Shrapnel"), transform.position, Quaternion.identity);			
				renderer.enabled = false;
				Invoke("ShowFireBurning", 0.1f);
				Invoke("Die", 0.2f);
								
				
				if (index == 6) { 
					RaycastHit hit;
					// Casts 2 units along +z from 0.1 below the impact point. The first WarUnit it
					// hits takes 200 damage, which is applied straight away.
					Ray ray = new Ray(this.transform.position - new Vector3(0f, 0.1f, 0f), Vector3.forward);

					if (Physics.Raycast(ray, out hit, 2)) {
						WarUnit hitEnemy = hit.collider.GetComponent<WarUnit>();
						if (hitEnemy != null) {
							hitEnemy.RecieveDamage(200f, false);
							hitEnemy.ApplyDamageResult();
						}
					}
				}
			}
		}
		
		// The exhaust child, hidden in Start, is shown from the first physics step on.
		if (notInit) {
			rocket_fire.SetActive(true);
			notInit = false;
		}
		
		
		
	}
	
	void ShowFireBurning() {
		GameObject smoke = (GameObject) Instantiate(Resources.Load("Effects/FireBurning"), this.transform.position - new Vector3(0f, 0.1f, 0f), Quaternion.identity);				
		smoke.transform.FindChild("Smoke").gameObject.SetActive(false);
	}
	
	void Die() {
		Destroy (this.gameObject);
	}
	
}
