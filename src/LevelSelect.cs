/*
 * Drives the campaign's mission-select screen from a profile's mission list and PlayerPrefs. Start
 * finds one child button per named mission, hides all of them and totals their prestige points. It
 * then shows only the buttons whose name key holds 1, with objective sprites read from
 * PlayerPrefs, and highlights the slot right after the unlocked count. Load is the button handler:
 * it wipes saved data on "DELETE" and credits a mission's money once. It then opens a saved game,
 * a purchase panel for act 2 or 3, or the chosen scene, going through the transition scene when a
 * LoadingScreen exists.
 */
using UnityEngine;



public class LevelSelect : MonoBehaviour {

    public CampaignProfiles.CampaignProfile currentProfile;



    /// <summary>
    /// Parallel to currentProfile.missions: entry i is the child named by mission i, or null where
    /// that mission name is null.
    /// </summary>
    private GameObject[] missions;



	private GameObject tutorial;



	/// <summary>
	/// Slot highlighted by SetIcon; Start sets it to the count of unlocked missions.
	/// </summary>
	private int index;



	private int enabledMissions;



    public GameObject act2;



    public GameObject act3;



    private GameObject guiCamera;



    /// <summary>
    /// Copy of the saved "Money" value taken in Start; Load adds to it and writes it back.
    /// </summary>
    private int Money;



    private bool isNewMission = true;



    /// <summary>
    /// Sets each of the Obj0, Obj1 and Obj2 sprites to the sprite whose name is the number stored
    /// at "ObjN_&lt;mission name&gt;": a stored 2 picks the sprite named "2", and a missing key
    /// picks "0".
    /// </summary>
    private void ShowMissionCompletedObjectives(GameObject mission) {

        mission.transform.FindChild("ButtonGraphic").FindChild("Obj0").GetComponent<tk2dSprite>().spriteId

            = mission.transform.FindChild("ButtonGraphic").FindChild("Obj0").GetComponent<tk2dSprite>().GetSpriteIdByName(

                PlayerPrefs.GetInt("Obj0_"+mission.name).ToString());



        mission.transform.FindChild("ButtonGraphic").FindChild("Obj1").GetComponent<tk2dSprite>().spriteId

            = mission.transform.FindChild("ButtonGraphic").FindChild("Obj1").GetComponent<tk2dSprite>().GetSpriteIdByName(

                PlayerPrefs.GetInt("Obj1_"+mission.name).ToString());



        mission.transform.FindChild("ButtonGraphic").FindChild("Obj2").GetComponent<tk2dSprite>().spriteId

            = mission.transform.FindChild("ButtonGraphic").FindChild("Obj2").GetComponent<tk2dSprite>().GetSpriteIdByName(

                PlayerPrefs.GetInt("Obj2_"+mission.name).ToString());

    }



	/// <summary>
	/// Objective sprites are refreshed only when the button is shown.
	/// </summary>
	private void EnableMission(GameObject mission, bool select) {

        mission.SetActive(select);

        if (select) {

            ShowMissionCompletedObjectives(mission);

        }

	}



	/// <summary>
	/// Re-shows the two renderers Start hid and activates the button at index, whether or not that
	/// mission is unlocked.
	/// </summary>
	private void SetIcon() {

		missions[index].transform.FindChild("background_lines").renderer.enabled = true;

        missions[index].transform.FindChild("ButtonGraphic").renderer.enabled = true;

		EnableMission(missions[index], true);
    } 


	public void RestorePurchase(string arg) {
        Debug.Log("Restoring purchases");
    }

    // Use this for initialization

