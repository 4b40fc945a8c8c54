/*
 * Draws the on-screen combat log with immediate-mode GUI, as a singleton. OnEnable sizes the panel
 * against a 960x640 reference and loads its skin and textures from Resources. AddEvent appends a
 * line, grows the scroll content and scrolls to the newest line. FixedUpdate slides the panel by x
 * between 0 and a height-scaled limit, and the arrow buttons in OnGUI reverse that slide.
 */
using UnityEngine;

public class Console : MonoBehaviour {

	static Console instance;
    public GUISkin skin;
	public Texture bkg;
	public Texture textureDown;
	public Texture textureUp;
    int posX, posY;
    int width, height;
    string consoleOutput;
    int index=0;
	public Rect buttonRect;
	public int labelTextSize;
	public float scrollLength = 14.9f;
	public Rect posRect = new Rect(0,0,100,100);
	public Rect containRect = new Rect(0,0,20,200);
	public Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// direction is the sliding step sign (0 stops). lastDirection picks which arrow is drawn and
	/// flips on each press.
	/// </summary>
	int direction;
	int lastDirection = 1;
	public int x = 0;
	int speed = 5;
	public float multiplier = 1;
	float multiplier1 = .75f;
	int limitMultiplier = 104;
	public bool isOn = true;
	int maxCharLength = 64;
	public static Console Instance {
			get {
			    if(instance==null)
			    {
					instance = new GameObject("Console").AddComponent<Console>();
			    }
			    return instance;
			}
	}
	/// <summary>
	/// A second console destroys its own object and keeps the first.
	/// </summary>
	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			
		}
		else  Destroy(gameObject);
	}
	void OnDestroy()
	{
		if(instance == this){
			instance = null;
		}
	}
    // Runs as the console is added, so an event added right after the Instance getter creates
    // it finds the skin and sizes.
    void OnEnable()
    {
		// Example: a 1920x1280 screen gives a width of 515*2 = 1030 and a height of 216-2 = 214
		// pixels.
		width = 515*Screen.width/960;
		height = 108 * Screen.height/640-2;
		posY = Screen.height-height +2 - 6+20;
		posX = 0;
		posRect = new Rect(posX,posY, width, height);
		skin = (GUISkin)Resources.Load("UI/ConsoleSkin");
		bkg = (Texture)Resources.Load("UI/bg_combatlog");
		textureDown  = (Texture)Resources.Load("UI/down");
		textureUp = (Texture)Resources.Load("UI/up");
		containRect.height = 16;
		containRect.y  = 12;
		multiplier =1.35f;
		labelTextSize = 13;
		buttonRect = new Rect(9,Screen.height-height-textureDown.height+7,textureDown.width,textureDown.height);
		direction = 1;
    }
    // Call this function to add an event to the console
    public void AddEvent(string eventString)
    {
		// Text that wraps taller than one label line bumps index an extra time, so a wrapped event
		// reserves two lines of scroll space. Only the increment is conditional.
		float size = skin.GetStyle("Label").CalcHeight(new GUIContent(eventString), width-10);
		if(size > 19.9f)
		++index; 
			consoleOutput = consoleOutput + "\n" + eventString;
			// Example at 640 pixels high, with index now 1: (25 + 14.9) * 1.35 = 53.865 pixels of
			// content.
			containRect.height = (25*Screen.height/640+scrollLength*(++index))*multiplier;
			scrollPosition.y = scrollLength*index*multiplier*Screen.height/640;
    }
	void FixedUpdate()
	{
		// x is a pixel offset added to the panel's y. Growing x slides it down and shrinking x
		// slides it up. It stops at 0 or at 104 scaled by height/640, for example 104 at 640
		// pixels. OnEnable starts with direction 1, so the panel first slides down.
		x+= direction*speed;
		if(x<0){ x = 0; direction = 0;}
		if(x > limitMultiplier*(float)Screen.height/640f)
		{
			x = Mathf.FloorToInt(limitMultiplier*(float)Screen.height/640f);	direction = 0;
			
		}
	}
    void OnGUI()
    {
		if(isOn)
		{
	        GUI.skin = skin;
			GUI.skin.label.fontSize = Mathf.FloorToInt(labelTextSize*multiplier*Screen.height/640);
			GUI.DrawTexture(new Rect(0, Screen.height-height+x, width-3, height), bkg);
	        scrollPosition = GUI.BeginScrollView(new Rect(posRect.x, posRect.y+x, width, height), scrollPosition, containRect);
	        GUI.Label(new Rect(10, 0, width-10, 2000), consoleOutput);
	        GUI.EndScrollView();
			// While lastDirection is 1, the up arrow shows; a press sets direction to -1 and
			// slides the panel back up into view. After that the down arrow shows and slides it
			// away again.
			if(lastDirection == -1)
			
				if(GUI.Button(new Rect(buttonRect.x,buttonRect.y+x,buttonRect.width*4,buttonRect.height*4), textureDown))
			{direction = lastDirection = lastDirection*-1;}
			
			if(lastDirection == 1)
			{
				GUI.skin.button.stretchHeight = true;
				GUI.skin.button.stretchWidth = true;
				if(GUI.Button(new Rect(buttonRect.x,buttonRect.y+x-30,buttonRect.width*4,buttonRect.height*4), textureUp))
				{direction = lastDirection = lastDirection*-1;}
			}
			
			// Restores the label font size after drawing with the height-scaled size.
			GUI.skin.label.fontSize = 17;
		}
    }
}
