/*
 * Turns keyboard keys, pinches, swipes, presses and releases into camera moves and battle orders
 * on the hex map. Update runs every frame: it pans and zooms the camera, adopts a unit selected
 * elsewhere, and handles a release before it clamps the camera. Only then does it handle a press.
 * A press on an empty hex records pressedHex, and a later non-swipe release on that same hex
 * confirms the move. The selectedUnit, selectedStation and selectedDepot fields carry selection
 * from one frame to the next, and DeselectAll clears all three.
 */
using UnityEngine;
using Vectrosity;
using System;
using System.Collections.Generic;

public class InputManager : MonoBehaviour {
	// Singleton pattern
	static InputManager instance = null;

	private bool isInputEnabled = true;
	
	/// <summary>
	/// Returns whatever Awake last stored, so it is null before any Awake runs and after the owning
	/// object is destroyed or the application quits.
	/// </summary>
	public static InputManager Instance {
		get {
			if( instance == null ) {
			}
			return instance;
		}
	}
	
	void OnDestroy() {
		if( instance == this ) {
			instance = null;
		}
	}
	
	public bool EnabledInput {
		get {
			return isInputEnabled;
		}
		set {
			isInputEnabled = value;
		}
	}

	public void OnApplicationQuit() {
		instance = null;
	}

	/// <summary>
	/// Closes and drops station and depot selections, then tells the unit to deselect before the reference is
	/// cleared.
	/// </summary>
	public void DeselectAll() {
		// Deselect all stations
		if (selectedStation != null) selectedStation.DeClick();
		selectedStation = null;

		if (selectedDepot != null) selectedDepot.DeClick();
		selectedDepot = null;

		if (selectedUnit != null) { 
			selectedUnit.SelectUnit(false);
			selectedUnit = null;
		}
		selectedUnit = null;
	}
	/// <summary>
	/// Selection state and swipe tracking, shared across frames by Update and DeselectAll.
	/// </summary>
	private bool selected;
	private HexMap theMap;
	public WarUnit selectedUnit;
	private RailStation selectedStation;
	private SupplyDepot selectedDepot;
	public bool isSwipe;
	private Vector3 lastMousePos = Vector3.zero;
	private float delayForUpdate;
	private float totalPanningOffset;
	private Camera guiCamera; 

	private bool alreadySelectedUnit;
	
	public int speed = 4;
	public bool deselectUnit;
	
	/// <summary>
	/// Registers this component as the singleton and looks up the map and the GUI camera by object
	/// name, so objects named "HexMap" and "CameraGUI" must exist when this wakes.
	/// </summary>
	void Awake() {
		instance = this;
		selectedStation = null;
		theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
		guiCamera = GameObject.Find ("CameraGUI").GetComponent<Camera>();
	}

	private float lastTimePress;
	private float counter;
	public float panningSpeed = 100f;

	private bool validChoice;
	private Vector2 pressedHex;
	
	public Camera selectedCamera;
	
	public float MINSCALE = 2f;
	public float MAXSCALE = 5f;

	public float minPinchSpeed = 5f;
	public float varianceInDistances = 5f;
	private float touchDelta;
	private float speedTouch0;
	private float speedTouch1;
	private Vector2 prevDist = new Vector2(0,0);
	private Vector2 curDist = new Vector2(0,0);
	
