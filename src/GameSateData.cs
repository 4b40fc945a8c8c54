/*
 * Captures the running battle into a ManagerData snapshot, writes it as XML to SaveData.xml under
 * Application.persistentDataPath, and reads that file back to reload the saved level. SaveData
 * calls ManageData to copy cash, objective flags, mine and city hexagon names and each saved unit
 * of the human and AI players into myData, then serializes it through GameStateXML. LoadData
 * deserializes the file into myData, sets the LoadedLevel PlayerPrefs flag and loads the saved
 * level. The object survives that scene change, so myData stays readable after the load.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSateData : MonoBehaviour
{
	private static GameSateData instance;
	
	/// <summary>
	/// Lazily creates a GameObject named SaveLoad carrying this component when no instance exists,
	/// so callers never get null.
	/// </summary>
	public static GameSateData Instance
	{
	    get
	    {		
	    	if (instance == null)
		    {
		    	instance = new GameObject("SaveLoad").AddComponent<GameSateData>();
			}
			return instance;
	    }
	}
	
	private void OnDestroy()
	{
		if (instance == this)
		    instance = null;
	}
	
	/// <summary>
	/// Only the first instance registers itself, but every Awake replaces myData with an empty
	/// snapshot. DontDestroyOnLoad keeps the object alive across the level load that LoadData
	/// starts.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		    instance = this;
		
		myData = new ManagerData();
		DontDestroyOnLoad(gameObject);
	}
	
	public ManagerData myData;
	private string _data;
	/// <summary>
	/// Stays empty, so the file name handed to GameStateXML is just SaveData.xml, resolved under
	/// the persistent data path.
	/// </summary>
	private string pathSaveGame= string.Empty;
	
	public string Data
	{
		get {
			return _data;
		}
		set {
			_data = value;
		}
	}
	
	public void SaveData()
	{
		ManageData();
		_data = GameStateXML.SerializeObject(myData, "ManagerData");					
		GameStateXML.CreateXML( pathSaveGame + "SaveData.xml", _data );		
	}
	
	public void ManageData()
	{
		// Without a hex map nothing is copied, and SaveData then writes whatever myData already
		// holds.
		if ( HexMap.Instance == null )
			return;
		
		myData.mapInfo.levelName = Application.loadedLevelName;
		myData.mapInfo.money = HumanPlayer.Instance.cash;
		
		// Needs at least three objectives; indices 0 to 2 map to Obj0 to Obj2.
		myData.mapInfo.Obj0 = ObjectivesManager.Instance.objectives[0].IsDone;
		myData.mapInfo.Obj1 = ObjectivesManager.Instance.objectives[1].IsDone;
		myData.mapInfo.Obj2 = ObjectivesManager.Instance.objectives[2].IsDone;
		
		WarUnit[] unitsToSaveG = HumanPlayer.Instance.GetUnitsToSave();
		WarUnit[] unitsToSaveR = AIPlayer.Instance.GetUnitsToSave();
		
		Hexagon1[,] hexagons = HexMap.Instance.GetAllHexagons();		
		List<string> markedHexagons = new List<string>();
		int currMaxX = hexagons.GetLength(0);
		int currMaxY = hexagons.GetLength(1);
		
		for (int i = 0; i < currMaxX; i++)
		{
			for (int j = 0; j < currMaxY; j++)
			{
				// Hexagons are recorded by GameObject name, scanning every cell of the grid.
				if (hexagons[i, j].isFormerHexWithHiddenLandMine)
				{
					markedHexagons.Add(hexagons[i,j].name);
				}
			}
		}		
		
		myData.mapInfo.hexagonsThatHaveTheirMinesRemoved = markedHexagons.ToArray();
		
		// Hexagons that show their mines
		markedHexagons.Clear();
		for (int i = 0; i < currMaxX; i++)
		{
			for (int j = 0; j < currMaxY; j++)
			{
				if (hexagons[i, j].isShowingItsHiddenLandmine)
				{
					markedHexagons.Add(hexagons[i,j].name);
				}
			}
		}		
		
		myData.mapInfo.hexagonsThatShowTheirHiddenMines = markedHexagons.ToArray();		

		// Cities
		markedHexagons.Clear();
		// citiesUnderControl holds every city in the scene, so only cities whose occupying nation
		// matches the human player's nation are saved.
		for (int i = 0; i < HumanPlayer.Instance.citiesUnderControl.Length; i++)
		{
			if (HumanPlayer.Instance.citiesUnderControl[i].occupyingNation == HumanPlayer.Instance.nation)
			{
				markedHexagons.Add(HumanPlayer.Instance.citiesUnderControl[i].name);				
			}
		}
		
		myData.mapInfo.citiesConqueredByPlayer = markedHexagons.ToArray();
				
		// Human player units go into germanUnits and AI player units into russianUnits; each array
		// is rebuilt to the exact count of this save.
		myData.unitsInfo.germanUnits = new ManagerData.Units[unitsToSaveG.Length];
		myData.unitsInfo.russianUnits = new ManagerData.Units[unitsToSaveR.Length];
		
		for (int i = 0; i < unitsToSaveG.Length; i++)
		{				
			myData.unitsInfo.germanUnits[i] = new ManagerData.Units();
			myData.unitsInfo.germanUnits[i].name = unitsToSaveG[i].name;
			myData.unitsInfo.germanUnits[i].unitSize = unitsToSaveG[i].unitSize;
			myData.unitsInfo.germanUnits[i].x = unitsToSaveG[i].row;
			myData.unitsInfo.germanUnits[i].y = unitsToSaveG[i].column;
			myData.unitsInfo.germanUnits[i].ammo = unitsToSaveG[i].ammo;
			myData.unitsInfo.germanUnits[i].movementLeft = unitsToSaveG[i].movementLeft;	
			myData.unitsInfo.germanUnits[i].isDoneAttackingThisTurn = unitsToSaveG[i].isDoneAttackingThisTurn;	
			
			// Only tanks and artillery store fuel; other units keep the default 0 of the new Units
			// object.
			if (unitsToSaveG[i].unitType == WarUnit.UnitType.Tank || unitsToSaveG[i].unitType == WarUnit.UnitType.Artilery)
				myData.unitsInfo.germanUnits[i].fuel = unitsToSaveG[i].fuel;
		}
		
		for (int i = 0; i < unitsToSaveR.Length; i++)
		{
			myData.unitsInfo.russianUnits[i] = new ManagerData.Units();
			myData.unitsInfo.russianUnits[i].name = unitsToSaveR[i].name;	
			myData.unitsInfo.russianUnits[i].unitSize = unitsToSaveR[i].unitSize;
			myData.unitsInfo.russianUnits[i].x = unitsToSaveR[i].row;
			myData.unitsInfo.russianUnits[i].y = unitsToSaveR[i].column;
			myData.unitsInfo.russianUnits[i].ammo = unitsToSaveR[i].ammo;
			myData.unitsInfo.russianUnits[i].movementLeft = unitsToSaveR[i].movementLeft;
			myData.unitsInfo.russianUnits[i].isDoneAttackingThisTurn = unitsToSaveR[i].isDoneAttackingThisTurn;
			if (unitsToSaveR[i].unitType == WarUnit.UnitType.Tank || unitsToSaveR[i].unitType == WarUnit.UnitType.Artilery)
				myData.unitsInfo.russianUnits[i].fuel = unitsToSaveR[i].fuel;
		}
	}
	
	public void LoadData()
	{
		// File.OpenText throws when SaveData.xml does not exist, so LoadData needs a save written
		// earlier.
		_data = GameStateXML.LoadXML( pathSaveGame + "SaveData.xml" );		
		// An empty file leaves myData as it was, so the level named in the previous snapshot is
		// loaded instead.
		if ( _data.ToString() != string.Empty )
		{
			myData = (ManagerData) GameStateXML.DeserializeObject(_data, "ManagerData");
		}
		
		// Set before Application.LoadLevel, so the flag is already 1 when the next level's scripts
		// run.
		PlayerPrefs.SetInt("LoadedLevel", 1);
		Application.LoadLevel(myData.mapInfo.levelName);
	}
}
