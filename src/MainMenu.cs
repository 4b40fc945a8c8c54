/*
 * Runs the main menu: a single root whose child panels hold every button, moved sideways to switch
 * panels. Start makes sure a LoadingScreen object exists, caches labels and difficulty sprites by
 * fixed child paths, fills the six profile slots, applies the language and refreshes the
 * difficulty pictures. Most handlers that take a string arg use those cached references, so they
 * work only after Start. Settings live in PlayerPrefs: Difficulty from 1 to 3, and Music and
 * SoundFx, which read as on at 0. A profile name is typed in an OnGUI text field that
 * InputProfileName opens.
 */
using System.Collections;

using System.Security.Cryptography;




using UnityEngine;



public class MainMenu : MonoBehaviour {

    private static MainMenu instance;



    public Texture bkg;

    public Texture buttonTextureLeft;

    public Texture buttonTextureRight;

    public Texture button;



    /// <summary>
    /// Six profile slot labels filled in Start; a label reading "Empty" marks a free slot.
    /// </summary>
    private TextMesh[] profiles = new TextMesh[6];



    private GameObject l1;

    private GameObject l2;

    private GameObject l3;



    private string serial1 = "serial";
    private string serial2 = "11";



    private Vector3 p1;



    private Vector3 p2;



    private Vector3 p3;



    private TextMesh campaignText;



    private TextMesh optionsText;



    private TextMesh options2Text;



    private TextMesh creditsText;



    private TextMesh languagesText;



    private TextMesh profileText;



    private TextMesh soundtext;



    private TextMesh difficultyText;



    private TextMesh naText;



    private TextMesh backText1;



    private TextMesh backText2;



    private TextMesh backText3;



    private TextMesh backText4;



    private TextMesh backText5;



    private TextMesh backText6;



    private TextMesh resetProfile;



    private TextMesh difficultyLevel;

    private TextMesh difficultyLevel2;

    private TextMesh music;

    private TextMesh soundfx;



    private TextMesh confirmText;


    private TextMesh confirmt_longText;

    /// <summary>
    /// Prev and Next buttons of the two difficulty panels; SetDifficulty sets their pictures.
    /// </summary>
    private tk2dSprite prestigeButton;

    private tk2dSprite supplyButton;


    private tk2dSprite prestigeButton2;

    private tk2dSprite supplyButton2;


    [SerializeField]
    private bool isSteamBuild;

    /// <summary>
    /// Lazily adds a MainMenu to a new empty GameObject when no instance is registered.
    /// </summary>
    public static MainMenu Instance {

        get {

            if (instance == null) {

                instance = new GameObject("MainMenu").AddComponent<MainMenu>();

            }



            return instance;

        }

    }

    /// <summary>
    /// -1 when no name is being typed, otherwise the zero-based slot that OnGUI edits.
    /// </summary>
    private int isInputingProfile = -1;



    public GUISkin skin;



    /// <summary>
    /// Set by the first GoToCampaign call that meets difficulty 0, so the difficulty screen appears
    /// only once per menu instance.
    /// </summary>
    private bool showDifficultyMessage;



    private void Awake() {

        // Easy until a difficulty is saved; a difficulty chosen earlier is kept.
        if (!PlayerPrefs.HasKey("Difficulty")) PlayerPrefs.SetInt("Difficulty", 1);



        // Registers unconditionally, so the newest menu replaces any earlier one.
        instance = this;

    }



    private void OnDestroy() {

        // Clears the reference only if it still points here, so a newer menu stays registered.
        if (instance == this) {

            instance = null;

        }

    }



    // Use this for initialization

