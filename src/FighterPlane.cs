/*
 * Flies a plane sprite along a list of map cells, strafes a target once and can be shot down by
 * anti-aircraft guns on the way. Start resolves only the first waypoint; Update resolves each
 * later one when the plane arrives, fires the attack and picks the sprite facing, while
 * FixedUpdate moves and turns the plane and rolls against nearby guns. The flag isDying, set in
 * FixedUpdate, freezes Update and further gun checks while GetShotDown plays. After the last
 * waypoint the plane reports the air strike and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FighterPlane : MonoBehaviour {	
	public List<Vector2> destination;
	public int tankDamage = 150;
	public int infantryDamage = 150;
	/// <summary>
	/// World positions of the waypoints, each filled in only when the plane heads for it.
	/// </summary>
	Vector3[] destinationPos;
	Vector3 movementDirection;
	Vector3 waypointDirection;
	Vector3 movementDirectionLerp;
	/// <summary>
	/// Blend weight from the old heading (movementDirection) to the heading toward the current
	/// waypoint (waypointDirection), from 0 to 1.
	/// </summary>
	float lerpingIndex = 0;
	tk2dSprite sprite;
	int index = 0;
	List<WarUnit> aaGuns;
	public WarUnit target;
	public float speed = 1;
	bool hasDeployed = false;
	int shotIndex = 0;
	GameObject go;
	bool isDying = false;
		
	// Use this for initialization
	void Start () {
		SoundManager.Instance.PlaySound("airplane");
		transform.Translate(0,0,-3);
		
		destinationPos = new Vector3[destination.Count];
		sprite = gameObject.GetComponent<tk2dSprite>();
		
		// Only the first waypoint is converted here, sitting 2 units further along z than the
		// plane and 0.2 higher in y.
		destinationPos[index] = HexMap.Instance.GetMapPos((int)destination[index].x, (int)destination[index].y);
		destinationPos[index].z = transform.position.z-2;
		destinationPos[index].y += 0.2f;
		
		movementDirection = destinationPos[index] - transform.position;
		movementDirection.Normalize();
		// All three headings start equal, so the first leg needs no turn.
		movementDirectionLerp = movementDirection;
		waypointDirection = movementDirection;
		
		aaGuns = new List<WarUnit>();
		aaGuns = AIPlayer.Instance.GetAAGunsLocations();
	}
	
	void SetFocus() {
		CameraScript.Instance.FocusOn(transform.position, false); 
	}
	
	void ShootBullet() {
		// Sideways direction in the map plane, perpendicular to the heading, used to offset the
		// two gun streams.
		Vector3 bulletPos = Vector3.Cross(movementDirection, Vector3.forward);
		// Each burst spawns two effects half a unit ahead, offset sideways by 1/14 and 1/7, named
		// PS_n and PS_n_0.
		go = (GameObject)Instantiate(Resources.Load ("Effects/PlaneShoot"),
									transform.position+movementDirection/2 + bulletPos/14, 
									Quaternion.identity);
		go.name = "PS_"+shotIndex.ToString();
		go = (GameObject)Instantiate(Resources.Load ("Effects/PlaneShoot"),
									transform.position+movementDirection/2 + bulletPos/7, 
									Quaternion.identity);
		go.name = "PS_"+shotIndex.ToString()+"_0";
		shotIndex+=1;
	}
	
	void ShowEffectOnTarget() {
		// Infantry takes infantryDamage and every other unit type takes tankDamage.
		if (target.unitType == WarUnit.UnitType.Infantry) {
			target.RecieveDamage(infantryDamage, false);
		}
		else {
			target.RecieveDamage(tankDamage, false);
		}
		
		target.ApplyDamageResult();
	}
	
	void Update () {		
		if (isDying) return;
		// hasDeployed limits the attack to the first waypoint the plane comes within 1 unit of.
		// Seven bursts follow, 0.05 s apart from 0.1 s to 0.4 s, and damage lands at 0.9 s.
		if (Vector3.Distance(destinationPos[index], transform.position) < 1.0f && !hasDeployed)
		{
			SoundManager.Instance.PlaySound("planeshoot");
			float timeToWait = 0.1f;
			Invoke("ShootBullet", timeToWait);
			Invoke("ShootBullet", timeToWait+0.05f);
			Invoke("ShootBullet", timeToWait+0.1f);
			Invoke("ShootBullet", timeToWait+0.15f);
			Invoke("ShootBullet", timeToWait+0.2f);
			Invoke("ShootBullet", timeToWait+0.25f);
			Invoke("ShootBullet", timeToWait+0.3f);
			
			
			Invoke("ShowEffectOnTarget", timeToWait+0.8f);
			hasDeployed = true;	
		}
		
		if (Vector3.Distance(destinationPos[index], transform.position) < 0.1f)
		{
			// Arrival is checked at 0.1 units, which is tighter than the 1-unit attack range, so
			// the attack starts before the plane switches waypoints.
			index+=1;
			if (index == destination.Count) {
				ObjectivesManager.Instance.CallAirStrike();
				Destroy(gameObject);
				return;
			}
			destinationPos[index] = HexMap.Instance.GetMapPos((int)destination[index].x, (int)destination[index].y);
			
			destinationPos[index].z = transform.position.z;
			destinationPos[index].y += 0.2f;
			
			// The old heading becomes the start of the blend and the weight is reset, so
			// FixedUpdate turns smoothly toward the new leg.
			movementDirection = waypointDirection;
			lerpingIndex = 0;
		}
		
		waypointDirection = destinationPos[index] - transform.position;
		waypointDirection.Normalize();
		
		float rot = Utils.AngleSigned(waypointDirection, new Vector3(1,0,0), new Vector3(0,0,-1));
		
		// Six 60° sectors pick the sprite facing, each centred on a multiple of 60°. For example,
		// rot = 100 falls in 90–150 and selects "4".
		if (rot < 30 || rot > 330) {
			sprite.spriteId = sprite.GetSpriteIdByName("0");
		}
		else if (rot < 90) {
			sprite.spriteId = sprite.GetSpriteIdByName("5");
		}
		else if (rot < 150) {
			sprite.spriteId = sprite.GetSpriteIdByName("4");
		}
		else if (rot < 210) {
			sprite.spriteId = sprite.GetSpriteIdByName("3");
		}
		else if (rot < 270) {
			sprite.spriteId = sprite.GetSpriteIdByName("2");
		}
		else if (rot < 330) {
			sprite.spriteId = sprite.GetSpriteIdByName("1");
		}

	}
	
	void FixedUpdate() {
		movementDirectionLerp = Vector3.Lerp(movementDirection, waypointDirection, lerpingIndex);
		
		// With speed 1 the plane moves 0.01 units per fixed step, and the turn completes after 75
		// steps.
		transform.position += movementDirectionLerp*speed / 100;
		lerpingIndex += speed / 75;
		if (lerpingIndex > 1) lerpingIndex = 1;
		
		for (int i = 0; i< aaGuns.Count; i++) {
			// Any gun within 1 unit rolls 1–9. A 7–9 (3 in 9) misses and removes that gun for
			// good; a 1–6 downs the plane.
			if (Vector3.Distance(transform.position, aaGuns[i].transform.position) < 1 && !isDying) {
				int randomShoot = Random.Range(1,10);
				if (randomShoot > 6) {
					ScrollTextManager.Instance.ShowText(aaGuns[i].transform.position, "Miss");
					aaGuns.RemoveAt(i);
				}
				else {
					aaGuns[i].ShowEffect("fire");
					isDying = true;
					StartCoroutine(GetShotDown());
				}
				
			}
		}
	}
	
	/// <summary>
	/// Three flak puffs 0.4 s apart, then the plane is destroyed about 1.2 s after the hit.
	/// FixedUpdate keeps moving it meanwhile.
	/// </summary>
	IEnumerator GetShotDown() {
		SoundManager.Instance.PlaySound("crash_3");
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		Destroy(this.gameObject);
	}
}
