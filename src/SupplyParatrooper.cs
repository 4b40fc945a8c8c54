/*
 * Animates a dropped paratrooper falling to a world position. Once it lands, it asks the supply
 * depot bar to spawn a unit on the stored map cell and then removes itself. Start launches the
 * single coroutine that runs the whole sequence.
 */
using UnityEngine;
using System.Collections;

public class SupplyParatrooper : MonoBehaviour {

	public Vector3 destination;
	public int destX;
	public int destY;
	public int selectedItem;

	// Use this for initialization
	void Start () {
		StartCoroutine( FallingAnimation() );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	IEnumerator FallingAnimation()
	{
		Hashtable param = new Hashtable();
		param.Add("position", destination);
		param.Add("easetype", iTween.EaseType.linear);
		param.Add("time", 1.5f);
		iTween.MoveTo(this.gameObject, param);
		
		// The four rotation tweens run one after another through their delays: to 50° over 0–0.3
		// s, to -40° over 0.3–0.8 s, to 20° over 0.8–1.4 s, then back to 0° over 1.4–1.6 s. This
		// gives a sway that settles as the 1.5 s fall ends.
		Hashtable param1 = new Hashtable();
		param1.Add("rotation", new Vector3(0.0f,0.0f,50.0f));
		param1.Add("time", 0.3f);
		param1.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param1);
		
		Hashtable param2 = new Hashtable();
		param2.Add("rotation", new Vector3(0.0f,0.0f,-40.0f));
		param2.Add("delay", 0.3f);
		param2.Add("time", 0.5f);
		param2.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param2);
		
		Hashtable param3 = new Hashtable();
		param3.Add("rotation", new Vector3(0.0f,0.0f,20.0f));
		param3.Add("delay", 0.8f);
		param3.Add("time", 0.6f);
		param3.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param3);
		
		Hashtable param4 = new Hashtable();
		param4.Add("rotation", new Vector3(0.0f,0.0f,0.0f));
		param4.Add("delay", 1.4f);
		param4.Add("time", 0.2f);
		param4.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(this.gameObject, param4);
		
		// Waiting 2.5 s lets every tween finish, the last ending at 1.6 s, before the unit spawns.
		yield return new WaitForSeconds(2.5f);
		
		SupplyDepotBar.Instance.SpawnUnitFromParachute(destX,destY,selectedItem);
		Destroy(this.gameObject);
	}
}
