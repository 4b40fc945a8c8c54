/*
 * Plays the splash screen. Start picks the sprite child that matches one exact screen width and
 * disables the other two. FadeToBlack then waits, fades that sprite's shader alpha down, swaps to
 * a second frame for the same width, fades it back up, waits again and loads main_menu. A mouse
 * release during any of this loads the menu at once.
 */
using UnityEngine;
using System.Collections;

public class CameraScript_logos : MonoBehaviour {

	tk2dSprite sprite;
	GameObject textmesh;
	GameObject textmesh2;
	bool canShowDisclaimer;
	float initialCameraHeight = 640, initialCameraOrthoSize = 1;
	public float speed = 25;
	public float waitTime = 1;
	void Start () {
		sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
		// Only widths 1136, 960, 1024 and 2048 are matched. Any other width keeps the "Sprite"
		// child with its current id and leaves all three children active.
		if(Screen.width == 1136){
			sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
			sprite.spriteId = 0;
			transform.FindChild("SpriteIpad2").gameObject.SetActive(false);
			transform.FindChild("SpriteIpad3").gameObject.SetActive(false);
		}
		if(Screen.width ==960)
		{
			sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
			sprite.spriteId = 2;			
			transform.FindChild("SpriteIpad2").gameObject.SetActive(false);
			transform.FindChild("SpriteIpad3").gameObject.SetActive(false);
		}
		if(Screen.width == 1024){
			sprite = transform.FindChild("SpriteIpad2").GetComponent<tk2dSprite>();
			sprite.spriteId = 1;
			transform.FindChild("Sprite").gameObject.SetActive(false);
			transform.FindChild("SpriteIpad3").gameObject.SetActive(false);
		}
		if(Screen.width == 2048){
			sprite = transform.FindChild("SpriteIpad3").GetComponent<tk2dSprite>();
			sprite.spriteId = 1;
			transform.FindChild("SpriteIpad2").gameObject.SetActive(false);
			transform.FindChild("Sprite").gameObject.SetActive(false);
		}
		StartCoroutine(FadeToBlack());
		
		// The inner text object is a child with the same name under the outer one. Both start
		// hidden.
		textmesh = transform.FindChild("New Text").gameObject;
		textmesh2 = transform.FindChild("New Text").FindChild("New Text").gameObject;
		textmesh.SetActive(false);
		textmesh2.SetActive(false);
	}
	IEnumerator FadeToBlack()
	{
		yield return new WaitForSeconds(waitTime);
		float i = 0;
		// With speed 25, alpha goes 24/25 down to 0 over 25 fixed steps. The loop counts steps,
		// not seconds.
		while(i < speed )
		{
			i++;
			sprite.renderer.material.SetFloat("_Alpha", (speed-i)/speed);
			yield return new WaitForFixedUpdate();
		}
		// Chooses the second image for the same width before fading back in.
		if (Screen.width == 1136)	sprite.spriteId = 3;
		if(Screen.width == 960)sprite.spriteId = 7;
		if(Screen.width == 1024)sprite.spriteId = 0;
		if(Screen.width == 2048)sprite.spriteId = 0;
		i=0;
		while(i < speed )
		{
			i++;
			sprite.renderer.material.SetFloat("_Alpha", (i)/speed);
			yield return new WaitForFixedUpdate();
		}
		yield return new WaitForSeconds(waitTime);
		i=0;
		Application.LoadLevel("main_menu");
	}
	// Update is called once per frame
	void Update () {
		// Skips the rest of the fade sequence.
		if(Input.GetMouseButtonUp(0))Application.LoadLevel("main_menu");
	}
	void LoadMainMenu()
	{
		Application.LoadLevel("main_menu");
	}
}
