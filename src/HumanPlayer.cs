/*
 * Makes the human side a Player singleton. Instance builds a "PlayerHuman" object when none
 * exists, and Awake, OnDestroy and OnApplicationQuit keep the static field in step with the live
 * component. On a fresh level, Start scales the starting cash by difficulty; on a loaded game it
 * re-adds the saved conquered cities and keeps the saved cash. Bought supplies are kept in a list,
 * and HighLightSupplyHexes takes an index into it to decide where to show placement targets. While
 * this player is active, OnGUI draws a button that moves the selection to the next unit that can
 * still act.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class HumanPlayer : Player
{
    #region Singleton
    public static HumanPlayer Instance
    {
        get
        {
            // AddComponent runs Awake at once, which also stores the new component in instance.
            if (instance == null)
            {
                instance = new GameObject("PlayerHuman").AddComponent<HumanPlayer>();
            }
            return instance;
        }
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }

    static HumanPlayer instance;
    #endregion Singleton

    public Texture cashBkgTexture;

    public GUISkin guiSkin;

    List<Player.Supplies> supplies;

    List<Player.Supplies> queuedSupplies;

    public bool isSupplyAnimationPlaying;

    void Awake()
    {
        // A later Awake replaces any earlier instance with this one.
        instance = this;

        queuedSupplies = new List<Supplies>();
        supplies = new List<Supplies>();

        // Only reads SoundManager.Instance; the returned ID is discarded.
        SoundManager.Instance.GetInstanceID();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        base.Start();

        // A missing LoadedLevel key reads as 0, so a game not started from a save takes this
        // branch.
        if (PlayerPrefs.GetInt("LoadedLevel") == 0)
        {
            if (PlayerPrefs.GetInt("Difficulty") == 1)
            {
                // The 55% bonus is rounded up, then down to a multiple of 10. For cash 1234,
                // CeilToInt(678.7) = 679, and 679 % 10 = 9 is taken off, so cash becomes 1234 +
                // 670 = 1904.
                cash = cash + (Mathf.CeilToInt(cash * 0.55f)) - (Mathf.CeilToInt(cash * 0.55f)) % 10;
            }

            if (PlayerPrefs.GetInt("Difficulty") == 3)
            {
                // The 25% cut is rounded the same way: for cash 1234, CeilToInt(308.5) = 309
                // rounds to 300, leaving 934. Any other difficulty keeps cash unchanged.
                cash = cash - ((Mathf.CeilToInt(cash * 0.25f)) - (Mathf.CeilToInt(cash * 0.25f)) % 10);
            }
        }
        else
        {
            // The saved cash already holds what the cities paid when they were taken.
            float savedCash = cash;
            for (int i = 0; i < GameSateData.Instance.myData.mapInfo.citiesConqueredByPlayer.Length; i++)
            {
                // Each saved name must match a scene object with a City component, or this line
                // throws.
                City c = GameObject.Find(GameSateData.Instance.myData.mapInfo.citiesConqueredByPlayer[i]).GetComponent<City>();
                AddCity(c);
            }
            cash = savedCash;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void AddSupply(string suppName, SupplyType suppType, float suppCost)
    {
        // Supplies are appended in purchase order, and that position is the index
        // HighLightSupplyHexes receives; an index past the end throws there.
        supplies.Add(new Supplies(suppName, suppType, suppCost));
    }

    public void HighLightSupplyHexes_NORMANDY(bool select)
    {
        HexMap.Instance.HighLightSupplyHexes_NORMANDY(select);
    }

    public void HighLightSupplyHexes(bool select, int supply)
    {
        Debug.Log("Type: " + supplies[supply].supplyType);

        // These types pass the index to HexMap to highlight this player's own hexes.
        if (supplies[supply].supplyType == SupplyType.BridgeDemolitionSet
            || supplies[supply].supplyType == SupplyType.Gas
            || supplies[supply].supplyType == SupplyType.SupplyUnit) //We highlight our occupied hexes!
        {
            HexMap.Instance.HighLightSupplyHexes(select, supply);
        }
        else if (supplies[supply].supplyType == SupplyType.Unit)
        {
            // The fighter and the paratrooper are matched by name before the generic placement
            // below, and they return so no station or city is highlighted for them.
            if (supplies[supply].name == "Air_Bf109f")
            {
                AIPlayer.Instance.ShowUnitsAttackableByFighter(select);
                AIPlayer.Instance.ShowAntiAerialCoverage(select);
                return;
            }

            if (supplies[supply].name == "Inf_Paratrooper")
            {
                HexMap.Instance.HighLightParatroopSupply(select);
                AIPlayer.Instance.ShowAntiAerialCoverage(select);
                return;
            }

            // Every controlled station is toggled, while a city is skipped when it is null,
            // flagged cannotSpawn, or held by another nation.
            foreach (RailStation rs in stationsUnderControl)
            {
                if (select)
                {
                    rs.Clicked(supply);
                }
                else
                {
                    rs.DeClick();
                }
            }
            foreach (City c in citiesUnderControl)
            {
                if (c != null && !c.cannotSpawn && c.occupyingNation == nation) //Nation cap. can't spawn units 
                {
                    if (select)
                    {
                        c.Clicked(supply);
                    }
                    else
                    {
                        c.DeClick();
                    }
                }
            }
        }
    }
    public override void IsNowActive()
    {
        isActive = true;

        CameraScript.Instance.ShowPlayerTurn(0);

        if (HexMap.Instance.lastSelectedUnit)
        {
        }
    }

    public void UnitDied(WarUnit wu)
    {
        // Removing the unit keeps the OnGUI selection cycle from picking it.
        unitsUnderControl.Remove(wu);
    }

    WarUnit unitToSelect;

    void SelectUnit()
    {
        // Runs through Invoke 0.15 s after the button click and uses whatever unitToSelect holds
        // at that moment.
        InputManager.Instance.selectedUnit = unitToSelect;
        InputManager.Instance.deselectUnit = false;

        unitToSelect.SelectUnit(true);
    }

    private void OnGUI()
    {


        // The button appears only for the active player, while objectives are loaded and not done
        // and the supply bar is closed.
        if (!Active)
        {
            return;
        }

        if (ObjectivesManager.Instance.done)
        {
            return;
        }

        if (!ObjectivesManager.Instance.loaded)
        {
            return;
        }

        if (SupplyDepotBar.Instance.isEnabled)
        {
            return;
        }

        GUI.skin = guiSkin;

        int buttonScale = 1;

        buttonScale = 2;

        // An unlabeled 138 by 72 button at the left edge, halfway down the screen.
        if (GUI.Button(new Rect(0, Screen.height / 2, (69) * buttonScale, (36) * buttonScale), string.Empty))
        {
            // First search: starting after the selected unit, pick the next unit that has not
            // attacked and still has movement. Units before the selected one are left to the
            // second search.
            for (int i = 0; i < unitsUnderControl.Count; i++)
            {
                if (unitsUnderControl[i].IsSelected)
                {
                    for (int j = i + 1; j < unitsUnderControl.Count; j++)
                    {
                        if (!unitsUnderControl[j].AttackedThisTurn() && unitsUnderControl[j].movementLeft > 0 && unitsUnderControl[j].gameObject != null)
                        {
                            unitsUnderControl[i].SelectUnit(false);
                            // unitToSelect carries the target into the delayed SelectUnit, so a second click
                            // within 0.15 s overwrites it.
                            unitToSelect = unitsUnderControl[j];
                            Invoke("SelectUnit", 0.15f);

                            CameraScript.Instance.FocusOn(unitsUnderControl[j].transform.position);

                            Debug.Log("Selecting1 " + unitsUnderControl[j]);

                            return;
                        }
                    }
                }
            }

            //New selection
            for (int i = 0; i < unitsUnderControl.Count; i++)
            {
                // Reached when nothing is selected or no able unit follows it, this search
                // restarts from index 0, so the selection wraps around; if no unit can act, the
                // click does nothing.
                if (!unitsUnderControl[i].AttackedThisTurn() && unitsUnderControl[i].movementLeft > 0 && unitsUnderControl[i].gameObject != null)
                {
                    unitToSelect = unitsUnderControl[i];
                    Invoke("SelectUnit", 0.15f);

                    CameraScript.Instance.FocusOn(unitsUnderControl[i].transform.position);

                    Debug.Log("Selecting2 " + i);

                    return;
                }
            }
        }
    }
}
