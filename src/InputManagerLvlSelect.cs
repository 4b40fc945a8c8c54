/*
 * Gives the level-select screen camera control only. W, A, S and D pan the camera, a one-finger
 * drag longer than 0.1 world units moves it, and the camera is bounded each frame. The selection
 * fields are declared but never read by the code shown here.
 */
using UnityEngine;
using Vectrosity;

public class InputManagerLvlSelect : MonoBehaviour {
	// Singleton pattern
	static InputManagerLvlSelect instance = null;
	
	public static InputManagerLvlSelect Instance {
		get {
			if( instance == null ) {
				// If the instance is accessed before Start runs, the getter creates a new object
				// holding a fresh component.
				instance = new GameObject("InputManagerLvlSelect").AddComponent<InputManagerLvlSelect>();
			}
			return instance;
		}
	}
	
	void OnDestroy() {
		if( instance == this ) {
			instance = null;
		}
	}
	
	public void OnApplicationQuit() {
		instance = null;
	}

	private bool selected;
	private HexMap theMap;
	private WarUnit selectedUnit;
	private RailStation selectedStation;
	private SupplyDepot selectedDepot;
	public bool isSwipe;
	private Vector3 lastMousePos = Vector3.zero;
	private float delayForUpdate;
	private float totalPanningOffset;
	
	void Start() {
		instance = this;
	}
	
	
	private float counter;
	public float panningSpeed = 100f;
	
	void Update() {
		
		// Map panning KeyBoard input
		{
			if (Input.GetKey("w")) { Camera.mainCamera.transform.position += Vector3.up * panningSpeed / 100;}
			if (Input.GetKey("a")) { Camera.mainCamera.transform.position -= Vector3.right * panningSpeed / 100;}
			if (Input.GetKey("s")) { Camera.mainCamera.transform.position -= Vector3.up * panningSpeed / 100;}
			if (Input.GetKey("d")) { Camera.mainCamera.transform.position += Vector3.right * panningSpeed / 100;}
		}	
		
		#region MOBILE SWIPE
		if (Input.touchCount > 0
		    && Input.GetTouch(0).phase == TouchPhase.Began) {
			isSwipe = false;
			totalPanningOffset = 0;
			lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
		}
		if (Input.touchCount > 0
		    && Input.GetTouch(0).phase == TouchPhase.Moved) { 
			
			// The delta is measured in world space, so the camera moves by the same amount the
			// finger dragged over the scene once the total passes 0.1 units.
			Vector3 delta = lastMousePos - Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			
			totalPanningOffset += delta.magnitude;
			if (totalPanningOffset > 0.1f) {
				isSwipe = true;
				Camera.main.transform.position = Camera.main.transform.position + delta;
				lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
			lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			delayForUpdate = 1;
		}				
		#endregion
		
		// Handle map bounds
		
		CameraScript.Instance.CheckMargins();
	}	
}
