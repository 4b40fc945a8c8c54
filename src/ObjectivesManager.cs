/*
 * Tracks a mission's objectives and its end state in a scene-wide singleton. Each frame Update
 * asks every Objective to check its board condition. Gameplay code reports events such as
 * abilities, resupply, air strikes, recruits, deaths, damage and turns through public methods;
 * these complete matching objectives or add to the battle statistics. Start fills the briefing
 * panel and restores objectives from save data, and StartMission closes the briefing and sets
 * loaded, which changes OnGUI and BackToLevelSelect. Once every main objective is done HexMap is
 * told, and Win shows the victory banner, writes results to PlayerPrefs and freezes time; EndTurn
 * instead ends the mission in defeat.
 */
using UnityEngine;
using System.Collections;

public class ObjectivesManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy, so Instance is null before any Awake has
    /// run and after that object is destroyed.
    /// </summary>
    private static ObjectivesManager _instance;
    public static ObjectivesManager Instance
    {
        get { return _instance; }
    }
    /// <summary>
    /// EndTurn fails the mission once turnsPassed exceeds this, so with 20 the defeat comes when
    /// the 21st turn ends.
    /// </summary>
    public int maximumTurns = 20;
    public int maximumUnitsForPlayer = 20;
    public GameObject victoryText;
    public GameObject Briefing;
    /// <summary>
    /// Start looks this up again by the child name "VictoryDecisive" and hides it; it is reused for
    /// the victory banner in Win and for every ShowMessage popup.
    /// </summary>
    public GameObject victoryDecisive;

    /// <summary>
    /// CheckObjective polls only ConquerCity, CaptureTowns and KillUnit. The ability, resupply, air
    /// strike, recruit and elimination types are completed by the event methods, and TimeLimit and
    /// DontLooseUnits are judged once in Win. The remaining types are not matched by any branch in
    /// this class.
    /// </summary>
    public enum ObjectiveType
    {
        ConquerCity,
        EliminateAllEnemies,
        SurviveTurns,
        ConquerAllCitiesDepots,
        ReachHexagon,
        KillUnit,
        ResupplyOneUnit,
        UseOneAirStrike,
        UseAmbush,
        RecruitUnit,
        UseThreeAirstrikes,
        UseEntrench,
        UseSnipe,
        UseMarch,
        UseAPCR,
        UseTransport,
        DontLooseUnits,
        TimeLimit,
        CaptureTowns,
    }
    [System.Serializable]
    public class Objective
    {
        /// <summary>
        /// Shared by all Objective instances: Start sets it to the objectives array length, and
        /// every AchieveObjective call lowers it by one whether or not the objective was already
        /// achieved.
        /// </summary>
        public static int objectivesNum = 0;
        public ObjectiveType objectiveType;
        /// <summary>
        /// Read only for ConquerCity; when it is null, that objective never completes by polling.
        /// </summary>
        public Hexagon1 hexToConquer;
        public int turnsToSurvive = 0;
        public bool optional = false;
        public bool achieved = false;
        /// <summary>
        /// Switched off with ActivateFog(false) when the objective is achieved.
        /// </summary>
        public FogOfWar fogUncovered = null;
        /// <summary>
        /// Slots are filled by the SetThis… target methods. KillUnit needs every live entry gone,
        /// while DontLooseUnits needs every entry still present.
        /// </summary>
        public WarUnit[] targetUnit = null;
        public int maxUnitsLost;
        public int turnsLimit;
        public int unitsLimitForPlayer = -1;
        [System.Serializable]
        public class TargetCities
        {
            public City city;
            public FogOfWar fog = null;
        }
        public TargetCities[] targetCities = null;
        private int noOfObjectivesToReadFromFile = 3;
        /// <summary>
        /// Private, so other classes cannot create an Objective with new.
        /// </summary>
        private Objective() { achieved = false; }
       

        /// <summary>
        /// Marks the objective done and switches off its fog. The popup appears only for optional
        /// objectives, when input is enabled and feedback is requested. Its text comes from the
        /// TextManager key "Obj{i}_{scene name}", so i must be the objective's index in the
        /// manager's array. Win passes false to record results without a popup.
        /// </summary>
        public void AchieveObjective(int i, bool showFeedback = true)
        {
			Debug.Log("Achieved " + i);
            if (InputManager.Instance.IsInputEnabled && showFeedback && optional)
            {
                ObjectivesManager.Instance.ShowMessage("Objective completed : \n" + TextManager.GetText("Obj"+i.ToString()+"_"+Application.loadedLevelName), 0.035f);
				
            }
            achieved = true;
            if (fogUncovered != null)
                fogUncovered.ActivateFog(false);
            objectivesNum--;
        }
        
        /// <summary>
        /// Polled from Update with the objective's array index. It does nothing once achieved, and
        /// only the board-state types have a branch here.
        /// </summary>
        public void CheckObjective(int i)
        {
            if (!achieved)
            {
                switch (objectiveType)
                {
                    // Only the first non-null of city, depot and station on the hex is tested. For
                    // example, a hex with both a city and a depot completes only when the city's
                    // occupyingNation matches the player's nation.
                    case ObjectiveType.ConquerCity:
                        if (hexToConquer != null)
                        {
                            if (hexToConquer.city != null)
                            {
                                
                                if (hexToConquer.city.occupyingNation == HumanPlayer.Instance.nation)
                                {
                                
                                    AchieveObjective(i);
                                }
                            }
                            else if (hexToConquer.depot != null)
                            {
                                if (hexToConquer.depot.occupyingNation == HumanPlayer.Instance.nation)
                                {
                                    AchieveObjective(i);
                                }
                            }
                            else if (hexToConquer.station != null)
                            {
                                if (hexToConquer.station.occupyingNation == HumanPlayer.Instance.nation)
                                {
                                    AchieveObjective(i);
                                }
                            }
                        }
                        break;
                    case ObjectiveType.CaptureTowns:
                        bool areCitiesOccupied = true;
                        for (int j = 0; j < targetCities.Length; ++j)
                        {
                            // A city counts as taken when the player's nation holds it. Each taken
                            // city loses its fog even while others are still held, and an empty
                            // array completes at once.
                            if (targetCities[j].city.occupyingNation != HumanPlayer.Instance.nation)
                            {
                               
                                areCitiesOccupied = false;
                            }
                            else if (targetCities[j].fog != null && targetCities[j].fog.gameObject.activeSelf)
                            {
                                targetCities[j].fog.ActivateFog(false);
                            }
                        }
                        if (areCitiesOccupied)
                        {
                            AchieveObjective(i);
                        }
                        break;
                    // A target counts as alive only when its slot is non-null and its WarUnit
                    // exists and is enabled. Null slots count as killed, so an empty or all-null
                    // array completes on the first check.
                    case ObjectiveType.KillUnit:
                        bool bDone = true;
                        
                        for (int j = 0; j < targetUnit.Length; j++)
                        {
                            
                            if (targetUnit[j] != null && targetUnit[j].GetComponent<WarUnit>() != null && targetUnit[j].GetComponent<WarUnit>().enabled == true)
                            {
                                bDone = false;
                            }
                        }
                        if (bDone == true)
                        {
                            AchieveObjective(i);
                        }
                        break;
                    default:
                        break;
                }
            }
            
        }
		public bool IsDone
		{
			get { return achieved; }
		}
    }
    /// <summary>
    /// Order matters: index i ties each entry to the briefing child "Obj{i}", the text key
    /// "Obj{i}_{scene}" and the saved flags Obj0 to Obj2.
    /// </summary>
    public Objective[] objectives;
    private tk2dUIScrollableArea scrollArea;
    public GUISkin guiSkin;
    public GUISkin guiSkin_retina;

    /// <summary>
    /// Battle statistics fed by UnitDied, DamageReceived and ReinforcementsUsed; Win shows them
    /// along with the prestige score derived from them.
    /// </summary>
    int unitsKilled = 0;
    int unitsDied = 0;
    int damageDealt = 0;
    int damageReceived = 0;
    int reinforcementsUsed = 0;
    /// <summary>
    /// Incremented by EndTurn; Win compares it with TimeLimit objectives and shows it in the
    /// statistics.
    /// </summary>
    public int turnsPassed = 0;

    public GameObject[] legends;
    public TextMesh legend1Title;
    public TextMesh legend1Desc;
    public TextMesh legend2Title;
    public TextMesh legend2Desc;
    public TextMesh legend3Title;
    public TextMesh legend3Desc;
    GameObject cloudsEffect;
    public GameObject GATracker;
    private GameObject guiCamera;
    /// <summary>
    /// Next free slot for the Add target setters of objectives 0, 1 and 2.
    /// </summary>
    private int index1 = 0;
    private int index2 = 0;
    private int index3 = 0;
    /// <summary>
    /// Public; Update sets it true once every main objective is done, and after that it skips the
    /// checks.
    /// </summary>
    public bool done = false;
    /// <summary>
    /// Counts CallAirStrike calls for UseThreeAirstrikes objectives.
    /// </summary>
    private int numberOfAistrikes = 0;
    private GameObject igmButton;
    /// <summary>
    /// Set when the mission has ended in victory or defeat. It makes BackToLevelSelect leave the
    /// scene instead of closing the briefing.
    /// </summary>
    bool reallyDone = false;
    /// <summary>
    /// False while the opening briefing shows, until StartMission sets it true. OnGUI draws the
    /// briefing text only while it is false.
    /// </summary>
    public bool loaded = false;

    public Rect briefingRect;
    public Rect briefingRect2;

    bool keyBoardPressed = true;

    /// <summary>
    /// Divisors of the screen size for the briefing text group in OnGUI; OnGUI overwrites them on
    /// screens 640 pixels high or less.
    /// </summary>
    public float division1 = 3.35f;
    public float division2 = 2.45f;
    public float division3 = 2.4f;
    public float division4 = 3f;
    public float division5 = 2.4f;

    void Awake()
    {
        if (_instance == null)
        {
            //If I am the first instance, make me the Singleton
            _instance = this;
        }
        else
        {
            //If a Singleton already exists and you find
            //another reference in scene, destroy it!
            Destroy(this.gameObject);
        }
    }
    void OnDestroy()
    {
        //we deleted the instance somehow.
        if (_instance == this)
            _instance = null;
    }
    void Start()
    {
		// Start relies on the scene layout. Briefing needs a ScrollableArea child and Obj0 to ObjN
		// children, the manager needs a VictoryDecisive child, and an object named CameraGUI must
		// exist; a missing one throws here.
		scrollArea = Briefing.transform.FindChild("ScrollableArea").GetComponent<tk2dUIScrollableArea>();
		guiSkin.label.fontSize = 22;
        
        // On wide screens the label font is scaled by 1.1 and rounded up, so 22 becomes 25 (24.2
        // rounded up).
        if (Screen.width > 1024)
            guiSkin.label.fontSize = Mathf.CeilToInt(guiSkin.label.fontSize * 1.1f);
        else
            guiSkin.label.fontSize = 22;
        
        victoryDecisive = transform.FindChild("VictoryDecisive").gameObject;
        victoryDecisive.SetActive(false);
        // The clouds stay hidden while the briefing shows, and StartMission turns the renderer
        // back on; the object may be absent.
        cloudsEffect = GameObject.Find("CloudsV1");
        if (cloudsEffect)
            cloudsEffect.GetComponent<Renderer>().enabled = false;
        guiCamera = GameObject.Find("CameraGUI");
        TooltipHandler tooltipHandler = guiCamera.AddComponent<TooltipHandler>();
        tooltipHandler.isGui = true;
        guiCamera.transform.FindChild("SupplyDepotBar").gameObject.SetActive(false);
        guiCamera.camera.orthographicSize = 1.05f;
        
        GATracker = GameObject.Find("GA_SystemTracker");
        // Resets the shared counter so it starts at the number of objectives in this scene.
        Objective.objectivesNum = objectives.Length;
        // Input stays off while the briefing is visible.
        InputManager.Instance.EnabledInput = !Briefing.activeSelf;
        // Reparents the manager under the GUI camera, 10 units in front of it, so its child
        // banners move with that camera.
        transform.parent = guiCamera.transform;
        transform.localPosition = new Vector3(0f, 0f, 10f);
        // When continuing a saved game, objectives 0 to 2 are restored from saved flags, so this
        // branch needs at least three objectives.
        if (PlayerPrefs.GetInt("LoadedLevel") == 1)
        {
            if (GameSateData.Instance.myData.mapInfo.Obj0)
                objectives[0].AchieveObjective(0, true);
            if (GameSateData.Instance.myData.mapInfo.Obj1)
                objectives[1].AchieveObjective(1, true);
            if (GameSateData.Instance.myData.mapInfo.Obj2)
                objectives[2].AchieveObjective(2, true);
        }

        for (int i = 0; i < objectives.Length; i++ )
        {
            GameObject ob = Briefing.transform.FindChild("Obj" + i).gameObject;
                
                // A PlayerPrefs value above zero means the objective was completed in an earlier
                // play of this scene. Done entries show at full blend and the others are dimmed to
                // 0.3; done entries also have their "completed" marker moved into view.
                if (PlayerPrefs.GetInt("Obj"+i.ToString() +"_"+Application.loadedLevelName) > 0 || objectives[i].IsDone )
                    ob.renderer.material.SetFloat("_BlendFactor", 1);
                else 
                    ob.renderer.material.SetFloat("_BlendFactor", 0.3f);
                
                ob = ob.transform.FindChild("New Text").gameObject;
                ob.GetComponent<TextMesh>().color = Color.black;
                if (PlayerPrefs.GetInt("Obj"+i.ToString() +"_"+Application.loadedLevelName) > 0 || objectives[i].IsDone )
                    Briefing.transform.FindChild("Obj" + i).FindChild("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
                ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj" + i.ToString() + "_" + Application.loadedLevelName) + (objectives[i].optional ? " (Optional) " : " (Main) ");
                
        }
        legend1Title.text = TextManager.GetText("legend1Title");
        legend1Desc.text = TextManager.GetText("legend1Desc");
        legend2Title.text = TextManager.GetText("legend2Title");
        legend2Desc.text = TextManager.GetText("legend2Desc");
        legend3Title.text = TextManager.GetText("legend3Title");
        legend3Desc.text = TextManager.GetText("legend3Desc");
    }

    /// <summary>
    /// Replaces the first target of objective 0 without moving index1, so a later
    /// SetThisUnitAsMainTargetAdd also writes slot 0.
    /// </summary>
    public void SetThisUnitAsMainTarget(WarUnit wu)
    {
        objectives[0].targetUnit[0] = wu;
    }
    public void SetThisUnitAsMainTargetAdd(WarUnit wu)
    {
        // The post-increment fills slots 0, 1, 2 and so on in call order, so the targetUnit array
        // must already be sized for every call.
        objectives[0].targetUnit[index1++] = wu;
    }
    public void SetThisAsSecondaryTarget(WarUnit wu, int index)
    {
        objectives[1].targetUnit[index] = wu;
    }
    public void SetThisAsSecondaryTargetAdd(WarUnit wu)
    {
        objectives[1].targetUnit[index2++] = wu;
    }
    public void SetThisAsTertiaryTargetAdd(WarUnit wu)
    {
        objectives[2].targetUnit[index3++] = wu;
    }
    /// <summary>
    /// Runs the objective checks each frame until done is set. The mouse-release check sits above
    /// the early return so that it keeps working after that.
    /// </summary>
    void Update()
    {
        
        if(keyBoardPressed == false && Input.GetMouseButtonUp(0))
            keyBoardPressed = true;
        if (done == true) return;
        done = true;
        for (int i = 0; i < objectives.Length; ++i)
        {
            
            objectives[i].CheckObjective(i);
        }
        // done stays true only if every non-optional objective is achieved. With no objectives it
        // stays true, and DoneMainObjective is called on the first frame.
        for(int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone == false && objectives[i].optional == false)
            {
                done = false;
            }
        }
        if (done == true)
        {
            HexMap.Instance.DoneMainObjective();
        }
		
    }

    /// <summary>
    /// Completes every unachieved objective whose type matches the ability; abilities without a
    /// case complete nothing.
    /// </summary>
    public void UseAbility(WarUnit.SpecialAbilities abil)
    {
        
        for (int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone == false)
            {
                switch(abil)
                {
                    case WarUnit.SpecialAbilities.Entrench:
                        if(objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseEntrench)
                        {
                   
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                    case WarUnit.SpecialAbilities.Ambush:
                        if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseAmbush)
                        {
                   
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                    case WarUnit.SpecialAbilities.Transport:
                        if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseTransport)
                        {
                            
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                    case WarUnit.SpecialAbilities.Snipe:
                        if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseSnipe)
                        {
                            
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                    case WarUnit.SpecialAbilities.March:
                        if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseMarch)
                        {
                            
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                    case WarUnit.SpecialAbilities.APCR:
                        if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseAPCR)
                        {
                            
                            objectives[i].AchieveObjective(i);
                        }
                        break;
                }
            }
        }
    }
    public void ResupplyUnit()
    {
       
        for (int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone == false)
            {
                if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.ResupplyOneUnit)
                {
                  
                    objectives[i].AchieveObjective(i);
                }
            }
        }
    }
    /// <summary>
    /// Each call completes every open UseOneAirStrike objective. The counter rises once per open
    /// UseThreeAirstrikes objective, which completes when the counter reaches exactly 3; with one
    /// such objective, the third call completes it.
    /// </summary>
    public void CallAirStrike()
    {
       
        for (int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone == false)
            {
                if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseOneAirStrike)
                {
                   
                    objectives[i].AchieveObjective(i);
                }
                else
                    if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.UseThreeAirstrikes)
                    {
                        numberOfAistrikes++;
                        
                        if (numberOfAistrikes == 3)
                        {
                            
                            objectives[i].AchieveObjective(i);
                        }
                    }
            }
        }
    }
    public void RecruitUnit()
    {
        for (int i = 0; i < objectives.Length; ++i)
        {
            if(objectives[i].IsDone == false)
            {
                if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.RecruitUnit)
                {
                   
                    objectives[i].AchieveObjective(i);
                }
            }
        }
    }
    /// <summary>
    /// Completes each open EliminateAllEnemies objective; nothing in this class counts the enemies
    /// itself.
    /// </summary>
    public void AllEnemiesDead()
    {
        for (int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone == false)
            {
                if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.EliminateAllEnemies)
                {
                    
                    objectives[i].AchieveObjective(i);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine for the victory sequence, also runnable from the inspector context menu. It first
    /// settles, without popups, the objectives that are judged only at the end, then grades the
    /// victory and writes the results.
    /// </summary>
    [ContextMenu("Win NOW!")]
    public IEnumerator Win()
    {
        //check unfinished objectives
        for (int i = 0; i < objectives.Length; ++i)
        {
            // The limit is met only when strictly fewer turns have passed: with turnsLimit 15, 14
            // turns succeeds and 15 fails.
            if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.TimeLimit)
            {
                if(turnsPassed < objectives[i].turnsLimit)
                    objectives[i].AchieveObjective(i, false);
            }
            if (objectives[i].objectiveType == ObjectivesManager.ObjectiveType.DontLooseUnits)
            {
                bool achieved = true;
                // Every targetUnit slot must still hold a unit. Unity's null check is true for
                // destroyed objects, so losing any one target fails the objective.
                for (int j = 0; j < objectives[i].targetUnit.Length; ++j)
                {
                    if (objectives[i].targetUnit[j] == null)
                        achieved = false;
                }
                if(achieved)
                    objectives[i].AchieveObjective(i, false);
            }
        }
        
        victoryDecisive.transform.localScale = new Vector3(1, 1, 1);
        victoryDecisive.SetActive(true);
        Hashtable param = new Hashtable();
        param.Add("scale", new Vector3(0.1f, 0.1f, 0.1f));
        param.Add("time", 0.5f);
        param.Add("easetype", iTween.EaseType.easeOutBack);
        iTween.ScaleFrom(victoryDecisive, param);
        // For example, all three objectives done gives "Decisive victory!" and two give "Fair
        // victory!"; any other count, including four or more, gives "Marginal victory!".
        int counterNumberOfObjectiveDone = 0;
        for(int i = 0; i < objectives.Length; ++i)
        {
            if (objectives[i].IsDone)
                counterNumberOfObjectiveDone++;
        }
        victoryDecisive.transform.FindChild("text").GetComponent<TextMesh>().text = (counterNumberOfObjectiveDone == 3 ? "Decisive victory!" : (counterNumberOfObjectiveDone == 2 ? "Fair victory!" : "Marginal victory!"));
        yield return new WaitForSeconds(0.1f);
        // Cleared here and set again by Update on the next mouse release.
        keyBoardPressed = false;
        
        yield return new WaitForSeconds(1.5f);
        // From here on, BackToLevelSelect leaves the scene instead of just hiding the briefing.
        reallyDone = true;
        guiCamera.camera.orthographicSize = 1.05f;
        victoryDecisive.SetActive(false);
        if (HexMap.Instance.selectedUnit)
            HexMap.Instance.selectedUnit.SelectUnit(false);

        // Marks the scene as won in PlayerPrefs under the scene's own name.
        PlayerPrefs.SetInt(Application.loadedLevelName, 1);
        victoryText.SetActive(true);
        victoryText.transform.localPosition = new Vector3(0, -0.01f, -7);

        if (GameObject.Find("LoadingScreen") == null)
        {
            GameObject ls = (GameObject)Instantiate(Resources.Load("UI/LoadingScreen"));
            ls.name = "LoadingScreen";
        }
        // Scaled time is frozen after the last WaitForSeconds, because a scaled wait placed after
        // this would not finish.
        Time.timeScale = 0;
        for (int i = 0; i < objectives.Length; ++i)
        {
            GameObject ob = victoryText.transform.FindChild("Obj" + i).gameObject;
            
               if (objectives[i].IsDone || PlayerPrefs.GetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName) > 0)
                {
                    // Keeps the highest difficulty at which each objective was completed: a stored
                    // 1 is raised to 2 when the objective is done on difficulty 2, but a stored 3
                    // is never lowered.
                    if (objectives[i].IsDone && PlayerPrefs.GetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName) < PlayerPrefs.GetInt("Difficulty"))
                        PlayerPrefs.SetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName, PlayerPrefs.GetInt("Difficulty"));
                    ob.renderer.material.SetFloat("_BlendFactor", 1);
                }
                else
                    ob.renderer.material.SetFloat("_BlendFactor", 0.3f);
                ob = ob.transform.FindChild("New Text").gameObject;
                if (objectives[i].IsDone || PlayerPrefs.GetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName) > 0)
                    victoryText.transform.FindChild("Obj" + i).FindChild("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
                ob.GetComponent<TextMesh>().color = Color.black;
                ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj" + i.ToString() + "_" + Application.loadedLevelName) + (objectives[i].optional ? " (Optional) " : " (Main) ");

                
        }
        victoryText.transform.FindChild("Statistics1").FindChild("DamageDoneText").GetComponent<TextMesh>().text = "Damage dealt : " + damageDealt;
        victoryText.transform.FindChild("Statistics1").FindChild("DamageReceivedText").GetComponent<TextMesh>().text = "Damage received : " + damageReceived;
        victoryText.transform.FindChild("Statistics1").FindChild("UnitsKilledText").GetComponent<TextMesh>().text = "Units destroyed : " + unitsKilled;
        victoryText.transform.FindChild("Statistics1").FindChild("UnitsLostText").GetComponent<TextMesh>().text = "Units lost : " + unitsDied;
        victoryText.transform.FindChild("Statistics2").FindChild("ReinforcementText").GetComponent<TextMesh>().text = "Reinforcements : " + reinforcementsUsed;
        victoryText.transform.FindChild("Statistics2").FindChild("TurnsText").GetComponent<TextMesh>().text = "Turns : " + turnsPassed;
        // Example: 5 kills, 2 losses, 1000 damage dealt, 500 received and 100 reinforcements give
        // 160 - 80 + 8 - 5 - 4 = 79. Difficulty 1 halves that to 39.5, shown as 40 after rounding
        // up, and difficulty 3 doubles it to 158.
        float prestigePoints = unitsKilled * 32 - unitsDied * 40 + damageDealt * 0.008f - damageReceived * 0.01f - reinforcementsUsed * 0.04f;
        if(PlayerPrefs.GetInt("Difficulty") == 1)
        {
            prestigePoints = prestigePoints / 2.0f;
        }
        if (PlayerPrefs.GetInt("Difficulty") == 3)
        {
            prestigePoints = prestigePoints * 2.0f;
        }
        victoryText.transform.FindChild("Statistics3").FindChild("PrestigeText").GetComponent<TextMesh>().text = "Prestige points : " + Mathf.CeilToInt(prestigePoints);
        // Only a higher rounded score replaces the stored best for this scene.
        if (Mathf.CeilToInt(prestigePoints) > PlayerPrefs.GetInt(Application.loadedLevelName + "_PrestigePoints"))
        {
            PlayerPrefs.SetInt(Application.loadedLevelName + "_PrestigePoints", Mathf.CeilToInt(prestigePoints));
        }
            
        if (PlayerPrefs.GetInt("savedData") == 1)
        {
            PlayerPrefs.SetInt("savedData", 0);
        }
        // These scene names set progress flags; BackToLevelSelect reads EndGame and loads the
        // credits scene instead of level select.
        if (Application.loadedLevelName == "mission_11_Tula")
            PlayerPrefs.SetInt("PlayedIntorMovie", 2);
        else if (Application.loadedLevelName == "mission_21_Kursk")
            PlayerPrefs.SetInt("PlayedIntorMovie", 4);
        else if (Application.loadedLevelName == "mission_29_Vistula")
            PlayerPrefs.SetInt("EndGame", 1);
    }

    /// <summary>
    /// Reuses the victoryDecisive banner as a popup. Text over 30 characters uses size 0.035 and
    /// text over 40 characters uses 0.021, overriding the argument. Temporary messages grow in,
    /// wait 3 s and then shrink over 0.5 s; DisableMessage hides them at 3.49 s, just before the
    /// shrink ends.
    /// </summary>
    public void ShowMessage(string message, float charSize = 0.04f, bool isTemporary = true)
    {
        victoryDecisive.transform.localScale = new Vector3(1, 1, 1);
        victoryDecisive.SetActive(true);
        if(message.Length > 30)
        {
            charSize = 0.035f;
        }
        if (message.Length > 40)
            charSize = 0.021f;
        victoryDecisive.transform.FindChild("text").GetComponent<TextMesh>().characterSize = charSize;
        Hashtable param = new Hashtable();
        param.Add("scale", new Vector3(0.1f, 0.1f, 0.1f));
        param.Add("time", 0.5f);
        param.Add("easetype", iTween.EaseType.easeOutBack);
        iTween.ScaleFrom(victoryDecisive, param);
        victoryDecisive.transform.FindChild("text").GetComponent<TextMesh>().text = message;
        if (isTemporary == true)
        {
            victoryDecisive.SetActive(true);
            param = new Hashtable();
            param.Add("scale", new Vector3(0.1f, 0.1f, 0.1f));
            param.Add("time", 0.5f);
            param.Add("delay", 3f);
            param.Add("easetype", iTween.EaseType.easeInBack);
            iTween.ScaleTo(victoryDecisive, param);
            Invoke("DisableMessage", 3.49f);
        }
    }
    /// <summary>
    /// Invoked by ShowMessage for temporary messages.
    /// </summary>
    void DisableMessage()
    {
        victoryDecisive.SetActive(false);
    }
    public void UnitDied(WarUnit.Nation nation)
    {
        // Losses of any nation but the player's count as kills, the player's own as losses.
        if (nation != HumanPlayer.Instance.nation)
            unitsKilled++;
        else
            unitsDied++;
    }
    /// <summary>
    /// Damage to any other nation counts as dealt and damage to the player's own as received. Each
    /// amount is floored first, so 12.9 adds 12.
    /// </summary>
    public void DamageReceived(WarUnit.Nation nation, float damage)
    {
        if (nation != HumanPlayer.Instance.nation)
            damageDealt += Mathf.FloorToInt(damage);
        else
            damageReceived += Mathf.FloorToInt(damage);
    }
    /// <summary>
    /// Floored on each call, so 0.9 adds nothing.
    /// </summary>
    public void ReinforcementsUsed(float reinfNo)
    {
        reinforcementsUsed += Mathf.FloorToInt(reinfNo);
    }
    /// <summary>
    /// Called once per finished turn; with maximumTurns 20 the 21st call fails the mission. Input
    /// stops and a message stays on screen. After 3 s and then a further 5 s of Invoke delays,
    /// BackToLevelSelect("0") runs and leaves the scene because reallyDone is set.
    /// </summary>
    public void EndTurn()
    {
        turnsPassed++;
        if (turnsPassed > maximumTurns)
        {
            Debug.Log("PHAIL!!!");
            InputManager.Instance.EnabledInput = false;
            ShowMessage("You failed miserably, maggot!.", 0.04f, false);
            Invoke("ActionAfterLoosingMap", 3.0f);
            reallyDone = true;
        }
    }
    void ActionAfterLoosingMap()
    {
        Invoke("NowLetsGoBackToTheFuckingLevelSelect", 5f);
    }
    void NowLetsGoBackToTheFuckingLevelSelect()
    {
        BackToLevelSelect("0");
    }
    /// <summary>
    /// Reopens the briefing panel as an in-game overlay with its start button hidden, refreshing
    /// each objective's dimming and text the same way Start does. It also caches igmButton, which
    /// the overlay branch of BackToLevelSelect needs.
    /// </summary>
    public void ShowObjectives()
    {
        if (igmButton == null)
        {
            igmButton = GameObject.Find("IGMButton");
        }
        igmButton.SetActive(false);
        guiCamera.camera.orthographicSize = 1.05f;
        Briefing.SetActive(true);
        Briefing.transform.FindChild("start").gameObject.SetActive(false);

        GameObject ob;
        for (int i = 0; i < objectives.Length; i++)
        {
            {
                ob = Briefing.transform.FindChild("Obj" + i).gameObject;
                if (PlayerPrefs.GetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName) > 0 ||  objectives[i].IsDone)
                    ob.renderer.material.SetFloat("_BlendFactor", 1);
                else
                    ob.renderer.material.SetFloat("_BlendFactor", 0.3f);
                ob = ob.transform.FindChild("New Text").gameObject;
                ob.GetComponent<TextMesh>().color = Color.black;
                if (PlayerPrefs.GetInt("Obj" + i.ToString() + "_" + Application.loadedLevelName) > 0 || objectives[i].IsDone)
                    Briefing.transform.FindChild("Obj" + i).FindChild("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
                ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj" + i.ToString() + "_" + Application.loadedLevelName) + (objectives[i].optional ? " (Optional) " : " (Main) ");

            }
        }
    }
    public void BackToLevelSelect(string arg)
    {
        // Before StartMission or after the mission has ended, this leaves the scene, adding a
        // LoadingScreen if none exists. Otherwise it only closes the overlay opened by
        // ShowObjectives.
        if (loaded == false || reallyDone == true)
        {
            Debug.Log("loaded " + loaded + " done " + done);
            if (GameObject.Find("LoadingScreen") == null)
            {
                GameObject ls = (GameObject)Instantiate(Resources.Load("UI/LoadingScreen"));
                ls.name = "LoadingScreen";
            }
            if (PlayerPrefs.GetInt("EndGame") == 1)
            {
                Application.LoadLevel("credits");
            }
            else
            {
                Application.LoadLevel("Level_select");
            }
        }
        else
        {
            Briefing.SetActive(false);
            igmButton.SetActive(true);
            // Screens up to 1136 pixels wide use size 1.0 instead of 1.56.
            guiCamera.camera.orthographicSize = 1.56f;
            if (Screen.width <= 1136)
                guiCamera.camera.orthographicSize = 1.0f;
        }
    }
    void LoadLevelSelect()
    {
        Application.LoadLevel("Level_select");
    }
    public void StartMission(string arg)
    {
        if (Screen.height <= 640)
            guiCamera.camera.orthographicSize = 1.05f;
        else
            guiCamera.camera.orthographicSize = 1.56f;

        // Clears the continue flag so that Start does not restore saved objectives on a later
        // load.
        PlayerPrefs.SetInt("LoadedLevel", 0);

        GameObject ls = GameObject.Find("LoadingScreen");
        if (ls)
            Destroy(ls);
        if (cloudsEffect)
            cloudsEffect.GetComponent<Renderer>().enabled = true;
        Briefing.SetActive(false);
        loaded = true;
        // Width overrides the height choice: a 1024x768 screen first gets 1.56 and then 1.0, so
        // SupplyDepotBar2 is shown below.
        if (Screen.width <= 1136)
            guiCamera.camera.orthographicSize = 1.0f;

        if (guiCamera.camera.orthographicSize > 1.0f && Screen.width < 1080)
            guiCamera.transform.FindChild("SupplyDepotBar").gameObject.SetActive(true);
        else
            guiCamera.transform.FindChild("SupplyDepotBar2").gameObject.SetActive(true);

        // The tutorial enables input directly, and every other scene calls DoSweep instead.
        if (Application.loadedLevelName != "tutorial")
        {
            SupplyDepotBar.Instance.DoSweep();            
        }
        else
        {
            InputManager.Instance.EnabledInput = true;
        }
        guiCamera.transform.GetComponentInChildren<InGameMenu>().Reposition();
        guiCamera.transform.GetComponentInChildren<EndButtonPosition>().Reposition();
        // Frees assets that are no longer referenced, one second after the mission starts.
        Invoke("UnloadResources", 1);
    }

    [ContextMenu("UnloadRes")]
    void UnloadResources()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Stores the current level index under "Transit" before loading transitScene.
    /// </summary>
    public void RestartMission(string arg)
    {
        PlayerPrefs.SetInt("Transit", Application.loadedLevel);
        Application.LoadLevel("transitScene");
	}

    /// <summary>
    /// Draws the scrolling briefing text with IMGUI until StartMission sets loaded. At 1024x768
    /// with the default divisors, the group sits at (305.7, 313.5) and measures 426.7 by 256
    /// pixels. The label moves up by scrollArea.percent times 350 pixels, so half scrolled shifts
    /// it by 175 pixels.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = guiSkin;
        
        if (loaded == false)
        {
            // Screens 640 pixels high or less switch to a wider, taller group, and the new
            // divisors stay on the component.
            if (guiCamera != null && Screen.height <= 640)
            {
                division1 = 4.75f;
                division2 = 2.75f;
                division3 = 1.8f;
                division4 = 2f;
                division5 = 1.8f;
            }
            GUI.BeginGroup(new Rect(Screen.width / division1, Screen.height / division2, Screen.width / division3, Screen.height / division4));
            GUI.Label(new Rect(briefingRect2.x, -scrollArea.percent * 350, Screen.width / division5, 10000), TextManager.GetText("Lorem_" + Application.loadedLevelName));
            GUI.EndGroup();
        }
    }

    /// <summary>
    /// Needs an object named "Gustav" with WarUnit and GustavScript components; this coroutine does
    /// not re-enable input.
    /// </summary>
    public IEnumerator StartGustavCutScene()
    {
        yield return new WaitForSeconds(0.5f);
        InputManager.Instance.EnabledInput = false;
        WarUnit gustav = GameObject.Find("Gustav").GetComponent<WarUnit>();
        CameraScript.Instance.FocusOn(gustav.transform.position, false);
        yield return new WaitForSeconds(0.5f);
        gustav.GetComponent<GustavScript>().canStart = true;
    }
}
