using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hex neighbours throughout the class are the two row and two column neighbours plus two diagonals
/// in the rows above and below. Those diagonals take column minus one on even rows and column plus
/// one on odd rows. Every grid search here repeats this layout, so a change to it has to be made in
/// each of them together.
/// </summary>
public class WarUnit : MonoBehaviour
{
    public bool isAntiAerial;
    public bool isBuilding;
    public bool isSPG;
    public bool isMobileArtilery;
    public bool isBridge;
    public bool isMedic;
    public bool isSapper;
    public Nation nationType = Nation.German;
    public UnitType unitType = UnitType.Infantry;
    /// <summary>
    /// Player that gains the cities, rail stations and depots the unit stops on in Moving, and that
    /// SelectUnit compares against AIPlayer.Instance. It stays null until SetOwnership is called.
    /// </summary>
    Player owningPlayer;
    /// <summary>
    /// Read from the selected unit by ShowSupplyInfo_NORMANDY, where it caps how many missing size
    /// points are priced for a heal.
    /// </summary>
    public float healingPowerAsMedic = 3f; //porcentage of unit size healed per turn

    public bool isOnWater;
    /// <summary>
    /// Twelve muzzle anchors, FirePoint0 to FirePoint11, filled in Start. ShowEffect indexes them
    /// with the current sprite's name parsed as an integer, so sprite names 0 to 11 select their
    /// matching anchor; buildings use index 0.
    /// </summary>
    Transform[] firepoint = new Transform[12];
    public int movementRange = 1;
    public int movementRangeAsTruck = 5;
    public float movementSpeed = 200.0f;
    /// <summary>
    /// Added to every grid-to-world conversion in this class so the sprite sits slightly in front
    /// of its hex. Start pushes it a further 0.5 on z for the object named arm_train.
    /// </summary>
    Vector3 mapOffset = new Vector3(-0.01f, 0, -1);
    [HideInInspector]
    public UnitInterface interfaceUnit;
    public tk2dSprite sprite;
    public bool usesExtraFrames = false;
    public int offsetShootSprite;
    public int offsetMovementSprite;
    /// <summary>
    /// Backing field of IsIdle. Code assigns through IsIdle so that HexMap is prompted to advance
    /// its selection queue whenever the unit becomes idle.
    /// </summary>
    private bool isIdle = true;
    tk2dSprite entrenchIcon;
    GameObject oka;
    GameObject attackUI;
    TextMesh unitSizeText1;
    TextMesh unitSizeText2;
    tk2dSprite rank1;
    tk2dSprite rank2;
    tk2dSprite rank3;
    tk2dSlicedSprite life_bar;
    /// <summary>
    /// Current strength in size points, as committed by ApplyDamageResult. The unit's hit-point
    /// pool is unitSize times Health. Update displays the animated copy rather than this value.
    /// </summary>
    public float unitSize = 10f;
    /// <summary>
    /// Strength after the latest hit but before ApplyDamageResult copies it into unitSize.
    /// RecieveDamage writes it, FixedUpdate animates the display toward it, and unitSize minus
    /// unitSizeAux is the loss passed to SustainLosses.
    /// </summary>
    [HideInInspector]
    public float unitSizeAux = 10f;

    /// <summary>
    /// Starting strength captured in Awake; heal prices and the hurt-unit tip compare against it.
    /// </summary>
    [HideInInspector]
    public float maxUnitSize = 10f;
    /// <summary>
    /// The value Update actually shows. FixedUpdate lowers it by 0.1 per tick until it reaches
    /// unitSizeAux and raises it at once when unitSizeAux is higher, so losses roll down while
    /// gains appear instantly.
    /// </summary>
    public float unitSizeAuxAnimation = 0f;

    /// <summary>
    /// Caps taken from the inspector values of ammo and fuel in Awake, which ShowSupplyInfo
    /// compares against. Start then forces maxFuel to 0 for infantry.
    /// </summary>
    [HideInInspector]
    public int maxAmmo;
    [HideInInspector]
    public int maxFuel;
    /// <summary>
    /// Hit points per size point, before the level bonus that the Health property applies.
    /// </summary>
    public float health = 100f;
    public int ammo = 501;
    public int fuel = 501;
    Renderer icon_ammo;
    Renderer icon_gas;
    Renderer icon_suppressed;
    Renderer icon_fatigued;
    private Renderer icon_atgrenade;
    private Renderer icon_apcr;
    private GameObject icon_charge;
    private GameObject icon_bombard;
    public int supplyCostPerUnit = 50;
    private GameObject icon_supplyCost;
    public bool isFlamethrower;
    public bool isElite;

    [HideInInspector]
    public GameObject selectionIcon1;
    [HideInInspector]
    public GameObject selectionIcon2;

    [HideInInspector]
    public bool isFinishedRotatingAndCanAttack = true;
    public float turretRotationSpeed = 2f;
    [HideInInspector]
    public float fireEffectSpeed = 1f;
    public string fireEffectName = string.Empty;
    public string movementSound;
    public string shootingSound;

    /// <summary>
    /// Base hit chance in percent. Accuracy adds 5 per level to it unless an armed ability sets
    /// SuccessRate.
    /// </summary>
    public float successRatePercent = 100.0f;
    /// <summary>
    /// Lets the unit keep its attack for the turn when its first attack leaves the target dying.
    /// Start clears it for Russian units.
    /// </summary>
    public bool hasInitiative = true;
    /// <summary>
    /// Grid distance from the unit that fired on this one from a watched hex, set by
    /// FireOnWatchedHexagon; ApplyDamageResult puts it back to 10000.
    /// </summary>
    [HideInInspector]
    public int distanceFromDoer = 10000;
    /// <summary>
    /// When set, CanAttack refuses every retaliation, so the unit does not fire back.
    /// </summary>
    public bool cannotRetaliate = false;
    /// <summary>
    /// Percent chances, rolled in RecieveDamage against a whole number from 0 to 99, that a hit
    /// from a tank or an infantry attacker is deflected. Example: a value of 30 deflects on rolls 0
    /// to 29.
    /// </summary>
    public float deflectAgainstTank;
    public float deflectAgainstInfantry;

    /// <summary>
    /// Damage per size point by range, with index 0 for range 1. Each array's length is also the
    /// unit's base range against that target type, so four entries mean range 4.
    /// </summary>
    public float[] tankDamage;
    public float[] infantryDamage;
    public float[] artileryDamage;
    tk2dSpriteCollectionData water_coll_data;
    tk2dSpriteCollectionData my_coll_data;
    tk2dSpriteCollectionData truck_coll_data;
    /// <summary>
    /// The other side of the current or latest exchange. Attack links attacker and target both
    /// ways, so retaliation, the combat log, the suppression retreat and the idle resets can all
    /// reach the opposing unit.
    /// </summary>
    public WarUnit Target;
    public int row;
    public int column;
    /// <summary>
    /// Experience thresholds read by Level: below level1 is level 0, below level2 is level 1, below
    /// level3 is level 2, and level 3 from there upward.
    /// </summary>
    public int level1 = 100;
    public int level2 = 200;
    public int level3 = 300;
    /// <summary>
    /// Positions of Ability1 and Ability2 in AbilitiesManager's table, looked up in Awake. A value
    /// of -1 means not found, which MoveTo treats as not able to fire after moving.
    /// </summary>
    private int ability1Index = -1;
    private int ability2Index = -1;
    /// <summary>
    /// cannotShootAfterMove ends the unit's attacks once a normal move completes;
    /// cannotMoveAfterShoot sets movementLeft to -3 after the unit's own first attack.
    /// </summary>
    public bool cannotShootAfterMove = false;
    public bool cannotMoveAfterShoot = false;
    bool isSelected;
    bool isEntrenched;
    bool isCamouflaged;
    /// <summary>
    /// Hexes still allowed this turn, not counting the ability bonus that MovementLeft adds. Code
    /// sets it to -3 to lock movement for the rest of the turn, which keeps MovementLeft at zero or
    /// below even with a bonus of up to 3.
    /// </summary>
    public int movementLeft;
    public bool isDoneAttackingThisTurn;
    private bool isMoving;
    float interpolationFactor;
    Vector3 targetPosition;
    /// <summary>
    /// Path from HexMap.Pathfind, stored as per-step row and column offsets. Steps are taken from
    /// the end of the list, so the last element is the next hex to enter.
    /// </summary>
    List<Vector2> movementList;
    /// <summary>
    /// A 100 by 100 scratch grid shared by CheckForMines, HighlighMovement, HighLightEnemyRange,
    /// HighLightAttack1 and HighlightCoverage. Each of these stores the smallest distance reached
    /// per hex, and ClearVisits fills the grid with 1000, so only one of these searches can be in
    /// progress at a time.
    /// </summary>
    int[,] visitedHex;
    /// <summary>
    /// True while the Transport ability has the unit mounted. In that mode the movement range
    /// becomes movementRangeAsTruck, Health becomes a flat 75, and the unit can neither attack nor
    /// show attack ranges.
    /// </summary>
    bool isTransport;
    [HideInInspector]
    public float offsetPositionX;
    [HideInInspector]
    public float offsetPositionY;
    [HideInInspector]
    public bool IsToggled;
    [HideInInspector]
    public bool isDying;
    /// <summary>
    /// True for the side that started the current exchange. RecieveDamage uses it to log a hit on
    /// this unit as an attack when false and as a retaliation when true.
    /// </summary>
    bool isAttacker = true;
    public float xp;
    int lastLevel;
    public Levels[] levels;
    public SpecialAbilities Ability1;
    public SpecialAbilities Ability2;
    public AttackModifierSet AttackModifiers;
    public CombatState combatState;
    public String printableName;
    int kv1Counter = -99;

    // Use this for initialization
    void Awake()
    {
        // Takes the display name from the Tooltip/Title/text child, overwriting the object name
        // assigned just before. That child chain has to exist, or Awake stops at this line.
        printableName = name;
        printableName = transform.FindChild("Tooltip").FindChild("Title").FindChild("text").GetComponent<TextMesh>().text;
        movementSpeed = 300.0f;
        // Adds a tooltip handler when none is present. Russian units get a handler delay of 0.6,
        // and each new handler is given the object's name.
        if (gameObject.GetComponent<ObjectHandler>() == null)
        {
            ObjectHandler handler = gameObject.AddComponent<ObjectHandler>();
            if (nationType == Nation.Russian)
            {
                handler.delay = 0.6f;
            }
            handler.Object_Name = name;
        }

        // MovementRange reads movementRange at this point, since Transport mode cannot be active
        // yet.
        movementLeft = MovementRange;
        combatState = new CombatState(this);
        // AttackModifiers starts as an all-zero struct. This full reset sets both multipliers to
        // 1, AmmoMultiplier to 1 and SuccessRate to -1 before any damage or ammo sum uses them.
        AttackModifiers.Reset(true);
        // Record the inspector values as maximums before any consumption changes them.
        maxFuel = fuel;
        maxAmmo = ammo;
        maxUnitSize = unitSize;
        unitSizeAux = unitSize;
        // A unit with no tank damage entries gets a single 50 entry in all three arrays, which
        // gives it range 1 against every target type. Only tankDamage is tested, so any filled
        // infantry or artillery arrays are replaced as well.
        if (tankDamage.Length < 1)
        {
            tankDamage = new float[1];
            infantryDamage = new float[1];
            artileryDamage = new float[1];
            tankDamage[0] = 50;
            infantryDamage[0] = 50;
            artileryDamage[0] = 50;
        }

        // The entrench icon is optional in the hierarchy, but the next line, MoveTo,
        // TriggerAbility and SuppressedFallback all use it.
        if (transform.FindChild("Entrench") != null)
        {
            entrenchIcon = transform.FindChild("Entrench").GetComponent<tk2dSprite>();
        }
        entrenchIcon.gameObject.SetActive(isEntrenched);
        // Scans the ability table for both equipped abilities. If a name appears more than once,
        // the last match wins; an ability missing from the table leaves its index at -1.
        for (int i = 0; i < AbilitiesManager.Instance.abilities.Length; i++)
        {
            if (Ability1 == AbilitiesManager.Instance.abilities[i].AbilityName)
            {
                ability1Index = i;
            }
            if (Ability2 == AbilitiesManager.Instance.abilities[i].AbilityName)
            {
                ability2Index = i;
            }
        }
        interfaceUnit = transform.FindChild("Interface").GetComponent<UnitInterface>();
    }

    void Start()
    {
        // Start the displayed strength at the real value, so nothing animates when the unit
        // spawns.
        unitSizeAuxAnimation = unitSize;

        // Infantry carries no fuel. With maxFuel at 0, the fuel part of ShowSupplyInfo never
        // counts for it.
        if (unitType == UnitType.Infantry) maxFuel = 0;
        // Allocated here rather than in Awake, so no flood fill may run on this unit before its
        // Start.
        visitedHex = new int[100, 100];
        // The status icons live under fixed child names, and a prefab missing any of them stops
        // Start at that line. The ability and supply icons start hidden; only ShowAttackable,
        // ShowBombardByPlane and the supply methods switch them on.
        icon_ammo = transform.FindChild("Modifiers").transform.FindChild("Ammo").GetComponent<Renderer>();
        icon_gas = transform.FindChild("Modifiers").transform.FindChild("Gas").GetComponent<Renderer>();
        icon_suppressed = transform.FindChild("Modifiers").transform.FindChild("Suppressed").GetComponent<Renderer>();
        icon_fatigued = transform.FindChild("Modifiers").transform.FindChild("Fatigued").GetComponent<Renderer>();
        icon_atgrenade = transform.FindChild("ATGrenade").GetComponent<Renderer>();
        icon_atgrenade.enabled = false;
        icon_apcr = transform.FindChild("APCR").GetComponent<Renderer>();
        icon_apcr.enabled = false;
        icon_charge = transform.FindChild("Charge").gameObject;
        icon_charge.SetActive(false);
        icon_bombard = transform.FindChild("Bombard").gameObject;
        icon_bombard.SetActive(false);
        icon_supplyCost = transform.FindChild("SupplyCost").gameObject;
        icon_supplyCost.SetActive(false);
        // The rank chevrons start hidden; CheckPromotion at the end of Start turns on those that
        // the saved level earns.
        rank1 = transform.FindChild("UnitParamsUI").transform.FindChild("rank1").GetComponent<tk2dSprite>();
        rank2 = transform.FindChild("UnitParamsUI").transform.FindChild("rank2").GetComponent<tk2dSprite>();
        rank3 = transform.FindChild("UnitParamsUI").transform.FindChild("rank3").GetComponent<tk2dSprite>();
        rank1.gameObject.SetActive(false);
        rank2.gameObject.SetActive(false);
        rank3.gameObject.SetActive(false);
        // Handles for the life bar and the two strength digits that Update redraws every frame.
        life_bar = transform.FindChild("UnitParamsUI").transform.FindChild("life_bar").GetComponent<tk2dSlicedSprite>();
        unitSizeText1 = transform.FindChild("UnitParamsUI").transform.FindChild("no1_text").GetComponent<TextMesh>();
        unitSizeText2 = transform.FindChild("UnitParamsUI").transform.FindChild("no2_text").GetComponent<TextMesh>();
        attackUI = transform.FindChild("AttackUI").gameObject;
        // FirePoint0 to FirePoint11 must all exist under FirePoints, one for each sprite facing.
        for (int i = 0; i < 12; i++)
        {
            firepoint[i] = transform.FindChild("FirePoints").FindChild("FirePoint" + i).transform;
        }
        sprite = gameObject.GetComponent<tk2dSprite>();
        movementList = new List<Vector2>();

        if (name == "arm_train") mapOffset += new Vector3(0, 0, .5f);
        // Grid to world position: map cell plus mapOffset plus the unit's own fine offsets.
        // MoveTo, Moving and SuppressedFallback repeat the same sum, so any change has to be made
        // in all of them.
        transform.position = HexMap.Instance.GetMapPos(row, column) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0);

        // Only German units get the two selection icons. For others, selectionIcon1 and
        // selectionIcon2 stay null, which is why most callers test them before use.
        GetSelectionPrefab();
        HexMap.Instance.RegisterWarUnit(this);


        // Infantry hides the fuel readout on its unit panel.
        if (interfaceUnit != null)
        {
            if (unitType == UnitType.Infantry) interfaceUnit.transform.FindChild("fuel").gameObject.SetActive(false);
        }

        // The unit panel and the attack overlay start hidden; SelectUnit and ShowAttackable turn
        // them on.
        if (transform.FindChild("Interface") != null) transform.FindChild("Interface").gameObject.SetActive(false);
        if (transform.FindChild("AttackUI") != null) transform.FindChild("AttackUI").gameObject.SetActive(false);
        // Initial facing: sprite 1 for German units and sprite 2 for all others.
        if (nationType == Nation.German) sprite.spriteId = sprite.GetSpriteIdByName("1");
        else sprite.spriteId = sprite.GetSpriteIdByName("2");

        // German experience persists in the player profile. lastLevel is set to the loaded level
        // first, so CheckPromotion only lights the rank icons and shows no promotion message.
        if (nationType == Nation.German)
        {
            xp = PlayerProfile.Instance.GetSavedXP(gameObject);
        }
        lastLevel = Level;
        CheckPromotion();

        // Keep the unit's own sprite collection, so that leaving transport mode or landing on a
        // coast can switch back to it.
        my_coll_data = sprite.Collection;

