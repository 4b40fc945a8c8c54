/*
 * Drops a supply crate onto destination and then refills target. FallingAnimation moves the crate
 * there linearly over 1.5 seconds. Four chained rotations swing it about z to 50, -40, 20 and back
 * to 0 degrees, over 0-0.3, 0.3-0.8, 0.8-1.4 and 1.4-1.6 seconds. After 2.5 seconds it refills the
 * target, marks it done attacking, shows text and an effect, and destroys itself. destination and
 * target must be set before Start runs.
 */
using UnityEngine;
using System.Collections;

public class SupplyPara : MonoBehaviour {

	public Vector3 destination;
	public WarUnit target;
	
	void Start()
	{
		StartCoroutine(FallingAnimation());
	}
	
	void Update()
	{
	}
	
	
	private IEnumerator FallingAnimation()
	{
		Hashtable param = new Hashtable();
		param.Add("position",destination);
		param.Add("easetype",iTween.EaseType.linear);
		param.Add("time",1.5f);
		iTween.MoveTo(this.gameObject, param);
		
		Hashtable param1 = new Hashtable();
		param1.Add("rotation",new Vector3(0,0,50));
		param1.Add("time",0.30f);
		param1.Add("easetype",iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param1);
		
		Hashtable param2 = new Hashtable();
		param2.Add("rotation",new Vector3(0,0,-40));
		param2.Add("delay",0.30f);
		param2.Add("time",0.50f);
		param2.Add("easetype",iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param2);
		
		Hashtable param3 = new Hashtable();
		param3.Add("rotation",new Vector3(0,0,20));
		param3.Add("delay",0.80f);
		param3.Add("time",0.60f);
		param3.Add("easetype",iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param3);
		
		Hashtable param4 = new Hashtable();
		param4.Add("rotation",new Vector3(0,0,0));
		param4.Add("delay",1.40f);
		param4.Add("time",0.20f);
		param4.Add("easetype",iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param4);
		
		//wait until the supply box has landed
		yield return new WaitForSeconds(2.5f);
		
		//refill the unit
		
		target.fuel = target.maxFuel;
		target.ammo = target.maxAmmo;
		// Unlike slot-0 resupply in the bar, this restores strength (unitSize) as well as fuel and
		// ammo.
		target.unitSize = target.maxUnitSize;
		target.isDoneAttackingThisTurn = true;
		target.movementLeft = -3;
		
		
		ScrollTextManager.Instance.ShowText(transform.position, "Supplies added!");
		
		Instantiate(Resources.Load("Effects/Parachute_diamond"), transform.position, Quaternion.identity);
		
		//destroy the supply object
		Destroy(this.gameObject);
	}
	
}