    private void Start() {

        // The copy is renamed to "LoadingScreen", dropping Unity's "(Clone)" suffix, so this
        // lookup finds it when the menu starts again.
        if (GameObject.Find("LoadingScreen") == null) {

            ((GameObject)Instantiate(Resources.Load("LoadingScreen"), Vector3.zero, Quaternion.identity)).name = "LoadingScreen";

        }



        Resources.UnloadUnusedAssets();



        // Time scale is reset only when the menu is scene index 0.
        if (Application.loadedLevel == 0) {

            Time.timeScale = 1;

        }



        Vector3 leftCornerScreen = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x,

            Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y, 50);



        // Every lookup below assumes the named children exist; a missing one stops Start with an
        // exception and leaves the later fields null.
        campaignText = this.transform.FindChild("ButtonsMain").FindChild("Campaign").GetComponentInChildren<TextMesh>();

        creditsText = this.transform.FindChild("ButtonsMain").FindChild("Credits").GetComponentInChildren<TextMesh>();

        optionsText = this.transform.FindChild("ButtonsMain").FindChild("Options").GetComponentInChildren<TextMesh>();



        languagesText = this.transform.FindChild("ButtonsOptions").FindChild("Language").GetComponentInChildren<TextMesh>();

        options2Text = this.transform.FindChild("ButtonsOptions").FindChild("Profiles").GetComponentInChildren<TextMesh>();

        backText1 = this.transform.FindChild("ButtonsOptions").FindChild("Back").GetComponentInChildren<TextMesh>();



        backText2 = this.transform.FindChild("ButtonsLanguages").FindChild("Back").GetComponentInChildren<TextMesh>();



        backText3 = this.transform.FindChild("Difficulty level").FindChild("Back").GetComponentInChildren<TextMesh>();

        backText5 = this.transform.FindChild("ConfirmProfileReset").FindChild("Back").GetComponentInChildren<TextMesh>();

        backText6 = this.transform.FindChild("ProfileReset").FindChild("Back").GetComponentInChildren<TextMesh>();



        // Both difficulty panels show the same label and pictures; SetDifficulty and
        // ChangeButtonsLanguage update them together.
        difficultyLevel = this.transform.FindChild("Difficulty level").FindChild("1")

            .FindChild("ButtonGraphic").GetComponentInChildren<TextMesh>();

        difficultyLevel2 = this.transform.FindChild("Difficulty level2").FindChild("1")

            .FindChild("ButtonGraphic").GetComponentInChildren<TextMesh>();

        prestigeButton = this.transform.FindChild("Difficulty level").FindChild("Next").FindChild("ButtonGraphic")

            .GetComponent<tk2dSprite>();

        supplyButton = this.transform.FindChild("Difficulty level").FindChild("Prev").FindChild("ButtonGraphic")

            .GetComponent<tk2dSprite>();



        prestigeButton2 = this.transform.FindChild("Difficulty level2").FindChild("Next").FindChild("ButtonGraphic")

            .GetComponent<tk2dSprite>();

        supplyButton2 = this.transform.FindChild("Difficulty level2").FindChild("Prev").FindChild("ButtonGraphic")

            .GetComponent<tk2dSprite>();



        profileText = this.transform.FindChild("ButtonsOptions").FindChild("Profile").GetComponentInChildren<TextMesh>();



        soundtext = this.transform.FindChild("ButtonsOptions").FindChild("Sounds").GetComponentInChildren<TextMesh>();

        difficultyText = this.transform.FindChild("ButtonsOptions").FindChild("Difficulty").GetComponentInChildren<TextMesh>();

        confirmText = this.transform.FindChild("ConfirmProfileReset").FindChild("1").FindChild("ButtonGraphic")

            .GetComponentInChildren<TextMesh>();

        confirmt_longText = this.transform.FindChild("ConfirmProfileReset").FindChild("text")

            .GetComponent<TextMesh>();

        backText4 = this.transform.FindChild("Sound").FindChild("Back").GetComponentInChildren<TextMesh>();



        music = this.transform.FindChild("Sound").FindChild("1").GetComponentInChildren<TextMesh>();

        soundfx = this.transform.FindChild("Sound").FindChild("2").GetComponentInChildren<TextMesh>();

