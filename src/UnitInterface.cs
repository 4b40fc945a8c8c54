/*
 * Drives a status panel that sits under a WarUnit. Awake wires two ability buttons and gives each
 * a tooltip filled from TextManager keys built from the parent's Ability1 and Ability2. Start
 * caches the parent's stats, picks the button sprites, moves the hierarchy to layer 11 and scales
 * the panel by screen height. OnEnable and LateUpdate anchor the panel against the camera named
 * CameraGUI and project three world offsets into screen rects. LateUpdate also sizes those rects
 * from the parent's current xp, ammo and fuel, and OnGUI draws aTexture clipped to each rect.
 */
using UnityEngine;

public class UnitInterface : MonoBehaviour {
	public Texture aTexture;
	
	/// <summary>
	/// Parent WarUnit whose stats every bar and label reads; Awake takes it from transform.parent,
	/// so the panel must sit directly under an object carrying that component.
	/// </summary>
	private WarUnit papa;
	private float XP;		//Para la barra del medio
	/// <summary>
	/// XP needed for the next level; the XP bar's width is XP divided by this.
	/// </summary>
	private float LevelUp;	//Para la barra del medio
	private float fuel;		//Para la barra de abajo
	/// <summary>
	/// Fuel and ammo at Start serve as the full length of their bars, because maxFuel and maxAmmo
	/// are not refreshed later.
	/// </summary>
	private float maxFuel;
	private float ammo;		//Para la barra de arriba
	private float maxAmmo;
	private float UnitSize;	//Tamaño de la unidad
	private float TankDamage; 
	private float InfantryDamage; 
	private TextMesh att_cannon;
	private TextMesh att_rifle;
	
	private tk2dSprite ability1;
	private tk2dSprite ability2;
	private tk2dUIItem abilButton1;
	private tk2dUIItem abilButton2;


	private Camera cameraGUI;

	public int x1 = 0; //Position displacement from the ground
	public int y1 = 0; //Position displacement from the ground

	//Position and size on screen
	public Rect rect1 = new Rect(38, Screen.height-21, 78, 6);
	/// <summary>
	/// rect1 is the XP bar, rect2 the ammo bar and rect3 the fuel bar; OnEnable and LateUpdate
	/// overwrite x and y, and LateUpdate overwrites width, so only the height of 6 keeps its start
	/// value.
	/// </summary>
	public Rect rect2 = new Rect(148, Screen.height-21, 78, 6);
	public Rect rect3 = new Rect(217, Screen.height-18, 78, 6);
	/// <summary>
	/// Set in Start: stays 1 up to a 640-pixel screen height, otherwise height/640, so a 960-pixel
	/// screen gives 1.5; it also scales the x offsets of the bar anchors.
	/// </summary>
	private float scaleMultiplier = 1.0f;

	public float kiki=-1.1f;
	
	public int width = 66;	//Width of bars

