/*
 * Runs the orthographic map camera as a lazily created singleton. Awake sizes the view from the
 * pixel height against a 640-pixel reference and a big-screen scale. Update reapplies that size
 * times zoomIn every frame, then CheckMargins keeps the view inside the rectangle between limit1
 * (top-left) and limit2 (bottom-right), lowering zoomIn when the view overflows it. FixedUpdate
 * fades the end-turn flag and message text and steps the camera toward the target set by FocusOn.
 * ShowDocumentsWindow waits on a flag that Update clears on mouse release.
 */
using UnityEngine;
using System.Collections;

public class CameraScript : MonoBehaviour {
	public Transform limit1;
	public Transform limit2;
	UnitPromotionMessage promotionMessage;
	float alphaForMessage = 0, alphaforTextMessage;
	Renderer endTurnText;
	public TextMesh endTurnNumber;
	static CameraScript instance;
	public bool scaleForIpad = false;
	TextMesh messageText;
	/// <summary>
	/// touchingCorner1 and touchingCorner2 mark the top and bottom edges of the view crossing the
	/// limits; touchingCorner11 and touchingCorner21 mark the left and right edges.
	/// </summary>
	bool touchingCorner1 = false,touchingCorner2 = false;
	bool touchingCorner11 = false,touchingCorner21 = false;
	/// <summary>
	/// Set in CheckMargins: upperCorner is the world point of the screen's top-left, lowerCorner
	/// that of its bottom-right, and halfDiagonal runs from the top-left to the camera centre, so x
	/// is positive and y negative.
	/// </summary>
	Vector3 upperCorner, lowerCorner, halfDiagonal;
	/// <summary>
	/// Zero means no cap yet. It holds the zoomIn value from the first time both opposite edges
	/// touched, and ZoomIn clamps to it from then on.
	/// </summary>
	float maxZoom = 0;
	bool isWaitingForInput = false;
	float initialCameraHeight = 640, initialCameraOrthoSize = 1;
	public float scaleForBigScreens = 1;
	int turnsCounter = 1;
	/// <summary>
	/// Holds the code of the last edge touched (1 top, 2 bottom, 11 left, 21 right), or -1 after an
	/// opposite pair has been matched.
	/// </summary>
	int changedLastUpdate = -1;
	/// <summary>
	/// Multiplies the orthographic size, so a larger value shows more of the map; it is held at 0.6
	/// or above.
	/// </summary>
	public float zoomIn = 1;
	public static CameraScript Instance {
		get {
			if(instance==null)
			{
				instance = new GameObject("CameraScript").AddComponent<CameraScript>();
			}
			return instance;
		}
	}
	// Use this for initialization
	void Start () {
		camera.cullingMask = 2047;
		endTurnText = transform.FindChild("EndTurnFlag").GetComponent<Renderer>();
		messageText = transform.FindChild("MessageText").GetComponent<TextMesh>();
	}
	void OnDestroy()
	{
		// Only the registered instance clears the static, so a destroyed extra copy leaves the
		// live one in place.
		if(instance == this){
			instance = null;
		}
	}
	void Awake()
	{
		instance = this;
		// Example: a width of 1136 gives 1 and 1280 gives 1.3; scaleForIpad, read here in Awake,
		// forces 1.3 whatever the width.
		if(Screen.width <= 1136)scaleForBigScreens = 1;
		else if(Screen.width > 1136 ) scaleForBigScreens = 1.3f;
		if (scaleForIpad) scaleForBigScreens = 1.3f;
		float height = camera.pixelHeight;
			// Example: a pixel height of 1280 gives 1280/640*1 = 2, and with a scale of 1.3 the
			// orthographic size becomes about 1.54.
			float ratio = (height/initialCameraHeight)*initialCameraOrthoSize;
		camera.orthographicSize = ratio/scaleForBigScreens;
		if(GameObject.Find("SaveLoad")==null)
		{
			GameObject go = new GameObject("SaveLoad");
			go.AddComponent<GameSateData>();
		}
		
	}
	
