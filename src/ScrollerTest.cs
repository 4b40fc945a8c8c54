using UnityEngine;

public class ScrollerTest : MonoBehaviour {

	private float offset = 0;
	private Vector2 initScreenPos;
	public string message;
	public float time;
	private float startTime;
	public GUISkin skin;
	
	public float speed  = 100.0f;
	private Vector3 initPos;
	
	float alpha = 1.0f;
	// Use this for initialization
	void Start () {
		initPos = transform.position;
		startTime = Time.time;
		HexMap.Instance.RegisterEventToActionID();
	}
	
	// Update is called once per frame
	void Update () {
		// After time seconds the label frees its ScrollTextManager slot and checks out the event
		// registered in Start.
		if (Time.time > startTime + time)
		{
			ScrollTextManager.Instance.Remove (initPos);
			Destroy(gameObject);
			HexMap.Instance.CheckoutEventToActionID();
		}		
		
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y, 0.1f));
		// GUI y grows downward, hence Screen.height minus y. The label sits 100 px left of and 30
		// px above the point.
		initScreenPos = new Vector2(screenPoint.x - 100, Screen.height - screenPoint.y - 30);
	}
	
	void FixedUpdate()
	{
		// Reaches zero after 200 fixed steps.
		alpha -= 0.005f;
	}
	
	public void OnGUI(){
		GUI.skin = skin;
		GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b, alpha);

		// OnGUI runs for every GUI event of a frame; the text moves once a frame, on the repaint.
		if (Event.current.type == EventType.Repaint)
			offset += Time.deltaTime*speed;
		GUI.Label(new Rect(initScreenPos.x,initScreenPos.y - offset,200.0f,25.0f),message);
	}
}