	/// <summary>
	/// Runs before OnEnable and Start, which both read papa and the button references set here.
	/// </summary>
	void Awake () 
	{
		papa = transform.parent.GetComponent<WarUnit>(); //Encuentro a mi padre

		abilButton1 = transform.FindChild("Ability1").GetComponent<tk2dUIItem> ();
		abilButton2 = transform.FindChild("Ability2").GetComponent<tk2dUIItem> ();
		abilButton1.GetComponent<BoxCollider> ().center = new Vector3 (0.0f, -0.0015f, 0.01f);		
		abilButton1.GetComponent<BoxCollider> ().size = new Vector3 (0.225f,0.2406f,0.02f);
		abilButton2.GetComponent<BoxCollider> ().center = new Vector3 (0.0f, -0.0015f, 0.01f);			
		abilButton2.GetComponent<BoxCollider> ().size = new Vector3 (0.225f,0.2406f,0.02f);

		// Each button gets its own copy of the scene object Tooltip_Ability, parented to the
		// button and renamed Tooltip; the template itself is not moved.
		GameObject tooltip1 = (GameObject)Instantiate (GameObject.Find ("Tooltip_Ability"));
		GameObject tooltip2 = (GameObject)Instantiate (GameObject.Find ("Tooltip_Ability"));
		tooltip1.transform.parent = abilButton1.transform;
		tooltip2.transform.parent = abilButton2.transform;
		tooltip1.transform.localPosition = new Vector3 (0.212f, 0.25f, -3.0f);
		tooltip2.transform.localPosition = new Vector3 (0.212f, 0.25f, -3.0f);
		tooltip1.name = "Tooltip";
		tooltip2.name = "Tooltip";

		abilButton1.gameObject.AddComponent<ObjectHandler> ();
		abilButton2.gameObject.AddComponent<ObjectHandler> ();

		// Keys are a prefix plus the ability's enum name, so for Smoke the title key is
		// Abils_title_Smoke.
		TextMesh title = tooltip1.transform.FindChild ("Title").FindChild ("text").GetComponent<TextMesh> ();
		title.text = TextManager.GetText ("Abils_title_" + papa.Ability1.ToString ());

		title = tooltip1.transform.FindChild ("0").GetComponent<TextMesh> ();
		title.text = TextManager.GetText ("Abils_txt1_" + papa.Ability1.ToString ());
		// Child 2 gets text and a visible background only when its key returns a non-empty string;
		// otherwise the tooltip is lowered from y 0.25 to 0.181 instead.
		if (TextManager.GetText ("Abils_txt2_" + papa.Ability1.ToString ()).Length > 0) {		
			title = tooltip1.transform.FindChild ("2").GetComponent<TextMesh> ();
			title.text = TextManager.GetText ("Abils_txt2_" + papa.Ability1.ToString ());
			tooltip1.transform.FindChild ("2").FindChild ("bg").renderer.enabled = true;
		} else {
			tooltip1.transform.localPosition = new Vector3 (0.212f, 0.181f, -3.0f);
		}

		title = tooltip2.transform.FindChild ("Title").FindChild ("text").GetComponent<TextMesh> ();
		title.text = TextManager.GetText ("Abils_title_" + papa.Ability2.ToString ());

		title = tooltip2.transform.FindChild ("0").GetComponent<TextMesh> ();
		title.text = TextManager.GetText ("Abils_txt1_" + papa.Ability2.ToString ());
		if (TextManager.GetText ("Abils_txt2_" + papa.Ability2.ToString ()).Length > 0) {		
			title = tooltip2.transform.FindChild ("2").GetComponent<TextMesh> ();
			title.text = TextManager.GetText ("Abils_txt2_" + papa.Ability2.ToString ());
			tooltip2.transform.FindChild ("2").FindChild ("bg").renderer.enabled = true;
		} else {
			tooltip2.transform.localPosition = new Vector3 (0.212f, 0.181f, -3.0f);
		}
	}

