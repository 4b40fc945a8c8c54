/*
 * Drives the in-game pause menu. Start sets the localized button labels and finds the end-turn
 * button beside the menu under its starting parent. It then moves the menu under the CameraGUI
 * object, where Reposition later places it by that camera's size. Pause flips Time.timeScale
 * between 0 and 1 and sets input, menu buttons, supply bar and end-turn button to match, while
 * Resume forces the running state. The other handlers surrender, restart, or save and leave for
 * the level select scene.
 */
using UnityEngine;

public class InGameMenu : MonoBehaviour
{
    public GameObject igmButtons;
    public TextMesh objectives;
    public TextMesh resume;
    public TextMesh surrender;
    public TextMesh saveexit;

    GameObject endTurnButton;

    GameObject cameraGUI;

    // Use this for initialization
    void Start()
    {
        Vector3 camUIPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth / 2, 0, 0)).x,
                                    Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.pixelHeight - 20, 0)).y
                                    , -20);
        transform.position = camUIPos;

        objectives.text = TextManager.GetText("Button.Objectives");
        resume.text = TextManager.GetText("Button.Resume");
        surrender.text = TextManager.GetText("Button.Surrender");
        saveexit.text = TextManager.GetText("Button.SaveExit");

        // Must run before the reparenting below, since transform.parent then becomes CameraGUI.
        endTurnButton = transform.parent.FindChild("EndTurnButton").gameObject;

        cameraGUI = GameObject.Find("CameraGUI");

        transform.parent = cameraGUI.transform;

        // The menu stays at x 110 until Reposition moves it to x 0.
        transform.localPosition = new Vector3(110, 0.94f, 20);

        stepsToWinning = 0;
    }

    public void Reposition()
    {
        transform.localPosition = new Vector3(0, 0.94f, 20);
        // A GUI camera with orthographic size above 1 lifts the menu to 1.5 instead of 0.94.
        if (cameraGUI.camera.orthographicSize > 1)
        {
            transform.localPosition = new Vector3(0, 1.5f, 20);
        }

        igmButtons.transform.localPosition = new Vector3(0, -cameraGUI.camera.orthographicSize, 5);
    }

    int stepsToWinning;

    // Update is called once per frame
    void Update()
    {

    }

    void DisableSupply()
    {
        SupplyDepotBar.Instance.gameObject.SetActive(Time.timeScale == 1);
    }

    public void Pause(string arg)
    {
        // The counter is never reset after Start, so only the sixteenth call starts Win, and only
        // in a development build.
        stepsToWinning++;

        if (stepsToWinning == 16 && Debug.isDebugBuild)
        {
            StartCoroutine(ObjectivesManager.Instance.Win());
        }

        // 1 - timeScale turns 1 into 0 and 0 into 1. Any other scale, such as 0.5, stays 0.5,
        // which leaves input, buttons, supply bar and end-turn button all off.
        Time.timeScale = 1 - Time.timeScale;

        InputManager.Instance.EnabledInput = (Time.timeScale == 1);

        igmButtons.SetActive(Time.timeScale == 0);

        // An open supply bar is closed through its toggle before the bar object is hidden.
        if (SupplyDepotBar.Instance.isEnabled)
        {
            SupplyDepotBar.Instance.Toggle("FinishToggle");
        }

        SupplyDepotBar.Instance.gameObject.SetActive(Time.timeScale == 1);
        endTurnButton.SetActive(Time.timeScale == 1);
        if (Time.timeScale == 0)
        {
            InputManager.Instance.DeselectAll();
        }
    }

    public void Objectives(string arg)
    {
        ObjectivesManager.Instance.ShowObjectives();
    }

    public void MainMenu(string arg)
    {

        if (GameObject.Find("LoadingScreen") == null)
        {
            // The instance is renamed because Instantiate adds "(Clone)" to the name, and the Find
            // above needs the plain name to avoid creating a second loading screen.
            GameObject loading = (GameObject)(Instantiate(Resources.Load("UI/LoadingScreen")));
            loading.name = "LoadingScreen";
        }

        Application.LoadLevel("Level_Select");
    }

    public void SaveExit(string arg)
    {
        // The flag is written before the data is saved and the scene changes.
        PlayerPrefs.SetInt("savedData", 1);
        GameSateData.Instance.SaveData();

        if (GameObject.Find("LoadingScreen") == null)
        {
            GameObject loading = (GameObject)(Instantiate(Resources.Load("UI/LoadingScreen")));
            loading.name = "LoadingScreen";
        }

        Application.LoadLevel("Level_Select");
    }

    public void Surrender(string arg)
    {
        // Giving up ends the mission in the defeat of the turn limit: the menu closes (time runs
        // again for its waits) and the turn count is pushed past the limit.
        Resume(arg);
        ObjectivesManager.Instance.turnsPassed = ObjectivesManager.Instance.maximumTurns;
        ObjectivesManager.Instance.EndTurn();
    }

    public void Restart(string arg)
    {
        Application.LoadLevel(Application.loadedLevel);
        // Time.timeScale is global and carries into the reloaded scene, so it is set back to 1
        // here.
        Time.timeScale = 1;
    }

    public void Resume(string arg)
    {
        Time.timeScale = 1;
        InputManager.Instance.EnabledInput = true;
        igmButtons.SetActive(false);
        SupplyDepotBar.Instance.gameObject.SetActive(true);
        // Time.timeScale was set to 1 just above, so the end-turn button is always shown.
        endTurnButton.SetActive(Time.timeScale == 1);
    }
}
