/*
 * Fades the material's _Alpha from 1.0 after a 0.91 s delay. It drops by 0.009 per FixedUpdate
 * until it is no longer above 0.35, which takes 73 steps and ends near 0.343. Restart rewinds the
 * fade.
 */
using UnityEngine;

public class ReduceTransparency : MonoBehaviour
{
	private bool reduceTransp = false;
	private float currentTransp = 1.0f;
	
	// Use this for initialization
	void Start ()
	{
	    Restart();
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
	    if (reduceTransp)
		{
			if (currentTransp > 0.35f)
			{
				currentTransp -= 0.009f;
				renderer.material.SetFloat("_Alpha", currentTransp);
			}
		}
	}
	
	void StartReducingTransparency()
	{
		reduceTransp = true;
	}
	
	public void Restart()
	{
		reduceTransp = false;
		currentTransp = 1.0f;
		Invoke("StartReducingTransparency", 0.91f);
	}
}