	public void CheckMargins(){
			// Pins z to -100 so the corner and limit checks below work only in x and y.
			transform.position = new Vector3(transform.position.x,transform.position.y,-100);
			upperCorner = camera.ScreenToWorldPoint(new Vector3(0,Screen.height,0));
			lowerCorner = camera.ScreenToWorldPoint(new Vector3(Screen.width,0,0));
			halfDiagonal = transform.position - upperCorner;
			
			touchingCorner1 = false; touchingCorner2 = false;
			touchingCorner11 = false; touchingCorner21 = false;
			
			// All four tests use the corners measured before this call moved anything, so a
			// correction on one side does not change the tests on the others. Each correction also
			// stops any iTween motion on the camera.
			if(upperCorner.x < limit1.position.x) 
			{touchingCorner11 = true; transform.position = new Vector3(limit1.position.x + halfDiagonal.x, transform.position.y, transform.position.z);iTween.Stop(gameObject); }
			if(upperCorner.y > limit1.position.y)
			{touchingCorner1 = true; transform.position = new Vector3(transform.position.x,limit1.position.y+halfDiagonal.y,transform.position.z);iTween.Stop(gameObject);}
			if(lowerCorner.x > limit2.position.x) 
			{touchingCorner21 = true; iTween.Stop(gameObject); transform.position = new Vector3(limit2.position.x - halfDiagonal.x, transform.position.y, transform.position.z);}
			
			if(lowerCorner.y < limit2.position.y) 
			{touchingCorner2 = true;iTween.Stop(gameObject);transform.position = new Vector3( transform.position.x, limit2.position.y - halfDiagonal.y, transform.position.z);}
			
			// When the view is taller or wider than the limits, zoomIn drops by 0.05 on each call
			// until it fits. Example: 1 becomes 0.95, and that is stored as maxZoom.
			if(touchingCorner1 && touchingCorner2)
			{zoomIn-=.05f;if(maxZoom == 0) maxZoom = zoomIn;}
			else if(touchingCorner11 && touchingCorner21)
			{zoomIn-=.05f;if(maxZoom == 0) maxZoom = zoomIn;}
			// Touching one edge and then its opposite, on the next call or later in the same call,
			// trims another 0.01 and resets the code. Example: top sets 1, and a later bottom
			// touch sees 1, subtracts 0.01 and sets -1.
			if(touchingCorner1)
			{
				if(changedLastUpdate == 2){changedLastUpdate = -1; zoomIn-=.01f; }
				else changedLastUpdate = 1;
			}
			
			if(touchingCorner11)
			{
				if(changedLastUpdate == 21){changedLastUpdate = -1; zoomIn-=.01f; }
				else changedLastUpdate = 11;
			}
			
			if(touchingCorner2)
			{
				if(changedLastUpdate == 1){changedLastUpdate = -1; zoomIn-=.01f; }
				else changedLastUpdate = 2;
			}
			if(touchingCorner21)
			{
				if(changedLastUpdate == 11){changedLastUpdate = -1; zoomIn-=.01f; }
				else changedLastUpdate = 21;
			}
			
			if(zoomIn < 0.6f)zoomIn = 0.6f;
	}	

	/// <summary>
	/// Example: zoomIn 1 with the default amount becomes 1.025, which widens the view; once maxZoom
	/// is set, it caps the result.
	/// </summary>
	public void ZoomIn(float ammount = .025f)
	{
		zoomIn *= (1+ammount);
		if(maxZoom >0)
		{
			if(zoomIn > maxZoom) zoomIn = maxZoom;				
		}
	}

	/// <summary>
	/// Example: 1 becomes about 0.976; the floor of 0.6 matches the one in CheckMargins.
	/// </summary>
	public void ZoomOut(float ammount = .025f)
	{	
		zoomIn /= (1+ammount);
		if(zoomIn < 0.6f)zoomIn = 0.6f;
	}
	// Update is called once per frame
	void Update () {
		// Recomputed every frame so that zoomIn changes and the current pixel height both reach
		// the camera before the margins are checked.
		float height = camera.pixelHeight;
		float ratio = (height/initialCameraHeight)*initialCameraOrthoSize*zoomIn;
		camera.orthographicSize = ratio/scaleForBigScreens;
		// Ends the wait loop in ShowDocumentsWindow when the left mouse button is released.
		if(isWaitingForInput && Input.GetMouseButtonUp(0))
			isWaitingForInput = false;
		CheckMargins();
	}
	
	/// <summary>
	/// State for the focus glide: with focusDirection at zero the camera does not move until
	/// FocusOn sets a target.
	/// </summary>
	float lastDistanceX = 100, lastDistanceY = 100;
	Vector3 focusDirection = Vector3.zero;
	Vector3 focusPosition = new Vector3(100,100,100);
	void FixedUpdate () {
			// While InputManager reports input disabled, both fades are forced to zero, which
			// hides the flag and the message text.
			if(InputManager.Instance!=null)
				if(!InputManager.Instance.IsInputEnabled)
				{
		
				 alphaForMessage = 0;
				 alphaforTextMessage = 0;
				}
		
		
		// ShowPlayerTurn sets 2, so at 0.015 per fixed step the flag stays over 1 for about 67
		// steps and then fades out over about 67 more.
		if(alphaForMessage >0)alphaForMessage-=.015f;
		endTurnText.material.SetFloat("_Alpha", alphaForMessage);
		if(endTurnNumber)
		endTurnNumber.color = new Color(endTurnNumber.color.r, endTurnNumber.color.g, endTurnNumber.color.b, alphaForMessage);
		if(alphaforTextMessage > 0) alphaforTextMessage -= .015f;
		messageText.color = new Color(messageText.color.r, messageText.color.g, messageText.color.b, alphaforTextMessage);
		
		// Each axis moves 0.1 times its share of the unit direction while the distance on that
		// axis keeps shrinking. When a step fails to shrink it, for example 0.03 left becomes 0.07
		// after overshooting, that axis stops, less than one step past the target.
		if(Mathf.Abs(transform.position.x-focusPosition.x)<lastDistanceX)
		{
			lastDistanceX = Mathf.Abs(transform.position.x-focusPosition.x);
			transform.position+=new Vector3(focusDirection.x*0.1f,0,0);
		}
		else
		{
			
		}
		if(Mathf.Abs(transform.position.y-focusPosition.y)<lastDistanceY)
		{
			lastDistanceY = Mathf.Abs(transform.position.y-focusPosition.y);
			transform.position+=new Vector3(0,focusDirection.y*0.1f,0);
		}
		else
		{
		}
		
		CheckMargins();
	}
		
