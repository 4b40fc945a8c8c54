/*
 * Runs a bottom bar that slides open to sell resupply (slot 0) and up to twelve reinforcements
 * (slot n uses reinforcements[n-1]) to the human player. Awake places and scales the bar and
 * attaches tooltips. Start registers each purchase with HumanPlayer and labels the buttons. Toggle
 * slides the bar with iTween, Clicked picks a slot and highlights its hexes, and Deploy(x, y) acts
 * on the tapped hex. Depending on slot and hex it resupplies a unit, orders an airstrike plane,
 * orders a paratrooper plane or spawns a unit through SpawnUnit. selectedItem (-1 for none) is
 * shared by all of these, while old_selected, destX and destY carry a choice into SpawnUnit and
 * the paratrooper plane.
 */
using UnityEngine;
using System.Collections;

public class SupplyDepotBar : MonoBehaviour
{	
	
	[System.Serializable()]
	public class UnitReinforcements
	{
		public WarUnit unit;
		public int cost;
	};
	
	private static SupplyDepotBar _instance;
	/// <summary>
	/// Returns the registered bar, or builds an empty GameObject with this component when there is
	/// none; Awake registers each bar as it loads, so the last one awake wins.
	/// </summary>
	public static SupplyDepotBar Instance
	{
		get
		{
			return _instance ?? (_instance = new GameObject("SupplyDepotBar").AddComponent<SupplyDepotBar>());
		}
	}
	
	void OnDestroy()
	{
		// Only the registered bar clears the slot, so destroying another bar leaves the current
		// registration in place.
		if( _instance == this ) {
			_instance = null;
		}
	}
	
	public bool supplyBarNewType = false;
	[HideInInspector]
	public int gasSupplyCost = 50;
	[HideInInspector]
	public int ammoSupplyCost = 50;
	/// <summary>
	/// Price shown on the resupply button and compared with cash in UpdateButtonStates; the charge
	/// in Deploy is worked out per unit instead.
	/// </summary>
	public int supplyCost = 50;
	private TextMesh money;
	public UnitReinforcements[] reinforcements;
	public Transform bkg;
	public bool enableSuppliesButton = true;
	[HideInInspector]
	public tk2dUITweenItem[] graphicButtons;
	private bool isActive;
	private tk2dSprite graphicButton;
	public int selectedItem = -1;
	/// <summary>
	/// Twelve slots: index 0 is resupply and index i is the button for reinforcements[i-1]; Awake
	/// fills them from children of bkg named "0" to "11".
	/// </summary>
	public tk2dUIItem[] tButtons = new tk2dUIItem[12];
	[HideInInspector]
	public bool isEnabled = false;
	[HideInInspector]
	public float buttonAddAnimation = 2.0f;
	private GameObject templateButton = null;
	private System.Collections.Generic.List<GameObject> buttons;
	private Camera guiCamera;
	private GameObject supplyPlane = null;
	private int destX;
	private int destY;
	/// <summary>
	/// With destX and destY, the slot and hex that SpawnUnit reads, since it takes no arguments.
	/// </summary>
	private int old_selected;
	private WarUnit newSpawn;
	/// <summary>
	/// Becomes 1.35 on wide screens in Awake and scales the slide distance in Toggle, so the bar
	/// still moves by its own scaled height.
	/// </summary>
	private float scaleMultiplier = 1.0f;
 
