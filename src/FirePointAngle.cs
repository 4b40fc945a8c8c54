/*
 * Draws a cyan line from this object to a child transform whenever it is selected in the editor.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FirePointAngle : MonoBehaviour {
	private UnityEngine.Transform theChild;
	
	void Update () {
	}
	
	void OnDrawGizmosSelected()
	{
		
		if (theChild == null)
		{
			theChild = this.transform.GetComponentsInChildren<UnityEngine.Transform>()[1];
		}
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(transform.position, theChild.position);
		
	}
}
