/*
 * Drives a cutscene unit through two flags that are set from outside. canShoot starts Shoot once,
 * because the coroutine clears the flag before its first wait. canStart slides the unit right at
 * 0.01 × movementSpeed per fixed step, with the camera following, until x passes 4.9. EndCutScene
 * then plays frames 0–10, places the unit at row 15, column 27 and restores input.
 */
using UnityEngine;
using System.Collections;

public class GustavScript : MonoBehaviour {
	[HideInInspector]
	public bool canStart = false;
	
	[HideInInspector]
	public bool canShoot = false;
	
	public float movementSpeed = 1;
	public float animatonSpeed = 1;
	Vector3 moveDir = new Vector3(1,0,0);
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate() {
		
		if (canShoot) {
			StartCoroutine(Shoot());
		}
		
		if (!canStart) return;
		
		transform.Translate(new Vector3(1,0,0)/ 100 * movementSpeed);
		CameraScript.Instance.FocusOnFast(transform.position);
		
		if (transform.position.x > 4.9f) {
			StartCoroutine(EndCutScene());
		}
	}
	
	IEnumerator EndCutScene() {
		// Cleared before the first yield, so later fixed steps cannot start a second copy.
		canStart = false;
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

		for (int i=0; i<=10; i++) {
			sprite.spriteId = sprite.GetSpriteIdByName(i.ToString());
			// With animatonSpeed 1 each frame lasts 0.5 s, so the 11 frames take 5.5 s.
			yield return new WaitForSeconds(0.5f/ animatonSpeed);
		}

		HexMap.Instance.MovedWarUnit(15, 1, 15, 27, gameObject.GetComponent<WarUnit>());
		gameObject.GetComponent<WarUnit>().row = 15;
		gameObject.GetComponent<WarUnit>().column = 27;

		InputManager.Instance.EnabledInput = true;

	}
	
	IEnumerator Shoot() {
		canShoot = false;
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

		// Rotate
		for (int i=10; i<=13; i++) {
			sprite.spriteId = sprite.GetSpriteIdByName(i.ToString());
			yield return new WaitForSeconds(0.5f/ animatonSpeed);
		}
		
		// Shoot!
		for (int i=0; i<=10; i++) {
			sprite.spriteId = sprite.GetSpriteIdByName(i.ToString());
			yield return new WaitForSeconds(0.5f/ animatonSpeed);
		}

	}
}