	/// <summary>
	/// Each block reads the same frame's touches on its own, so one touch may pan the camera and
	/// also end or begin a tap in the same call.
	/// </summary>
	void Update() {
		// We ignore input if disabled
		if (!IsInputEnabled) return;

		// Handle camera pan
		if (Input.GetKey("w")) { Camera.mainCamera.transform.position += Vector3.up * panningSpeed / 100;}
		if (Input.GetKey("a")) { Camera.mainCamera.transform.position -= Vector3.right * panningSpeed / 100;}
		if (Input.GetKey("s")) { Camera.mainCamera.transform.position -= Vector3.up * panningSpeed / 100;}
		if (Input.GetKey("d")) { Camera.mainCamera.transform.position += Vector3.right * panningSpeed / 100;}

		// Adopts the map's current selection, but only when nothing is held here, the map's unit
		// is German and the supply bar is closed.
		if(selectedUnit == null 
		   && HexMap.Instance.selectedUnit != null
		   && HexMap.Instance.selectedUnit.nationType == WarUnit.Nation.German
		   && SupplyDepotBar.Instance.isEnabled == false) {
			selectedUnit = HexMap.Instance.selectedUnit;
		}
		
		#region ZOOMING ON iOS DEVICES
		// Zooms only when both fingers moved this frame. touchDelta is the change in the gap
		// between them and is negative when they pinch together.
		if (Input.touchCount == 2) {
			if (Input.GetTouch(0).phase == TouchPhase.Moved) {  
				if(Input.GetTouch(1).phase == TouchPhase.Moved) {
					curDist = Input.GetTouch(0).position - Input.GetTouch(1).position; 
					prevDist = ((Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition));
					touchDelta = curDist.magnitude - prevDist.magnitude;
					speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
					speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;
					
					// The sign and size of touchDelta, offset by varianceInDistances, pick the
					// direction. With the default variance of 5 and fingers that close by 32
					// pixels, touchDelta is -32, and ZoomIn receives 32 / 320 × 0.375 = 0.0375.
					// Any touchDelta above -4 falls to the ZoomOut branch instead.
					if((touchDelta + varianceInDistances <= 1 && speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)) {
						CameraScript.Instance.ZoomIn(- touchDelta / 320 * 0.025f * 15f);
					}
					
					if((touchDelta + varianceInDistances > 1 && speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)) {
						CameraScript.Instance.ZoomOut(touchDelta / 320 * 0.025f * 15f);
					} 
				}
			}
			
		}
		#endregion
		
		#region MOBILE SWIPE
		// One-finger drag. A new touch resets the swipe state and anchors the finger's world
		// position.
		if(Input.touchCount == 1) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				isSwipe = false;
				totalPanningOffset = 0;
				lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
			if (Input.GetTouch(0).phase == TouchPhase.Moved) { 
				Vector3 delta = lastMousePos - Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				
				// Movement piles up in world units. The camera follows only after more than 0.1
				// units in total, so small jitters before that are absorbed and the gesture still
				// counts as a tap.
				totalPanningOffset += delta.magnitude;
				if (totalPanningOffset > 0.1f) {
					isSwipe = true;
					Camera.main.transform.position = Camera.main.transform.position + delta;
				}

				// The anchor is re-read after the camera moves so that the next delta is measured
				// against the new view.
				lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				delayForUpdate = 1;
			}
		}
		#endregion

		#region MOBILE DOUBLE CLICK
		// Handles the end of a one-finger tap. A release can confirm a move or drop the selection
		// that the earlier press flagged.
		if(Input.touchCount == 1) {
			if (Input.GetTouch(0).phase == TouchPhase.Ended) {
				alreadySelectedUnit = false;

				// deselectUnit is set by an earlier press or release that hit a hex whose sprite
				// is not 0. The selection is dropped only when this gesture was not a swipe and
				// SelectUnit(false) reports success.
				if (deselectUnit == true) {
					deselectUnit = false;
					if (isSwipe == false && selectedUnit) {
						if (selectedUnit.SelectUnit(false)) {
							selectedUnit = null;
						}
					}
				}

				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				
				// Like the other world raycasts, this one passes 1023 as the layer mask.
				if (isSwipe == false && Physics.Raycast(ray, out hit, 100, 1023)) {
					if (selectedUnit && hit.collider.GetComponent<Hexagon1>() != null){
						if(hit.collider.GetComponent<tk2dSprite>().spriteId == 0) {
							int hexIndex;
							// Removes the first seven characters of the collider name and parses
							// the rest as a hex number. A parse failure leaves hexIndex at 0.
							int.TryParse(hit.collider.name.Remove(0, 7), out hexIndex);
							Vector2 rowCol = theMap.NumberOnMatrix(hexIndex);
							
							
							// The move is confirmed only when the release lands on the same hex
							// recorded in pressedHex at press time.
							if(pressedHex.x == rowCol.x && pressedHex.y == rowCol.y) {
								theMap.MoveTo((int) pressedHex.x, (int) pressedHex.y, true);
							
							}
						} else {
							// A release on a hex whose sprite is not 0 arms deselection, which the
							// next release consumes.
							deselectUnit = true;
						}
					} 
				}
			}
		}
		#endregion
		
		// Handle map bounds
		CameraScript.Instance.CheckMargins();
		
