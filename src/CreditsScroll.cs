/*
 * Scrolls the credits upward by 0.001*speed each fixed step, and further each frame while exactly
 * one finger touches. Past 11.8 it clears the EndGame flag and loads the main menu. When EndGame
 * was 1, movie0 is shown first.
 */
using UnityEngine;

public class CreditsScroll : MonoBehaviour {
	float yindex;
	public GameObject movie0;
	public float speed = 1;

	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("EndGame")==1)movie0.SetActive(true);
	}
	void FixedUpdate()
	{
		yindex+= 0.001f*speed;
		transform.position = new Vector3(0,yindex,0);
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.touchCount == 1 ) yindex += .01f*speed;
		if(yindex>11.8f){
			PlayerPrefs.SetInt("EndGame",0);
			// Moving far below 11.8 stops the check from firing again before the level load
			// completes.
			yindex = -100;
			Application.LoadLevel("main_menu");
		}
	}
}