    void Awake()
    {
		//set some stuff
		guiCamera = GameObject.Find("CameraGUI").camera;
		_instance = this;
		
		//adjust the window according to resolution
		if(this.name == "SupplyDepotBar2")//bottom bar
		{
			// Below an orthographic size of 1.5 the bar sits at -0.925; otherwise it sits at -1.49
			// and, on screens at least 1080 pixels wide, grows by 1.35.
			if(guiCamera.camera.orthographicSize < 1.5f)
				this.transform.localPosition = new Vector3(0f,-0.925f,10f);
			else
			{
				this.transform.localPosition = new Vector3(0f,-1.49f,10f);
				if(Screen.width >= 1080)
				{
					scaleMultiplier = 1.35f;
					this.transform.localScale *= scaleMultiplier;
				}
			}
			(this.collider as BoxCollider).size = new Vector3(0.5f,0.30f,0.02f);
			
			Transform regularButton = this.transform.FindChild("ButtonGraphic_");
			
			regularButton.Translate(new Vector3(0.4f,0f,0f));
		}
		else
		{
			this.transform.localPosition = new Vector3(0f,-1.49f,10f);
		}
		
		
		
		//save the acquired components
    	graphicButtons = transform.GetComponentsInChildren<tk2dUITweenItem>();
		
		
		
		GameObject tooltip = GameObject.Find("Tooltip_Ability");
		
		// Button 0 gets a copy of the shared Tooltip_Ability template with fixed resupply text. A
		// reinforcement button gets a tooltip only when its slot holds a unit: paratroopers and
		// Air_Bf109f use the shared template with text from TextManager, and other units clone the
		// Tooltip child of their own prefab.
		for(int i = 0;i<tButtons.Length;i++)
		{
			tButtons[i] = bkg.FindChild(i.ToString()).GetComponent<tk2dUIItem>();
			if(i == 0)			
			{
				//resupply tooltip
				GameObject t_instance = (GameObject)GameObject.Instantiate(tooltip);
				
				
				t_instance.transform.parent = tButtons[i].transform;
				t_instance.transform.localPosition = new Vector3(0.3f,0.51f,-5f);
				
				t_instance.name = "Tooltip";
				
				//update unit's tooltip info orthereise
				tButtons[i].gameObject.AddComponent<ObjectHandler>();
		
				//fill tooltip
				TextMesh textMesh1 = t_instance.transform.FindChild("Title").FindChild("text").GetComponent<TextMesh>();
				textMesh1.text = "Resupply unit";
				textMesh1 = t_instance.transform.FindChild("0").GetComponent<TextMesh>();
				textMesh1.text = "Resupply : <color=#00ff00ff>Ammo, Fuel, Strength </color>";
				
				// The true argument includes inactive descendants, so every part of the tooltip
				// moves to layer 11, not only the visible parts.
				Transform[] children = t_instance.GetComponentsInChildren<Transform>(true);
				foreach (Transform child in children)
				{
					child.gameObject.layer = 11;
				}
				
				t_instance.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
			}
			else
			{
				if(i-1 < reinforcements.Length && reinforcements[i-1].unit != null)
				{
					if(reinforcements[i-1].unit.name == "Inf_Paratrooper")
					{
						GameObject t_instance = (GameObject)GameObject.Instantiate(tooltip);
						t_instance.transform.parent = tButtons[i].transform;
						t_instance.transform.localPosition = new Vector3(0f,0.51f,-5f);
						
						t_instance.name = "Tooltip";
						
						//update unit's tooltip info orthereise
						tButtons[i].gameObject.AddComponent<ObjectHandler>();
				
						//fill tooltip
						TextMesh textMesh1 = t_instance.transform.FindChild("Title").FindChild("text").GetComponent<TextMesh>();
						textMesh1.text = "Paratroopers";
						textMesh1 = t_instance.transform.FindChild("0").GetComponent<TextMesh>();
						textMesh1.text = TextManager.GetText("Para_info");
						
						Transform[] children = t_instance.GetComponentsInChildren<Transform>(true);
						foreach (Transform child in children)
						{
							child.gameObject.layer = 11;
						}
						
						t_instance.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
					
					}
					else if(reinforcements[i-1].unit.name == "Air_Bf109f")
					{
						GameObject t_instance = (GameObject)GameObject.Instantiate(tooltip);
						t_instance.transform.parent = tButtons[i].transform;
						t_instance.transform.localPosition = new Vector3(0f,0.51f,-5f);
						
						t_instance.name = "Tooltip";
						
						//update unit's tooltip info orthereise
						tButtons[i].gameObject.AddComponent<ObjectHandler>();
				
						//fill tooltip
						TextMesh textMesh1 = t_instance.transform.FindChild("Title").FindChild("text").GetComponent<TextMesh>();
						textMesh1.text = "Airstrike";
						textMesh1 = t_instance.transform.FindChild("0").GetComponent<TextMesh>();
						textMesh1.text = TextManager.GetText("Airtrike_info");
						
						Transform[] children = t_instance.GetComponentsInChildren<Transform>(true);
						foreach (Transform child in children)
						{
							child.gameObject.layer = 11;
						}
						
						t_instance.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
					}
					else
					{
						//ordinary supply purchase tooltip
						GameObject t_instance = (GameObject)GameObject.Instantiate(reinforcements[i-1].unit.transform.FindChild("Tooltip").gameObject);
						t_instance.transform.parent = tButtons[i].transform;
						t_instance.transform.localPosition = new Vector3(0.17f,0.29f,-3f);
					
					
						t_instance.name = "Tooltip";
					
						Transform[] children = t_instance.GetComponentsInChildren<Transform>(true);
						foreach (Transform child in children)
						{
							child.gameObject.layer = 11;
						}
						
						//update unit's tooltip info orthereise
						ObjectHandler objectHandler = tButtons[i].gameObject.AddComponent<ObjectHandler>();
						objectHandler.thisUnit = reinforcements[i-1].unit;
						objectHandler.UpdateTooltipInfo();
					}
				}
			}
		}
		
		// The bar moves right by 0.39 and bkg moves left by the same amount, so the buttons stay
		// where they were and only the bar origin and collider centre shift.
		gameObject.transform.Translate(0.39f,0f,0f);
		bkg.transform.Translate(-0.39f,0f,0f);
		(collider as BoxCollider).center = new Vector3(0.39f,0f,0f);
    }
	void Start()
	{
		buttons = new System.Collections.Generic.List<GameObject>();
		
		Vector3 p1 = new Vector3(
								   guiCamera.ScreenToWorldPoint(new Vector3(guiCamera.pixelWidth/2.0f,0,0)).x,
							       guiCamera.ScreenToWorldPoint(new Vector3(0,0,0)).y ,
								   -30
								   );
		p1.y+=0.08f;						   
		
		Vector3 p2 = bkg.collider.bounds.min - guiCamera.ScreenToWorldPoint(new Vector3(0,0,0));
		
		
		
		// ButtonGraphic_ is the open/close handle: its sprite holds the arrow set by FinishToggle,
		// and its TextMesh child shows cash each frame in Update.
		graphicButton = this.transform.FindChild("ButtonGraphic_").GetComponent<tk2dSprite>();
		
		money = graphicButton.GetComponentInChildren<TextMesh>();
		
		HumanPlayer.Instance.AddSupply("Gas", Player.SupplyType.Gas, gasSupplyCost);
		
		graphicButtons[0].GetComponentInChildren<TextMesh>().text = supplyCost.ToString();
		
		// Slot i writes to graphicButtons[i+1] because graphicButtons[0] is the resupply button,
		// so thirteen tween items are expected. A slot with no unit hides the parent object of its
		// button. Paratroopers use a dedicated sprite instead of the unit icon.
		for(int i = 0; i < 12; i++)
		{
			
			if( i < reinforcements.Length && reinforcements[i].unit != null ) {
				HumanPlayer.Instance.AddSupply(reinforcements[i].unit.name, Player.SupplyType.Unit, reinforcements[i].cost);
				if(reinforcements[i].unit.name == "Inf_Paratrooper") {
					graphicButtons[i+1].GetComponent<tk2dSprite>().SetSprite(reinforcements[i].unit.GetComponent<tk2dSprite>().Collection, reinforcements[i].unit.GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("inf_pratroopers_supply"));
				}
				else
				{
					graphicButtons[i+1].GetComponent<tk2dSprite>().SetSprite(reinforcements[i].unit.GetComponent<tk2dSprite>().Collection,reinforcements[i].unit.GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("icon"));
				}
				
				graphicButtons[i+1].GetComponentInChildren<TextMesh>().text = reinforcements[i].cost.ToString();
			}
			else {
				graphicButtons[i+1].transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	[ContextMenu("DoSweep")]
	public void DoSweep()
	{
		// Raises the bar by 0.6 (new type) or 0.3 over one second, then after a 1.1 second delay
		// returns it to the position captured now, again over one second. The second move ends at
		// 2.1 seconds, so input comes back at 2.4, after both.
		InputManager.Instance.EnabledInput = true;
		
		System.Collections.Hashtable param = new System.Collections.Hashtable();
		if(supplyBarNewType)
		{
			param.Add("position", transform.position + new Vector3(0,0.60f,0));
		}
		else
		{
			param.Add("position", transform.position + new Vector3(0,0.3f,0));
		}
		param.Add("time", 1.0f);
		param.Add("space", Space.Self);
		param.Add("easetype",iTween.EaseType.linear);
		iTween.MoveTo(gameObject, param);
		
		System.Collections.Hashtable param2 = new System.Collections.Hashtable();
		param2.Add("delay", 1.1f);
		param2.Add("position",transform.position);
		param2.Add("time", 1.0f);
		param2.Add("space", Space.Self);
		param2.Add("easetype",iTween.EaseType.linear);
		iTween.MoveTo(gameObject, param2);
		
		Invoke("EnableInput", 2.4f);
		
		return;
	}
	
	private IEnumerator DoSweepCoroutine()
	{
		yield return new WaitForSeconds(0.10f);
		Toggle("FinishToggle");
		yield return new WaitForSeconds(0.5f);
		Toggle("FinishToggle");
	}

	void Update() {
		money.text = HumanPlayer.Instance.cash.ToString();
	}
	
	void UpdateButtonStates()
	{
		{
			// With cash 40 and supplyCost 50, button 0 is disabled.
			if( supplyCost > HumanPlayer.Instance.cash )
			{
				tButtons[0].Enable(false);
			}
			else
			{
				tButtons[0].Enable(true);
			}
		}
		// Button i matches reinforcements[i-1] and indexes tButtons directly, so at most eleven
		// reinforcements fit the twelve buttons.
		for( int i = 1; i <= reinforcements.Length; i++ )
		{
			{
				if( reinforcements[i-1].cost > HumanPlayer.Instance.cash )
				{
					tButtons[i].Enable(false);
				}
				else
				{
					tButtons[i].Enable(true);
				}
				// A negative maximumUnitsForPlayer turns the cap off. With three reinforcements
				// and the cap reached, buttons 1 and 2 are disabled and button 3 keeps its
				// cash-based state.
				if(HumanPlayer.Instance.unitsUnderControl.Count >= ObjectivesManager.Instance.maximumUnitsForPlayer
						&& ObjectivesManager.Instance.maximumUnitsForPlayer >= 0
				   		&& i < reinforcements.Length//the last item stays purchasable
				   )
				{
					tButtons[i].Enable(false);
				}
			}
		}
		// Applied last, so it overrides the cash check on button 0.
		if(enableSuppliesButton == false)
		{
			tButtons[0].Enable(false);
		}
	}
	
	private void EnableInput() {
		InputManager.Instance.EnabledInput = true;
	}
	
	public void Toggle(string param = "FinishToggle")
	{
		// Ignores a request to close a bar that is already closed, any call during the AI turn,
		// and any call while an iTween still moves the bar. Slides therefore never overlap and
		// isEnabled stays in step with the position.
		if(param == "Untoggle" && isEnabled == false)
			return;
		
		if(AIPlayer.Instance.Active == true)
			return;
		
		if( gameObject.GetComponent<iTween>() != null ) {
			return;
		}

		//enable input again after 0.25 seconds
		InputManager.Instance.EnabledInput = false;
		Invoke("EnableInput", 0.25f);
		
		// toggle state
		isEnabled = !isEnabled;
		InputManager.Instance.DeselectAll();


		if ( isEnabled ) {
			// state = up
			System.Collections.Hashtable param1 = new System.Collections.Hashtable();
			if(supplyBarNewType)
			{
				// The move is relative to the current position, 0.6 or 0.3 times scaleMultiplier;
				// isEnabled makes opens and closes alternate, so the bar returns home.
				param1.Add("position", transform.position + new Vector3(0,0.6f,0) * scaleMultiplier);
			}
			else
			{
				param1.Add("position", transform.position + new Vector3(0,0.3f,0) * scaleMultiplier);
			}
			param1.Add("time", 0.2f);
			param1.Add("space", Space.Self);
			// The caller's string names the method iTween calls on this object when the move ends;
			// by default that is FinishToggle.
			param1.Add("oncomplete",param);
			iTween.MoveTo(gameObject, param1);

			// Buttons are checked again each time the bar opens, so they reflect cash at that
			// moment.
			UpdateButtonStates();
		
		} else {
			// state = down
			System.Collections.Hashtable param2 = new System.Collections.Hashtable();
			if(supplyBarNewType)
			{
				param2.Add("position", transform.position - new Vector3(0,0.6f,0) * scaleMultiplier);
			}
			else
			{
				param2.Add("position", transform.position - new Vector3(0,0.3f,0) * scaleMultiplier);
			}
			param2.Add("time", 0.2f);
			param2.Add("space", Space.Self);
			// Every close, "Untoggle" too, ends in FinishToggle, which shows the closed arrow.
			param2.Add("oncomplete","FinishToggle");
			param2.Add("oncompletetarget", gameObject);
			iTween.MoveTo(gameObject, param2);

			DeselectHighlightHexes();
		}
	}
	
	public void FinishToggle()
	{
		// While open the handle shows "down" and while closed "up", pointing the way the next
		// toggle moves.
		if( isEnabled )
			graphicButton.spriteId = graphicButton.GetSpriteIdByName("down");
		else
			graphicButton.spriteId = graphicButton.GetSpriteIdByName("up");
	}
	
	public void Clicked( string sName )
	{
		
		// Clicks on a closed bar are ignored. sName goes through int.Parse, so it must be a plain
		// integer such as "0" for resupply or "3" for reinforcements[2]. The old highlight is
		// cleared first, so only one slot is lit.
		if(isEnabled)
		{
			DeselectHighlightHexes();

			selectedItem = int.Parse(sName);

			Debug.Log("selected " + selectedItem);

			HumanPlayer.Instance.HighLightSupplyHexes(true, selectedItem);
		}
	}
	
	public void DeselectHighlightHexes() {
		// Skips the HumanPlayer call when nothing is selected, but always leaves selectedItem at
		// -1.
		if( selectedItem != -1 ) {
			HumanPlayer.Instance.HighLightSupplyHexes(false, selectedItem);
		}
		selectedItem = -1;
	}
	
	public void Deploy(int x, int y)
	{
		// An occupied hex accepts resupply (slot 0) or Air_Bf109f. An empty hex accepts any slot
		// from 1 up: paratroopers go by plane and every other slot through SpawnUnit. Other cases
		// change nothing.
		WarUnit unit = HexMap.Instance.GetWarUnitAtPos(x, y);

		if( selectedItem != -1 )
		{
			if( unit != null )
			{
				// Resupply costs 30 per missing resource, so 0, 30 or 60; a unit short on ammo but
				// full on fuel costs 30. The price is read from the stats before the refill below,
				// so the refill must stay after both charge lines.
				if( selectedItem == 0 )
				{
					//pay 30 for missing ammo and 30 for missing fuel
					HumanPlayer.Instance.cash -= Mathf.CeilToInt((unit.ammo < unit.maxAmmo ? 30 : 0) + (unit.fuel < unit.maxFuel ? 30 : 0));
					if( HumanPlayer.Instance.cash < 0 ) {
						HumanPlayer.Instance.cash = 0;
					}
					
					//post in objectives stats the amount of reinforcements the player has spent
					ObjectivesManager.Instance.ReinforcementsUsed( Mathf.CeilToInt((unit.ammo < unit.maxAmmo ? 30 : 0) + (unit.fuel < unit.maxFuel ? 30 : 0)));
					
					
					
					UpdateButtonStates();
					
					unit.fuel = unit.maxFuel;
					unit.ammo = unit.maxAmmo;
					// Resupply uses up the unit's turn: it is marked done attacking, movementLeft
					// goes to -3, and its fire and move selection icons switch to the "_b"
					// sprites.
					unit.isDoneAttackingThisTurn = true;
					unit.movementLeft = -3;
					unit.selectionIcon1.GetComponent<tk2dSprite>().spriteId = unit.selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
					unit.selectionIcon2.GetComponent<tk2dSprite>().spriteId = unit.selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
					
					unit.interfaceUnit.SetAbility(1,false);
					unit.interfaceUnit.SetAbility(2,false);
					
					
					if(unit.transform.FindChild("SmokeHurt") != null)
					{
						Destroy(unit.transform.FindChild("SmokeHurt").gameObject);
					}
					
					ObjectivesManager.Instance.ResupplyUnit();
					
					ScrollTextManager.Instance.ShowText(unit.transform.position, "Supplies added!");
					
					Instantiate(Resources.Load("Effects/Parachute_diamond"), unit.transform.position, Quaternion.identity);					
					SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
					
					// Highlights are redrawn only while cash is above zero. selectedItem stays 0,
					// so another unit can be resupplied without reselecting.
					HumanPlayer.Instance.HighLightSupplyHexes(false, selectedItem);
					if( HumanPlayer.Instance.cash > 0 )
					{
						HumanPlayer.Instance.HighLightSupplyHexes(true, selectedItem);
					}

				}
				else if( reinforcements[selectedItem-1].unit.name == "Air_Bf109f" )
				{
					//do these after buying supplies

					HumanPlayer.Instance.cash -= reinforcements[selectedItem-1].cost;
					if( HumanPlayer.Instance.cash < 0 )
					{
						HumanPlayer.Instance.cash = 0;
					}
					//post in objectives stats the amount of reinforcements the player has spent
					ObjectivesManager.Instance.ReinforcementsUsed( reinforcements[selectedItem-1].cost );

					UpdateButtonStates();
					// The plane gets the target unit and hex directly, not the slot. It spawns at
					// (-6.5, -6.5) and flies to the tapped hex and then to (0, 0).
					Toggle("FinishToggle");
					
					supplyPlane = (GameObject)GameObject.Instantiate(Resources.Load("FighterPlane"), new Vector3(-6.5f,-6.5f,-1), Quaternion.identity);
					supplyPlane.GetComponent<FighterPlane>().target = unit;
					supplyPlane.GetComponent<FighterPlane>().destination.Add(new Vector2(x,y));
					supplyPlane.GetComponent<FighterPlane>().destination.Add(new Vector2(0,0));
				}
			}
			else
			{
				if(selectedItem >= 1 )
				{
					if( reinforcements[selectedItem-1].unit.name == "Inf_Paratrooper" )
					{
						this.destX = x;
						this.destY = y;
						// Kept for the plane to carry, because selectedItem is reset to -1 (by
						// the Toggle below) before the plane arrives.
						this.old_selected = selectedItem;
						
						// Paratroopers are paid for here, when the plane is ordered;
						// SpawnUnitFromParachute later records the spend and spawns the unit
						// without charging again.
						HumanPlayer.Instance.cash -= reinforcements[selectedItem-1].cost;

						if( HumanPlayer.Instance.cash < 0 )
						{
							HumanPlayer.Instance.cash = 0;
						}

						//do these after buying supplies
						Toggle("FinishToggle");
						
						supplyPlane = (GameObject)GameObject.Instantiate(Resources.Load("SupplyPlane_2"), new Vector3(-6.5f,-6.5f,-1), Quaternion.identity);
						supplyPlane.GetComponent<SupplyPlane>().isCarryingParatroopers = true;
						supplyPlane.GetComponent<SupplyPlane>().selectedItem = this.old_selected;
						supplyPlane.GetComponent<SupplyPlane>().destination.Add(new Vector2(x,y));
						supplyPlane.GetComponent<SupplyPlane>().destination.Add(new Vector2(0,0));
					}
					else
					{
						this.destX = x;
						this.destY = y;
						this.old_selected = selectedItem;
						
						// SpawnUnit reads the hex and slot stored just above and does its own
						// charging.
						SpawnUnit();
					}
				}
			}
		}
		
		
		// Every slot except resupply ends with the selection cleared, so each reinforcement needs
		// a fresh click.
		if(selectedItem != 0)
		{
			DeselectHighlightHexes();
		}
	}
	
	public void SpawnUnit()
	{
		// Needs destX, destY and old_selected set first, as Deploy does. It charges the cost,
		// records it, clones the prefab at the hex's map position and gives it to the current
		// player.
		ObjectivesManager.Instance.RecruitUnit();

		HumanPlayer.Instance.cash -= reinforcements[this.old_selected - 1].cost;

		if( HumanPlayer.Instance.cash < 0 )
		{
			HumanPlayer.Instance.cash = 0;
		}
		
		//post in objectives stats the amount of reinforcements the player has spent
		ObjectivesManager.Instance.ReinforcementsUsed( reinforcements[this.old_selected - 1].cost );
		
		WarUnit spawnedUnit = Instantiate(reinforcements[this.old_selected - 1].unit, HexMap.Instance.GetMapPos(this.destX, this.destY), Quaternion.identity) as WarUnit;
		HexMap.Instance.players[HexMap.Instance.currentPlayer].AssignWarUnitOwnership(spawnedUnit);
		//after buying supplies
		UpdateButtonStates();
		// Instantiate appends "(Clone)" to the name; copying the prefab name drops it.
		spawnedUnit.name = reinforcements[this.old_selected - 1].unit.name;
		spawnedUnit.row = this.destX;
		spawnedUnit.column = this.destY;
		// A new unit starts at full strength 10 and, like a resupplied unit, is marked done
		// attacking with movementLeft -3.
		spawnedUnit.unitSize = 10f;
		spawnedUnit.maxUnitSize = 10f;
		spawnedUnit.isDoneAttackingThisTurn = true;
		spawnedUnit.movementLeft = -3;
		this.newSpawn = spawnedUnit;
		// DisableAbils runs 0.1 seconds later and reads the unit from newSpawn.
		Invoke("DisableAbils",0.10f);
	}
	/// <summary>
	/// Spawns the unit of the given slot at the given hex. Cash is not touched, because the
	/// paratrooper branch of Deploy charged when the plane was ordered; only the objectives stats
	/// are updated here.
	/// </summary>
	public void SpawnUnitFromParachute(int destX_new, int destY_new, int slot)
	{
		//post in objectives stats the amount of reinforcements the player has gotten
		
		ObjectivesManager.Instance.RecruitUnit();
		
		//post in objectives stats the amount of reinforcements the player has spent
		ObjectivesManager.Instance.ReinforcementsUsed( reinforcements[slot - 1].cost );
		
		WarUnit spawnedUnit = Instantiate(reinforcements[slot - 1].unit, HexMap.Instance.GetMapPos(destX_new, destY_new), Quaternion.identity) as WarUnit;
		HexMap.Instance.players[HexMap.Instance.currentPlayer].AssignWarUnitOwnership(spawnedUnit);
		//after buying supplies
		UpdateButtonStates();
		spawnedUnit.name = reinforcements[slot - 1].unit.name;
		spawnedUnit.row = destX_new;
		spawnedUnit.column = destY_new;
		spawnedUnit.unitSize = 10f;
		spawnedUnit.maxUnitSize = 10f;
		spawnedUnit.isDoneAttackingThisTurn = true;
		spawnedUnit.movementLeft = -3;
		this.newSpawn = spawnedUnit;
		
		Invoke("DisableAbils",0.10f);
	
	}
	private void DisableAbils()
	{
		this.newSpawn.interfaceUnit.SetAbility(1,false);
		this.newSpawn.interfaceUnit.SetAbility(2,false);
	}
}
