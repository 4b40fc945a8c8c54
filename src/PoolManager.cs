/*
 * Holds reusable effects: ten scrolling arrows assigned by slot, plus single debris emitters for
 * tanks and infantry. It also spawns smoke on demand. arrowIndex marks which arrow slots are in
 * use until InstantiateArrow is called with show false, which frees them all at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	private static PoolManager _instance;

	public ScrollingArrow[] arrows = new ScrollingArrow[10];	
	private bool[] arrowIndex = new bool[10];	
	
	public Explosion flyingDebris;
	public Explosion flyingDebrisInfantry;
	
	public List<Transform> smokeDamage;
	
	public static PoolManager Instance
	{
		get
		{
			// Lazily creates a PoolManager GameObject when none exists; Awake replaces _instance
			// with each newly awakened component.
			return _instance ?? ( _instance = new GameObject("PoolManager").AddComponent<PoolManager>() );
		}		
	}
	
	void Awake()
	{
		_instance = this;		
		for (int i = 0; i < arrowIndex.Length; i++)
		{
			arrowIndex[i] = false;
		}
	}
	
	private void OnDestroy()
	{
		if (_instance == this)
		    _instance = null;
	}
	
	private void SetGrayScale(GameObject selectedItem, bool select)
	{
		Renderer[] shaderContainer = selectedItem.GetComponentsInChildren<Renderer>();
		foreach (Renderer R in shaderContainer)
		{
			R.material.SetFloat("_Grayscale", select ? 0.99f : 0);					
		}					
	}		
	
	public void InstantiateArrow(bool show, Vector3 target, Vector3 origin, bool brokenArrow)
	{
		brokenArrow = false;
		
		if (show == true) // Show the particle
		{
			// Takes the first free slot; when all ten are in use, the request is dropped.
			for (int i = 0; i < arrowIndex.Length; i++)
			{
				if (arrowIndex[i] == false)
				{
					arrows[i].SetTarget(target, origin);					
					arrowIndex[i] = true;
					if (brokenArrow)
						SetGrayScale(arrows[i].gameObject, true);
					
					break;
				}
			}
		}
		else // clear the world
		{
			for (int i = 0; i < arrowIndex.Length; i++)
			{
				arrowIndex[i] = false;
				// Freed arrows are moved to a fixed point and their grayscale is reset.
				arrows[i].SetTarget(new Vector3(100, 100, 0), new Vector3(101, 100, 0));				
				SetGrayScale(arrows[i].gameObject, false);
			}
		}
	}
	
	public void SmokeDamage(bool show, Transform target)
	{
		if (show == true) // Show the particle
		{
			// Loads and instantiates a new smoke prefab on every call and parents it to target;
			// show false does nothing.
			GameObject smoke = (GameObject)Instantiate(Resources.Load("Effects/SmokeHurt"));
			smoke.name = "SmokeHurt";				
			smoke.transform.parent = target;
			smoke.transform.localPosition = new Vector3(0,0.06f, -1);
		}
	}
	
	public void InstantiateFlyingDebris(Vector3 target, Vector3 dir, bool isTank)
	{
		// The infantry emitter also serves tanks when the tank emitter is unassigned.
		if (isTank && flyingDebris != null) // flying dbris particle check
		{
			flyingDebris.SetTarget(target, dir);	
		}
		else if (flyingDebrisInfantry)
		{
			flyingDebrisInfantry.SetTarget(target, dir);						
		}
	}
}
