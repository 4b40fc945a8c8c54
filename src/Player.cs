/*
 * Base for one side in the battle, holding its cash and its lists of units, cities, rail stations
 * and supply depots. Start fills these from the scene: each City, RailStation and SupplyDepot
 * under its parent object, and the UnitManager entries whose team is this nation. It then hands
 * ownership to the units of this nation. The Add methods move a city, depot or station to this
 * nation and credit capture income. The Show methods drive map highlighting for this side's living
 * units, while IsNowActive and AddSupply are virtual and only log here.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	public enum SupplyType
	{
		Ammo,
		Gas,
		SupplyUnit,
		Unit,
		BridgeDemolitionSet
	}
	
	/// <summary>
	/// Holds the name, type and cost of one purchasable supply item.
	/// </summary>
	public class Supplies
	{
		public Supplies(string n, SupplyType t, float c)
		{
			name = n;
			supplyType = t;
			supplyCost = c;
		}
		public string name;				
		public SupplyType supplyType;
		public float supplyCost;		
	}
	
	/// <summary>
	/// Holds every city found under the Cities object, not only owned ones; ownership is each
	/// city's occupyingNation.
	/// </summary>
	public City[] citiesUnderControl;
	public List<SupplyDepot> depotsUnderControl;
	
	public List<WarUnit> unitsUnderControl;
	public List<RailStation> stationsUnderControl;
	
	public float incomePerTurn;
	public float cash;

	public WarUnit.Nation nation;
	protected bool isActive;

	// Use this for initialization
	public void Start () 
	{
		GameObject listOfCities = GameObject.Find("Cities");
		citiesUnderControl = listOfCities.GetComponentsInChildren<City>();	
		
		unitsUnderControl = new List<WarUnit>();
		for (int i = 0; i < UnitManager.Instance.units.Length; i++)
		{
			// Entries with no unit assigned are skipped.
			if (UnitManager.Instance.units[i].team == nation && UnitManager.Instance.units[i].unit != null)
				unitsUnderControl.Add(UnitManager.Instance.units[i].unit);
		}		
		
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType)				
				unitsUnderControl[i].SetOwnership(this);
		}		
		
		RailStation[] stations = GameObject.Find("RailStations").GetComponentsInChildren<RailStation>();	
		stationsUnderControl = new List<RailStation>();
		{
			for (int i = 0; i < stations.Length; i++)
				stationsUnderControl.Add(stations[i]);
		}
		
		SupplyDepot[] depots = GameObject.Find("SupplyDepots").GetComponentsInChildren<SupplyDepot>();	
		depotsUnderControl = new List<SupplyDepot>();
		{
			for (int i = 0; i < depots.Length; i++)
				depotsUnderControl.Add(depots[i]);
		}
		
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType)				
				unitsUnderControl[i].SetOwnership(this);
		}	
	}
	
	/// <summary>
	/// Asks each other non-null unit of this nation that shares the given unit's name to check
	/// promotion with false. The given unit itself is excluded by reference, so only its namesakes
	/// are affected.
	/// </summary>
	public void PromoteAll(WarUnit unit)
	{
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (unitsUnderControl[i] != null)
			{
				if (nation == unitsUnderControl[i].nationType)
				{
					if (unit.name == unitsUnderControl[i].name)
					{
						if (unit != unitsUnderControl[i])
						{
							unitsUnderControl[i].CheckPromotion(false);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns this nation's non-null units as a new array; destroyed units compare equal to null
	/// in Unity and are dropped.
	/// </summary>
	public WarUnit[] GetUnitsToSave()
	{
		List<WarUnit> unitsToSave = new List<WarUnit>();
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (unitsUnderControl[i] != null)
			{
				if (nation == unitsUnderControl[i].nationType)
				{
					unitsToSave.Add(unitsUnderControl[i]);
				}
			}
		}
		return unitsToSave.ToArray();
	}
	
	public void AddCity(City city)
	{
		// The city must be in citiesUnderControl; the search stops at its index.
		int i = 0;		
		for (i = 0; i < citiesUnderControl.Length; i++)
		{
			if (citiesUnderControl[i] == city)
				break;
		}
		
		if (citiesUnderControl[i].occupyingNation != nation)
		{
			ScrollTextManager.Instance.ShowConquerCityEffect(citiesUnderControl[i].owningHex.transform.position);
		
			// Income applies only when the city changes hands. With incomeOnCapture 100,
			// Difficulty 1 gives floor(155) = 155, Difficulty 3 gives 75, and any other value
			// gives 100.
			if (PlayerPrefs.GetInt("Difficulty") == 1)
			{
				cash += Mathf.FloorToInt( citiesUnderControl[i].incomeOnCapture * 1.55f);
			}
			else if (PlayerPrefs.GetInt("Difficulty") == 3)
			{
				cash += Mathf.FloorToInt( citiesUnderControl[i].incomeOnCapture * 0.75f);
			}
			else
			{
				cash += Mathf.FloorToInt( citiesUnderControl[i].incomeOnCapture);
			}
			
			city.Captured();
			UndoSystem.Instance.Reset();
		}
		// The occupying nation is set even when the city was already owned.
		citiesUnderControl[i].occupyingNation = nation;
	}
	
	public void AddDepot(SupplyDepot depot)
	{
		int i = 0;		
		for (i = 0; i < depotsUnderControl.Count; i++)
		{
			if (depotsUnderControl[i] == depot)
				break;
		}
		// Depot income is added unscaled, unlike cities. The depot is marked occupied and notified
		// even when it is already owned.
		if (depotsUnderControl[i].occupyingNation != nation)
		{
			cash += depotsUnderControl[i].incomeOnCapture;			
		}
		depotsUnderControl[i].isOccupied = true;
		depotsUnderControl[i].occupyingNation = nation;
		depotsUnderControl[i].Conquered(this);
	}

	public void AddStation(RailStation station)
	{
		int i = 0;		
		for (i = 0; i < stationsUnderControl.Count; i++)
		{
			if (stationsUnderControl[i] == station)
				break;
		}
		// As with depots, income is unscaled; RailStation.Conquered is empty, so only the flags
		// change.
		if (stationsUnderControl[i].occupyingNation != nation)
		{
			cash += stationsUnderControl[i].incomeOnCapture;			
		}

		stationsUnderControl[i].isOccupied = true;
		stationsUnderControl[i].occupyingNation = nation;
		stationsUnderControl[i].Conquered(this);
	}
	
	public virtual void AddSupply(string suppName, SupplyType suppType, float suppCost)	{	Debug.Log("base add supply");	}
	
	/// <summary>
	/// Toggles rather than sets, so each call flips the active state.
	/// </summary>
	public void ResetTurn()
	{
		isActive = !isActive;			
	}

	/// <summary>
	/// Adds the unit unconditionally but gives ownership only when its nation matches;
	/// RailStation.Deploy uses this for reinforcements.
	/// </summary>
	public void AssignWarUnitOwnership(WarUnit wu)
	{
		unitsUnderControl.Add(wu);
		if (nation == wu.nationType)				
			wu.SetOwnership(this);
	}
	
	public virtual void IsNowActive()
	{
		Debug.Log("base from " + gameObject.name);	
	}
	
	public virtual void ShowAntiAerialCoverage(bool select)
	{	
		// Highlights the coverage of each living anti-aircraft unit of this nation, then toggles
		// the map's movement border with the same flag.
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType && unitsUnderControl[i].isAntiAerial && !unitsUnderControl[i].isDying)
				unitsUnderControl[i].HighlightCoverage(select, -100, -100, -100);
		}
		HexMap.Instance.HighLightMovementBorder(select, 5, true);
    }
	
	public List<WarUnit> GetAAGunsLocations()
	{
		List<WarUnit> allAAGuns = new List<WarUnit>();
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType && unitsUnderControl[i].isAntiAerial && !unitsUnderControl[i].isDying)
				allAAGuns.Add( unitsUnderControl[i] );
		}
		
		return allAAGuns;
    }
		
	public void ShowUnitsAttackableByFighter(bool select)
	{	
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType && !unitsUnderControl[i].isDying)
			{
				// Each living unit's hex gets one of two highlight values depending on select,
				// then the unit shows or hides its bombard marker.
				HexMap.Instance.HighlightHex((select ? 4 : 3), unitsUnderControl[i].row, unitsUnderControl[i].column);				
				unitsUnderControl[i].ShowBombardByPlane(select);
			}
		}		
    }
	
	public void ShowSelectionUnderUnits(bool select)
	{	
		// Stays true unless some living unit's ShowSelectionIcon returns true. With no such unit,
		// including an empty list, the map is told to end the turn.
		bool allDead = true;
		for (int i = 0; i < unitsUnderControl.Count; i++)
		{
			if (nation == unitsUnderControl[i].nationType && !unitsUnderControl[i].isDying)
			{
				if (unitsUnderControl[i].ShowSelectionIcon(select))
					allDead = false;
			}
		}
		
		if (allDead)
			HexMap.Instance.SignalEndTurn(true, false);
    }
	
    public bool Active
    {
		get { return isActive; }
		// Setting true only calls IsNowActive, which in this class just logs and leaves isActive
		// unchanged; setting false clears it directly.
		set 
		{ 
			if (value)
				IsNowActive();
			else
				isActive = false;
		}
	}
}
