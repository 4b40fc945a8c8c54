/*
 * Lifts a fog layer. All listed units are reactivated first, and a false argument fades the fog
 * out before disabling it.
 */
using UnityEngine;
using System.Collections;

public class FogOfWar : MonoBehaviour {
	public WarUnit[] unitsUnderFog;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void ActivateFog(bool sel) {
		for (int i =0; i<unitsUnderFog.Length; i++) {
			unitsUnderFog[i].gameObject.SetActive(true);
		}
		
		if (!sel) {
			// iTween ramps 1 to 0 over 3 s, calling UpdateTransparency by name each step and
			// DoneAnimating at the end.
			Hashtable ht = new Hashtable();
			ht.Add("from", 1.0f);
			ht.Add("to", 0.0f);
			ht.Add("time", 3.0f);
			ht.Add("onupdate", "UpdateTransparency");
			ht.Add("oncomplete", "DoneAnimating");
			iTween.ValueTo(this.gameObject, ht);
		}
	}
	
	void Update () {
	
	}
	
	public void UpdateTransparency(float val) {
			
		Renderer[] curRenderers = this.transform.GetComponentsInChildren<Renderer>();
		 
		foreach(Renderer r in curRenderers) {
			r.material.SetFloat("_BlendFactor", val);
		}
		
	}
	
	void DoneAnimating() {
		// The colliders are turned off before the map selection is refreshed.
		Collider[] curColliders = transform.GetComponentsInChildren<Collider>();
		 
		foreach(Collider r in curColliders){
			r.enabled = false;
		}
		
		HexMap.Instance.RefreshSelected();
		
		this.gameObject.SetActive(false);
	}
}
