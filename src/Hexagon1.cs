/*
 * Holds the game state of one map hex. Awake reads the hex index from the object's name, asks
 * HexMap for its x and y, and stamps them onto any attached city, rail station or supply depot; a
 * city hex also gets a defense bonus of 200. Other code reports approaching units through
 * NotifyUnitNear and subscribes to the three ambush events, which CheckAmbushFire raises by unit
 * type. Other code also calls the mine, fog and tooltip methods. OnDrawGizmos repeats the
 * coordinate lookup so editor markers come from the same name-derived index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hexagon1 : MonoBehaviour
{

    public HexMap.HexType hexType;

    public City city;

    public RailStation station;

    public SupplyDepot depot;

    //For paratrooper purpose only
    public bool isParatroop;

    //if hex was clicked
    public bool isHighLighted;
    public bool isAttackHighlighted;

    public bool isAttackHighlightedForEnemies;

    [HideInInspector]
    public int oldSpriteToChangeBackTo;

    [HideInInspector]
    public tk2dSprite sprite;

    public GameObject barbedWire;

    [HideInInspector]
    public bool isBarbedWire;

    public GameObject hiddenLandMine;

    public bool isBridge;
    public bool isCoast;
    public bool isWater;
    public WarUnit bridgeLink;

    //enemy delegates
    public delegate void RegisterWatch(WarUnit g);
    /// <summary>
    /// Each event receives the unit that entered the hex; CheckAmbushFire raises at most one of
    /// them per call, chosen by the unit's type.
    /// </summary>
    public event RegisterWatch FireOnArtilery;
    public event RegisterWatch FireOnTank;
    public event RegisterWatch FireOnInfantry;

    HexMap theMap;
    Vector2 hexCoords;
    bool isUnderFog;

    /// <summary>
    /// A percentage where 100 means no change: Awake sets 200 on a city hex, the tooltip lists the
    /// part above 100 (200 reads "Bonus defense +100%"), and the gizmo dot is red below 100 and
    /// blue above it.
    /// </summary>
    public int defenseBonus = 100;

    /// <summary>
    /// Running counts changed only through NotifyUnitNear, which adds its argument, so a negative
    /// argument lowers them; nothing here keeps them from going below zero.
    /// </summary>
    public int russiansNearHex;
    public int germansNearHex;

    // Use this for initialization
    void Awake()
    {
        // OnDrawGizmos also creates the style when it is missing, because the editor can draw
        // gizmos without Awake having run.
        guiStyle = new GUIStyle();
        sprite = gameObject.GetComponent<tk2dSprite>();

        // Needs a scene object named exactly "HexMap" with a HexMap component; otherwise this line
        // throws and the coordinates below are never set.
        theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
        int hexIndex;

        // The hex index is parsed from the name after its first seven characters. A non-numeric
        // rest leaves hexIndex at 0, and a name shorter than seven characters throws.
        int.TryParse(name.Remove(0, 7), out hexIndex);

        hexCoords = theMap.NumberOnMatrix(hexIndex); // I take the x & y of the Hex:

        // The station and depot only get coordinates, while the city also gets a reference back to
        // this hex.
        if (station != null)
        {
            station.owningHexX = (int)hexCoords.x;
            station.owningHexY = (int)hexCoords.y;
        }

        if (depot != null)
        {
            depot.owningHexX = (int)hexCoords.x;
            depot.owningHexY = (int)hexCoords.y;
        }

        if (city != null)
        {
            city.owningHex = this;
            city.owningHexX = (int)hexCoords.x;
            city.owningHexY = (int)hexCoords.y;
            defenseBonus = 200;
        }

        //Enable barbedwire if necessary
        if (barbedWire != null)
        {
            // The flag depends only on whether a barbed wire object was assigned, so assigning one
            // in the inspector is what turns it on.
            isBarbedWire = true;
        }

        if (hiddenLandMine != null)
        {
            // The mine starts hidden; ShowHiddenMine or ShowDiffusableMine activate it later.
            hiddenLandMine.SetActive(false);
        }
    }

    List<TooltipHandler.Info> infos;

    GUIStyle guiStyle;

    public void NotifyUnitNear(int coming, WarUnit.Nation nation)
    {
        if (nation == WarUnit.Nation.German)
        {
            // Any nation other than German counts toward russiansNearHex.
            germansNearHex += coming;
        }
        else
        {
            russiansNearHex += coming;
        }
    }

    public void UpdateTooltipInfo()
    {
        // The list is built on the first call only, and later calls return at once, so a hexType
        // or defenseBonus changed afterward never reaches the tooltip. Grasslands and a bonus of
        // exactly 100 add no entry, so a plain hex gets an empty list.
        if (infos == null)
        {
            infos = new List<TooltipHandler.Info>();

            if (hexType != HexMap.HexType.Grasslands)
            {
                infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.SmallInfo, hexType.ToString()));
            }
            if (defenseBonus != 100)
            {
                infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.SmallInfo, "Bonus defense +" + (defenseBonus - 100) + "%"));
            }

            // Requires an ObjectHandler component on the same object, which receives this list.
            gameObject.GetComponent<ObjectHandler>().infos = infos;
        }
    }

    public void ShowHiddenMine()
    {
        // The early return on an already visible mine means the flag is set and the undo system
        // reset only on the first reveal.
        if (hiddenLandMine.activeSelf == true)
        {
            return;
        }

        hiddenLandMine.SetActive(true);
        isShowingItsHiddenLandmine = true;
        UndoSystem.Instance.Reset();
    }

    public void ShowDiffusableMine(bool show)
    {
        // The mine object is activated whatever show is; only its "Diffusable" child follows show.
        hiddenLandMine.SetActive(true);
        if (hiddenLandMine.transform.FindChild("Diffusable") != null)
        {
            hiddenLandMine.transform.FindChild("Diffusable").gameObject.SetActive(show);
            // PlayerPrefs.GetInt returns 0 for a missing key, so the defuse bubble appears the
            // first time a defusable mine is shown, and storing 1 keeps it from appearing again.
            if (show && PlayerPrefs.GetInt("bubbleInfo_Defuse") == 0 && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_Defuse", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_Defuse"), transform.position, "Defuse");
            }
        }
    }

    public void HighlightHex()
    {
    }

    void OnDrawGizmos()
    {
        if (guiStyle == null)
        {
            guiStyle = new GUIStyle();
        }

        guiStyle.normal.textColor = Color.white;

        if (theMap == null)
        {
            theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
        }

        int hexIndex;

        // Repeats the name parsing from Awake, because the editor may draw gizmos before Awake has
        // set hexCoords.
        int.TryParse(name.Remove(0, 7), out hexIndex);

        hexCoords = theMap.NumberOnMatrix(hexIndex); // I take the x & y of the Hex:

        GUI.color = Color.white;

        // PLOTTING CITIES
        if (city != null)
        {
            if (city.occupyingNation == WarUnit.Nation.German)
            {
                Gizmos.DrawIcon(transform.position, "nazi.png", false);
            }
            else
            {
                Gizmos.DrawIcon(transform.position, "urss.png", false);
            }
        }
        // PLOTTING RAILSTATIONS
        if (station != null)
        {
            if (station.occupyingNation == WarUnit.Nation.German)
            {
                Gizmos.DrawIcon(transform.position, "nazi.png", false);
            }
            else
            {
                Gizmos.DrawIcon(transform.position, "urss.png", false);
            }
        }

        // PLOTTING SUPPLY DEPOTS
        if (depot != null)
        {
            if (depot.occupyingNation == WarUnit.Nation.German)
            {
                Gizmos.DrawIcon(transform.position, "nazi.png", false);
            }
            else
            {
                Gizmos.DrawIcon(transform.position, "urss.png", false);
            }
        }

        // In map
        else if (hexType == HexMap.HexType.Grasslands)
        {
            Gizmos.color = Color.green;
        }
        else if (hexType == HexMap.HexType.Blocked)
        {
            Gizmos.color = Color.red;
        }
        if (hexType == HexMap.HexType.Forest)
        {
            Gizmos.color = Color.blue;
        }
        if (hexType == HexMap.HexType.Hills)
        {
            Gizmos.color = Color.gray;
        }
        if (hexType == HexMap.HexType.Minefields)
        {
            Gizmos.color = Color.yellow;
        }
        if (hexType == HexMap.HexType.Hedgehogs)
        {
            Gizmos.color = Color.cyan;
        }

        Gizmos.DrawSphere(transform.position + new Vector3(0, 0, 0), 0.03f);

        // A second, smaller dot 0.05 above the terrain sphere marks the defense modifier; a bonus
        // of exactly 100 draws none.
        if (defenseBonus < 100)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position + new Vector3(0, 0.05f, 0), 0.01f);
        }
        else if (defenseBonus > 100)
        {   //Bonus
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(transform.position + new Vector3(0, 0.05f, 0), 0.01f);
        }
    }

    public bool IsUnderFog()
    {
        // The ray starts 4 units along world -z from the hex and points along the hex's local back
        // direction. For an unrotated hex, any collider between 4 and 5.2 units on that side
        // counts as fog. The result is also stored in isUnderFog.
        Ray camRay = new Ray(transform.position + new Vector3(0, 0, -4), transform.TransformDirection(Vector3.back));

        isUnderFog = Physics.Raycast(camRay, 1.2f);

        return isUnderFog;
    }

    public bool isFormerHexWithHiddenLandMine;

    public bool isShowingItsHiddenLandmine;

    /// <summary>
    /// Fires only the event matching the target's unit type, focusing the camera first. It returns
    /// true when a watcher fired, which stops the moving unit.
    /// </summary>
    public bool CheckAmbushFire(WarUnit target)
    {
        // The result is worked out before any handler runs, so a handler that unsubscribes does
        // not change the return value. A unit has one type, so at most one of the three branches
        // below runs.
        bool fired = (FireOnArtilery != null && target.unitType == WarUnit.UnitType.Artilery) || (FireOnTank != null && target.unitType == WarUnit.UnitType.Tank) || (FireOnInfantry != null && target.unitType == WarUnit.UnitType.Infantry);
        if (FireOnArtilery != null && target.unitType == WarUnit.UnitType.Artilery)
        {
            // The camera is focused on this hex before the handlers are called.
            CameraScript.Instance.FocusOnFast(transform.position);
            FireOnArtilery(target);
        }

        if (FireOnTank != null && target.unitType == WarUnit.UnitType.Tank)
        {
            CameraScript.Instance.FocusOnFast(transform.position);
            FireOnTank(target);
        }

        if (FireOnInfantry != null && target.unitType == WarUnit.UnitType.Infantry)
        {
            CameraScript.Instance.FocusOnFast(transform.position);
            FireOnInfantry(target);
        }

        return fired;
    }

    [HideInInspector]
    public Material matMoveBorder;
}
