/*
 * Flies a sprite through a list of hex map cells and makes a drop at each cell it reaches except
 * the last, and anti-aircraft guns may shoot it down on the way. Update detects arrival at the
 * current waypoint, spawns the drop and picks a facing frame. FixedUpdate moves the plane along a
 * heading blended from the old direction to the new one and rolls for hits. The isDying flag, set
 * on a hit, stops Update and further hit rolls while the crash coroutine plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupplyPlane : MonoBehaviour {

	public List<Vector2> destination;
	private Vector3[] destinationPos;
	private Vector3 movementDirection;
	private Vector3 movementDirection2;
	private Vector3 movementDirectionLerp;
	private float lerpingIndex;
	private tk2dSprite sprite;
	private int index;
	private List<WarUnit> locsAA;
	
	public float speed = 1.0f;
	public bool isCarryingParatroopers;
	public int selectedItem;
	private bool hasDeployed;
	private bool isDying;
	public WarUnit target;

	void Start(){
		/*update state*/
		transform.Translate(0.0f, 0.0f, -3.0f);
		
		// Only the first waypoint's world position is computed here; each later entry is filled in
		// when the previous one is reached. Its z is matched to the plane and its y raised by 0.2,
		// so the 0.1 arrival distance in Update can be met.
		destinationPos = new Vector3[destination.Count];
		sprite = gameObject.GetComponent<tk2dSprite>();
		
		destinationPos[index] = HexMap.Instance.GetMapPos((int)destination[index].x,(int)destination[index].y);
		destinationPos[index].z = transform.position.z;
		destinationPos[index].y += 0.2f;
		movementDirection = destinationPos[index] - transform.position;
		movementDirection.Normalize();	
		movementDirectionLerp = movementDirection;
		movementDirection2 = movementDirection;
		
		locsAA = new List<WarUnit>();
		locsAA = AIPlayer.Instance.GetAAGunsLocations();
	}
	
	private void SetFocus()
	{
		CameraScript.Instance.FocusOn(this.transform.position, false);
	}
	
	void Update(){
		/*update state*/
		if (isDying)
			return;
		if (Vector3.Distance(destinationPos[index], transform.position) < 0.1f)
		{
			// Reaching the final cell destroys the plane with no drop, so drops happen only at
			// earlier cells, at destination[index-1], the cell just reached.
			index++;
			if (index == destination.Count)
			{
				Destroy(gameObject);
				return;	
			}
			

			GameObject drop;
			if(isCarryingParatroopers)//paratroopers
			{
				drop = (GameObject)Instantiate(Resources.Load("ParatroopersAir"),transform.position, Quaternion.identity);
				drop.GetComponent<SupplyParatrooper>().destination = HexMap.Instance.GetMapPos((int)destination[index-1].x,(int)destination[index-1].y) + new Vector3(0.0f, 0.0f, -3.0f);
				// The paratrooper's spawn cell always comes from the first waypoint, not from the
				// cell it falls onto.
				drop.GetComponent<SupplyParatrooper>().destX = (int)destination[0].x;
				drop.GetComponent<SupplyParatrooper>().destY = (int)destination[0].y;
				drop.GetComponent<SupplyParatrooper>().selectedItem = selectedItem;
			} 
			else 
			{
				drop = (GameObject)Instantiate(Resources.Load("SupplyPara"),transform.position, Quaternion.identity);
				drop.GetComponent<SupplyPara>().destination = HexMap.Instance.GetMapPos((int)destination[index-1].x,(int)destination[index-1].y) + new Vector3(0.0f, 0.0f, -3.0f);
				drop.GetComponent<SupplyPara>().target = target;
			}

			hasDeployed = true;
			destinationPos[index] = HexMap.Instance.GetMapPos((int)destination[index].x,(int)destination[index].y);
			destinationPos[index].z = transform.position.z;
			destinationPos[index].y += 0.2f;
			// Restarting the blend from the last heading makes FixedUpdate turn gradually toward
			// the new waypoint.
			movementDirection = movementDirection2;
			lerpingIndex = 0.0f;
		}
		
		movementDirection2 = destinationPos[index] - transform.position;
		movementDirection2.Normalize();

		// Each branch below covers a 60° band centred on a multiple of 60°; for example, an angle
		// of 100 selects frame "4".
		float angle = Utils.AngleSigned(movementDirection2,new Vector3(1.0f, 0.0f, 0.0f),new Vector3(0.0f, 0.0f, -1.0f));
	
		/*update anim*/		
		if (angle < 30.0f  ||  angle > 330.0f){
			sprite.spriteId = sprite.GetSpriteIdByName("0");
		} else if (angle < 90.0f){
			sprite.spriteId = sprite.GetSpriteIdByName("5");
		} else if (angle < 150.0f){
			sprite.spriteId = sprite.GetSpriteIdByName("4");
		} else if (angle < 210.0f){
			sprite.spriteId = sprite.GetSpriteIdByName("3");
		} else if (angle < 270.0f){
			sprite.spriteId = sprite.GetSpriteIdByName("2");
		} else if (angle < 330.0f) {
			sprite.spriteId = sprite.GetSpriteIdByName("1");
		}
	}
	
	void FixedUpdate()
	{
		/*update state*/
		
		movementDirectionLerp = Vector3.Lerp(movementDirection, movementDirection2, lerpingIndex);
		
		// With speed 1 the plane moves 0.01 units per fixed step, and the blend reaches the new
		// heading after 75 steps.
		transform.position += movementDirectionLerp * speed / 100.0f;
	
		lerpingIndex += speed/75.0f;
		if (lerpingIndex > 1.0f)
			lerpingIndex = 1.0f;
		
		for (int i = 0; i < locsAA.Count; i++){
			if (Vector3.Distance(transform.position, locsAA[i].transform.position) < 1.0f && !isDying)
			{
				int r;
				// Random.Range on ints excludes the upper bound, so r is 1 to 9, and a 7, 8 or 9
				// (3 in 9) is a miss. A gun that misses is removed from the list so it never rolls
				// again.
				r = Random.Range (1, 10);
				if (r > 6){
					ScrollTextManager.Instance.ShowText(locsAA[i].transform.position,"Miss");
					locsAA.RemoveAt(i);	
				} 
				else 
				{
					locsAA[i].ShowEffect("fire");
					isDying = true;

					StartCoroutine(GetShotDown());
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the crash sound unless the SoundFx preference is -1, shows three flak bursts 0.4 s
	/// apart at the still-moving plane's position, then destroys it about 1.2 s after the hit.
	/// </summary>
	IEnumerator GetShotDown()
	{
		if (PlayerPrefs.GetInt("SoundFx") != -1) GameObject.Find ("plane_crash").audio.Play ();
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		Destroy (gameObject);
	}
}