	/// <summary>
	/// Runs once after Awake and after the first OnEnable, so values cached here are available to
	/// every LateUpdate.
	/// </summary>
	void Start () 
	{
		XP = papa.xp;//Experencia de la unidad
		maxAmmo = papa.ammo;//Municion de la unidad
		ammo = papa.ammo;//Municion de la unidad
		fuel = papa.fuel;//Combustible
		maxFuel = papa.fuel;
		// Only the first entries of the damage arrays are read, each rounded up to a whole number.
		TankDamage= Mathf.CeilToInt(papa.tankDamage[0]);
		InfantryDamage= Mathf.CeilToInt(papa.infantryDamage[0]);

		
		{
			// Levels 0, 1 and 2 map to level1, level2 and level3; any other level gets 0 here,
			// while LateUpdate uses int.MaxValue instead.
			if(papa.Level == 0)
				LevelUp = papa.level1;
			else if(papa.Level == 1)
				LevelUp = papa.level2;
			else if(papa.Level == 2)
				LevelUp = papa.level3;
			else LevelUp = 0.0f;								//EXPERIENCIA QUE NECESITA LA UNIDAD
		}
		UnitSize = papa.unitSize;//Tamaño de la unidad

		GameObject child = transform.FindChild("att_cannon").gameObject;
		att_cannon = child.transform.FindChild("att_cannon_text").GetComponent<TextMesh>();
		child = transform.FindChild("att_rifle").gameObject;
		att_rifle = child.transform.FindChild("att_rifle_text").GetComponent<TextMesh>();

		ability1 = transform.FindChild("Ability1").FindChild("ButtonGraphic").GetComponent<tk2dSprite>();
		ability2 = transform.FindChild("Ability2").FindChild("ButtonGraphic").GetComponent<tk2dSprite>();

		// Each ability maps to a sprite id in its button graphic; an ability not listed leaves the
		// sprite id as it was.
		if (papa.Ability1 == WarUnit.SpecialAbilities.Entrench) {
			ability1.spriteId = 14;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.APCR) {
			ability1.spriteId = 2;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.ATGrenade) {
			ability1.spriteId = 9;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Barrage) {
			ability1.spriteId = 1;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Charge) {
			ability1.spriteId = 7;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Incendiary) {
			ability1.spriteId = 13;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Smoke) {
			ability1.spriteId = 8;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Snipe) {
			ability1.spriteId = 12;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Suppressive) {
			ability1.spriteId = 3;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Transport) {
			ability1.spriteId = 6;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.Ambush) {
			ability1.spriteId = 17;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.None) {
			ability1.spriteId = 18;
		} else if (papa.Ability1 == WarUnit.SpecialAbilities.March) {
			ability1.spriteId = 0;
		}

		if (papa.Ability2 == WarUnit.SpecialAbilities.Entrench) {
			ability2.spriteId = 14;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.APCR) {
			ability2.spriteId = 2;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.ATGrenade) {
			ability2.spriteId = 9;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Barrage) {
			ability2.spriteId = 1;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Charge) {
			ability2.spriteId = 7;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Incendiary) {
			ability2.spriteId = 13;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Smoke) {
			ability2.spriteId = 8;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Snipe) {
			ability2.spriteId = 12;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Suppressive) {
			ability2.spriteId = 3;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Transport) {
			ability2.spriteId = 6;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.Ambush) {
			ability2.spriteId = 17;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.None) {
			ability2.spriteId = 18;
		} else if (papa.Ability2 == WarUnit.SpecialAbilities.March) {
			ability2.spriteId = 0;
		}

		// At level 0 the second button is disabled, at any higher level enabled; the null checks
		// skip this when no Ability2 child exists.
		if (papa.Level == 0) {			
			if(transform.FindChild("Ability2") != null)
				transform.FindChild("Ability2").GetComponent<tk2dUIItem>().Enable(false);}
		else if (transform.FindChild("Ability2") != null)
			transform.FindChild("Ability2").GetComponent<tk2dUIItem>().Enable(true);

		// Passing true includes inactive children, and the result includes the panel's own
		// transform, so the whole hierarchy goes to layer 11.
		Transform[] transforms = GetComponentsInChildren<Transform>(true);
		foreach(Transform tra in transforms)
		{
			tra.gameObject.layer = 11;
		}

		cameraGUI = GameObject.Find ("CameraGUI").camera;
		// Scaling only grows: screens of 640 pixels or less keep the multiplier at 1.
		if (Screen.height > 640) {
			scaleMultiplier = Screen.height/640.0f;
		}
		transform.localScale = new Vector3 (scaleMultiplier, scaleMultiplier, scaleMultiplier);
	}
	/// <summary>
	/// Unity calls this after Awake but before Start on the first enable, so it looks up the camera
	/// itself, and scaleMultiplier is still 1 then.
	/// </summary>
	void OnEnable()
	{
		if (cameraGUI == null)
			cameraGUI = GameObject.Find ("CameraGUI").camera;

		// The panel is placed at one of two fixed world positions chosen by the GUI camera's
		// orthographic size.
		if (cameraGUI.camera.orthographicSize > 1.0f) {
			transform.position = new Vector3 (-1.62f, -1.51f, 0.0f);
		} else {
			transform.position = new Vector3 (-1.04f, -0.95f, 0.0f);
		}

		// On re-enable a level-0 unit gets its second button disabled again; higher levels are not
		// re-enabled here.
		if (papa.Level == 0) {			
			if(transform.FindChild("Ability2") != null)
				transform.FindChild("Ability2").GetComponent<tk2dUIItem>().Enable(false);}
		// ReCalculate "rect2" position ========================
		Vector3 temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (-0.07654345f*scaleMultiplier, 0.009956837f, 0));
		rect2.x = temp.x;
		rect2.y = Screen.height-temp.y;
		// =======================================================
		// ReCalculate "rect1" position ========================
		temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (-0.3666128f*scaleMultiplier, 0.009956837f, 0));
		rect1.x = temp.x;
		rect1.y = Screen.height-temp.y;
		// =======================================================
		// ReCalculate "rect3" position ========================
		temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (0.2119911f*scaleMultiplier, 0.009956837f, 0));
		rect3.x = temp.x;
		rect3.y = Screen.height-temp.y;
		// =======================================================
	}


	/// <summary>
	/// Runs after every Update each frame: pins the panel to the screen corner, recomputes the bar
	/// anchors, then refreshes the labels, values and bar widths.
	/// </summary>
	void LateUpdate () 
	{
		att_cannon.text = papa.DamageTank (1).ToString ();

		// World position of screen pixel (0,0), the bottom-left corner, with z set to 0.
		Vector3 temp = new Vector3 (cameraGUI.ScreenToWorldPoint (new Vector3 (0, 0, 0)).x, cameraGUI.ScreenToWorldPoint (new Vector3 (0, 0, 0)).y, 0);
		Bounds bounds = collider.bounds;
		bounds.SetMinMax (temp, temp + (2 * collider.bounds.extents));
		// The panel is offset from the corner by its collider's extents, so extents of (0.4, 0.1)
		// put it 0.4 right of and 0.1 above the corner.
		transform.position = temp + collider.bounds.extents;

		// ReCalculate "rect2" position ========================
		temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (-0.07654345f*scaleMultiplier, 0.009956837f, 0));
		rect2.x = temp.x;
		rect2.y = Screen.height-temp.y;
		// =======================================================
		// ReCalculate "rect1" position ========================
		temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (-0.3666128f*scaleMultiplier, 0.009956837f, 0));
		rect1.x = temp.x;
		rect1.y = Screen.height-temp.y;
		// =======================================================
		// ReCalculate "rect3" position ========================
		temp = cameraGUI.WorldToScreenPoint (transform.position + new Vector3 (0.2119911f*scaleMultiplier, 0.009956837f, 0));
		rect3.x = temp.x;
		rect3.y = Screen.height-temp.y;
		// =======================================================


		att_rifle.text = papa.DamageInfantry (1).ToString ();
		// Negative xp is clamped to 0, so the XP bar width never goes below zero.
		XP = Mathf.Max(papa.xp,0.0f);//Experencia de la unidad
		ammo = papa.ammo;//Municion de la unidad
		fuel = papa.fuel;//Combustible

		// Past level 2 the int.MaxValue threshold makes the XP bar width close to 0.
		if(papa.Level == 0)
				LevelUp = papa.level1;
		else if(papa.Level == 1)
			LevelUp = papa.level2;
		else if(papa.Level == 2)
			LevelUp = papa.level3;
		else
			LevelUp = int.MaxValue;		//EXPERIENCIA QUE NECESITA LA UNIDAD
		
		UnitSize = papa.unitSize;//Tamaño de la unidad

		// Each width is a ratio times width: with the default 66, ammo 5 of maxAmmo 10 gives 33; a
		// zero maximum makes the float division give NaN or infinity rather than throwing.
		rect1.width = XP / LevelUp * width;
		rect2.width = ammo / maxAmmo * width;
		// Only Tank and Artilery show a fuel bar; for every other type it is drawn with zero
		// width.
		if (papa.unitType == WarUnit.UnitType.Tank || papa.unitType == WarUnit.UnitType.Artilery)
			rect3.width = fuel / maxFuel * width;
		else
			rect3.width = 0;
	}

	/// <summary>
	/// Enables or disables button 1 or 2 by index, and any other index does nothing; the buttons
	/// are looked up here when Awake has not yet set them.
	/// </summary>
	public void SetAbility(int index, bool select){
		if (abilButton1 == null) {
			abilButton1 = transform.FindChild("Ability1").GetComponent<tk2dUIItem> ();
			abilButton2 = transform.FindChild("Ability2").GetComponent<tk2dUIItem> ();
		}
		if (index == 1)
			abilButton1.Enable (select);
		else if (index == 2)
			abilButton2.Enable (select);
	}

	void UpdateTooltipInfo(){
	}

	/// <summary>
	/// Utils.customHeight and customWidth are set before any Utils.scaledRect call; each group is
	/// given the bar's rect, and the texture is drawn at full width inside it, so the rect width
	/// sets how much of the bar shows.
	/// </summary>
	void OnGUI(){
		Utils.customHeight = Screen.height;
		Utils.customWidth = Screen.width;
		float mult = 1;
		mult = 1;
		GUI.BeginGroup (Utils.scaledRect(rect1.x*mult + x1, rect1.y + y1, rect1.width*mult, rect1.height*mult));
		GUI.DrawTexture (Utils.scaledRect (0, 0, width*mult, 6*mult), aTexture, ScaleMode.ScaleAndCrop, true);
		GUI.EndGroup ();

		GUI.BeginGroup (Utils.scaledRect(rect2.x*mult + x1, rect2.y + y1, rect2.width*mult, rect2.height*mult));
		GUI.DrawTexture (Utils.scaledRect(0, 0, width*mult, 6*mult), aTexture, ScaleMode.ScaleAndCrop, true);
		GUI.EndGroup ();

		GUI.BeginGroup (Utils.scaledRect(rect3.x*mult + x1, rect3.y + y1, rect3.width*mult, rect3.height*mult));
		GUI.DrawTexture (Utils.scaledRect(0, 0, width*mult, 6*mult), aTexture, ScaleMode.ScaleAndCrop, true);
		GUI.EndGroup ();
	}

}
