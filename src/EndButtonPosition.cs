/*
 * Keeps the end-turn button on the GUI camera. Start parents it to CameraGUI. Reposition, which
 * needs Start to have run, moves it to the screen's bottom-right and scales it by height/640.
 * Every frame, the button graphic's visibility follows ObjectivesManager's loaded flag.
 */
using UnityEngine;

public class EndButtonPosition : MonoBehaviour {
	GameObject graphicButton;
	Camera cameraGUI;
	// Use this for initialization
	void Start () {
		cameraGUI = GameObject.Find("CameraGUI").camera;
		graphicButton = transform.FindChild("ButtonGraphic").gameObject;
		Invoke("PutTurnNumber",1f);
		transform.parent = cameraGUI.transform;
	}
	public void Reposition(){
		transform.localPosition = new Vector3(cameraGUI.camera.ScreenToWorldPoint(new Vector3(Screen.width,0,0)).x, cameraGUI.camera.ScreenToWorldPoint(new Vector3(0,0,0)).y,10);
		transform.localScale = new Vector3(Screen.height/640f,Screen.height/640f,Screen.height/640f);
	}
	void PutTurnNumber()
	{
	}
	// Update is called once per frame
	void Update () {
		// Writes only when the value differs, so the renderer is set just when the flag changes.
		if(graphicButton.renderer.enabled != ObjectivesManager.Instance.loaded)
			graphicButton.renderer.enabled = ObjectivesManager.Instance.loaded;
	}
}