    private void Start() {

        guiCamera = GameObject.Find("UICamera");
        Money = PlayerPrefs.GetInt("Money");

        Time.timeScale = 1;


		int prestige = 0;

		missions = new GameObject[currentProfile.missions.Length];



		for (int i = 0; i < currentProfile.missions.Length; ++i) {

			if (currentProfile.missions[i].mission != null) {

				// FindChild matches by name, so the button's name equals the mission string and
				// serves as its PlayerPrefs key below.
				missions[i] = transform.FindChild(currentProfile.missions[i].mission).gameObject;


				// Both renderers start hidden; only SetIcon turns them back on, for one slot.
				missions[i].transform.FindChild("background_lines").renderer.enabled = false;

				missions[i].transform.FindChild("ButtonGraphic").renderer.enabled = false;

                prestige += PlayerPrefs.GetInt(currentProfile.missions[i].mission + "_PrestigePoints");
			}
        }

        GameObject.Find("PrestigeText").GetComponent<TextMesh>().text = "Prestige: " + prestige.ToString();

		enabledMissions = 0;

		// This first pass only counts unlocked missions and hides every button.
		for (int i = 0; i < missions.Length; ++i) {

            // A slot with no mission name has no button.
            if (missions[i] == null) continue;

            EnableMission(missions[i], false);

            if (PlayerPrefs.GetInt(missions[i].name) == 1) {

                enabledMissions++;

            }

		}

		// Second pass shows exactly the unlocked buttons; with keys 1, 1, 0 the first two appear.
		for (int j = 0; j < missions.Length; ++j) {

            if (missions[j] == null) continue;

            EnableMission(missions[j], PlayerPrefs.GetInt(missions[j].name) == 1);

		}

        // With fewer than five unlocked, the next slot is highlighted: two unlocked gives index 2,
        // the third button. The camera focuses on the second button, not on the highlighted one.
        if (enabledMissions < 5) {

            index = enabledMissions;

            SetIcon();

			CameraScript.Instance.FocusOn(missions[1].transform.position, true);

        }



        GameObject load = GameObject.Find("Load");

        if (load) {

            if (PlayerPrefs.GetInt("savedData") == 0) {

                load.GetComponent<tk2dUIItem>().Enable(false);

            } else {

                load.GetComponent<tk2dUIItem>().Enable(true);

            }

        }

    }





    /// <summary>
    /// Button handler; arg is "DELETE", "loadMission" or a mission scene name.
    /// </summary>
    public void Load(string arg) {

        Resources.UnloadUnusedAssets();

        if (arg == "DELETE") {

            // Clears every saved key, not just progress, and leaves the scene unchanged.
            PlayerPrefs.DeleteAll();

            Money = 0;

            return;

        }

        // The _CollectedMoney flag makes this a one-time credit per arg: with Money 1000 and no
        // <arg>_Money key, the first call stores 1600 and later calls add nothing. It runs for
        // "loadMission" too.
        if (PlayerPrefs.GetInt(arg + "_CollectedMoney") == 0) {

            PlayerPrefs.SetInt(arg + "_CollectedMoney", 1);

            Debug.Log("Saved money: " + Money);

            Money += PlayerPrefs.GetInt(arg + "_Money") > 0 ? PlayerPrefs.GetInt(arg + "_Money") : 600;

            PlayerPrefs.SetInt("Money", Money);



        }


        // A mission started here is played anew; only the Load below restores the save.
        PlayerPrefs.SetInt("LoadedLevel", 0);

        if (arg == "loadMission") {

            if (PlayerPrefs.GetInt("savedData") != 0) {

                GameSateData.Instance.LoadData();

            }

        } else



        if (arg == "mission_12_Demyansk" && PlayerPrefs.GetInt("Purchase_Act2") == 0) {

            // Without the act 2 purchase flag, the act 2 panel opens instead of the mission and
            // the UI camera is switched off; no scene loads.
            act2.SetActive(true);

            guiCamera.SetActive(false);



        } else

        if (arg == "mission_21_Kursk" && PlayerPrefs.GetInt("Purchase_Act3") == 0) {

            act3.SetActive(true);

            guiCamera.SetActive(false);



        } else if (LoadingScreen.Instance != null) {

            // The target name travels through PlayerPrefs because LoadLevel replaces this scene,
            // and this component with it.
            PlayerPrefs.SetInt("Transit", -1);

            PlayerPrefs.SetString("Transit_str", arg);

            Application.LoadLevel("transitScene");



        } else {

            Debug.Log("loading " + arg);

            // Without a LoadingScreen the scene loads asynchronously and directly.
            Application.LoadLevelAsync(arg);

        }

    }





    private void Update() {

    }

}