        resetProfile = this.transform.FindChild("ProfileReset").FindChild("1").GetComponentInChildren<TextMesh>();



        naText = this.transform.FindChild("ButtonsCredits").FindChild("NA").GetComponentInChildren<TextMesh>();

        // The six profile slots "1".."6" hold the labels that InputProfileName reads.
        // The saved profiles' names fill them in order; the rest keep their labels.
        string[] names = PlayerProfile.Instance.GetProfilesNames();

        for (int i = 0; i < profiles.Length; i++) {

            profiles[i] = this.transform.FindChild("ProfileSlots").FindChild((i + 1).ToString()).GetComponentInChildren<TextMesh>();

            if (names != null && i < names.Length) profiles[i].text = names[i];

        }



        // Without a TextManager the menu falls back to "en"; otherwise the language already loaded
        // is applied again.
        if (TextManager.GetInstance() == null) {

            this.ChangeButtonsLanguage("en");

        } else {

            this.ChangeButtonsLanguage(TextManager.loadedLang);

        }

        // The difficulty buttons show the pictures of the saved difficulty.
        this.SetDifficulty("0");


    }



    /// <summary>
    /// Loads the language, then rewrites every cached label, so Start must have filled the fields.
    /// The difficulty label key comes from the stored value: Difficulty 2 reads "Difficulty_2".
    /// </summary>
    public void ChangeButtonsLanguage(string lang) {

        TextManager.LoadLanguage(lang);



        campaignText.text = TextManager.GetText("Button.Campaign");

        optionsText.text = TextManager.GetText("Button.Options");

        creditsText.text = TextManager.GetText("Button.Credits");



        languagesText.text = TextManager.GetText("Button.Languages");

        profileText.text = TextManager.GetText("Button.Profile");

        soundtext.text = TextManager.GetText("Button.Sound");

        difficultyText.text = TextManager.GetText("Button.Difficulty");



        confirmText.text = TextManager.GetText("Button.Confirm");

        confirmt_longText.text = TextManager.GetText("Button.ConfirmLong");

        resetProfile.text = TextManager.GetText("Button.ResetProfile");



        backText1.text = TextManager.GetText("Button.Back");

        backText2.text = TextManager.GetText("Button.Back");

        backText3.text = TextManager.GetText("Button.Back");

        backText5.text = backText4.text = backText6.text = TextManager.GetText("Button.Back");



        naText.text = TextManager.GetText("Button.NA");

        difficultyLevel.text = TextManager.GetText("Difficulty_" + PlayerPrefs.GetInt("Difficulty"));
        difficultyLevel2.text = TextManager.GetText("Difficulty_" + PlayerPrefs.GetInt("Difficulty"));


        // A stored 0 shows On; any other value, such as -1 after SetSound toggles, shows Off.
        music.text = TextManager.GetText("Music") + " " +

                     (PlayerPrefs.GetInt("Music") == 0 ? TextManager.GetText("On") : TextManager.GetText("Off"));

        soundfx.text = TextManager.GetText("SoundFx") + " " +

                       (PlayerPrefs.GetInt("SoundFx") == 0 ? TextManager.GetText("On") : TextManager.GetText("Off"));

    }



    private void Update() {

        // Releasing Escape quits the application from any panel.
        if (Input.GetKeyUp(KeyCode.Escape)) {

            QuitApp(string.Empty);

        }

    }



    private void QuitApp(string arg) {

        // The main camera is moved far away from the menu before quitting.
        Camera.main.transform.position = new Vector3(1000, 1000, 1000);



        Application.Quit();

        Application.Quit();

        Application.Quit();

    }



    private void LateUpdate() {

    }



    /// <summary>
    /// Slides the menu root 7 units per step along its own local x axis: "5" moves it 35 units
    /// left, while a negative arg such as "-2" moves it 14 units right.
    /// </summary>
    public void GoLeft(string arg) {

        int steps = 1;



        // TryParse sets steps to 0 when parsing fails, so the initial 1 does not survive; the check
        // below turns 0 back into one step.
        int.TryParse(arg, out steps);



        if (steps == 0) {

            steps = 1;

        }



        Hashtable args = new Hashtable();

        args.Add("time", 0.3f);

        args.Add("amount", new Vector3(-7.0f, 0, 0) * steps);

        args.Add("easetype", iTween.EaseType.easeInOutBack);

        args.Add("ignoretimescale", true);



        transform.Translate(new Vector3(-7.0f, 0, 0) * steps);
    }



    /// <summary>
    /// Mirror of GoLeft: 7 units right per step, with an unparsable or zero arg meaning one step.
    /// </summary>
    public void GoRight(string arg) {

        int steps = 1;



        int.TryParse(arg, out steps);



        if (steps == 0) {

            steps = 1;

        }



        Hashtable args = new Hashtable();

        args.Add("time", 0.3f);

        args.Add("amount", new Vector3(7.0f, 0, 0) * steps);

        args.Add("easetype", iTween.EaseType.easeInOutBack);

        args.Add("ignoretimescale", true);



        transform.Translate(new Vector3(7.0f, 0, 0) * steps);
    }



    public void GoToCampaign() {

        // Difficulty 0 can only come from elsewhere, since Awake writes 1 when none is saved. On
        // the first visit it resets to 1, refreshes the sprites through SetDifficulty("0") and
        // slides five panels left to show the difficulty screen; the next call loads Level_Select.
        if (PlayerPrefs.GetInt("Difficulty") == 0 && showDifficultyMessage == false) {

            PlayerPrefs.SetInt("Difficulty", 1);

            this.SetDifficulty("0");

            this.GoLeft("5");



            if (serial1 == "goleft") {

                serial2 = "second time";

            }



            serial1 = "goleft";



            showDifficultyMessage = true;



        } else {

            serial2 = "gotocampaign";
            Application.LoadLevel("Level_Select");

        }

    }



    #region MainMenuButtonsAction



    /// <summary>
    /// arg must be "1" to "6", a slot counted from 1. A free slot is blanked and handed to OnGUI
    /// for typing, while a used slot slides the menu two steps right. Any other arg, including one
    /// that fails to parse and gives 0, indexes outside profiles.
    /// </summary>
    public void InputProfileName(string arg) {

        int index;



        int.TryParse(arg, out index);

        if (profiles[index - 1].text == "Empty") {

            profiles[index - 1].text = string.Empty;

            isInputingProfile = index - 1;

        } else {

            GoRight("2");

        }

    }



    /// <summary>
    /// Loads the credits scene; arg is ignored.
    /// </summary>
    private void LoadCredits(string arg) {

        Application.LoadLevel("credits");
    }



    /// <summary>
    /// arg is a step added to the stored difficulty and applied only while the result stays in 1 to
    /// 3. From 3, "1" is ignored and "-1" gives 2, while "0" only refreshes pictures and labels.
    /// int.Parse throws on an arg that is not a number.
    /// </summary>
    private void SetDifficulty(string arg) {

        int dif = PlayerPrefs.GetInt("Difficulty");

        int step = int.Parse(arg);



        if (dif + step <= 3 && dif + step >= 1) {

            dif += step;

        }



        // Prev buttons get the rs_ picture and Next buttons the pr_ picture. A stored value
        // outside 1 to 3, such as 0 with step 0, matches no branch and is written back unchanged.
        if (dif == 1) {

            supplyButton.spriteId = supplyButton.GetSpriteIdByName("rs_easy");
            prestigeButton.spriteId = prestigeButton.GetSpriteIdByName("pr_easy");


            supplyButton2.spriteId = supplyButton2.GetSpriteIdByName("rs_easy");
            prestigeButton2.spriteId = prestigeButton2.GetSpriteIdByName("pr_easy");
        }



        if (dif == 2) {

            supplyButton.spriteId = supplyButton.GetSpriteIdByName("rs_normal");
            prestigeButton.spriteId = prestigeButton.GetSpriteIdByName("pr_normal");


            supplyButton2.spriteId = supplyButton2.GetSpriteIdByName("rs_normal");
            prestigeButton2.spriteId = prestigeButton2.GetSpriteIdByName("pr_normal");

        }



        if (dif == 3) {

            supplyButton.spriteId = supplyButton.GetSpriteIdByName("rs_wargamer");
            prestigeButton.spriteId = prestigeButton.GetSpriteIdByName("pr_wargamer");


            supplyButton2.spriteId = supplyButton2.GetSpriteIdByName("rs_wargamer");
            prestigeButton2.spriteId = prestigeButton2.GetSpriteIdByName("pr_wargamer");
        }



        PlayerPrefs.SetInt("Difficulty", dif);



        difficultyLevel2.text = difficultyLevel.text = TextManager.GetText("Difficulty_" + PlayerPrefs.GetInt("Difficulty"));



    }



    /// <summary>
    /// Deletes every saved key except the two act purchase flags, which are read first and written
    /// back; a missing flag comes back as an explicit 0. Difficulty then reads 0 until set again,
    /// the case GoToCampaign handles first.
    /// </summary>
    private void ClearProfile(string arg) {

        int act2 = 0;

        int act3 = 0;



        act2 = PlayerPrefs.GetInt("Purchase_Act2");

        act3 = PlayerPrefs.GetInt("Purchase_Act3");



        PlayerPrefs.DeleteAll();



        PlayerPrefs.SetInt("Purchase_Act2", act2);

        PlayerPrefs.SetInt("Purchase_Act3", act3);

    }



    /// <summary>
    /// arg "Music" or "SoundFx" toggles that setting; any other arg only refreshes both labels.
    /// </summary>
    private void SetSound(string arg) {

        if (arg == "Music") {

            // -1 - x swaps 0 and -1, so on (0) becomes -1 and -1 becomes 0. Any other value, such
            // as 3, becomes -4 and still reads as off.
            PlayerPrefs.SetInt("Music", -1 - PlayerPrefs.GetInt("Music"));



            // Playback on the object named background_music follows the new Music value.
            if (PlayerPrefs.GetInt("Music") == 0) {

                GameObject.Find("background_music").audio.Play();

            } else {

                GameObject.Find("background_music").audio.Stop();

            }

        }



        if (arg == "SoundFx") {

            PlayerPrefs.SetInt("SoundFx", -1 - PlayerPrefs.GetInt("SoundFx"));

        }



        music.text = TextManager.GetText("Music") + " " +

                                 (PlayerPrefs.GetInt("Music") == 0? TextManager.GetText("On") : TextManager.GetText("Off"));

        soundfx.text = TextManager.GetText("SoundFx") + " " +

                                 (PlayerPrefs.GetInt("SoundFx") == 0 ? TextManager.GetText("On") : TextManager.GetText("Off"));

    }



    #endregion



    /// <summary>
    /// While a slot is being named, the text field is drawn on every GUI call and bound to that
    /// slot's label, so typing changes the label directly; input is capped at 40 characters.
    /// </summary>
    private void OnGUI() {

        if (isInputingProfile >= 0) {

            profiles[isInputingProfile].text = GUI.TextField(new Rect(10, 90, 200, 25), profiles[isInputingProfile].text, 40);

            // An empty name is not kept: the input stays open.
            if (GUI.Button(new Rect(10, 150, 200, 30), TextManager.GetText("Button.Confirm")) && profiles[isInputingProfile].text != string.Empty) {

                // The typed name becomes a new saved profile and input closes; the slot keeps the
                // name as its label.
                PlayerProfile.Instance.NewProfile(profiles[isInputingProfile].text);

                isInputingProfile = -1;

            }

        }

    }

}