        if (nationType == Nation.Russian) hasInitiative = false;
        // Mark this hex as occupied for this nation now, but count the neighbours 0.2 s later,
        // after the other units in the scene have run their own Start.
        HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
        Invoke("UpdateSurroundingUnits", 0.2f);
        // The truck sprite collection comes from a scene object named Transport. Without that
        // object, truck_coll_data stays null and the transport switch in TriggerAbility has no
        // collection to use.
        if (GameObject.Find("Transport") != null)
        {
            truck_coll_data = GameObject.Find("Transport").GetComponent<tk2dSprite>().Collection;
        }
        // A unit placed on water shows a landing craft, or a dedicated sprite for the object named
        // Sherman. Both ability buttons stay disabled until Moving lands the unit on a coast hex.
        if (HexMap.Instance.IsWaterHex(row, column))
        {
            isOnWater = true;
            if (name == "Sherman")
            {
                water_coll_data = GameObject.Find("SermanWater").GetComponent<tk2dSprite>().Collection;
            }
            else
            {
                water_coll_data = GameObject.Find("LandingCraft").GetComponent<tk2dSprite>().Collection;
            }
            sprite.SetSprite(water_coll_data, water_coll_data.GetSpriteIdByName("1"));
            interfaceUnit.SetAbility(1, false);
            interfaceUnit.SetAbility(2, false);
        }
    }


    private void UpdateSurroundingUnits()
    {
        // HexMap returns the adjacent counts as a Vector2, with x holding Russians and y holding
        // Germans. NotifyUnitNear compares the enemy count against 3 and 5.
        Vector2 nearCounts = HexMap.Instance.UpdateSurroundingUnits(row, column);
        russiansNearHex = (int)nearCounts.x;
        germansNearHex = (int)nearCounts.y;
    }
    public void SetOwnership(Player player)
    {
        owningPlayer = player;
    }
    void UpdateModifierIcons()
    {
        // Each status icon is driven by its shader's _BlendFactor: 1 for empty or active, 0.3 for
        // low, 0 for fine. Ammo is low at 3 or fewer; fuel is low at 5 or fewer and is shown only
        // for tanks and artillery that carry fuel.
        if (ammo <= 0)
        {
            icon_ammo.material.SetFloat("_BlendFactor", 1f);
        }
        else if (ammo <= 3)
        {
            icon_ammo.material.SetFloat("_BlendFactor", .3f);
        }
        else
        {
            icon_ammo.material.SetFloat("_BlendFactor", 0f);
        }

        if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
        {
            if (fuel <= 0 && maxFuel > 0)
            {
                icon_gas.material.SetFloat("_BlendFactor", 1f);
            }
            else if (fuel <= 5 && maxFuel > 0)
            {
                icon_gas.material.SetFloat("_BlendFactor", .3f);
            }
            else
            {
                icon_gas.material.SetFloat("_BlendFactor", 0f);
            }
        }
        else
        {
            icon_gas.material.SetFloat("_BlendFactor", 0f);
        }

        // Suppression and knockout share one icon.
        if (combatState.IsEnabled(CombatStates.CombatFatigue))
        {
            icon_fatigued.material.SetFloat("_BlendFactor", 1f);
        }
        else
        {
            icon_fatigued.material.SetFloat("_BlendFactor", 0f);
        }

        if (combatState.IsEnabled(CombatStates.Supressed) || combatState.IsEnabled(CombatStates.KnockedOut))
        {
            icon_suppressed.material.SetFloat("_BlendFactor", 1f);
        }
        else
        {
            icon_suppressed.material.SetFloat("_BlendFactor", 0f);
        }
    }
    public void CheckPromotion(bool showTooltip = true)
    {


        // With showTooltip false, German experience is reloaded from the profile first, so
        // promotions earned elsewhere are picked up without the popups.
        if (!showTooltip && nationType == Nation.German)
        {
            xp = PlayerProfile.Instance.GetSavedXP(gameObject);
        }

        // Acts only when the level differs from the last one seen, and only for German units.
        // Because lastLevel is updated at the end of this block, the messages run once per change,
        // as does enabling the second ability button at level 1.
        if (Level != lastLevel && nationType == Nation.German)
        {
            if (Level == 1)
            {

                if (showTooltip)
                {
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_levelup"), transform.position, "LevelUp");
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>" + Ability2.ToString() + "</color> ability learned", string.Empty);
                }
                transform.FindChild("Interface").transform.FindChild("Ability2").GetComponent<tk2dUIItem>().Enable(true);
            }
            else if (Level == 2)
            {
                if (showTooltip)
                {
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>Armor</color> increased: +25% ", string.Empty);
                }

            }
            else if (Level == 3)
            {
                if (showTooltip)
                {
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>Damage</color> increased: +15%", string.Empty);
                }
            }
            lastLevel = Level;
            // The promotion effect plays on every level change, with or without popups; only calls
            // with showTooltip true also notify HumanPlayer.PromoteAll.
            ScrollTextManager.Instance.ShowPromotionEffect(transform.position);
            if (showTooltip)
            {
                HumanPlayer.Instance.PromoteAll(this);
            }
        }
        // Rank icons are switched on cumulatively and never switched off here, so a level that
        // goes down keeps its old chevrons.
        if (Level >= 1) rank1.gameObject.SetActive(true);
        if (Level >= 2) rank2.gameObject.SetActive(true);
        if (Level >= 3) rank3.gameObject.SetActive(true);
    }
    void Update()
    {
        // Redrawn every frame: the status icons, the strength digits, the life bar and the digit
        // colour.
        UpdateModifierIcons();
        // The digits come from the animated strength rounded up. Example: 7.4 rounds to 8, giving
        // a blank tens digit and 8; 12.3 rounds to 13, giving 1 and 3.
        int sizeCeil = Mathf.CeilToInt(unitSizeAuxAnimation);

        int tens = sizeCeil / 10;
        if (tens < 1) unitSizeText1.text = " ";
        else unitSizeText1.text = tens.ToString();
        unitSizeText2.text = (sizeCeil % 10).ToString();

        // The bar shows the fractional part of the displayed strength on a 13-unit scale, and is
        // full when the strength is a whole number. Example: 7.4 gives 0.4 × 13 = 5.2, while 7.0
        // gives 13.
        float barHeight = 13f * (unitSizeAuxAnimation == Mathf.FloorToInt(unitSizeAuxAnimation) ? 1f : (unitSizeAuxAnimation - Mathf.FloorToInt(unitSizeAuxAnimation)));

        life_bar.dimensions = new Vector2(life_bar.dimensions.x, barHeight);
        // Digit colour is red when flanked. Otherwise it follows the hex's defense bonus: white at
        // exactly 1, green above 1, red below 1.
        if (flanked)
        {
            unitSizeText1.color = Color.red;
            unitSizeText2.color = Color.red;
        }
        else if (HexMap.Instance.GetDefenseBonusAtHex(row, column) == 1)
        {
            unitSizeText1.color = Color.white;
            unitSizeText2.color = Color.white;
        }
        else if (HexMap.Instance.GetDefenseBonusAtHex(row, column) > 1)
        {
            unitSizeText1.color = Color.green;
            unitSizeText2.color = Color.green;
        }
        else
        {
            unitSizeText1.color = Color.red;
            unitSizeText2.color = Color.red;
        }



    }
    void Moving()
    {
        // Runs one movement tick and is called by FixedUpdate on every physics step. Two modes
        // share targetPosition and moveDir: a one-hex forced retreat set up by SuppressedFallback,
        // and a walk along movementList started by MoveTo. In retreat mode the unit moves 0.0001 ×
        // movementSpeed per tick and snaps into place once within 0.03 of the target; the step
        // costs movement only while isNormalMovement is set.
        if (isSpecialMove)
        {
            transform.Translate((moveDir) * 0.0001f * movementSpeed);
            if (Vector3.Distance(transform.position, targetPosition) < 0.03f)
            {

                transform.position = targetPosition;
                if (isNormalMovement)
                {
                    movementLeft--;
                    if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                    {
                        fuel--;
                    }
                }
                isSpecialMove = false;
                IsIdle = true;
                // The retreat shows the Supressed text and clears barbed wire on the new hex. The
                // first time this happens outside the tutorial, it also shows the suppression tip.
                ScrollTextManager.Instance.ShowText(transform.position, "Supressed");
                HexMap.Instance.DestroyBarbedWireAtHex(row, column);
                if (PlayerPrefs.GetInt("bubbleInfo_suppressed") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
                {
                    PlayerPrefs.SetInt("bubbleInfo_suppressed", 1);
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_suppressed"), transform.position, TextManager.GetText("bubbleInfo_suppressed_Title"));
                }
            }
        }
        else if (isMoving && MovementLeft > 0)
        {
            // Walking mode moves 0.00007 × movementSpeed per tick, slower than a retreat, and only
            // while steps remain.
            transform.Translate((moveDir) * 0.00007f * movementSpeed);
            // The angle from Utils.AngleSigned between moveDir and the x axis is split into six
            // sectors bounded at 30, 90, 150, 210, 270 and 330. Units with extra frames use
            // sprites 6 to 11 while walking; other units use their standing sprites 0 to 5.
            // Example: an angle of 100 lies between 90 and 150, which selects sprite 10, or sprite
            // 4 for a unit without extra frames.
            float angle = Utils.AngleSigned(moveDir, new Vector3(1.0f, 0, 0), new Vector3(0, 0, -1));
            if (usesExtraFrames && !isTransport)
            {
                if (nationType == Nation.German)
                {
                    if (angle < 30 || angle > 330)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("6");
                    }
                    else if (angle < 90)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("11");
                    }
                    else if (angle < 150)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("10");
                    }
                    else if (angle < 210)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("9");
                    }
                    else if (angle < 270)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("8");
                    }
                    else if (angle < 330)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("7");
                    }
                }
                if (nationType == Nation.Russian)
                {
                    if (angle < 30 || angle > 330)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("6");
                    }
                    else if (angle < 90)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("11");
                    }
                    else if (angle < 150)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("10");
                    }
                    else if (angle < 210)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("9");
                    }
                    else if (angle < 270)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("8");
                    }
                    else if (angle < 330)
                    {
                        sprite.spriteId = sprite.GetSpriteIdByName("7");
                    }
                }

            }
            else
            {
                if (angle < 30 || angle > 330)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("0");
                }
                else if (angle < 90)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("5");
                }
                else if (angle < 150)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("4");
                }
                else if (angle < 210)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("3");
                }
                else if (angle < 270)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("2");
                }
                else if (angle < 330)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("1");
                }
            }

            // Arrival at the current hex. Row and column were already advanced when the step
            // began, so they name the hex being entered.
            if (Vector3.Distance(transform.position, targetPosition) < 0.02f)
            {

                transform.position = targetPosition;

                // Only one site type is captured per hex, checked in the order city, station,
                // depot. The coast landing runs only on hexes that are none of those.
                if (HexMap.Instance.IsCityHex(row, column))
                {
                    owningPlayer.AddCity(HexMap.Instance.GetCityAtPos(row, column));

                }
                else if (HexMap.Instance.IsRailStationHex(row, column))
                {
                    owningPlayer.AddStation(HexMap.Instance.GetStationAtPos(row, column));
                }
                else if (HexMap.Instance.IsDepotHex(row, column))
                {
                    owningPlayer.AddDepot(HexMap.Instance.GetDepotAtPos(row, column));
                }
                else if (HexMap.Instance.IsCoastHex(row, column) && isOnWater)
                {
                    // Landing switches back to the unit's own collection, keeping the current
                    // sprite id, and then selects sprite 0.
                    sprite.SetSprite(my_coll_data, sprite.spriteId);
                    sprite.spriteId = sprite.GetSpriteIdByName("0");
                    isOnWater = false;
                }

                transform.position = targetPosition;

                // A normal step costs one movement point and, for tanks and artillery, one fuel.
                if (isNormalMovement)
                {
                    movementLeft--;
                    if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                    {
                        fuel--;
                    }
                    // A German unit entering a visible mine hex takes a quarter of its strength
                    // times health as unmitigable damage. Example: strength 8 and health 100 give
                    // 200, before the defense divisions in RecieveDamage. The undo history is
                    // cleared first.
                    if (HexMap.Instance.IsMineHex(row, column) && nationType == Nation.German)
                    {
                        UndoSystem.Instance.Reset();
                        ShowEffect("shrapnel");
                        RecieveDamage(((unitSize / 4) * health), true);
                        ApplyDamageResult();
                    }

                    // A hidden mine deals a flat 500, is revealed on the map, and ends the walk if
                    // the unit dies; the movement sound is then restarted.
                    if (HexMap.Instance.IsHiddenMineHex(row, column) && nationType == Nation.German)
                    {
                        ShowEffect("shrapnel");

                        UndoSystem.Instance.Reset();
                        RecieveDamage(500, false);
                        ApplyDamageResult();

                        if (isDying)
                        {
                            isMoving = false;
                            SelectUnit(false);
                            IsIdle = true;
                        }

                        HexMap.Instance.ShowHiddenMineAtHex(row, column);
                        if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                        {
                            SoundManager.Instance.PlaySoundContinously(movementSound == string.Empty ? "tank_move2" : movementSound, gameObject);
                        }
                        else
                        {
                            SoundManager.Instance.PlaySoundContinously(movementSound == string.Empty ? "march" : movementSound, gameObject);
                        }
                    }
                    // Tanks and artillery flatten barbed wire on every hex they walk through.
                    if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                    {
                        HexMap.Instance.DestroyBarbedWireAtHex(row, column);
                    }
                }

                // Continue to the next step while path and movement remain. A sapper does not step
                // onto a hidden mine, so its walk ends one hex short of it. As in MoveTo, the next
                // hex's offset is added to row and column before the sprite gets there.
                if (movementList.Count > 0 && MovementLeft > 0 && (!isSapper || !HexMap.Instance.IsHiddenMineHex(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y)))
                {
                    interpolationFactor = 0;
                    targetPosition = HexMap.Instance.GetMapPos(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0);
                    row += (int)movementList[movementList.Count - 1].x;
                    column += (int)movementList[movementList.Count - 1].y;
                    movementList.RemoveAt(movementList.Count - 1);
                    moveDir = targetPosition - transform.position;
                    moveDir.Normalize();
                }
                else
                {
                    // A sapper stopped short of a hidden mine has HexMap reset its occupancy to
                    // where it actually stands, and the undo history is cleared.
                    if (movementList.Count > 0 && isSapper)
                    {
                        if (HexMap.Instance.IsHiddenMineHex(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y))
                        {
                            HexMap.Instance.ResetMyPositionTo(row, column, this);
                            UndoSystem.Instance.Reset();
                        }
                    }

                    // Walk finished: register the new hex, recount adjacent enemies, and rerun
                    // NotifyUnitNear with 0 so that flanking or surrender is judged at the final
                    // hex. A normal walk then locks further movement with -3, even if steps were
                    // left unused.
                    HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
                    UpdateSurroundingUnits();
                    NotifyUnitNear(0, nationType);
                    if (isNormalMovement)
                    {
                        movementLeft = -3;
                        if (cannotShootAfterMove)
                        {
                            isDoneAttackingThisTurn = true;
                        }
                    }

                    if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                    {
                        SoundManager.Instance.PlaySoundContinously(movementSound == string.Empty ? "tank_move2" : movementSound, gameObject);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySoundContinously(movementSound == string.Empty ? "march" : movementSound, gameObject);
                    }
                    isMoving = false;
                    isNormalMovement = true;

                    // An AI unit whose controller finds enemies after the move returns here while
                    // still busy, which skips the highlight refresh below.
                    if (gameObject.GetComponent<AIController>() != null && !IsIdle)
                    {
                        if (gameObject.GetComponent<AIController>().CheckEnemiesAfterMove())
                        {
                            return;
                        }
                    }

                    IsIdle = true;
                    ReHighLighting(true);


                    // After arriving, a sapper reveals the mines around it: diffusable ones next
                    // to it and hidden ones two hexes away.
                    if (isSapper)
                    {

                        CheckForMines(true, row, column, 0);
                    }

                    // Snap to the exact hex position, since the per-tick translation can leave a
                    // small offset.
                    transform.position = HexMap.Instance.GetMapPos(row, column) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0);
                }
                // Russian units are checked for ambush fire after every step. When HexMap reports
                // ambush fire, the hex the full path would have ended on is found by adding all
                // remaining offsets to row and column. HexMap is told of a death there, the unit
                // is registered again, and the rest of the path is dropped.
                if (nationType == Nation.Russian)
                {
                    if (HexMap.Instance.CheckAmbushFire(this))
                    {
                        int x = (row);
                        int y = (column);
                        for (int k = (movementList.Count - 1); k >= 0; k--)
                        {
                            x += (int)movementList[k].x;
                            y += (int)movementList[k].y;
                        }
                        HexMap.Instance.NotifyDeath(x, y);
                        HexMap.Instance.RegisterWarUnit(this);
                        movementList.Clear();
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {

        // Movement runs at the physics rate, so walking speed does not depend on the frame rate.
        Moving();

        // Displayed strength falls by 0.1 per tick toward unitSizeAux and snaps up when
        // unitSizeAux is higher. Example: a drop from 10 to 7 plays over 30 ticks. While
        // unitSizeAux is 0 or below, the display keeps its value.
        if (unitSizeAuxAnimation > unitSizeAux && unitSizeAux > 0)
        {
            unitSizeAuxAnimation -= 0.1f;
        }
        if (unitSizeAuxAnimation < unitSizeAux)
        {
            unitSizeAuxAnimation = unitSizeAux;
        }

        if (unitSizeAuxAnimation < 0) unitSizeAuxAnimation = 0;
    }

    void CheckForMines(bool show, int currentRow, int currentColumn, int length = 0)
    {       
        // Recursive search out to distance 2 from the unit. Hexes at distance 1 get
        // ShowDiffusableMineAtHex with the show flag; hexes at distance 2 get ShowHiddenMineAtHex
        // whatever show is. The call at the unit's own hex clears visitedHex first. A hex is
        // visited again only when reached at a distance no larger than before, and distance 3 ends
        // a branch.
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        if (visitedHex[currentRow, currentColumn] < length) return;
        if (length == 3) return;
        if (currentColumn == column && row == currentRow)
        {
            ClearVisits();
        }
        else if (length == 1)
        {
            HexMap.Instance.ShowDiffusableMineAtHex(currentRow, currentColumn, show);
        }
        else
        {
            HexMap.Instance.ShowHiddenMineAtHex(currentRow, currentColumn);
        }


        visitedHex[currentRow, currentColumn] = length;
        CheckForMines(show, currentRow, currentColumn + 1, length + 1);
        CheckForMines(show, currentRow, currentColumn - 1, length + 1);
        CheckForMines(show, currentRow - 1, currentColumn, length + 1);
        CheckForMines(show, currentRow + 1, currentColumn, length + 1);
        if (currentRow % 2 == 0)
        {
            CheckForMines(show, currentRow + 1, currentColumn - 1, length + 1);
            CheckForMines(show, currentRow - 1, currentColumn - 1, length + 1);
        }
        else
        {
            CheckForMines(show, currentRow + 1, currentColumn + 1, length + 1);
            CheckForMines(show, currentRow - 1, currentColumn + 1, length + 1);
        }
    }



    public bool MoveTo(int x, int y, bool isNormalMovement = true)
    {
        // Starts a walk toward hex (x, y) and returns true when at least one step can be taken.
        // The move ends entrenchment and camouflage and clears the range highlights before
        // HexMap.Pathfind is asked for a path within MovementLeft. With isNormalMovement false,
        // the steps cost no movement or fuel and the ability buttons stay enabled.
        IsIdle = false;
        isEntrenched = false;
        if (isCamouflaged) IsCamouflaged = false;

        entrenchIcon.gameObject.SetActive(isEntrenched);
        ReHighLighting(false);
        movementList.Clear();

        movementList = HexMap.Instance.Pathfind(row, column, x, y, MovementLeft);

        if (movementList.Count > 0 && MovementLeft > 0)
        {
            // movementLeft below MovementLeft means an ability movement bonus is active, and using
            // it forfeits this turn's attack.
            if (movementLeft < MovementLeft)
            {
                isDoneAttackingThisTurn = true;
            }
            // For the AI's nation, a path longer than the remaining steps is cut down to its first
            // MovementLeft steps. Because the list is consumed from its end, the surplus sits at
            // index 0. The end hex that can be reached is then passed to AIController.moveTo.
            // Example: 5 steps with 3 left removes elements 0 and 1 and adds the other three
            // offsets to the start hex.
            if (nationType == AIPlayer.Instance.nation && movementList.Count > MovementLeft)
            {

                Vector2 goal = new Vector2(row, column);
                if (MovementLeft > 0 && movementList.Count > MovementLeft)
                {
                    movementList.RemoveRange(0, (movementList.Count) - MovementLeft);
                }
                for (int i = movementList.Count - 1; i >= 0; i--)
                {
                    goal += movementList[i];
                }

                gameObject.GetComponent<AIController>().moveTo = goal;
            }

            this.isNormalMovement = isNormalMovement;


            // A sapper hides the diffusable-mine markers around its starting hex before leaving;
            // Moving shows them again at the destination.
            if (isSapper)
            {

                CheckForMines(false, row, column, 0);
            }

            // First step, using the same target position and row and column update that Moving
            // repeats for every later step.
            isMoving = true;
            targetPosition = HexMap.Instance.GetMapPos(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0);
            row += (int)movementList[movementList.Count - 1].x;
            column += (int)movementList[movementList.Count - 1].y;
            movementList.RemoveAt(movementList.Count - 1);

            moveDir = targetPosition - transform.position;
            moveDir.Normalize();
            // The move icon switches to its spent state once a normal walk starts.
            if (isNormalMovement && selectionIcon2)
            {
                selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
            }
            if (isNormalMovement)
            {
                if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
                {
                    if (movementSound == string.Empty) SoundManager.Instance.PlaySoundContinously("tank_move2", gameObject, true);
                    else SoundManager.Instance.PlaySoundContinously(movementSound, gameObject, true);
                    DebugVerbose("Moving sound");
                }
                else
                {
                    if (movementSound == string.Empty) SoundManager.Instance.PlaySoundContinously("march", gameObject, true);
                    else SoundManager.Instance.PlaySoundContinously(movementSound, gameObject, true);
                }
            }

            // After a normal move, an ability button is disabled unless one of three things holds:
            // the ability's table entry allows running and gunning, the unit has already attacked,
            // or the ability is Ambush. Medics keep their first ability button as it is.
            if (isNormalMovement)
            {
                if (!isMedic)
                {
                    if (ability1Index == -1 || !AbilitiesManager.Instance.abilities[ability1Index].canRunAndGun)
                    {
                        if (!isDoneAttackingThisTurn && Ability1 != SpecialAbilities.Ambush)
                        {
                            interfaceUnit.SetAbility(1, false);
                        }
                    }
                }
                if (ability2Index == -1 || !AbilitiesManager.Instance.abilities[ability2Index].canRunAndGun)
                {
                    if (!isDoneAttackingThisTurn && Ability2 != SpecialAbilities.Ambush)
                    {
                        interfaceUnit.SetAbility(2, false);
                    }
                }
            }

            return true;
        }
        else
        {
            // No usable path: the unit goes straight back to idle, and HexMap is told through
            // CheckoutEventToActionID.
            IsIdle = true;
            HexMap.Instance.CheckoutEventToActionID();
        }
        return false;
    }

    private void ClearVisits()
    {
        // Resets visitedHex to 1000, which is larger than any distance the searches store, so
        // every hex counts as unvisited.
        for (int i = 0; i < 100; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                visitedHex[i, j] = 1000;
            }
        }
    }

    public bool SelectUnit(bool select)
    {
        // Selects or deselects the unit and returns whether the change went through. These guards
        // refuse to deselect a unit that is not selected, to act while this unit or its Target is
        // busy, and to select a dying unit.
        if (!isSelected && !select) return false;
        if (!isIdle) return false;
        if (Target != null && !Target.isIdle) return false;
        if (select && isDying) return false;
        if (select)
        {
            // On selection, German experience is reloaded and lastLevel is synced to it, so the
            // next CheckPromotion reacts only to experience gained after this point.
            HexMap.Instance.SelectWarUnit(row, column, select);
            if (nationType == Nation.German)
            {
                xp = PlayerProfile.Instance.GetSavedXP(gameObject);
            }
            lastLevel = Level;
            if (nationType == Nation.German)
            {
                InputManager.Instance.selectedUnit = this;
            }
            // One-time tips, each remembered in a PlayerPrefs key: a badly hurt German unit below
            // strength 5, a medic on land, and a unit with the Transport ability on land.
            if (unitSizeAux < 5f && unitSizeAux > 0 && maxUnitSize > 5 && nationType == Nation.German && PlayerPrefs.GetInt("bubbleInfo_HurtUnit") == 0 && name != "Art_Karl" && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_HurtUnit", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("BubbleInfo_hurtUnit"), transform.position, TextManager.GetText("BubbleInfo_hurtUnit_Title"));
            }


            if (isMedic && PlayerPrefs.GetInt("bubbleInfo_Heal") == 0 && BubbleInfo.Instance != null && !isOnWater)
            {
                PlayerPrefs.SetInt("bubbleInfo_Heal", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_Heal"), transform.position, "Heal");
            }

            if ((Ability2 == SpecialAbilities.Transport || Ability1 == SpecialAbilities.Transport) && PlayerPrefs.GetInt("bubbleInfo_transportAbil") == 0 && BubbleInfo.Instance != null)
            {
                if (!isOnWater)
                {
                    PlayerPrefs.SetInt("bubbleInfo_transportAbil", 1);
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_transportAbil"), transform.position, TextManager.GetText("bubbleInfo_transportAbil_Title"));
                }
            }
        }
        else
        {
            // Deselecting a medic clears both supply highlight layers that its Heal ability may
            // have drawn.
            if (isMedic)
            {
                HumanPlayer.Instance.HighLightSupplyHexes_NORMANDY(false);
                HumanPlayer.Instance.HighLightSupplyHexes(false, 0);
            }
        }

        // AI-owned units stop here after the hex highlight, so they never show the panel or the
        // range highlights.
        if (owningPlayer == AIPlayer.Instance) return false;
        HexMap.Instance.HighlightHex(select ? 1 : 3, row, column);
        if (!select && !isSelected) return false;
        // The selected state changes only from this point on; every earlier return leaves
        // isSelected as it was.
        isSelected = select;

        // The panel and both range overlays follow the selection. Deselection also drops any armed
        // ability modifiers that are not persistent.
        transform.FindChild("Interface").gameObject.SetActive(select);
        HighlighMovement(select, MovementLeft, row, column);
        HighLightAttack(select, 0, row, column);
        if (!select) HexMap.Instance.SelectWarUnit(row, column, select);

        if (!select)
        {
            AttackModifiers.Reset(false);
        }

        // While the unit is selected, its small fire and move icons are hidden. On deselection,
        // each icon comes back only if its action is still available, and the undo history is
        // cleared.
        if (select)
        {
            if (selectionIcon1) selectionIcon1.SetActive(false);
            if (selectionIcon2) selectionIcon2.SetActive(false);

            SelectedUnitPrefab.Instance.SelectUnit(this);
        }
        else
        {
            if (selectionIcon1 && !isDoneAttackingThisTurn) selectionIcon1.SetActive(true);
            if (selectionIcon2 && movementLeft > 0) selectionIcon2.SetActive(true);
            SelectedUnitPrefab.Instance.Deselect();
            UndoSystem.Instance.Reset();

        }
        // After a selection, HexMap should hold a selected unit; if it does not, an error is
        // logged.
        if (isSelected && HexMap.Instance.selectedUnit == null)
        {
            Debug.LogError("SELECTION BUG!!!");
        }
        return true;
    }

    public bool ShowSelectionIcon(bool select)
    {
        // Shows or hides both selection icons. When showing, an icon whose action is spent is
        // switched to its b sprite rather than hidden. Returns false only when the move icon had
        // to show its spent state.
        if (select)
        {
            if (selectionIcon1 && !isDoneAttackingThisTurn) selectionIcon1.SetActive(true);
            else
            {
                selectionIcon1.SetActive(true);
                selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
            }
            if (selectionIcon2 && movementLeft > 0)
            {
                selectionIcon2.SetActive(true);
                return true;
            }
            else
            {
                selectionIcon2.SetActive(true);
                selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
                return false;
            }
        }
        else if (!select)
        {
            selectionIcon1.SetActive(false);
            selectionIcon2.SetActive(false);
            return true;
        }
        return true;
    }

    public void RefreshSelect()
    {
        // Clears the movement and attack highlights and redraws them with current values. It does
        // nothing while the AI has the turn.
        if (AIPlayer.Instance.Active)
        {
            return;
        }
        HighlighMovement(false, MovementLeft, row, column);
        HighLightAttack(false, 0, row, column);
        HighlighMovement(true, MovementLeft, row, column);
        HighLightAttack(true, 0, row, column);
    }

    private void HighlighMovement(bool select, int length, int currentRow, int currentColumn)
    {
        // Recursive flood fill of reachable hexes, drawn only for units not of the AI's nation.
        // length is the remaining budget, counting down. visitedHex stores the steps used,
        // MovementLeft minus length, and a branch stops when that hex was already reached more
        // cheaply.
        if (nationType == AIPlayer.Instance.nation)
        {
            return;
        }

        if (length < 0) return;
        // Tanks and artillery cannot plan beyond their fuel. Example: MovementLeft 3 with fuel 1
        // trims the budget at the start hex to 1, so only the adjacent hexes light up.
        if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
        {
            if (length > fuel) length = fuel;
        }
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        if (visitedHex[currentRow, currentColumn] < MovementLeft - length) return;
        // The call at the unit's own hex wipes visitedHex first, so each top-level call starts a
        // fresh search.
        if (currentColumn == column && row == currentRow)
        {
            ClearVisits();
        }

        visitedHex[currentRow, currentColumn] = MovementLeft - length;
        // The start hex is left unpainted, since it enters with length equal to MovementLeft. When
        // deselecting, every hex within range is reset with 3 and the fill does not stop at
        // blocked hexes, so it clears whatever a selecting pass drew.
        if (length < MovementLeft)
        {
            if (!select) HexMap.Instance.HighlightHex(3, currentRow, currentColumn);
            else if (currentColumn != column || currentRow != row)
            {
                // IsValidHighlightHex classifies the hex. Code 0 stops the branch. Codes 1 and 6
                // are painted 0 and passed through. Codes 2 and 7 stop unpainted, as does code 8
                // unless the hex is a bridge. Code 3 is painted 1 and stops. Codes 4 and 5 are
                // painted 0 and stop. A German unit also paints 0 and stops on any hex that has a
                // Russian unit adjacent.
                int p = HexMap.Instance.IsValidHighlightHex(currentRow, currentColumn);
                if (p == 0) return;
                else if (p == 1 || p == 6)
                {
                    HexMap.Instance.HighlightHex(0, currentRow, currentColumn);
                }
                if (p == 2 || p == 7 || (p == 8 && !HexMap.Instance.IsBridge(currentRow, currentColumn)))
                {
                    return;
                }
                else if (p == 3 || (p == 2 && isDoneAttackingThisTurn))
                {
                    HexMap.Instance.HighlightHex(1, currentRow, currentColumn);
                    return;
                }
                else if (p == 4)
                {
                    HexMap.Instance.HighlightHex(0, currentRow, currentColumn);
                    return;
                }
                else if (p == 5)
                {
                    HexMap.Instance.HighlightHex(0, currentRow, currentColumn);
                    return;
                }
                else if (nationType == Nation.German && HexMap.Instance.GetRussiansNearHex(currentRow, currentColumn) > 0)
                {
                    HexMap.Instance.HighlightHex(0, currentRow, currentColumn);
                    return;
                }
            }
        }
        // The budget is spent, so this hex is the edge of the range.
        if (length == 0) return;
        HighlighMovement(select, length - 1, currentRow - 1, currentColumn);
        HighlighMovement(select, length - 1, currentRow, currentColumn - 1);
        HighlighMovement(select, length - 1, currentRow + 1, currentColumn);
        HighlighMovement(select, length - 1, currentRow, currentColumn + 1);
        if (currentRow % 2 == 1)
        {
            HighlighMovement(select, length - 1, currentRow - 1, currentColumn + 1);
            HighlighMovement(select, length - 1, currentRow + 1, currentColumn + 1);
        }
        else
        {
            HighlighMovement(select, length - 1, currentRow - 1, currentColumn - 1);
            HighlighMovement(select, length - 1, currentRow + 1, currentColumn - 1);
        }
    }


    void HighLightEnemyRange(bool select, int length, int currentRow, int currentColumn)
    {
        // Recursive fill that marks every hex within the unit's largest attack range with
        // HighlightAttackHex, passing true as its last argument where the other attack fills pass
        // false. It should be called with length 0 at the unit's own hex, so that visitedHex is
        // cleared first.
        if (isTransport) return;
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        if (visitedHex[currentRow, currentColumn] < length) return;
        if (currentColumn == column && row == currentRow) ClearVisits();
        HexMap.Instance.HighlightAttackHex(select, currentRow, currentColumn, true);
        if (length >= DamageRangeTank && length >= DamageRangeInfantry && length >= DamageRangeArtilery) return;
        HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn);
        HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn);
        HighLightEnemyRange(select, length + 1, currentRow, currentColumn - 1);
        HighLightEnemyRange(select, length + 1, currentRow, currentColumn + 1);
        if (currentRow % 2 == 1)
        {
            HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn + 1);
            HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn + 1);
        }
        else
        {
            HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn - 1);
            HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn - 1);
        }
    }

    void HighLightAttack(bool select, int length, int currentRow, int currentColumn)
    {
        // Breadth-first search from the unit's own hex out to its largest attack range, painting
        // the targets it can hit. The length, currentRow and currentColumn arguments only take
        // part in the bounds test; the search always starts at row and column.
        if (nationType == AIPlayer.Instance.nation)
        {
            return;
        }
        if (isTransport) return;
        if (isDoneAttackingThisTurn && select) return;
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        // visitedHex1 is rebuilt with -1000 meaning unvisited. The start hex gets distance 0, so
        // IsMoveValid never queues it again.
        hexQueue = new Queue<pos>();
        int prevRow = row;
        int prevColumn = column;
        hexQueue.Clear();

        visitedHex1 = new int[50, 50];
        for (int i = 0; i < 50; i++)
        {
            for (int j = 0; j < 50; j++)
            {
                visitedHex1[i, j] = -1000;
            }
        }

        hexQueue.Enqueue(new pos(row, prevColumn, 0));
        visitedHex1[prevRow, prevColumn] = 0;

        while (hexQueue.Count > 0)
        {
            pos x = hexQueue.Dequeue();
            // The queue yields hexes in order of distance, so the first hex beyond all three
            // ranges means no closer hex remains. The attack border is drawn at that point and the
            // search ends.
            if (x.length > DamageRangeTank && x.length > DamageRangeInfantry && x.length > DamageRangeArtilery)
            {
                HexMap.Instance.HighLightAttackBorder(select, 3, false);
                return;
            }
            // Each hex is marked as part of the attack area. On deselection, the hex highlight is
            // reset and any attack preview on it is hidden.
            int p = HexMap.Instance.IsValidHighlightHex(x.x, x.y);
            HexMap.Instance.HighlightAttackHex(select, x.x, x.y, false);
            if (!select)
            {
                HexMap.Instance.HighlightHex(3, x.x, x.y);
                HexMap.Instance.ShowAttackable(select, x.x, x.y, 10000, false);
            }
            else
            {
                // A hex of code 2 needs infantry range, code 7 tank range and code 8 artillery
                // range. Each also needs ammo, an unused attack this turn, and line of sight,
                // unless the unit is artillery or mobile artillery. The paint code is 7 for a
                // special ability, 1 for a sniper shot, 11 when line of sight is 1, and 2
                // otherwise. ShowAttackable is told that a line-of-sight-1 shot from a unit that
                // is not mobile artillery is indirect.
                if (x.length > 0)
                {
                    int los = 0;
                    if (p == 2 && !isDoneAttackingThisTurn && x.length <= DamageRangeInfantry && ammo > 0)
                    {
                        if ((los = HexMap.Instance.GetLOS(row, column, x.x, x.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                        {
                            HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : los == 1 ? 11 : 2, x.x, x.y);
                            HexMap.Instance.ShowAttackable(select, x.x, x.y, x.length, (los == 1 && !isMobileArtilery));
                        }
                    }
                    if (p == 7 && !isDoneAttackingThisTurn && x.length <= DamageRangeTank && ammo > 0)
                    {
                        if ((los = HexMap.Instance.GetLOS(row, column, x.x, x.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                        {
                            HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : los == 1 ? 11 : 2, x.x, x.y);
                            HexMap.Instance.ShowAttackable(select, x.x, x.y, x.length, (los == 1 && !isMobileArtilery));
                        }
                    }
                    if (p == 8 && !isDoneAttackingThisTurn && x.length <= DamageRangeArtilery && ammo > 0)
                    {
                        if ((los = HexMap.Instance.GetLOS(row, column, x.x, x.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                        {
                            HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : los == 1 ? 11 : 2, x.x, x.y);
                            HexMap.Instance.ShowAttackable(select, x.x, x.y, x.length, (los == 1 && !isMobileArtilery));
                        }
                    }
                    // A hex of code 3, or of code 2 or 7 when the unit cannot fire, is painted 1
                    // instead.
                    if (p == 3 || ((p == 2 || p == 7) && (isDoneAttackingThisTurn || ammo < 1)))
                    {
                        HexMap.Instance.HighlightHex(1, x.x, x.y);
                    }
                }
            }


            // Each neighbour gets its distance written before it is queued, so every hex enters
            // the queue at most once.
            if (IsMoveValid(x.x - 1, x.y))
            {
                visitedHex1[x.x - 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x - 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x + 1, x.y))
            {
                visitedHex1[x.x + 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x + 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y - 1))
            {
                visitedHex1[x.x, x.y - 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y - 1, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y + 1))
            {
                visitedHex1[x.x, x.y + 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y + 1, x.length + 1));
            }
            if (x.x % 2 == 0)
            {
                if (IsMoveValid(x.x - 1, x.y - 1))
                {
                    visitedHex1[x.x - 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y - 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y - 1))
                {
                    visitedHex1[x.x + 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y - 1, x.length + 1));
                }
            }
            else
            {
                if (IsMoveValid(x.x - 1, x.y + 1))
                {
                    visitedHex1[x.x - 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y + 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y + 1))
                {
                    visitedHex1[x.x + 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y + 1, x.length + 1));
                }
            }
        }
    }

    void HighLightAttack1(bool select, int length, int currentRow, int currentColumn)
    {
        // Recursive attack painting for the given hex. It uses visitedHex instead of the queue and
        // paints the same codes except 11. Its neighbour calls go to HighLightAttack, and at
        // length 0 it draws the attack border.
        if (nationType == AIPlayer.Instance.nation)
        {
            return;
        }
        if (isTransport) return;
        if (isDoneAttackingThisTurn && select) return;
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        if (visitedHex[currentRow, currentColumn] < length) return;

        if (currentColumn == column && row == currentRow)
        {
            ClearVisits();
        }
        HexMap.Instance.HighlightAttackHex(select, currentRow, currentColumn, false);
        visitedHex[currentRow, currentColumn] = length;
        if (!select)
        {
            HexMap.Instance.HighlightHex(3, currentRow, currentColumn);
            HexMap.Instance.ShowAttackable(select, currentRow, currentColumn, 10000, false);
        }
        else
        {
            if ((currentColumn != column || currentRow != row))
            {
                int p = HexMap.Instance.IsValidHighlightHex(currentRow, currentColumn);
                if (p == 2 && !isDoneAttackingThisTurn && length <= DamageRangeInfantry && ammo > 0)
                {
                    if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    {
                        HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                        HexMap.Instance.ShowAttackable(select, currentRow, currentColumn, length, false);
                    }
                }
                if (p == 7 && !isDoneAttackingThisTurn && length <= DamageRangeTank && ammo > 0)
                {
                    if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    {
                        HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                        HexMap.Instance.ShowAttackable(select, currentRow, currentColumn, length, false);
                    }
                }
                if (p == 8 && !isDoneAttackingThisTurn && length <= DamageRangeArtilery && ammo > 0)
                {
                    if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    {
                        HexMap.Instance.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                        HexMap.Instance.ShowAttackable(select, currentRow, currentColumn, length, false);
                    }
                }
                if (p == 3 || ((p == 2 || p == 7) && (isDoneAttackingThisTurn || ammo < 1)))
                {
                    HexMap.Instance.HighlightHex(1, currentRow, currentColumn);
                }
            }
        }
        if (length >= DamageRangeTank && length >= DamageRangeInfantry && length >= DamageRangeArtilery) return;
        HighLightAttack(select, length + 1, currentRow - 1, currentColumn);
        HighLightAttack(select, length + 1, currentRow + 1, currentColumn);
        HighLightAttack(select, length + 1, currentRow, currentColumn - 1);
        HighLightAttack(select, length + 1, currentRow, currentColumn + 1);
        if (currentRow % 2 == 1)
        {
            HighLightAttack(select, length + 1, currentRow - 1, currentColumn + 1);
            HighLightAttack(select, length + 1, currentRow + 1, currentColumn + 1);
        }
        else
        {
            HighLightAttack(select, length + 1, currentRow - 1, currentColumn - 1);
            HighLightAttack(select, length + 1, currentRow + 1, currentColumn - 1);
        }
        if (length == 0)
        {
            HexMap.Instance.HighLightAttackBorder(select, 3, false);

        }
    }

    public void HighlightCoverage(bool select, int length = -100, int currentRow = -100, int currentColumn = -100)
    {
        // Paints the air-defence area of an anti-aerial unit, a radius of 4 hexes. The -100
        // defaults mark the top-level call, which starts at the unit's own hex and clears
        // visitedHex. A hex under fog stops its branch. Selecting never paints the unit's own hex,
        // and deselecting resets every hex reached with 3.
        if (!isAntiAerial) return;
        if (gameObject == null) return;
        if (length == -100)
        {
            length = 0;//distance from this
            currentRow = row;
            currentColumn = column;
            ClearVisits();
        }
        if (HexMap.Instance.IsUnderFog(currentRow, currentColumn)) return;
        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) return;
        if (visitedHex[currentRow, currentColumn] < length) return;
        visitedHex[currentRow, currentColumn] = length;

        if (!select)
        {
            HexMap.Instance.HighlightHex(3, currentRow, currentColumn);

        }
        else
        {
            if ((currentColumn != column || currentRow != row))
            {
                HexMap.Instance.HighlightHex(1, currentRow, currentColumn);
            }
        }
        if (length >= 4) return;
        HighlightCoverage(select, length + 1, currentRow - 1, currentColumn);
        HighlightCoverage(select, length + 1, currentRow + 1, currentColumn);

        HighlightCoverage(select, length + 1, currentRow, currentColumn - 1);
        HighlightCoverage(select, length + 1, currentRow, currentColumn + 1);
        if (currentRow % 2 == 1)
        {
            HighlightCoverage(select, length + 1, currentRow - 1, currentColumn + 1);
            HighlightCoverage(select, length + 1, currentRow + 1, currentColumn + 1);
        }
        else
        {
            HighlightCoverage(select, length + 1, currentRow - 1, currentColumn - 1);
            HighlightCoverage(select, length + 1, currentRow + 1, currentColumn - 1);
        }
    }

    public bool CanAttack(WarUnit target, int attackRange, bool firstAttack)
    {
        // Checks run in order: dying, no ammo, mounted as transport, and, for a retaliation, the
        // cannotRetaliate flag.
        if (isDying) return false;
        if (ammo < 1) return false;
        if (isTransport) return false;
        if (!firstAttack && cannotRetaliate) return false;
        // Range is checked against the target type's range. Example: tankDamage with 2 entries and
        // no modifier refuses a tank at range 3.
        if (target.unitType == UnitType.Tank && attackRange > DamageRangeTank) return false;
        if (target.unitType == UnitType.Infantry && attackRange > DamageRangeInfantry) return false;
        if (target.unitType == UnitType.Artilery && attackRange > DamageRangeArtilery) return false;
        // A first attack is refused once this turn's attack is spent, and the unit named Fw190 is
        // held to that rule for retaliation too. A retaliation also needs the ReturnFire state.
        if (firstAttack || name == "Fw190") if (AttackedThisTurn())
            {
                return false;
            }
        if (!firstAttack && !combatState.IsEnabled(CombatStates.ReturnFire)) return false;
        // Direct-fire units need a line-of-sight result other than 0; artillery and mobile
        // artillery fire without it.
        if (unitType != UnitType.Artilery && !isMobileArtilery && HexMap.Instance.GetLOS(row, column, target.row, target.column, isSPG) == 0) return false;

        return true;
    }

    private float CalcDamage(WarUnit.UnitType target, int attackRange)
    {
        // Picks the damage table by target type; any target that is neither infantry nor tank uses
        // the artillery table.
        if (target == UnitType.Infantry) return DamageInfantry(attackRange);
        else if (target == UnitType.Tank) return DamageTank(attackRange);
        else return DamageArtilery(attackRange);

    }

    private IEnumerator WaitASec(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
    }

    public IEnumerator RotateTowardsTarget(WarUnit target)
    {
        // Turns the unit one facing at a time until it points at target. The six facings are
        // sprites named 0 to 5, chosen from the angle in the same sectors Moving uses. Buildings
        // do not turn.
        if (isBuilding) yield break;

        int desiredSprite = 0;

        if (target != null)
        {
            Vector3 dir = HexMap.Instance.GetMapPos(target.row, target.column) - HexMap.Instance.GetMapPos(row, column);
            float angle = Utils.AngleSigned(dir, new Vector3(1.0f, 0, 0), new Vector3(0, 0, -1));

            if (angle < 30 || angle > 330)
            {
                desiredSprite = 0;
            }
            else if (angle < 90)
            {
                desiredSprite = 5;
            }
            else if (angle < 150)
            {
                desiredSprite = 4;
            }
            else if (angle < 210)
            {
                desiredSprite = 3;
            }
            else if (angle < 270)
            {
                desiredSprite = 2;
            }
            else if (angle < 330)
            {
                desiredSprite = 1;
            }

            // The current facing is saved before turning, so a later call with a null target turns
            // back to it. The current sprite's name has to be a number for this conversion.
            old_sprite = Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
            desiredSprite %= 6;
        }
        else
        {
            desiredSprite = old_sprite;
        }

        if (desiredSprite >= 6) desiredSprite -= 6;
        if (desiredSprite < 0) desiredSprite += 6;
        int currentSprite = Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
 
        int turnStep = 1;

        // Turn the short way round. The step is -1 when the current facing is 1 or 2 ahead of the
        // desired one, or 4 or 5 behind it. Example: from 1 to 5 it steps down through 0 to 5, and
        // from 5 to 1 it steps up through 0 to 1. A difference of exactly 3 turns upward.
        if ((currentSprite > desiredSprite && currentSprite - desiredSprite < 3) || (currentSprite < desiredSprite && desiredSprite - currentSprite > 3)) turnStep = -1;

        while (currentSprite != desiredSprite)
        {
            currentSprite += turnStep;
            if (currentSprite >= 6)
            {
                currentSprite = 0;
            }
            else if (currentSprite <= -1)
            {
                currentSprite = 5;
            }

            // Each step waits 0.15 / turretRotationSpeed seconds, which is 0.075 s at the default
            // value of 2. The sprite test skips the update if the sprite has been destroyed during
            // the wait.
            yield return new WaitForSeconds(0.15f / turretRotationSpeed);
            if (sprite) sprite.spriteId = sprite.GetSpriteIdByName(currentSprite.ToString());
        }
    }
    public IEnumerator RotateTowardsTarget_Kv1Boss(WarUnit target)
    {
        // Turret turning for the boss, which has twelve facings in sprites 24 to 35. The
        // normalized direction selects a facing by its x component: one of seven sprites when y is
        // at most 0.01, and one of five otherwise.
        if (isBuilding) yield break;

        int desiredSprite = 0;

        if (target != null)
        {
            Vector3 dir = HexMap.Instance.GetMapPos(target.row, target.column) - HexMap.Instance.GetMapPos(row, column);
            dir.Normalize();
            if (dir.y <= 0.01f)
            {
                if (dir.x > 0.99f)
                {
                    desiredSprite = 31;
                }
                else if (dir.x > 0.66)
                {
                    desiredSprite = 32;
                }
                else if (dir.x > 0.54)
                {
                    desiredSprite = 33;
                }
                else if (dir.x > -0.22)
                {
                    desiredSprite = 34;
                }
                else if (dir.x > -0.55)
                {
                    desiredSprite = 35;
                }
                else if (dir.x > -0.66)
                {
                    desiredSprite = 24;
                }
                else if (dir.x >= -1f)
                {
                    desiredSprite = 25;
                }
            }
            else
            {
                if (dir.x > 0.66)
                {
                    desiredSprite = 30;
                }
                else if (dir.x > 0.54)
                {
                    desiredSprite = 29;
                }
                else if (dir.x > -0.22)
                {
                    desiredSprite = 28;
                }
                else if (dir.x > -0.55)
                {
                    desiredSprite = 27;
                }
                else
                {
                    desiredSprite = 26;
                }
            }

            old_sprite = Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
        }
        else
        {
            desiredSprite = old_sprite;
        }

        int currentSprite = Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);

        int turnStep = 1;

        // The same short-way rule as for six facings, with 6 as the half-turn. Example: from 35 to
        // 25 the step is +1, so 35 wraps to 24 and the turn stops at 25.
        if ((currentSprite > desiredSprite && currentSprite - desiredSprite < 6) || (currentSprite < desiredSprite && desiredSprite - currentSprite > 6)) turnStep = -1;

        while (currentSprite != desiredSprite)
        {
            currentSprite += turnStep;
            // Wraps the boss facing within 24 to 35. A value above 35 restarts at 24, and
            // anything below 24 restarts at 35.
            if (currentSprite > 35)
            {
                currentSprite = 24;
            }
            else if (currentSprite < 24)
            {
                currentSprite = 35;
            }

            yield return new WaitForSeconds(0.15f / turretRotationSpeed);
            if (sprite) sprite.spriteId = sprite.GetSpriteIdByName(currentSprite.ToString());
        }
    }
    //return the length in seconds of the effect

    public float ShowEffect(string effName)
    {
        // For fire, this plays the shot sound and then the visual effect; FiringAnimation splits
        // the returned value around the moment the damage lands. Sound priority runs sniper, AT
        // grenade, incendiary, then a default by unit type when shootingSound is null, and
        // shootingSound otherwise. A suppressive attack adds its effect only together with the
        // default sound.
        if (effName == "fire")
        {
            if (AttackModifiers.isSniperAttack)
            {
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Sniper);
            }
            else if (AttackModifiers.isATGrenadeAttack)
            {
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.AtGrenade);
            }
            else if (AttackModifiers.isIncendiaryAttack)
            {
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Molotov);
            }
            else if (shootingSound == null)
            {
                if (unitType == UnitType.Infantry)
                {
                    SoundManager.Instance.PlaySound("machine_gun");
                }
                else
                {
                    SoundManager.Instance.PlaySound("Grenade Explosion-SoundBible.com-2100581469");
                }
                if (AttackModifiers.isSuppressiveAttack)
                {
                    SoundManager.Instance.PlayEffect(SoundManager.SoundType.SuppressionFire);
                }
            }
            else
            {
                SoundManager.Instance.PlaySound(shootingSound);
            }
            Vector3 dest = Vector3.zero;
            // The aim point is the first descendant of the fire point for the current facing,
            // since GetComponentsInChildren lists the fire point itself at index 0; each fire
            // point therefore needs a child. Buildings skip aiming and play a rifle effect at fire
            // point 0.
            if (!isBuilding) dest = firepoint[Int32.Parse(sprite.CurrentSprite.name)].transform.GetComponentsInChildren<Transform>()[1].position; else return ScrollTextManager.Instance.ShowRifleEffect(firepoint[0].position, fireEffectName);
            // The effect branches are tried in order, and the first match returns: Katusha with
            // length 0, Bf_Mg, flamethrower, the named machine-gun units, any other infantry,
            // Gustav, barrage, then the general case. Bf_Mg and the general case halve the
            // reported length, and Gustav doubles it.
            if (fireEffectName == "Katusha")
            {
                ScrollTextManager.Instance.ShowKatushaFire(transform.position, Target.transform.position);
                return 0f;
            }

            if (fireEffectName == "Bf_Mg")
            {
                return ScrollTextManager.Instance.ShowFireEffectNonRotation(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position,
                Utils.AngleSigned(dest - firepoint[Int32.Parse(sprite.CurrentSprite.name)].position, new Vector3(1.0f, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName, 0) / 2f;
            }
            if (isFlamethrower)
            {
                return ScrollTextManager.Instance.ShowFlamethrower(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position,
                Utils.AngleSigned(dest - firepoint[Int32.Parse(sprite.CurrentSprite.name)].position, new Vector3(1.0f, 0, 0), new Vector3(0, 0, 1)));
            }

            if (name == "Inf_Mg34" || name == "Maxim" || name == "Inf_Paratrooper" || name == "Dp28")
            {
                return ScrollTextManager.Instance.ShowMachineGunEffect(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position,
                Target.transform.position, (Target.transform.position - transform.position).normalized, fireEffectName);
            }
            if (unitType == UnitType.Infantry)
            {
                return ScrollTextManager.Instance.ShowRifleEffect(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position, fireEffectName);
            }
            if (name == "Gustav")
            {
                // Gustav fires at a fixed angle of 300 from fire point 0, and its GustavScript is
                // flagged to shoot.
                gameObject.GetComponent<GustavScript>().canShoot = true;
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[0].position,
             300f, fireEffectSpeed, fireEffectName, 0) * 2f;
            }
            if (AttackModifiers.isBarrageAttack)
            {
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position,
                Utils.AngleSigned(dest - firepoint[Int32.Parse(sprite.CurrentSprite.name)].position, new Vector3(1.0f, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName, 1);
            }
            else if (!isBuilding)
            {
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[Int32.Parse(sprite.CurrentSprite.name)].position,
                Utils.AngleSigned(dest - firepoint[Int32.Parse(sprite.CurrentSprite.name)].position, new Vector3(1.0f, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName, 0) / 2f;
            }
        }
        else if (effName == "shrapnel")
        {
            // Shrapnel is shown at this unit's own position, so callers invoke it on the unit
            // being hit.
            return ScrollTextManager.Instance.ShowShrapnel(transform.position);
        }
        return 0f;
    }

    public void NotifyUnitNear(int coming, Nation nation)
    {
        // Adds coming to the adjacent count for the given nation and then judges the unit again.
        // More than 5 adjacent enemies make it surrender: it is marked dying, HexMap is told of
        // the death, and it fades out through the same iTween path as a destroyed unit. More than
        // 3 flank it, which doubles the damage it takes in Attack and turns its digits red.
        if (nation == Nation.German)
        {
            germansNearHex += coming;
        }
        else
        {
            russiansNearHex += coming;
        }

        if ((nationType == Nation.Russian && germansNearHex > 5) || (nationType == Nation.German && russiansNearHex > 5))
        {
            isDying = true;
            ScrollTextManager.Instance.ShowText(transform.position, "Surrendered");
            sprite.spriteId = sprite.GetSpriteIdByName("dead");
            HexMap.Instance.NotifyDeath(row, column);
            Hashtable hash = new Hashtable();
            hash.Add("from", 1f);
            hash.Add("to", 0f);
            hash.Add("delay", 0.5f);
            hash.Add("time", 1.5f);
            hash.Add("easetype", iTween.EaseType.easeInExpo);
            hash.Add("onupdate", "DyingAnimation");
            hash.Add("oncomplete", "KillUnit");
            iTween.ValueTo(gameObject, hash);
        }
        else if ((nationType == Nation.Russian && germansNearHex > 3) || (nationType == Nation.German && russiansNearHex > 3))
        {
            // The Flanked text and the one-time tip appear only when the unit first becomes
            // flanked.
            if (!flanked)
            {
                ScrollTextManager.Instance.ShowText(transform.position, "Flanked");
                flanked = true;
                if (PlayerPrefs.GetInt("bubbleInfo_flanked") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
                {
                    PlayerPrefs.SetInt("bubbleInfo_flanked", 1);
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_flanked"), transform.position, "Flanked");
                }
            }
        }
        else
        {
            flanked = false;
        }
    }

    private void ReHighLighting(bool select)
    {
        // Redraws or clears this unit's range highlights and the selected-unit marker, but only
        // during the human player's turn. Before redrawing, it asks HexMap to move on to the next
        // queued unit, and it continues only if WhatIsSelected reports 1 for this unit.
        if (!HumanPlayer.Instance.Active) return;
        if (select)
        {
            HexMap.Instance.SelectUnitInQueue();
            if (HexMap.Instance.WhatIsSelected(this) != 1) return;
        }

        HighlighMovement(select, MovementLeft, row, column);
        HighLightAttack(select, 0, row, column);
        if (!select)
        {
            SelectedUnitPrefab.Instance.Deselect();
        }
        else
        {
            SelectedUnitPrefab.Instance.SelectUnit(this);
        }

    }

    public IEnumerator FiringAnimation(WarUnit target)
    {
        // Plays one shot and applies its damage halfway through the effect. Tanks and artillery
        // recoil: they move 0.025 away from the target over 0.2 s and return over 0.6 s, with a
        // quarter of that distance for Pz2, so the net movement is zero.
        if (!isBuilding)
        {
            Vector3 dir = HexMap.Instance.GetMapPos(target.row, target.column) - HexMap.Instance.GetMapPos(row, column);
            dir.Normalize();
            dir = dir / (-40f);
            if (name == "Pz2")
            {
                dir = dir / 4f;
            }


            Hashtable param = new Hashtable();
            param.Add("amount", dir);
            param.Add("time", 0.2f);
            param.Add("easetype", iTween.EaseType.easeOutBounce);

            if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
            {
                iTween.MoveBy(gameObject, param);
            }
            Hashtable param2 = new Hashtable();
            param2.Add("amount", -dir);
            param2.Add("time", 0.6f);
            param2.Add("delay", 0.2f);
            param2.Add("easetype", iTween.EaseType.linear);
            if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
            {
                iTween.MoveBy(gameObject, param2);
            }

        }

        float effectLength = ShowEffect("fire");

        // Damage lands after half the effect. It is calculatedDamage per head of the attacker's
        // strength rounded up; example: 12 at strength 7.3 gives 12 × 8 = 96. The losses returned
        // are kept in lossesCaused for the experience award in Attack, and on a miss the previous
        // value stays.
        yield return new WaitForSeconds(effectLength / 2f);
        if (hitRoll < hitThreshold)
        {
            lossesCaused = target.RecieveDamage(calculatedDamage * Mathf.CeilToInt(unitSize), true);
        }

        // Indirect-fire units show shrapnel on the target 0.4 s later, and incendiary attacks wait
        // 2.5 s for the burning effect.
        if (unitType == UnitType.Artilery || isMobileArtilery || name == "Mortar")
        {
            yield return new WaitForSeconds(0.4f);
            target.ShowEffect("shrapnel");
        }
        if (AttackModifiers.isIncendiaryAttack)
        {
            ScrollTextManager.Instance.ShowBurningEffect(target.transform.position);
            yield return new WaitForSeconds(2.5f);
        }

        // GOLIATH destroys itself with unmitigable damage and hides its renderer; its own
        // ApplyDamageResult runs later in Attack.
        if (name == "GOLIATH")
        {
            HexMap.Instance.SelectWarUnit(row, column, false);
            RecieveDamage(10000f, false);
            renderer.enabled = false;
        }
        yield return new WaitForSeconds(effectLength / 2f);
    }
    public IEnumerator Attack(WarUnit target, bool firstAttack, int attackRange, bool isSupportFireFromArtilery = false)
    {
        // Runs one side of an exchange as a coroutine. A first attack waits for the target's
        // retaliation, which is this same method called with firstAttack false. Each side then
        // commits its own pending losses with ApplyDamageResult. Damage is computed and the hit
        // rolled before FiringAnimation applies the damage.
        Target = target;
        // A fresh exchange sets the roles, clears the indirect and critical flags on both sides,
        // and points the target back at this unit for retaliation and logging.
        if (firstAttack || isSupportFireFromArtilery)
        {
            isAttacker = true;
            target.isAttacker = false;
            isBrokenArrowAttack = false;
            target.isBrokenArrowAttack = false;
            isCriticalHit = false;
            target.isCriticalHit = false;
            target.Target = this;
        }
        // A refused attack still commits this unit's pending losses and frees the target, so a
        // defender that cannot retaliate commits the damage it just took here.
        if (!CanAttack(target, attackRange, firstAttack))
        {
            DebugVerbose("Cannot attack: " + target);
            Debug.Log("Cannot attack: " + target, gameObject);
            DebugVerbose("Setting target idle: " + target.name);
            target.IsIdle = true;
            ApplyDamageResult();
            yield break;
        }

        if (isSupportFireFromArtilery)
        {
            ScrollTextManager.Instance.ShowText(transform.position, "Support");
            if (PlayerPrefs.GetInt("bubbleInfo_Support") == 0 && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_Support", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_Support"), transform.position, "Support");
            }
        }

        // From here on the unit is busy: the undo history is cleared, both ability buttons are
        // disabled and the move icon shows its spent state.
        IsIdle = false;
        UndoSystem.Instance.Reset();
        interfaceUnit.SetAbility(1, false);
        interfaceUnit.SetAbility(2, false);
        if (selectionIcon2) selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");

        // AI attacks pause for 0.8 s before the turret turns.
        if (nationType == AIPlayer.Instance.nation)
        {
            yield return new WaitForSeconds(0.8f);
        }
        ReHighLighting(false);

        yield return StartCoroutine(RotateTowardsTarget(target));

        // An ambushing unit fires from camouflage using its range-1 damage whatever the real
        // distance, doubled as the Ambush ability gives (its modifiers were reset when the turn
        // ended). Firing also ends the camouflage.
        if (isCamouflaged)
        {
            IsCamouflaged = false;
            AttackModifiers.DamageMultiplierTank *= 2;
            AttackModifiers.DamageMultiplierInfantry *= 2;
            calculatedDamage = CalcDamage(target.unitType, 1);
        }
        else
        {
            calculatedDamage = CalcDamage(target.unitType, attackRange);
        }

        if (!firstAttack)
        {
            calculatedDamage *= 1f;
        }
        // The damage multipliers chain. A smoke screen on the target keeps 10%, a flanked target
        // takes double, and a line-of-sight result of 1 for a direct-fire unit halves the damage
        // and marks the shot indirect. Example: base 20 against a flanked target with indirect
        // sight gives 20 × 2 × 0.5 = 20.
        if (Target.combatState.IsEnabled(CombatStates.SmokeScreen))
        {
            calculatedDamage *= 0.1f;
        }
        if (Target.flanked)
        {
            calculatedDamage *= 2f;
        }
        if (HexMap.Instance.GetLOS(row, column, target.row, target.column, isSPG) == 1 && unitType != UnitType.Artilery && !isMobileArtilery)
        {
            isBrokenArrowAttack = true;
            calculatedDamage *= 0.5f;
        }
        // Hit roll. hitRoll is a uniform value in [0, 10) and hitThreshold is the accuracy divided by ten, so
        // a hit needs hitRoll < hitThreshold. Example: accuracy 85 gives hitThreshold 8.5, which is about an 85% hit
        // chance. Accuracy of 100 or more always hits.
        hitRoll = UnityEngine.Random.Range(0f, 100f) % 10f;
        hitThreshold = Accuracy / 10;
        // At range 1 hitRoll becomes -1, and -1 is below any hitThreshold that is not negative, so adjacent
        // attacks hit whenever accuracy is not negative.
        if (attackRange == 1) hitRoll = -1;
        // After a German miss the "missedHit" flag is set. The next German attack then takes this
        // branch even if the roll failed, and the flag is cleared again. The branch sets hitRoll below
        // hitThreshold, so FiringAnimation and the XP award below count it as the hit it is.
        if (hitRoll < hitThreshold || (PlayerPrefs.GetInt("missedHit" + nationType.ToString()) == 1 && nationType == Nation.German))
        {
            if (nationType == Nation.German) PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 0);
            hitRoll = hitThreshold - 1;


            // Critical roll. criticalRoll is a whole number from 0 to 99. The test needs an even tens
            // digit and a units digit of 0, so only 0, 20, 40, 60 and 80 qualify, a 5% chance.
            int criticalRoll = UnityEngine.Random.Range(0, 100);
            // The nation's critical key must be 0. After a German critical it stays 1 until the
            // next German hit without one, so German criticals never come twice running. A
            // critical multiplies damage by 1.25 and sets the German missed flag, so the next
            // German attack is a forced hit. It also sets the target nation's deflected flag, so
            // this hit cannot be deflected.
            if ((criticalRoll / 10) % 2 == 0 && (criticalRoll % 10 == 0) && PlayerPrefs.GetInt("criticalHit" + nationType.ToString()) == 0)
            {
                isCriticalHit = true;
                if (nationType == Nation.German) PlayerPrefs.SetInt("criticalHit" + nationType.ToString(), 1);
                calculatedDamage *= 1.25f;
                if (target.unitType == UnitType.Infantry)
                {
                    ScrollTextManager.Instance.ShowText(target.transform.position, "Routed");
                }
                else
                {
                    ScrollTextManager.Instance.ShowText(target.transform.position, "Penetrated");
                }
                if (nationType == Nation.German) PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 1);
                PlayerPrefs.SetInt("deflectedHit" + target.nationType.ToString(), 1);
            }
            else if (nationType == Nation.German)
            {
                PlayerPrefs.SetInt("criticalHit" + nationType.ToString(), 0);
            }
            // Barrage and suppressive hits apply their state to the target now, before the damage
            // lands in FiringAnimation.
            if (AttackModifiers.isBarrageAttack)
            {
                target.combatState.Enable(CombatStates.ShellShocked);
            }
            if (AttackModifiers.isSuppressiveAttack)
            {
                target.combatState.Enable(CombatStates.Supressed);
            }
        }
        else
        {
            // A miss sets the German missed flag, so the next German attack is a forced hit. It
            // also sets the target nation's deflected flag, so that nation's next mitigable hit
            // skips its deflection roll.
            if (nationType == Nation.German) PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 1);
            PlayerPrefs.SetInt("deflectedHit" + target.nationType.ToString(), 1);
        }





        yield return StartCoroutine(FiringAnimation(target));
        // Experience for a German hit is damage per head times the losses caused. Example: 12 ×
        // 2.5 = 30, added both to xp and to the saved profile.
        if (hitRoll < hitThreshold)
        {
            if (nationType == Nation.German)
            {
                xp += calculatedDamage * lossesCaused;
                PlayerProfile.Instance.AddXP(gameObject, calculatedDamage * lossesCaused);
            }
        }
        else
        {
            if (nationType == Nation.Russian)
            {
                Console.Instance.AddEvent(printableName + " missed.");
            }
            else
            {
                Console.Instance.AddEvent("<color=#960000ff>" + printableName + " missed. </color>");
            }
            ScrollTextManager.Instance.ShowText(transform.position, "Missed");
        }
        // Ammo falls by AmmoMultiplier, which is 1 unless an ability set it.
        ammo -= AttackModifiers.AmmoMultiplier;


        // Only a first attack waits here for the target's retaliation, and only a first attack
        // marks this turn's attack as spent.
        if (firstAttack)
        {
            if (cannotMoveAfterShoot)
            {
                movementLeft = -3;
            }
            if (target != null)
            {
                yield return StartCoroutine(target.Attack(this, false, attackRange));
            }
            isDoneAttackingThisTurn = true;

            // Initiative: when the exchange leaves the target dying, a non-artillery unit with
            // hasInitiative keeps its attack for this turn.
            if (target != null && target.isDying && unitType!=WarUnit.UnitType.Artilery && unitType!=WarUnit.UnitType.Artilery && hasInitiative)
            {
                ScrollTextManager.Instance.ShowText(transform.position, "Initiative");
                if (PlayerPrefs.GetInt("bubbleInfo_initiative") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
                {
                    PlayerPrefs.SetInt("bubbleInfo_initiative", 1);
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_initiative"), transform.position, "Initiative");
                }
                isDoneAttackingThisTurn = false;
            }
            // Non-persistent ability modifiers are cleared after the unit's own attack, while a
            // retaliation instead counts toward combat fatigue.
            AttackModifiers.Reset(false);
        }
        else
        {
            combatState.Retaliate();
        }
        // Support fire commits the target's pending losses as well as this unit's own.
        if (isSupportFireFromArtilery)
        {
            target.ApplyDamageResult();
        }
        ApplyDamageResult();
        // Redraw this unit's ranges only when SelectUnitInQueue returns false, the unit is still
        // alive, and it can still attack.
        if (firstAttack && !HexMap.Instance.SelectUnitInQueue() && !isDying && !isDoneAttackingThisTurn)
        {
            ReHighLighting(true);
        }

        if (AIPlayer.Instance.Active)
        {
            SelectedUnitPrefab.Instance.Deselect();
        }
    }

    private IEnumerator DoDodgeAnimation()
    {
        // Plays frames 12 to 23 at 1/12 s each, about one second in all, then returns to sprite 2
        // and shows Dodge.
        int i = 12;
        while (i <= 23)
        {
            sprite.spriteId = sprite.GetSpriteIdByName(i.ToString());
            yield return new WaitForSeconds(0.08333333f);
            i++;
        }
        sprite.spriteId = sprite.GetSpriteIdByName("2");
        ScrollTextManager.Instance.ShowText(transform.position, "Dodge");
    }
    //can be deflected and whatELSE
    //returns the amount of losses
    public float RecieveDamage(float damage, bool mitigableDamage = true)
    {
        // The log suffixes come from Target, the unit dealing this damage: its first matching
        // attack modifier, an indirect mark, a critical mark, and the grid distance written in
        // hundreds of metres, so distance 3 reads 300m.
        string sufix = string.Empty;
        string suffix2 = string.Empty;
        string suffix3 = string.Empty;
        if (Target)
        {
            if (Target.AttackModifiers.isAPCRAttack)
            {
                sufix = "(APCR)";
            }
            else if (Target.AttackModifiers.isATGrenadeAttack)
            {
                sufix = "(AT Grenade)";
            }
            else if (Target.AttackModifiers.isBarrageAttack)
            {
                sufix = "(Barrage)";
            }
            else if (Target.AttackModifiers.isChargeAttack)
            {
                sufix = "(Charge)";
            }
            else if (Target.AttackModifiers.isIncendiaryAttack)
            {
                sufix = "(Incendiary)";
            }
            else if (Target.AttackModifiers.isSniperAttack)
            {
                sufix = "(Sniper)";
            }
            else if (Target.AttackModifiers.isSuppressiveAttack)
            {
                sufix = "(Suppresive)";
            }
            if (Target.isBrokenArrowAttack)
            {
                suffix2 = "(indirect)";
            }
            if (Target.isCriticalHit)
            {
                sufix += " (Critical)";
            }
            suffix3 = " " + HexMap.Instance.ManhattanDistance(row, column, Target.row, Target.column) + "00m";
        }
        // Overrides from PlayerPrefs: GOD sets damage to German units to zero, and ONESHOT raises
        // damage to Russian units to 10000.
        if (PlayerPrefs.GetInt("GOD") == 1 && nationType == Nation.German)
        {
            damage = 0f;
        }
        if (PlayerPrefs.GetInt("ONESHOT") == 1 && nationType == Nation.Russian)
        {
            damage = 10000f;
        }
        // Mitigable damage can be avoided entirely. Fw190 dodges when a uniform roll in [0, 10) is
        // below 6, a 60% chance, and a dodge also spends its attack for the turn.
        if (mitigableDamage)
        {
            float rnd = UnityEngine.Random.Range(0f, 10f);
            if (name == "Fw190" && rnd < 6)
            {
                StartCoroutine(DoDodgeAnimation());
                isDoneAttackingThisTurn = true;
                return 0f;
            }
            else if (name == "Kv1Boss")
            {
                // kv1Counter starts at -99, meaning not yet hit. The first hit sets it to 3. The
                // boss then deflects three hits, and on the fourth its tracks are damaged: the
                // counter drops to -1, the unit is immobilised, and that hit goes through.
                // ResetTurn keeps it immobile once the counter is -1.
                if (kv1Counter == -99) kv1Counter = 3;
                if (kv1Counter > 0)
                {
                    ScrollTextManager.Instance.ShowText(transform.position, "Deflected");
                    Console.Instance.AddEvent("<color=#960000ff>" + printableName + " deflected the hit. </color>");
                    kv1Counter--;
                    return 0f;

                }
                else if (kv1Counter == 0)
                {
                    kv1Counter--;
                    ScrollTextManager.Instance.ShowText(transform.position, "Immobile");
                    Console.Instance.AddEvent(printableName + "'s tracks got damaged and is now immobile.");
                    sprite.SetSprite(GameObject.Find("Kv1Boss_Example").GetComponent<tk2dSprite>().Collection, 4);
                    movementLeft = -3;
                }
            }
            // Hetzer and Js2 deflect on an even roll above 50, which is 24 of the 100 values, a
            // 24% chance. These two units skip the deflected-flag rule below.
            if (name == "Hetzer" || name == "Js2")
            {
                int roll = UnityEngine.Random.Range(0, 100);
                if (roll > 50 && roll % 2 == 0)
                {
                    ScrollTextManager.Instance.ShowText(transform.position, "Deflected");
                    if (nationType == Nation.German)
                    {
                        Console.Instance.AddEvent(printableName + " deflected the hit.");
                    }
                    else
                    {
                        Console.Instance.AddEvent("<color=#960000ff>" + printableName + " deflected the hit. </color>");
                    }
                    return 0f;
                }

            }
            else if (PlayerPrefs.GetInt("deflectedHit" + nationType.ToString()) == 0)
            {
                // Other units roll their deflection percent only while their nation's deflected
                // flag is 0. A deflection sets the flag to 1, and a hit arriving while it is 1
                // clears it instead of rolling. So a deflection, a miss against this nation or a
                // critical rules out deflecting the next mitigable hit. Target must be set when a
                // deflect chance is non-zero, since its type is read.
                if (deflectAgainstTank > 0 && Target.unitType == UnitType.Tank)
                {
                    int roll = UnityEngine.Random.Range(0, 100);

                    if (roll < deflectAgainstTank)
                    {
                        ScrollTextManager.Instance.ShowText(transform.position, "Deflected");
                        PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 1);
                        if (PlayerPrefs.GetInt("bubbleInfo_deflect") == 0 && BubbleInfo.Instance != null)
                        {
                            PlayerPrefs.SetInt("bubbleInfo_deflect", 1);
                            BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_deflect"), transform.position, TextManager.GetText("bubbleInfo_deflect_Title"));
                        }
                        if (nationType == Nation.German)
                        {
                            Console.Instance.AddEvent(printableName + " deflected the hit.");
                        }
                        else
                        {
                            Console.Instance.AddEvent("<color=#960000ff>" + printableName + " deflected the hit. </color>");
                        }
                        return 0f;
                    }
                }
                else if (deflectAgainstInfantry > 0 && Target.unitType == UnitType.Infantry)
                {
                    int roll = UnityEngine.Random.Range(0, 100);
                    if (roll < deflectAgainstInfantry)
                    {

                        ScrollTextManager.Instance.ShowText(transform.position, "Deflected");
                        PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 1);
                        if (nationType == Nation.German)
                        {
                            Console.Instance.AddEvent(printableName + " deflected the hit.");
                        }
                        else
                        {
                            Console.Instance.AddEvent("<color=#960000ff>" + printableName + " deflected the hit. </color>");
                        }
                        return 0f;
                    }
                }
            }
            else
            {
                PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 0);
            }

        }
        // The reductions divide in turn: the hex defense bonus, then 1.25 for entrenchment, then
        // this unit's own DefenseMultiplier. Entrenchment counts only when HexMap's selected unit
        // exists and is not a flamethrower. Example: 300 on a 1.5 hex while entrenched gives 300 /
        // 1.5 / 1.25 = 160.
        damage /= HexMap.Instance.GetDefenseBonusAtHex(row, column);
        if (isEntrenched && HexMap.Instance.selectedUnit != null && !HexMap.Instance.selectedUnit.isFlamethrower)
        {
            damage /= 1.25f;
        }
        damage /= AttackModifiers.DefenseMultiplier;

        // Strength is a pool of unitSize × Health hit points. Example: strength 10, Health 100 and
        // damage 250 leave 750, so unitSizeAux becomes 7.5. ObjectivesManager is credited with no
        // more than the pool, and unitSize itself stays unchanged until ApplyDamageResult.
        float poolLeft = unitSize * Health - damage;
        ObjectivesManager.Instance.DamageReceived(nationType, damage < unitSize * Health ? damage : unitSize * Health);

        unitSizeAux = poolLeft / Health;
        // Destroyed: the reported losses are the whole strength, and the result is committed at
        // once.
        if (unitSizeAux <= 0f)
        {
            float lossAbs = unitSize;
            if (Target)
            {
                if (nationType == Nation.Russian)
                {
                    Console.Instance.AddEvent(Target.printableName + " attacked" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage " + sufix + ".");
                }
                else
                {
                    Console.Instance.AddEvent("<color=#960000ff>" + Target.printableName + " attacked" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage " + sufix + ". </color>");
                }
            }
            ApplyDamageResult();
            return lossAbs;
        }
        else
        {
            // A non-infantry unit that falls below strength 5 gets one hurt-smoke effect, detected
            // by the child name SmokeHurt.
            if (transform.FindChild("SmokeHurt") == null && unitSizeAux < maxUnitSize && unitSizeAux < 5f && unitType != WarUnit.UnitType.Infantry)
            {

                ScrollTextManager.Instance.ShowHurtSmoke(true, transform);
            }
            // Losing more than 6 in one hit suppresses the unit, and suppression also starts its
            // retreat.
            if (unitSize - unitSizeAux > 6f)
            {
                combatState.Enable(CombatStates.Supressed);
            }
            // isAttacker false means this unit was attacked, so the log says attacked; true means
            // it started the exchange, so this hit is a retaliation.
            if (isAttacker == false)
            {
                if (Target)
                {
                    if (nationType == Nation.Russian)
                    {
                        Console.Instance.AddEvent(Target.printableName + " attacked" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage " + sufix + ".");
                    }
                    else
                    {
                        Console.Instance.AddEvent("<color=#960000ff>" + Target.printableName + " attacked" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage " + sufix + ". </color>");
                    }
                }
            }
            else if (Target)
            {
                if (nationType == Nation.Russian)
                {
                    Console.Instance.AddEvent(Target.printableName + " retaliated" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage.");
                }
                else
                {
                    Console.Instance.AddEvent("<color=#960000ff>" + Target.printableName + " retaliated" + suffix2 + " " + printableName + " from" + suffix3 + " for " + Mathf.FloorToInt(damage) + " damage. </color>");
                }
            }
            if (nationType == Nation.Russian)
            {
                if (combatState.IsEnabled(CombatStates.CombatFatigue))
                {
                    Console.Instance.AddEvent(printableName + " is now fatigued and won't retaliate this turn.");
                }
                if (combatState.IsEnabled(CombatStates.Supressed))
                {
                    Console.Instance.AddEvent(printableName + " is now suppressed and won't retaliate this turn.");
                }
                if (combatState.IsEnabled(CombatStates.CombatFatigue))
                {
                    Console.Instance.AddEvent(printableName + " is now fatigued and won't retaliate this turn.");
                }
            }
            else
            {
                if (combatState.IsEnabled(CombatStates.CombatFatigue))
                {
                    Console.Instance.AddEvent("<color=#960000ff>" + printableName + " is now fatigued and won't retaliate this turn.</color>");
                }
                if (combatState.IsEnabled(CombatStates.Supressed))
                {
                    Console.Instance.AddEvent("<color=#960000ff>" + printableName + " is now suppressed and won't retaliate this turn.</color>");
                }
                if (combatState.IsEnabled(CombatStates.CombatFatigue))
                {
                    Console.Instance.AddEvent("<color=#960000ff>" + printableName + " is now fatigued and won't retaliate this turn.</color>");
                }
            }
            // Returns the strength this hit removed. With zero damage the difference is 0, and the
            // whole unitSize is returned instead.
            return unitSize - unitSizeAux > 0 ? unitSize - unitSizeAux : unitSize;
        }
    }

    public void DebugVerbose(string toPrint)
    {
        // Logs with the current turn number, and only when debugVerbose is set on this unit.
        if (debugVerbose)
        {
            Debug.Log(ObjectivesManager.Instance.turnsPassed + " " + toPrint, gameObject);
        }
    }

    IEnumerator beginBeingIdle()
    {
        // Waits 1 s for AI units during the AI's turn and 0.05 s otherwise, then marks the unit
        // idle. A German unit that has attacked is then deselected, which needs the idle state
        // first because SelectUnit refuses busy units.
        if (nationType == AIPlayer.Instance.nation && AIPlayer.Instance.Active)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(0.05f);
        }
        DebugVerbose("Unit is now idle");
        IsIdle = true;
        if (nationType == Nation.German && isDoneAttackingThisTurn)
        {
            SelectUnit(false);
        }
    }

    public void ApplyDamageResult()
    {
        // Commits unitSizeAux into unitSize and does nothing for a unit already dying. A survivor
        // reports its loss to SustainLosses, which can suppress it, then goes idle after a short
        // delay and checks for promotion.
        if (isDying) return;
        if (unitSizeAux > 0)
        {
            combatState.SustainLosses(unitSize - unitSizeAux);
        }
        unitSize = unitSizeAux;

        distanceFromDoer = 10000;
        // Death: the unit is marked idle before SelectUnit(false), which refuses busy units, and
        // its collider is disabled. A unit with a SpecialTrain component leaves its death to that
        // component. Any other unit plays the death effect and sound and fades out over 1.5 s
        // after a 0.5 s delay, and KillUnit runs when the fade ends.
        if (unitSize <= 0f)
        {
            ObjectivesManager.Instance.UnitDied(nationType);
            IsIdle = true;
            collider.enabled = false;
            isDying = true;
            if (Target)
            {
                Target.IsIdle = true;
            }
            SelectUnit(false);
            HexMap.Instance.NotifyDeath(row, column);
            if (GetComponent<SpecialTrain>() != null)
            {
                GetComponent<SpecialTrain>().NotifyDeath();
            }
            else
            {
                if (Target != null)
                {
                    ScrollTextManager.Instance.ShowDieEffect(transform.position, (transform.position - Target.transform.position).normalized, !(unitType == UnitType.Infantry));

                }
                SoundManager.Instance.PlaySound("die_explosion");
                Hashtable hash = new Hashtable();
                hash.Add("from", 1f);
                hash.Add("to", 0f);
                hash.Add("delay", 0.5f);
                hash.Add("time", 1.5f);
                hash.Add("easetype", iTween.EaseType.easeInExpo);
                hash.Add("onupdate", "DyingAnimation");
                hash.Add("oncomplete", "KillUnit");
                iTween.ValueTo(gameObject, hash);
            }
        }
        else
        {
            StartCoroutine(beginBeingIdle());
            CheckPromotion();
        }
    }
    void DyingAnimation(float val)
    {
        // iTween callback that sets the sprite's alpha as it falls from 1 to 0.
        sprite.color = new Color(1f, 1f, 1f, val);
    }
    /// <summary>
    /// Final removal, also available from the inspector context menu. It frees the hex for this
    /// nation, informs the owning side, and destroys the object, except for Officer_Car, which
    /// opens the documents window instead.
    /// </summary>
    [ContextMenu("Kill unit")]
    void KillUnit()
    {
        HexMap.Instance.NotifyMovedUnit(row, column, false, nationType);
        if (nationType == Nation.Russian)
        {
            isDying = true;

            AIPlayer.Instance.RussianDied();
        }
        if (nationType == Nation.German)
        {
            HumanPlayer.Instance.UnitDied(this);

            if (PlayerPrefs.GetInt("bubbleInfo_additionalUnits") == 0 && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_additionalUnits", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_additionalUnits"), transform.position, "AdditionalUnits");
            }
        }
        if (name == "Officer_Car")
        {
            StartCoroutine(CameraScript.Instance.ShowDocumentsWindow(gameObject));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    
    public void ResetTurn()
    {
        // Start-of-turn refresh: the icons return to their unspent sprites, the combat states are
        // counted down, ability modifiers are fully reset including persistent ones and the
        // movement bonus, and both ability buttons are enabled.
        if (selectionIcon1) {
            selectionIcon1.SetActive(true);
            selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_a");
        }
        if (selectionIcon2) {
            selectionIcon2.SetActive(true);
            selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_a");
        }

        combatState.EndTurn();
        AttackModifiers.Reset(true);

        interfaceUnit.SetAbility(1, true);
        interfaceUnit.SetAbility(2, true);

		// A unit on a hedgehog hex gets 1 movement point instead of its range.
		if(HexMap.Instance.IsHedgehogHex(row, column))
		{
			movementLeft = 1;
		}
		else
		{
			movementLeft = MovementRange;
		}
        
        // Shell shock and the boss with damaged tracks hold movement at -3 for the whole turn.
        if (combatState.IsEnabled(CombatStates.ShellShocked))
        {
            movementLeft = -3;
        }
        if (name == "Kv1Boss" && kv1Counter == -1)
        {
            movementLeft = -3;
        }



        isDoneAttackingThisTurn = false;
        // Player-nation units standing on a mine hex lose 20% of their hit-point pool at each
        // reset, as mitigable damage. Example: strength 10 and Health 100 give 200 before the
        // reductions.
        if (HexMap.Instance.IsMineHex(row, column) && nationType != AIPlayer.Instance.nation)
        {
            RecieveDamage((Health * unitSize) * 0.2f);
            ApplyDamageResult();
        }
        // The AI controller's per-turn movement counter restarts at 0.
        if (gameObject.GetComponent<AIController>() != null)
        {
            gameObject.GetComponent<AIController>().movement = 0;
        }


        // Units still on water keep both ability buttons disabled.
        if (isOnWater)
        {
            interfaceUnit.SetAbility(1, false);
            interfaceUnit.SetAbility(2, false);
        }
    }

    public void FireOnWatchedHexagon(WarUnit target)
    {
        // Fires from ambush at a unit that entered a watched hex. The watch registrations are
        // removed, the unit shows sprite 1, the target's distance is stored, and HexMap.Action
        // starts the exchange.
        AddHexagonsToWatch(false);
        target.IsIdle = true;

        sprite.spriteId = sprite.GetSpriteIdByName("1");

        target.distanceFromDoer = HexMap.Instance.ManhattanDistance(row, column, target.row, target.column);
        HexMap.Instance.Action(this, target);
    }

    bool IsMoveValid(int x, int y)
    {
        // Queue test shared by the breadth-first searches: the hex must be inside HexMap's bounds
        // and not yet have a distance in visitedHex1, where a negative value means unvisited.
        if (x < 0 || y < 0 || x >= HexMap.Instance.rows || y >= HexMap.Instance.columns) return false;
        return visitedHex1[x, y] < 0;
    }

    public bool CheckEnemySurroundings()
    {

        // Breadth-first search out to distance 3 over a grid sized to the map. It returns false,
        // with a message, at the first hex of code 2, 7 or 8 whose unit is not camouflaged, and
        // true once the search passes distance 3 or runs out of hexes.
        hexQueue = new Queue<pos>();
        visitedHex1 = new int[HexMap.Instance.rows, HexMap.Instance.columns];
        for (int i = 0; i < HexMap.Instance.rows; i++)
        {
            for (int j = 0; j < HexMap.Instance.columns; j++)
            {
                visitedHex1[i, j] = -1000;
            }
        }
        hexQueue.Enqueue(new pos(row, column, 0));

        while (hexQueue.Count > 0)
        {
            pos x = hexQueue.Dequeue();
            if (x.length > 3) return true;
            int p = HexMap.Instance.IsValidHighlightHex(x.x, x.y);
            if (p == 2 || p == 7 || p == 8)
            {
                if (!HexMap.Instance.GetWarUnitAtPos(x.x, x.y).IsCamouflaged)
                {
                    CameraScript.Instance.ShowMessage("Cannot camouflage. Enemies are nearby.", 0.03f);
                    return false;
                }
            }

            if (IsMoveValid(x.x - 1, x.y))
            {
                visitedHex1[x.x - 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x - 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x + 1, x.y))
            {
                visitedHex1[x.x + 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x + 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y - 1))
            {
                visitedHex1[x.x, x.y - 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y - 1, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y + 1))
            {
                visitedHex1[x.x, x.y + 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y + 1, x.length + 1));
            }
            if (x.x % 2 == 0)
            {
                if (IsMoveValid(x.x - 1, x.y - 1))
                {
                    visitedHex1[x.x - 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y - 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y - 1))
                {
                    visitedHex1[x.x + 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y - 1, x.length + 1));
                }
            }
            else
            {
                if (IsMoveValid(x.x - 1, x.y + 1))
                {
                    visitedHex1[x.x - 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y + 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y + 1))
                {
                    visitedHex1[x.x + 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y + 1, x.length + 1));
                }
            }
        }
        return true;
    }
    public void AddHexagonsToWatch(bool select)
    {
        // Registers this unit as watcher of each hex within range (select true) or removes it
        // (select false), once per target type whose range covers that distance, and stops past
        // the largest range. Example: tank range 2 and infantry range 1 register distance 1 for
        // both types and distance 2 for tanks only.
        hexQueue = new Queue<pos>();
        visitedHex1 = new int[HexMap.Instance.rows, HexMap.Instance.columns];
        for (int i = 0; i < HexMap.Instance.rows; i++)
        {
            for (int j = 0; j < HexMap.Instance.columns; j++)
            {
                visitedHex1[i, j] = -1000;
            }
        }
        hexQueue.Enqueue(new pos(row, column, 0));


        while (hexQueue.Count > 0)
        {
            pos x = hexQueue.Dequeue();
            if (x.length > DamageRangeArtilery && x.length > DamageRangeInfantry && x.length > DamageRangeTank) return;
            if (x.length <= DamageRangeArtilery)
            {
                HexMap.Instance.RegisterWatch(select, x.x, x.y, UnitType.Artilery, this);
            }
            if (x.length <= DamageRangeTank)
            {
                HexMap.Instance.RegisterWatch(select, x.x, x.y, UnitType.Tank, this);
            }
            if (x.length <= DamageRangeInfantry)
            {
                HexMap.Instance.RegisterWatch(select, x.x, x.y, UnitType.Infantry, this);
            }
            if (IsMoveValid(x.x - 1, x.y))
            {
                visitedHex1[x.x - 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x - 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x + 1, x.y))
            {
                visitedHex1[x.x + 1, x.y] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x + 1, x.y, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y - 1))
            {
                visitedHex1[x.x, x.y - 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y - 1, x.length + 1));
            }
            if (IsMoveValid(x.x, x.y + 1))
            {
                visitedHex1[x.x, x.y + 1] = x.length + 1;
                hexQueue.Enqueue(new pos(x.x, x.y + 1, x.length + 1));
            }
            if (x.x % 2 == 0)
            {
                if (IsMoveValid(x.x - 1, x.y - 1))
                {
                    visitedHex1[x.x - 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y - 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y - 1))
                {
                    visitedHex1[x.x + 1, x.y - 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y - 1, x.length + 1));
                }
            }
            else
            {
                if (IsMoveValid(x.x - 1, x.y + 1))
                {
                    visitedHex1[x.x - 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x - 1, x.y + 1, x.length + 1));
                }
                if (IsMoveValid(x.x + 1, x.y + 1))
                {
                    visitedHex1[x.x + 1, x.y + 1] = x.length + 1;
                    hexQueue.Enqueue(new pos(x.x + 1, x.y + 1, x.length + 1));
                }
            }
        }
    }

    public void TriggerAbility(SpecialAbilities abil)
    {
        // Applies one ability. Non-persistent modifiers are reset first, so two attack abilities
        // do not stack. Ambush, Entrench and Transport return after their own handling; every
        // other ability except Heal and Supply reaches the table lookup at the end.
        if (abil == SpecialAbilities.None)
        {
            return;
        }
        AttackModifiers.Reset(false);
        if (nationType == Nation.German)
        {
            ObjectivesManager.Instance.UseAbility(abil);
        }

        // Ambush needs no visible enemy within 3 hexes. It doubles tank and infantry damage,
        // toggles camouflage and locks movement. It registers the watched hexes, or removes them
        // when the toggle turns camouflage off.
        if (abil == SpecialAbilities.Ambush)
        {
            if (!CheckEnemySurroundings()) return;
            if (PlayerPrefs.GetInt("bubbleInfo_ambush") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
            {
                PlayerPrefs.SetInt("bubbleInfo_ambush", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_ambush"), transform.position, "Ambush");
            }
            AttackModifiers.DamageMultiplierTank *= 2;
            AttackModifiers.DamageMultiplierInfantry *= 2;
            IsCamouflaged = !isCamouflaged;
            //Audio camouflage
            if (IsCamouflaged)
            {
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Cammouflage);

            }
            HighlighMovement(false, MovementLeft, row, column);
            HighLightAttack(false, 0, row, column);
            movementLeft = -3;
            AddHexagonsToWatch(isCamouflaged);
            return;
        }
        else if (abil == SpecialAbilities.Entrench)
        {
            // Entrench toggles and spends both the attack and the movement for this turn; German
            // units also lose the second ability button.
            isEntrenched = !isEntrenched;
            //Audio Entrench
            if (IsEntrenched == true && ObjectivesManager.Instance.loaded)
            {
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Entrench);

            }
            entrenchIcon.gameObject.SetActive(isEntrenched);
            HighlighMovement(false, MovementLeft, row, column);
            HighLightAttack(false, 0, row, column);
            isDoneAttackingThisTurn = true;
            movementLeft = -3;
            if (nationType != AIPlayer.Instance.nation)
            {
                HexMap.Instance.HighlightHex(1, row, column);
            }
            HighLightAttack(true, 0, row, column);
            if (nationType == Nation.German)
            {
                interfaceUnit.SetAbility(2, false);
            }
            return;
        }
        else if (abil == SpecialAbilities.Transport)
        {
            // Transport toggles truck mode and refills movementLeft to the new mode's range,
            // whatever was spent before. Leaving the truck re-enables the second ability only from
            // level 1 upward, the level at which CheckPromotion first enables it.
            HighlighMovement(false, movementLeft, row, column);
            HighLightAttack(false, 0, row, column);
            isTransport = !isTransport;
            movementLeft = MovementRange;
            HighlighMovement(true, MovementRange, row, column);
            tk2dUIItem ability2Button = transform.FindChild("Interface").transform.FindChild("Ability2").GetComponent<tk2dUIItem>();
            tk2dSprite ability1Graphic = transform.FindChild("Interface").transform.FindChild("Ability1").transform.FindChild("ButtonGraphic").GetComponent<tk2dSprite>();
            if (isTransport)
            {
                sprite.SetSprite(truck_coll_data, truck_coll_data.GetSpriteIdByName("1"));
                ability2Button.Enable(false);
                ability1Graphic.SetSprite(ability1Graphic.GetSpriteIdByName("abil_transportup"));

            }
            else
            {
                if (Level > 0)
                {
                    ability2Button.Enable(true);
                }
                sprite.SetSprite(my_coll_data, my_coll_data.GetSpriteIdByName("1"));
                ability1Graphic.SetSprite(ability1Graphic.GetSpriteIdByName("abil_transportdn"));
                HighLightAttack(true, 0, row, column);
            }
            return;
        }
        else if (abil == SpecialAbilities.Smoke)
        {
            // Smoke spends the turn's actions and raises a smoke screen for one turn. There is no
            // return here, so it continues into the table lookup below.
            HighlighMovement(false, MovementLeft, row, column);
            HighLightAttack(false, 0, row, column);
            isDoneAttackingThisTurn = true;
            movementLeft = -3;
            ScrollTextManager.Instance.ShowSmokeWall(transform);
            SoundManager.Instance.PlayEffect(SoundManager.SoundType.Smoke);

            combatState.Enable(CombatStates.SmokeScreen);

            HighlighMovement(true, MovementLeft, row, column);
            HighLightAttack(true, 0, row, column);
        }
        // Heal and Supply only highlight the supply hexes here.
        if (abil == SpecialAbilities.Heal)
        {
            HumanPlayer.Instance.HighLightSupplyHexes_NORMANDY(true);

        }
        else if (abil == SpecialAbilities.Supply)
        {
            HumanPlayer.Instance.HighLightSupplyHexes(true, 0);
        }
        else
        {
            // abil is expected to be in AbilitiesManager's table; the loop leaves i at its
            // matching index.
            int i;
            for (i = 0; i < AbilitiesManager.Instance.abilities.Length; i++)
            {
                if (abil == AbilitiesManager.Instance.abilities[i].AbilityName)
                {
                    break;
                }
            }
            HighLightAttack(false, 0, row, column);

            AttackModifiers.isAPCRAttack = AbilitiesManager.Instance.abilities[i].isAPCRAttack;
            AttackModifiers.isATGrenadeAttack = AbilitiesManager.Instance.abilities[i].isATGrenadeAttack;
            AttackModifiers.isBarrageAttack = AbilitiesManager.Instance.abilities[i].isBarrageAttack;
            AttackModifiers.isIncendiaryAttack = AbilitiesManager.Instance.abilities[i].isIncendiaryAttack;
            AttackModifiers.isChargeAttack = AbilitiesManager.Instance.abilities[i].isChargeAttack;
            AttackModifiers.isSpecialAbility = AbilitiesManager.Instance.abilities[i].isSpecialAbility;
            AttackModifiers.isSuppressiveAttack = AbilitiesManager.Instance.abilities[i].isSuppressiveAttack;
            AttackModifiers.isSniperAttack = AbilitiesManager.Instance.abilities[i].isSniperAttack;
            // Ability ranges are absolute but stored as the difference from the base range, so the
            // Damage range properties give back the ability's value. Example: an ability tank
            // range of 3 on a unit with one tank entry stores 2, and DamageRangeTank becomes 1 + 2
            // = 3. Zero or negative values, and every sniper range, are stored unchanged.
            if (AbilitiesManager.Instance.abilities[i].RangeTank <= 0 || AttackModifiers.isSniperAttack)
            {
                AttackModifiers.RangeTank = AbilitiesManager.Instance.abilities[i].RangeTank;
            }
            else
            {
                AttackModifiers.RangeTank = AbilitiesManager.Instance.abilities[i].RangeTank - DamageRangeTank;
            }
            if (AbilitiesManager.Instance.abilities[i].RangeInfantry <= 0 || AttackModifiers.isSniperAttack)
            {
                AttackModifiers.RangeInfantry = AbilitiesManager.Instance.abilities[i].RangeInfantry;
            }
            else
            {
                AttackModifiers.RangeInfantry = AbilitiesManager.Instance.abilities[i].RangeInfantry - DamageRangeInfantry;
            }
            // The damage multipliers are multiplied into the values Reset left, while the other
            // fields are replaced.
            AttackModifiers.DamageMultiplierTank *= AbilitiesManager.Instance.abilities[i].DamageMultiplierTank;
            AttackModifiers.DamageMultiplierInfantry *= AbilitiesManager.Instance.abilities[i].DamageMultiplierInfantry;
            AttackModifiers.AmmoMultiplier = AbilitiesManager.Instance.abilities[i].AmmoMultiplier;
            AttackModifiers.SuccessRate = AbilitiesManager.Instance.abilities[i].SuccessRate;
            AttackModifiers.DefenseMultiplier = AbilitiesManager.Instance.abilities[i].DefenseMultiplier;
            AttackModifiers.MultiplierPersistent = AbilitiesManager.Instance.abilities[i].MultiplierPersistent;

            // The movement highlight is cleared with the old bonus and redrawn with the new one,
            // so no stale hexes remain.
            HighlighMovement(false, MovementLeft, row, column);
            AttackModifiers.MovementBonus = AbilitiesManager.Instance.abilities[i].MovementBonus;
            HighlighMovement(true, MovementLeft, row, column);
            HighLightAttack(true, 0, row, column);
        }
    }

    public void TriggerAbility1()
    {
        TriggerAbility(Ability1);
    }

    public void TriggerAbility2()
    {
        TriggerAbility(Ability2);
    }

    public bool AttackedThisTurn()
    {
        return isDoneAttackingThisTurn;
    }


    /// <summary>
    /// A bit set of combat states plus a timer for each timed state. Enable and Disable keep the
    /// side effects in step with the bits, such as the damage halving that fatigue brings.
    /// </summary>
    [System.Serializable]
    public class CombatState
    {
        WarUnit unit;
        CombatStates currentState;
        /// <summary>
        /// Counts retaliations since the last EndTurn; the third one brings combat fatigue.
        /// </summary>
        int retaliationsThisTurn;
        float integrityLostThisTurn;
        //Durations:
        int supressedTurns;
        int windeedTurns;
        int shellshockedTurns;
        int overwhelmedTurns;
        int combatiFatigueTurns;
        int smokeScreenTurns;



        public CombatState(WarUnit owner)
        {
            currentState = CombatStates.ReturnFire;
            unit = owner;
            retaliationsThisTurn = 0;
            integrityLostThisTurn = 0.0f;
            supressedTurns = 0;
            windeedTurns = 0;
            shellshockedTurns = 0;
            overwhelmedTurns = 0;
            combatiFatigueTurns = 0;
            smokeScreenTurns = 0;
        }

        public string GetCurrentState()
        {
            return currentState.ToString();
        }

        public void EndTurn()
        {
            // Counts every timer down by one and drops each state whose timer reaches exactly 0.
            // Timers are set to 1 when a state starts, so the state lasts until the next EndTurn;
            // afterwards the timers go negative and have no effect. KnockedOut and Overwhelmed are
            // cleared on every call, and ReturnFire comes back once no disabling timer is 1 or
            // more.
            retaliationsThisTurn = 0;
            integrityLostThisTurn = 0;
            supressedTurns--;
            windeedTurns--;
            shellshockedTurns--;
            overwhelmedTurns--;
            combatiFatigueTurns--;
            smokeScreenTurns--;
            if (supressedTurns == 0) Disable(CombatStates.Supressed);
            if (windeedTurns == 0) Disable(CombatStates.Windeed);
            if (shellshockedTurns == 0) Disable(CombatStates.ShellShocked);
            if (overwhelmedTurns == 0) Disable(CombatStates.Overwhelmed);
            if (combatiFatigueTurns == 0) Disable(CombatStates.CombatFatigue);
            if (supressedTurns == 0) Disable(CombatStates.Supressed);
            Disable(CombatStates.KnockedOut);
            Disable(CombatStates.Overwhelmed);

            if (supressedTurns < 1 && shellshockedTurns < 1 && overwhelmedTurns < 1 && combatiFatigueTurns < 1)
            {
                Enable(CombatStates.ReturnFire);
            }
            if (smokeScreenTurns == 0)
            {
                Disable(CombatStates.SmokeScreen);
            }
        }
        private void MoveSuppressedUnit()
        {

        }

        public bool IsEnabled(CombatStates st)
        {
            // True when every bit of st is set, so CombatStates.None always reports true.
            return ((currentState & st) == st);
        }

        public void Enable(CombatStates st)
        {
            // Elite units ignore suppression. Fatigue and suppression or knockout exclude each
            // other, with whichever is active first blocking the other. Suppression and knockout
            // disable ReturnFire for one turn and start the retreat. Fatigue halves damage, which
            // Disable undoes. Shell shock disables ReturnFire for one turn, and smoke lasts one
            // turn.
            if (st == CombatStates.Supressed && unit.isElite) return;
            if (IsEnabled(st)) return;
            if (IsEnabled(CombatStates.CombatFatigue))
            {
                if (st == CombatStates.KnockedOut || st == CombatStates.Supressed) return;
            }
            if (st == CombatStates.CombatFatigue)
            {
                if (IsEnabled(CombatStates.KnockedOut) || IsEnabled(CombatStates.Supressed)) return;
            }
            currentState |= st;
            if (st == CombatStates.Supressed || st == CombatStates.KnockedOut)
            {
                Disable(CombatStates.ReturnFire);
                supressedTurns = 1;
                unit.StartSuppressedFallback();
            }
            if (st == CombatStates.CombatFatigue)
            {
                Disable(CombatStates.ReturnFire);
                combatiFatigueTurns = 1;
                unit.AttackModifiers.DamageMultiplierInfantry *= 0.5f;
                unit.AttackModifiers.DamageMultiplierTank *= 0.5f;
                ScrollTextManager.Instance.ShowText(unit.transform.position, st.ToString());
            }
            if (st == CombatStates.ShellShocked)
            {
                ScrollTextManager.Instance.ShowText(unit.transform.position, "Shell Shocked");
                shellshockedTurns = 1;
                Disable(CombatStates.ReturnFire);
            }
            if (st == CombatStates.SmokeScreen)
            {
                smokeScreenTurns = 1;
            }
        }
        public void Disable(CombatStates st)
        {
            // Only a bit that is set gets cleared, so the XOR cannot turn a state on. Leaving
            // fatigue doubles the damage multipliers back, and leaving smoke destroys a scene
            // object named SmokeScreen.
            if (IsEnabled(st))
            {
                currentState ^= st;
                if (st == CombatStates.CombatFatigue)
                {
                    unit.AttackModifiers.DamageMultiplierInfantry *= 2f;
                    unit.AttackModifiers.DamageMultiplierTank *= 2f;
                }
                if (st == CombatStates.SmokeScreen)
                {
                    GameObject.Destroy(GameObject.Find("SmokeScreen"));
                }
            }
        }

        public void SustainLosses(float dyingUnits)
        {
            // Losses are summed for the turn, but only a single loss of 6 or more suppresses the
            // unit.
            integrityLostThisTurn += dyingUnits;
            if (dyingUnits >= 6)
            {
                Enable(CombatStates.Supressed);
            }
        }

        public void Retaliate()
        {
            // The third retaliation in a turn brings combat fatigue, except for the unit named
            // Kv1Boss.
            retaliationsThisTurn++;
            if (retaliationsThisTurn == 3 && unit.name != "Kv1Boss")
            {
                if (PlayerPrefs.GetInt("bubbleInfo_fatigue") == 0 && BubbleInfo.Instance != null)
                {
                    PlayerPrefs.SetInt("bubbleInfo_fatigue", 1);
                    BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_fatigue"), unit.transform.position, "CombatFatigue");
                }
                Enable(WarUnit.CombatStates.CombatFatigue);
                Disable(WarUnit.CombatStates.ReturnFire);
            }
        }
    }

    /// <summary>
    /// Powers of two, so that several states can be held in one value.
    /// </summary>
    [System.Flags]
    [System.Serializable]
    public enum CombatStates
    {
        None = 0,
        ReturnFire = 1, /* Retaliation allowed */
        Supressed = 2,
        KnockedOut = 4,
        Overwhelmed = 8,
        Surrounded = 16,
        CombatFatigue = 32,
        Windeed = 64,
        ShellShocked = 128,
        Penetrated = 256,
        SmokeScreen = 512,
    }

    /// <summary>
    /// Ability effects armed for the unit's next attack or move. The range fields are offsets added
    /// to the base range, the multipliers scale damage, and the flags select effects, sounds and
    /// log suffixes.
    /// </summary>
    public struct AttackModifierSet
    {
        public int RangeTank;
        public int RangeInfantry;
        public float DamageMultiplierTank;
        public float DamageMultiplierInfantry;
        public int AmmoMultiplier;
        public float DefenseMultiplier;
        public float SuccessRate; //-1 not set
        public int MovementBonus;
        public bool isSniperAttack;
        public bool isATGrenadeAttack;
        public bool isAPCRAttack;
        public bool MultiplierPersistent;
        public bool isSpecialAbility;
        public bool isBarrageAttack;
        public bool isSuppressiveAttack;
        public bool isIncendiaryAttack;
        public bool isChargeAttack;



        public void Reset(bool endTurn)
        {
            // Reset(true), at turn end, drops persistence and the movement bonus and then clears
            // everything else. Reset(false) clears the attack fields only when the set is not
            // persistent, and leaves the movement bonus in place.
            if (endTurn)
            {
                MultiplierPersistent = false;
                MovementBonus = 0;
            }
            if (!MultiplierPersistent)
            {
                isSpecialAbility = false;
                RangeTank = 0;
                RangeInfantry = 0;
                DamageMultiplierTank = 1f;
                DamageMultiplierInfantry = 1f;
                AmmoMultiplier = 1;
                DefenseMultiplier = 1f;
                SuccessRate = -1;
                isBarrageAttack = false;
                isIncendiaryAttack = false;
                isSniperAttack = false;
                isATGrenadeAttack = false;
                isSuppressiveAttack = false;
                isAPCRAttack = false;
                isChargeAttack = false;
            }
        }
    }

    [System.Serializable]
    public class Levels
    {
        public int attainableAtXP;
        public int IncreasedAccuracy;
        public int IncreasedDefense;
        public int IncreasedAttack;
    }

    void OnGUI()
    {
        // Debug overlay: a busy Russian unit shows its target's name, and every unit shows its
        // adjacent German and Russian counts. GUI y runs downward, hence Screen.height minus the
        // screen y.
        if (HexMap.Instance.showDebugInfo)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            if (!IsIdle)
            {
                GUI.color = Color.red;
                if (nationType == Nation.Russian && Target)
                {
                    GUI.Label(new Rect(screenPos.x - 25, Screen.height - screenPos.y - 90, 150, 50), "T: " + Target.name);
                }

            }

            GUI.Label(new Rect(screenPos.x - 25, Screen.height - screenPos.y - 60, 150, 50), "g:" + germansNearHex + " r:" + russiansNearHex);
        }
    }
    /// <summary>
    /// Queue entry for the breadth-first searches: row, column and distance from the start hex.
    /// </summary>
    private struct pos
    {
        public int x;
        public int y;
        public int length;
        public pos(int a, int b, int c)
        {
            x = a;
            y = b;
            length = c;
        }
    }
    /// <summary>
    /// Queue shared by HighLightAttack, CheckEnemySurroundings and AddHexagonsToWatch, each of
    /// which replaces it when it starts.
    /// </summary>
    private Queue<pos> hexQueue;
    public enum UnitType
    {
        Tank,
        Infantry,
        Artilery
    }
    public enum Nation
    {
        Russian,
        German
    }
    public enum SpecialAbilities
    {
        Entrench,
        APCR,
        ATGrenade,
        Barrage,
        Charge,
        Incendiary,
        March,
        Smoke,
        Snipe,
        Suppressive,
        Transport,
        Ambush,
        None,
        Heal,
        Supply
    }
    /// <summary>
    /// Distance grid for those same searches, where -1000 means not yet reached.
    /// </summary>
    private int[,] visitedHex1;
    public bool showsSupplyInfo;
    public bool showsSupplyInfo2;
    /// <summary>
    /// Flags for the latest exchange, read through Target by the other unit's RecieveDamage to
    /// build the log text.
    /// </summary>
    private bool isCriticalHit;

    private bool isBrokenArrowAttack;

    /// <summary>
    /// Values handed from Attack to FiringAnimation: the damage per head, the roll and threshold of
    /// the hit test, and the losses the hit caused.
    /// </summary>
    private float calculatedDamage;
    private float hitRoll;
    private float hitThreshold;
    private float lossesCaused;
    public Vector3 moveDir;
    /// <summary>
    /// False for walks started with MoveTo(..., false). Those steps cost no movement or fuel, and
    /// arriving does not lock movement.
    /// </summary>
    private bool isNormalMovement;
    /// <summary>
    /// Facing saved by the turret turn, restored when the turn is called with a null target.
    /// </summary>
    private int old_sprite;
    private int germansNearHex;
    private int russiansNearHex;
    /// <summary>
    /// Set by NotifyUnitNear when more than 3 enemies are adjacent.
    /// </summary>
    public bool flanked;
    /// <summary>
    /// True during the one-hex suppression retreat that Moving carries out.
    /// </summary>
    public bool isSpecialMove;

    /// <summary>
    /// Tooltip lines, built once by UpdateTooltipInfo.
    /// </summary>
    List<TooltipHandler.Info> infos;
    public bool debugVerbose;

    public void GetSelectionPrefab()
    {


        // For German units, clones the scene object SelectedUnitPrefab twice as static fire and
        // move markers. The clones are parented to the unit and placed on its hex, and their
        // animator and SelectedUnitPrefab components are removed.
        if (nationType == Nation.German)
        {

            selectionIcon1 = (GameObject)Instantiate(GameObject.Find("SelectedUnitPrefab"));
            selectionIcon2 = (GameObject)Instantiate(GameObject.Find("SelectedUnitPrefab"));

            selectionIcon1.transform.parent = transform;
            selectionIcon2.transform.parent = transform;
            selectionIcon1.transform.position = HexMap.Instance.GetMapPos(row, column);
            selectionIcon2.transform.position = HexMap.Instance.GetMapPos(row, column);

            Destroy(selectionIcon1.GetComponent<tk2dSpriteAnimator>());
            Destroy(selectionIcon1.GetComponent<SelectedUnitPrefab>());
            Destroy(selectionIcon2.GetComponent<tk2dSpriteAnimator>());
            Destroy(selectionIcon2.GetComponent<SelectedUnitPrefab>());

            selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_a");
            selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_a");

        }

    }



    public void UpdateTooltipInfo()
    {
        // Builds the tooltip lines on the first call only, so the state and hex defense shown
        // reflect that moment. The hex defense line shows the bonus as a percentage, so a 1.25
        // bonus reads +25%.
        if (infos == null)
        {
            infos = new List<TooltipHandler.Info>();
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Title, name));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Armored              " + tankDamage[0].ToString()));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Infantry                " + infantryDamage[0].ToString()));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "HP/unit                     " + (health.ToString())));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "State              " + combatState.GetCurrentState()));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "Hex def                    +" + ((HexMap.Instance.GetDefenseBonusAtHex(row, column) * 100f) - 100f).ToString() + "%"));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Information, "The standard fighting unity of WW2"));
            gameObject.GetComponent<ObjectHandler>().infos = infos;
        }
    }

    public void UpdateTooltipInfoFocus()
    {
    }

    public void UpdateTooltipInfoLostFocus()
    {
    }
    public void ShowAttackable(bool isShowing, float enemyHP, float enemyAttack, float enemySize, WarUnit.UnitType eneymyUnitType, bool isEntr, float enemyDefenseMultiplier, bool brokenArrow)
    {
        // Shows or hides the attack preview on this unit as a target of HexMap's selected unit,
        // which must be set. An indirect shot halves the enemyAttack value shown. One modifier
        // icon is toggled, chosen by the selected unit's armed ability; a sniper instead swaps
        // this unit's sprite to ab_sniper and back to 5.
        if (isDying) return;
        if (brokenArrow)
        {
            enemyAttack /= 2;
            if (PlayerPrefs.GetInt("bubbleInfo_BrokenArrow") == 0 && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_BrokenArrow", 1);
            }


        }
        if (PlayerPrefs.GetInt("bubbleInfo_TerrainBonus") == 0 && HexMap.Instance.GetDefenseBonusAtHex(row, column) != 1f && BubbleInfo.Instance != null)
        {
            PlayerPrefs.SetInt("bubbleInfo_TerrainBonus", 1);
            BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_TerrainBonus"), transform.position, TextManager.GetText("bubbleInfo_TerrainBonus_Title"));
        }
        ScrollTextManager.Instance.ShowAttackArrow(isShowing, transform.position, HexMap.Instance.selectedUnit.transform.position, brokenArrow);
        attackUI.SetActive(isShowing);
        if (isShowing) attackUI.GetComponent<AttackUI>().SetParams(enemyHP, enemyAttack, enemySize, eneymyUnitType, isEntr, enemyDefenseMultiplier, brokenArrow);
        if (HexMap.Instance.selectedUnit.AttackModifiers.isSniperAttack)
        {
            if (isShowing)
            {
                sprite.SetSprite(sprite.GetSpriteIdByName("ab_sniper"));
            }
            else
            {
                sprite.SetSprite(sprite.GetSpriteIdByName("5"));
            }
        }
        else if (HexMap.Instance.selectedUnit.AttackModifiers.isATGrenadeAttack || HexMap.Instance.selectedUnit.AttackModifiers.isIncendiaryAttack)
        {
            icon_atgrenade.enabled = isShowing;
        }
        else if (HexMap.Instance.selectedUnit.AttackModifiers.isAPCRAttack)
        {
            icon_apcr.enabled = isShowing;
        }
        else if (HexMap.Instance.selectedUnit.AttackModifiers.isBarrageAttack)
        {
            icon_bombard.SetActive(isShowing);
        }
        else if (HexMap.Instance.selectedUnit.AttackModifiers.isChargeAttack || HexMap.Instance.selectedUnit.AttackModifiers.isSuppressiveAttack)
        {
            icon_charge.SetActive(isShowing);
        }
    }

    public void ShowBombardByPlane(bool select)
    {
        icon_bombard.SetActive(select);
    }

    public bool ShowSupplyInfo_NORMANDY(bool select)
    {
        // Offers a heal price only to a damaged unit that has neither attacked nor moved this
        // turn; hiding the price always succeeds.
        if (select)
        {
            if (unitSize >= maxUnitSize) return false;
            if (isDoneAttackingThisTurn) return false;
            if (movementLeft < MovementRange) return false;
        }
        icon_supplyCost.SetActive(select);
        showsSupplyInfo = select;
        if (select)
        {
            TextMesh data = icon_supplyCost.GetComponentInChildren<TextMesh>();
            // The heal covers at most the selected medic's power, as it is charged. Example: missing
            // 6 at 50 each with power 3 gives min(6, 3) × 50 = 150.
            data.text = Mathf.CeilToInt(Mathf.Min(maxUnitSize - unitSize, HexMap.Instance.selectedUnit.healingPowerAsMedic) * supplyCostPerUnit).ToString();
        }
        return true;
    }

    public bool ShowSupplyInfo(bool select)
    {
        // Offers a resupply price only when ammo or fuel is below its maximum and the unit has
        // neither attacked nor moved this turn.
        if (select)
        {
            if (fuel >= maxFuel && ammo >= maxAmmo) return false;
            if (isDoneAttackingThisTurn) return false;
            if (movementLeft < MovementRange) return false;
        }
        icon_supplyCost.SetActive(select);
        showsSupplyInfo2 = select;
        if (select)
        {
            TextMesh data = icon_supplyCost.GetComponentInChildren<TextMesh>();
            // Ammo and fuel cost 30 each when below maximum, 0, 30 or 60 in total.
            data.text = ((ammo < maxAmmo ? 30 : 0) + (fuel < maxFuel ? 30 : 0)).ToString();
        }
        return true;
    }
    /// <summary>
    /// Hexes per turn in the current mode, which is movementRangeAsTruck while mounted as
    /// transport.
    /// </summary>
    int MovementRange
    {
        get
        {
            if (isTransport) return movementRangeAsTruck; return movementRange;
        }

    }
    /// <summary>
    /// Steps usable now, including an ability's movement bonus. Example: movementLeft 1 with a
    /// bonus of 2 gives 3.
    /// </summary>
    private int MovementLeft
    {
        get
        {
            return movementLeft + AttackModifiers.MovementBonus;
        }
    }
    /// <summary>
    /// Hit points per head: a flat 75 while mounted as transport, otherwise health, multiplied by
    /// 1.2 for German units from level 2.
    /// </summary>
    public float Health
    {
        get
        {
            if (isTransport) return 75f;
            float factor = 1f;

            if (Level >= 2 && nationType == Nation.German)
            {
                factor = 1.20f;
            }
            return health * factor;
        }
    }

    /// <summary>
    /// Level from experience, with medics at level 1 or higher. Example with the default
    /// thresholds: 150 xp is level 1 and 250 is level 2.
    /// </summary>
    public int Level
    {
        get
        {
            if (xp < level1 && !isMedic) return 0;
            if (xp < level2) return 1;
            if (xp < level3) return 2;
            return 3;
        }
    }
    /// <summary>
    /// An armed ability's SuccessRate replaces the accuracy outright; otherwise accuracy is the
    /// base plus 5 per level. Example: base 80 at level 2 gives 90.
    /// </summary>
    float Accuracy
    {
        get
        {
            if (AttackModifiers.SuccessRate != -1) return AttackModifiers.SuccessRate;
            return successRatePercent + 5 * Level;
        }
    }

    public float DamageTank(int i)
    {
        // Damage per head against tanks at range i, counted from 1, and 0 outside the table. The
        // factor is 1.15 for German units at level 3, grows by 0.15 per level for PanzerShreck,
        // and is divided by 10 while this unit has a smoke screen. A multiplier of 0 counts as 1,
        // and the result is floored. Example: tankDamage {40, 20} at range 2 with a multiplier of
        // 2 gives 40.
        if (i > 0 && i <= tankDamage.Length)
        {
            float factor = 1f;
            if (Level == 3 && nationType == Nation.German)
            {
                factor = 1.15f;
            }
            if (name == "PanzerShreck")
            {
                factor += 0.15f * Level;
            }
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
            {
                factor /= 10f;
            }
            if (AttackModifiers.DamageMultiplierTank == 0) return Mathf.FloorToInt(tankDamage[i - 1] * factor);
            return Mathf.FloorToInt(tankDamage[i - 1] * AttackModifiers.DamageMultiplierTank * factor);
        }
        else
        {
            return (0);
        }
    }

    public float DamageInfantry(int i)
    {
        // Works like DamageTank, except that a sniper shot passes at any range, uses the range-1
        // value and is not floored.
        if ((i > 0 && i <= infantryDamage.Length) || AttackModifiers.isSniperAttack)
        {
            float factor = 1f;
            if (Level == 3 && nationType == Nation.German)
            {
                factor = 1.15f;
            }
            if (name == "PanzerShreck")
            {
                factor += 0.15f * Level;
            }
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
            {
                factor /= 10f;
            }
            if (AttackModifiers.isSniperAttack) return (infantryDamage[0] * AttackModifiers.DamageMultiplierInfantry) * factor;
            if (AttackModifiers.DamageMultiplierInfantry == 0) return Mathf.FloorToInt(infantryDamage[i - 1] * factor);
            return Mathf.FloorToInt(infantryDamage[i - 1] * AttackModifiers.DamageMultiplierInfantry * factor);
        }
        else
        {
            return (0);
        }
    }

    public float DamageArtilery(int i)
    {
        // Scaled by the tank damage multiplier, with no fallback for a multiplier of 0.
        if (i > 0 && i <= artileryDamage.Length)
        {
            float factor = 1f;
            if (Level == 3 && nationType == Nation.German)
            {
                factor = 1.15f;
            }
            if (name == "PanzerShreck")
            {
                factor += 0.15f * Level;
            }
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
            {
                factor /= 10f;
            }

            return Mathf.FloorToInt(artileryDamage[i - 1] * AttackModifiers.DamageMultiplierTank * factor);
        }
        else
        {
            return (0);
        }
    }

    /// <summary>
    /// A range is the number of table entries plus the ability offset; the artillery range uses the
    /// tank offset.
    /// </summary>
    public int DamageRangeInfantry
    {
        get
        {
            return infantryDamage.Length + AttackModifiers.RangeInfantry;
        }
    }
    public int DamageRangeTank
    {
        get
        {
            return tankDamage.Length + AttackModifiers.RangeTank;
        }
    }
    public int DamageRangeArtilery
    {
        get
        {
            return artileryDamage.Length + AttackModifiers.RangeTank;
        }
    }
    public bool IsEntrenched
    {
        get
        {
            return isEntrenched;
        }
    }
    /// <summary>
    /// The setter is private, so camouflage changes only through Ambush, an attack from camouflage
    /// or MoveTo. German units switch to the cammo sprite and back to sprite 1.
    /// </summary>
    public bool IsCamouflaged
    {
        get
        {
            return isCamouflaged;
        }
        private set
        {
            isCamouflaged = value;
            if (nationType == Nation.German)
            {
                Debug.Log("kiki", gameObject);
                if (isCamouflaged)
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("cammo");
                }
                else
                {
                    sprite.spriteId = sprite.GetSpriteIdByName("1");
                }
            }

        }
    }

    /// <summary>
    /// Setting true asks HexMap to select the next queued unit, which is why callers assign IsIdle
    /// rather than isIdle.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            return isIdle;
        }
        set
        {
            isIdle = value;
            if (value)
            {
                DebugVerbose("YES " + name);
                HexMap.Instance.SelectUnitInQueue();
            }
            else
            {
                DebugVerbose("NO " + name);
            }


        }
    }

    public void StartSuppressedFallback()
    {
        // Marks the unit busy at once and starts the retreat 0.1 s later through Invoke.
        IsIdle = false;
        Invoke("SuppressedFallback", 0.1f);

    }

    public void SuppressedFallback()
    {

        // One-hex retreat away from Target. Without a Target the unit simply goes idle. With one,
        // entrenchment is lost, and the unit also stays put and goes idle when the hex chosen by
        // HexMap.MoveFromTarget has code 0, 2, 3, 7 or 8. Otherwise HexMap occupancy and row and
        // column move at once, and the sprite follows through the retreat mode of Moving.
        IsIdle = false;

        if (gameObject == null)
        {
            return;
        }

        if (Target == null)
        {
            Debug.Log("NOOO TARGET TO RETREAT!");
            IsIdle = true;
            return;
        }
        if (isEntrenched)
        {
            isEntrenched = false;
            entrenchIcon.gameObject.SetActive(isEntrenched);
        }
        HexMap.Instance.HighlightHex(3, row, column);
        Vector2 retreatDirection = HexMap.Instance.MoveFromTarget(row, column, Target.row, Target.column);
        int retreatHexCode = HexMap.Instance.IsValidHighlightHex(row + (int)retreatDirection.x, column + (int)retreatDirection.y);
        if (retreatHexCode == 0 || retreatHexCode == 2 || retreatHexCode == 3 || retreatHexCode == 7 || retreatHexCode == 8)
        {
            IsIdle = true;
        }
        else
        {
            targetPosition = HexMap.Instance.GetMapPos(row + (int)retreatDirection.x, column + (int)retreatDirection.y) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0);
            HexMap.Instance.SpecialMoveTo(row + (int)retreatDirection.x, column + (int)retreatDirection.y, this);
            HexMap.Instance.NotifyMovedUnit(row, column, false, nationType);
            row += (int)retreatDirection.x;
            column += (int)retreatDirection.y;
            HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
            UpdateSurroundingUnits();
            moveDir = targetPosition - transform.position;
            isSpecialMove = true;
        }
    }

    public void NotIdle()
    {
        IsIdle = false;
    }
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
    }
}
