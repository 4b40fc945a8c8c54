/*
 * Keeps the scene's unit list and places units on the hex map, and is reached through a static
 * Instance. In play mode, Awake either rebuilds all units from GameSateData when the LoadedLevel
 * preference is 1, or applies each listed entry's grid cell, team and behaviour to the units
 * already in the scene. A rebuild loads prefabs from Resources and marks objective targets by unit
 * name and scene. In edit mode, Update moves listed units onto their hexagons once for each time
 * arrangeUnits is set. A cell (x, y) maps to the object named Hexagon followed by x*columns + y.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Awake and Update also run in the editor, which is why both check Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class UnitManager : MonoBehaviour {
	
	public int rows;
	public int columns;

	public bool arrangeUnits = false;

	/// <summary>
	/// One entry for a placed unit: position holds the cell as (row, column), plus the unit's side
	/// and starting behaviour.
	/// </summary>
	[System.Serializable]
	public class Unit {
		
		public enum Behaviour {Default, HoldGround};
		
		public WarUnit unit;
		public Vector2 position;
		public WarUnit.Nation team;
		public Behaviour behaviour;
	}
	
	public Unit[] units;
	
	static UnitManager instance;


	
	/// <summary>
	/// Returns the registered manager, or creates a GameObject named HexMap with a new UnitManager
	/// whose fields have their default values.
	/// </summary>
	public static UnitManager Instance {
		get {
			if(instance == null) {
				instance = new GameObject("HexMap").AddComponent<UnitManager>();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Clears the static reference only when it points to this object, so destroying a second
	/// manager leaves the registered one in place.
	/// </summary>
	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}
	
	void Awake () {
		if (!Application.isPlaying) {
			return;
		}
		instance = this;
		List<WarUnit> newUnits = new List<WarUnit> ();
		// When the preference is 1, cash is restored and the scene's units are replaced by units
		// rebuilt from saved data.
		if (PlayerPrefs.GetInt ("LoadedLevel") == 1) {
			HumanPlayer.Instance.cash = GameSateData.Instance.myData.mapInfo.money;
			// Destroy takes effect at the end of the frame, so the old units still exist for the
			// rest of Awake.
			for (int i=0; i<units.Length; ++i) {
				if(units[i].unit == null){continue;}
				Destroy (units [i].unit.gameObject);
			}
			Transform unitsParent = GameObject.Find ("Units").transform;
			for (int i=0; i < GameSateData.Instance.myData.unitsInfo.germanUnits.Length; ++i) {
				// The hex index is x*columns + y, so x 2 and y 3 with 10 columns give Hexagon23;
				// the unit goes 0.01 left of it, with z lowered by 1.
				Vector3 pos = GameObject.Find("Hexagon" + (GameSateData.Instance.myData.unitsInfo.germanUnits[i].x*columns + GameSateData.Instance.myData.unitsInfo.germanUnits[i].y)).transform.position + new Vector3(-0.01f, 0.0f, -1.0f);
				Debug.Log ("Instantiating: Units/Allies/" + GameSateData.Instance.myData.unitsInfo.germanUnits [i].name);
				WarUnit unit = ((GameObject)Instantiate (Resources.Load ("Units/Allies/" + GameSateData.Instance.myData.unitsInfo.germanUnits [i].name), pos, Quaternion.identity)).GetComponent<WarUnit> ();
				unit.unitSize = GameSateData.Instance.myData.unitsInfo.germanUnits [i].unitSize;
				unit.unitSizeAux = GameSateData.Instance.myData.unitsInfo.germanUnits [i].unitSize;
				unit.row = GameSateData.Instance.myData.unitsInfo.germanUnits [i].x;
				unit.column = GameSateData.Instance.myData.unitsInfo.germanUnits [i].y;
				unit.ammo = GameSateData.Instance.myData.unitsInfo.germanUnits [i].ammo;
				unit.fuel = GameSateData.Instance.myData.unitsInfo.germanUnits [i].fuel;
				unit.isDoneAttackingThisTurn = GameSateData.Instance.myData.unitsInfo.germanUnits [i].isDoneAttackingThisTurn;
				unit.movementLeft = GameSateData.Instance.myData.unitsInfo.germanUnits [i].movementLeft;
				unit.nationType = WarUnit.Nation.German;
				// Drops the last 7 characters, the length of the (Clone) suffix that Instantiate
				// appends, so the name checks below match prefab names.
				unit.name = unit.name.Remove (unit.name.Length - 7);
				unit.transform.parent = unitsParent;					
				newUnits.Add (unit);
			}
			for (int i=0; i < GameSateData.Instance.myData.unitsInfo.russianUnits.Length; ++i) {
				Vector3 pos = GameObject.Find ("Hexagon" + (GameSateData.Instance.myData.unitsInfo.russianUnits [i].x * columns + GameSateData.Instance.myData.unitsInfo.russianUnits [i].y)).transform.position + new Vector3 (-0.01f, 0.0f, -1.0f);
				// Unlike the German loop, a failure here is caught and logged, and the loop moves
				// on to the next unit.
				try{
					WarUnit unit = ((GameObject)Instantiate (Resources.Load ("Units/Axis/" + GameSateData.Instance.myData.unitsInfo.russianUnits [i].name), pos, Quaternion.identity)).GetComponent<WarUnit> ();
					unit.unitSize = GameSateData.Instance.myData.unitsInfo.russianUnits [i].unitSize;
					unit.unitSizeAux = GameSateData.Instance.myData.unitsInfo.russianUnits [i].unitSize;
					unit.row = GameSateData.Instance.myData.unitsInfo.russianUnits [i].x;
					unit.column = GameSateData.Instance.myData.unitsInfo.russianUnits [i].y;
					unit.ammo = GameSateData.Instance.myData.unitsInfo.russianUnits [i].ammo;
					unit.fuel = GameSateData.Instance.myData.unitsInfo.russianUnits [i].fuel;
					unit.isDoneAttackingThisTurn = GameSateData.Instance.myData.unitsInfo.russianUnits [i].isDoneAttackingThisTurn;
					unit.movementLeft = GameSateData.Instance.myData.unitsInfo.russianUnits [i].movementLeft;
					unit.nationType = WarUnit.Nation.Russian;
					unit.name = unit.name.Remove (unit.name.Length - 7);
					unit.transform.parent = unitsParent.FindChild ("Soviet");
					newUnits.Add (unit);
					// Targets are picked by name: the Officer_Car and Truck1 to Truck4 checks
					// apply in every scene, and the later checks only in the named scene.
					if (unit.name == "Officer_Car") {
						ObjectivesManager.Instance.SetThisUnitAsMainTarget (unit);
					}
					if (unit.name == "Truck1") {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 0);
					}
					if (unit.name == "Truck2") {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 1);
					}
					if (unit.name == "Truck3") {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 2);
					}
					if (unit.name == "Truck4") {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 3);
					}
					if (Application.loadedLevelName == "mission_04_Kursk") {
						if (unit.name == "Sk30") {
							ObjectivesManager.Instance.SetThisUnitAsMainTarget (unit);
						}
						if (unit.name == "arm_train") {
							ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 0);
						}
					}
					if (Application.loadedLevelName == "mission_07_Smolensk_city") {
						if (unit.name == "Fortified1") {
							ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 0);
						}
						if (unit.name == "Fortified3") {
							ObjectivesManager.Instance.SetThisAsSecondaryTarget (unit, 1);
						}
					}
					if (Application.loadedLevelName == "mission_08_Tallinn") {
						if (unit.name == "Ship1" || unit.name == "Ship2" || unit.name == "Ship3" || unit.name == "Ship4" || unit.name == "Ship5" || unit.name == "Ship6") {
							ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd (unit);
						}
						if (unit.name == "Bossfors_AA" || unit.name == "Sk30") {
							ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd (unit);
						}
					}
					if (Application.loadedLevelName == "mission_09_Leningrad" && unit.name == "Costal1") {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_11_Tula" && unit.name == "KV VI 1") {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_14_Sevastopol" && unit.name == "Costal2Barrels") {
						ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_16_Krasnodar" && unit.name == "Costal1") {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_17_Stalingrad" && unit.name == "Fortified3") {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_18_Op_Mars" && unit.name == "B4") {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_22_mius") {
						if (unit.name == "Bridge") {
							ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd (unit);
						}
						if (unit.name == "B4_1") {
							ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd (unit);
						}
					}
					if (Application.loadedLevelName == "mission_27_Korsun" && unit.name == "Pillbox2") {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd (unit);
					}

					if (Application.loadedLevelName == "mission_28_Bobruysk" && unit.name == "Js2") {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd (unit);
					}
				}
				catch{
					Debug.Log("Couldn't instantiate unit: " + GameSateData.Instance.myData.unitsInfo.russianUnits [i].name);
				}
			}
			// The list is rebuilt from the spawned units with team copied from nationType;
			// position and behaviour keep their defaults.
			units = new Unit[newUnits.Count];
			for (int i=0; i<newUnits.Count; ++i) {
				units [i] = new Unit ();
				units [i].unit = newUnits [i];
				units [i].team = newUnits [i].nationType;
			}
			arrangeUnits = false;
		} else {
			// Without saved data the scene units stay, taking row from position.x and column from
			// position.y, truncated to int.
			for(int i=0; i<units.Length; ++i) {
				if(units[i].unit == null){continue;}
				units[i].unit.row = (int)units[i].position.x;
				units[i].unit.column = (int)units[i].position.y;
				units[i].unit.nationType = units[i].team;
				// HoldGround acts only for German entries: it triggers the unit's first ability,
				// and if the AI plays that nation, isDoneAttackingThisTurn is set back to false
				// afterwards.
				if(units[i].behaviour == UnitManager.Unit.Behaviour.HoldGround && units[i].team == WarUnit.Nation.German){
					units[i].unit.TriggerAbility1();
					if(units[i].unit.nationType == AIPlayer.Instance.nation){
						units[i].unit.isDoneAttackingThisTurn=false;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Runs only in the editor after arrangeUnits is set, and clears the flag at the end, so
		// each setting moves the units once.
		if (!arrangeUnits || Application.isPlaying){return;}
		Debug.Log ("UPDATE");
		for(int i=0; i<units.Length; ++i) {
			// Only units whose z is at least 1 away from 0 are moved onto their hexagon.
			if (units[i].unit == null || Mathf.Abs(units[i].unit.transform.position.z) < 1.0f){continue;}
			Vector3 pos = GameObject.Find("Hexagon" + (units[i].position.x*columns + units[i].position.y)).transform.position + new Vector3(-0.01f, 0.0f, -1.0f);
			units[i].unit.transform.position=pos;
		}
		arrangeUnits = false;
	}
}