		// Handle selection/deslection/movement of units
		if (Input.touchCount > 0) {
			
			// Presses are acted on only while the human player is active. The early returns below
			// stop the rest of this frame's press handling.
			if (Input.GetTouch(0).phase == TouchPhase.Began && HumanPlayer.Instance.Active == true) {
				
				// We ignore clicking while tutorial is running
				if (Tutorial.Instance != null && !Tutorial.Instance.ValidateClick()) {
					return;
				}

				// A press is ignored while the selected unit or its target is still busy, for
				// example during an animation.
				if (selectedUnit != null) {
					if (!selectedUnit.IsIdle){
						return;
					}

					if (selectedUnit.Target!=null && !selectedUnit.Target.IsIdle) {
						return;
					}
				} 

				RaycastHit hit;
				Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
				
				// A hit on layer 11 within 21 units of the GUI camera means the press landed on an
				// interface element, so the map does not react to it.
				if (Physics.Raycast(ray, out hit, 21, (1 << 11))) {
					return;
				}

				RaycastHit hit2;
				ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				
				if (Physics.Raycast(ray, out hit2, 150, 1023)) {						
					if (hit2.collider.name == "Diffusable"){	
						// The defuse goes through the map, which records the hex for the save.
						Hexagon1[,] hexes = theMap.GetAllHexagons();
						// Finds the hex whose hidden mine is the parent of the hit collider by
						// scanning every hex.
						for (int i = 0; i < hexes.GetLength(0); i++)
							for (int j = 0; j < hexes.GetLength(1); j++)
								if (hexes[i, j].hiddenLandMine == hit2.collider.transform.parent.gameObject)
									theMap.DestroyHiddenMineAtHex(i, j);
					}

					// A unit was hit. The branches below are tried in order: a pending supply-bar
					// item, an open depot, the two supply-info modes, an existing selection, and
					// finally a fresh selection.
					if (hit2.collider.GetComponent<WarUnit>()) {

						alreadySelectedUnit = true;
						// A supply-bar item is chosen when selectedItem is not -1.
						if (SupplyDepotBar.Instance.selectedItem != -1) {
							// if toggled, check whether it is inside highlighted hex
							Vector2 unitHex = HexMap.Instance.GetHexagonOfUnit(hit2.collider.GetComponent<WarUnit>());
							if (HexMap.Instance.IsHighlightedSupplyHex((int)unitHex.x, (int)unitHex.y)) {
								SupplyDepotBar.Instance.Deploy((int)unitHex.x, (int)unitHex.y);
							}

							else {
								if (SupplyDepotBar.Instance.isEnabled) {								
									SupplyDepotBar.Instance.Toggle("FinishToggle");
								}
							}
						}

						else if (selectedDepot) {
							// An open depot gives its item to the unit tapped on a highlighted hex;
							// any tap closes it.
							Vector2 unitHex = HexMap.Instance.GetHexagonOfUnit(hit2.collider.GetComponent<WarUnit>());
							if (HexMap.Instance.IsHighlightedSupplyHex((int)unitHex.x, (int)unitHex.y)) {
								selectedDepot.Deploy(hit2.collider.GetComponent<WarUnit>());
							}
							selectedDepot.DeClick();
							selectedDepot = null;
						}

						else if (hit2.collider.GetComponent<WarUnit>().showsSupplyInfo) {						
							// Heals by the smaller of the missing size and the selected unit's
							// medic power, then charges for it. With maxUnitSize 10, unitSize 6
							// and healing power 3, sizeToAdd is 3. At a supplyCostPerUnit of 2.5
							// that costs ceil(7.5) = 8, and cash is clamped at 0.
							WarUnit choice = hit2.collider.GetComponent<WarUnit>();
							float sizeToAdd = Mathf.Min(choice.maxUnitSize - choice.unitSize, selectedUnit.healingPowerAsMedic);
							Vector2 unitHex = HexMap.Instance.GetHexagonOfUnit(hit2.collider.GetComponent<WarUnit>());
							
							HumanPlayer.Instance.cash -= Mathf.CeilToInt(choice.supplyCostPerUnit * sizeToAdd);
							if (HumanPlayer.Instance.cash < 0)
								HumanPlayer.Instance.cash = 0;
							choice.unitSize += sizeToAdd;
							choice.unitSizeAux = choice.unitSize;
							
							// A supplied unit spends its turn. Movement is set negative, it is
							// marked as done attacking, its two abilities are disabled and its
							// selection icons switch to the "_b" sprites.
							choice.movementLeft = -3;							
							choice.selectionIcon1.GetComponent<tk2dSprite>().spriteId = choice.selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
							choice.selectionIcon2.GetComponent<tk2dSprite>().spriteId = choice.selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
							choice.isDoneAttackingThisTurn = true;
							choice.interfaceUnit.SetAbility(1, false);
							choice.interfaceUnit.SetAbility(2, false);

							if (choice.transform.FindChild("SmokeHurt") != null) {
								Destroy(choice.transform.FindChild("SmokeHurt").gameObject);
							}
							
							ScrollTextManager.Instance.ShowText(choice.transform.position, "Supplies added!");							
							
							Instantiate(Resources.Load("Effects/Parachute_diamond"), choice.transform.position, Quaternion.identity);							
							SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
							
							// Clears the supply highlights and redraws them only when cash
							// remains, so no target is offered once funds reach 0.
							HumanPlayer.Instance.HighLightSupplyHexes_NORMANDY(false);
							if (HumanPlayer.Instance.cash > 0) {
								HumanPlayer.Instance.HighLightSupplyHexes_NORMANDY(true);
							}

						} 
						else if (hit2.collider.GetComponent<WarUnit>().showsSupplyInfo2) {
							WarUnit choice = hit2.collider.GetComponent<WarUnit>();
							Vector2 unitHex = HexMap.Instance.GetHexagonOfUnit(hit2.collider.GetComponent<WarUnit>());
							
							// Each resource below its maximum costs 30, so a unit short on both
							// ammo and fuel costs 60 and a full unit costs 0. Both are then
							// refilled to their maximum.
							HumanPlayer.Instance.cash -= Mathf.CeilToInt((choice.ammo < choice.maxAmmo? 30: 0) + (choice.fuel < choice.maxFuel?30:0));
							if (HumanPlayer.Instance.cash < 0) {
								HumanPlayer.Instance.cash = 0;								
							}
							choice.fuel = choice.maxFuel;
							choice.ammo = choice.maxAmmo;
							
							choice.movementLeft = -3;
							choice.selectionIcon1.GetComponent<tk2dSprite>().spriteId = choice.selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
							choice.selectionIcon2.GetComponent<tk2dSprite>().spriteId = choice.selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
							choice.isDoneAttackingThisTurn = true;
							choice.interfaceUnit.SetAbility(1, false);
							choice.interfaceUnit.SetAbility(2, false);
							
							if (choice.transform.FindChild("SmokeHurt") != null) {
								Destroy(choice.transform.FindChild("SmokeHurt").gameObject);
							}
							
							ScrollTextManager.Instance.ShowText(choice.transform.position, "Supplies added!");							
							
							Instantiate(Resources.Load("Effects/Parachute_diamond"), choice.transform.position, Quaternion.identity);							
							SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
							
							HumanPlayer.Instance.HighLightSupplyHexes(false, 0);
							if (HumanPlayer.Instance.cash > 0) {
								HumanPlayer.Instance.HighLightSupplyHexes(true, 0);
							}

						} 
					  
					  else if (selectedUnit) {
					
					    // While the selection or its target is busy, a tap on a same-nation unit
					    // is queued rather than selected.
					    if (!selectedUnit.IsIdle || (selectedUnit.Target && !selectedUnit.Target.IsIdle)) {
						
						
						  if (selectedUnit.nationType == hit2.collider.GetComponent<WarUnit>().nationType) {
						    HexMap.Instance.SelectUnitQueue (hit2.collider.GetComponent<WarUnit>());
						  }
					  	} 
						else if (selectedUnit.nationType != hit2.collider.GetComponent<WarUnit>().nationType
						 			&& HexMap.Instance.hexagons[hit2.collider.GetComponent<WarUnit>().row, hit2.collider.GetComponent<WarUnit>().column].isHighLighted) {							
							// An enemy on a highlighted hex is a valid target, so the map resolves
							// the action between the two units. An enemy elsewhere is ignored.
							theMap.Action (selectedUnit, hit2.collider.GetComponent<WarUnit>());							
					   } 
						else if(selectedUnit.nationType != hit2.collider.GetComponent<WarUnit>().nationType) {
						}
						else {
							// For a same-nation unit, the old unit is deselected and the supply
							// bar untoggled before the new unit is selected.
							selectedUnit.SelectUnit(false);
							SupplyDepotBar.Instance.Toggle("Untoggle");

							selectedUnit = hit2.collider.GetComponent<WarUnit>();

							selectedUnit.SelectUnit(true);
						
						}
					  } else{
							// With nothing selected, a unit on a highlighted supply hex receives a
							// deployment. Otherwise a unit of the player's own nation becomes the
							// selection.
							Vector2 unitHex = HexMap.Instance.GetHexagonOfUnit(hit2.collider.GetComponent<WarUnit>());
							if (HexMap.Instance.IsHighlightedSupplyHex((int)unitHex.x, (int)unitHex.y)) {
								SupplyDepotBar.Instance.Deploy((int)unitHex.x, (int)unitHex.y);
							} else if (HumanPlayer.Instance.nation == hit2.collider.GetComponent<WarUnit>().nationType){
								SupplyDepotBar.Instance.Toggle("Untoggle");

								selectedUnit = hit2.collider.GetComponent<WarUnit>();
								selectedUnit.SelectUnit(true);

							}
					    }
					} else if (selectedStation) {
						// A hit whose collider name has 'x' as its third character deploys from
						// the station onto that hex. A false result from Deploy closes the
						// station.
						if(hit2.collider.name[2] == 'x') {
						int hexIndex;
						int.TryParse(hit2.collider.name.Remove(0, 7), out hexIndex);				
						// Deploy unit
						Vector2 rowCol = theMap.NumberOnMatrix(hexIndex);
						if (selectedStation.Deploy((int) rowCol.x, (int) rowCol.y)==false) {
							// The station wasn't empty
							selectedStation.DeClick();
							selectedStation = null;
						}
						}
						else if(hit2.collider.name[0] != 'I' || hit2.collider.name[2] != 'e') {
							// The unit selected is not in the station
							selectedStation.DeClick();
							selectedStation = null;
						}
					} else if (selectedDepot) {
						// A tap on anything other than a unit closes an open depot.
						int hexIndex;
						int.TryParse(hit2.collider.name.Remove(0, 7), out hexIndex);				
						Vector2 rowCol = theMap.NumberOnMatrix(hexIndex);
						selectedDepot.DeClick();
						selectedDepot = null;
					} else {					
						// SELECT YOUR UNITS
						if (selectedUnit && hit2.collider.name[0] == 'H') {		  
							if(hit2.collider.GetComponent<tk2dSprite>().spriteId == 0) {
								int hexIndex;
								int.TryParse(hit2.collider.name.Remove(0, 7), out hexIndex);				
								pressedHex = theMap.NumberOnMatrix(hexIndex);
							} else {
								deselectUnit = true;
							}
						} 
						
						
						// With nothing selected, a tap on a hex with sprite 4 deploys from the
						// supply bar. Otherwise a station is checked before a depot.
						if (selectedUnit == null) {    
							if (hit2.collider.name[0] == 'H') {
								Debug.Log("yep...");
								if (hit2.collider.GetComponent<tk2dSprite>().spriteId == 4) {
									int hexIndex;
									int.TryParse(hit2.collider.name.Remove(0, 7), out hexIndex);				
									
									Vector2 rowCol = theMap.NumberOnMatrix(hexIndex);
									
									SupplyDepotBar.Instance.Deploy((int) rowCol.x, (int) rowCol.y);
									
								}
								// A tap on the hex of a station or depot the player holds selects it
								// and opens its purchase buttons.
								else if (hit2.collider.GetComponent<Hexagon1>() != null && hit2.collider.GetComponent<Hexagon1>().station != null && hit2.collider.GetComponent<Hexagon1>().station.occupyingNation == HumanPlayer.Instance.nation) {
									selectedStation = hit2.collider.GetComponent<Hexagon1>().station;
									selectedStation.OnClick();
								}
								else if (hit2.collider.GetComponent<Hexagon1>() != null && hit2.collider.GetComponent<Hexagon1>().depot != null && hit2.collider.GetComponent<Hexagon1>().depot.occupyingNation == HumanPlayer.Instance.nation) {
									selectedDepot = hit2.collider.GetComponent<Hexagon1>().depot;
									selectedDepot.OnClick();
								}
								// Ends the frame's press handling after any hex tap while nothing
								// is selected.
								return;
							}
						}
					}
					
				}				
			}			
		}	
	}

	public bool IsSelected {
		get {
			return selectedUnit != null;
		}
		
	}
	
	public bool IsInputEnabled {
		get {
			return isInputEnabled;
		}
	}
}