	/// <summary>
	/// Type 0 pre-increments the counter, so the first display reads "2/" and the objectives'
	/// maximum turns, with sprite 1. Type 1 clears the number and uses sprite 0. Any other value
	/// only restarts the fade.
	/// </summary>
	public void ShowPlayerTurn(int playerType)
	{
		
		// Returns before Start has found the flag.
		if(endTurnText==null)
			return;
		alphaForMessage = 2;
		if(playerType == 0) {
			endTurnNumber.text = (++turnsCounter)+"/"+ObjectivesManager.Instance.maximumTurns;
			endTurnText.GetComponent<tk2dSprite>().spriteId = 1	;}
		if(playerType == 1) {endTurnNumber.text = string.Empty; endTurnText.GetComponent<tk2dSprite>().spriteId = 0;}
	}

	public void ShowMessage(string mess, float charSize = .03f)
	{
		ObjectivesManager.Instance.ShowMessage(mess,charSize,true);
	}
	/// <summary>
	/// Resetting both last distances to 100 lets FixedUpdate restart its stepping. Copying the
	/// camera z keeps the direction in the x-y plane, and normalizing gives a unit vector, which
	/// stays zero when the target is the current position.
	/// </summary>
	public void FocusOn(Vector3 focus, bool slow = false)
	{
		lastDistanceX = 100;
		lastDistanceY = 100;
		focusPosition = focus;
		focusPosition.z = transform.position.z;
		focusDirection = focusPosition - transform.position;
		focusDirection.Normalize();
	}

	/// <summary>
	/// Clones the scene object named "Tooltip_Promotion" slightly above pos and 4 units nearer in
	/// z, then fills its title and its two lines, found as children "0" and "1". A ParticleDestroy
	/// with lifeTime 6 is added to the clone.
	/// </summary>
	public void UnitPromote2(Vector3 pos, string s1, string s2)
	{
		GameObject tooltipTemplate =		GameObject.Find("Tooltip_Promotion");
		GameObject mess = (GameObject) Instantiate(tooltipTemplate, pos + new Vector3(0.007071853f,.3536124f,-4), Quaternion.identity);
        TextMesh text = mess.transform.FindChild("Title").FindChild("text").GetComponent<TextMesh>();
		
		text.text = "Unit promoted" ;
		text = mess.transform.FindChild("0").GetComponent<TextMesh>();
		text.text = s1;
		
		text = mess.transform.FindChild("1").GetComponent<TextMesh>();
		text.text = s2;
		
		mess.AddComponent<ParticleDestroy>().lifeTime = 6;
	}
	
	public void UnitPromote(tk2dSpriteCollectionData spriteCol, int type, WarUnit.SpecialAbilities ability, int increasedAccuracy = 0, int increasedDefense = 0, int increasedAttack = 0)
	{

	}
	
	public void CloseMessage()
	{
	}
	
	/// <summary>
	/// Shakes by up to 0.05 on x and y for half a second. CheckMargins stops iTween when an edge is
	/// touched, which ends the shake early there.
	/// </summary>
	public void CameraShake()
	{
			var ht = new Hashtable();
			ht.Add("x",0.05f);
			ht.Add("y",0.05f);
			ht.Add("time",0.5f);
			iTween.ShakePosition(gameObject, ht);
	}
	
	/// <summary>
	/// Jumps straight to the target and clamps at once, with no glide through FixedUpdate.
	/// </summary>
	public void FocusOnFast(Vector3 focus){
		transform.position = new Vector3(focus.x,focus.y,transform.position.z);
		CheckMargins();
	}
	
	/// <summary>
	/// Has to run through StartCoroutine. It waits half a second, disables input and shows the
	/// documents renderer, then polls every 0.1 s until Update clears isWaitingForInput on a mouse
	/// release. It then hides the documents, waits a second, re-enables input and destroys
	/// officerCar.
	/// </summary>
	public IEnumerator ShowDocumentsWindow(GameObject officerCar)
	{
		yield return new WaitForSeconds(.50f);
		InputManager.Instance.EnabledInput = false;
		transform.FindChild ("SmolenskDocuments").renderer.enabled = true;
		
	
		isWaitingForInput = true;
		while(isWaitingForInput)
		{
			yield return new WaitForSeconds(0.1f);		
		}
		
		transform.FindChild ("SmolenskDocuments").renderer.enabled = false;
		yield return new WaitForSeconds(1f);
		
		InputManager.Instance.EnabledInput = true;
		Destroy(officerCar);
	}
}
