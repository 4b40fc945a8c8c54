/*
 * Draws a loading bar during scene loads from one instance that survives scene changes. Update
 * watches Application.isLoadingLevel. At the start of each load it advances the saved tip number
 * and rearms the display, and on every loading frame it marks loading and resets the bar's fill.
 * OnGUI draws the bar, clipped to the fill fraction, only while the static operationStatus is
 * non-null, and turns the display off once loading ends. Other code reaches the instance through
 * Instance.
 */
using UnityEngine;



public class LoadingScreen : MonoBehaviour {

    /// <summary>
    /// Progress source for the bar; while null, no bar is drawn even during a load.
    /// </summary>
    public static AsyncOperation operationStatus;



    private static LoadingScreen instance;



    private bool loading;



    public Texture loadingTexture;



    public Texture loadingTexture2;



    public Texture buttonTextureRight;



    public Texture buttonTextureLeft;



    public string txt = string.Empty;



    /// <summary>
    /// Reset to 30 at the start of every load and lowered by 0.1 per OnGUI call in the
    /// isLoadingMission branch.
    /// </summary>
    public float lingeringTextureTime = 30;



    /// <summary>
    /// Fill fraction of the bar's width, from 0 to 1.
    /// </summary>
    private float loadingIndex;



    public int tipNumber;



    public bool isLoadingMission;



    public bool keepOnShowing = true;



    public Rect[] textRect;



    public GUISkin skin;



    public Rect clickToContinueRect;



    public Texture[] tipsTexture;



    private bool clickedOnButtons;



    public static LoadingScreen Instance {

        get { return instance; }

    }



    private void OnDestroy() {

        this.loadingTexture = null;

        this.loadingTexture2 = null;

        this.buttonTextureLeft = null;

        this.buttonTextureRight = null;

        for (int i = 0; i < this.tipsTexture.Length; i++) {

            this.tipsTexture[i] = null;

        }

    }



    private void Awake() {

        // The first instance claims the singleton; a later duplicate destroys its own object, so
        // the one kept is the earliest.
        if (instance == null) {

            instance = this;

        } else {

            Destroy(this.gameObject);

        }



        DontDestroyOnLoad(this.gameObject);



        tipNumber = PlayerPrefs.GetInt("tipsNumber");

    }



    private void Update() {

        // A duplicate awaiting destruction does nothing.
        if (instance != this) {

            return;

        }



        if (Application.isLoadingLevel) {

            // Runs once per load, on its first loading frame: tipsNumber cycles through 0 to 17,
            // so 17 becomes 0.
            if (!loading) {

                PlayerPrefs.SetInt("tipsNumber",

                    (PlayerPrefs.GetInt("tipsNumber") + 1) % 18);

                this.tipNumber = PlayerPrefs.GetInt("tipsNumber");



                lingeringTextureTime = 30;



                this.keepOnShowing = true;

            }



            loading = true;

            // The fill restarts at 0.4 on every loading frame, so the growth made in OnGUI lasts
            // only for the current frame's GUI calls.
            loadingIndex = 0.4f;

        } else {

            loading = false;

        }

    }



    // this is what is shown on the loading/ new mission page

    private void OnGUI() {

        if (instance != this) {

            return;

        }



        GUI.skin = skin;



        // Once keepOnShowing is cleared, nothing is drawn until Update rearms it at the next load.
        if (keepOnShowing) {

            if (loading && operationStatus != null) {

                // When the objectives manager reports loaded, nothing is drawn and the fill is not
                // advanced either.
                if(ObjectivesManager.Instance != null && ObjectivesManager.Instance.loaded){

                    return;

                }

                // The group has the bar's full height but only loadingIndex of its width, so the
                // texture inside is clipped: a texture 287 wide at 0.5 shows about 143 pixels. It
                // is centred horizontally with its bottom 50 pixels above the screen's bottom.
                GUI.BeginGroup(new Rect((Screen.width - this.loadingTexture2.width) / 2,

                    (Screen.height - this.loadingTexture2.height) / 1 - 50,

                    this.loadingTexture2.width * this.loadingIndex, this.loadingTexture2.height));

                GUI.DrawTexture(new Rect(0, 0, 287, 96), this.loadingTexture2);

                GUI.EndGroup();



                // Each call widens the bar by a tenth, capped at 1, and never lets it lag the real
                // progress: at 0.5 with progress 0.9, the next draw uses 0.9.
                this.loadingIndex += 0.1f;



                if (this.loadingIndex > 1) {

                    this.loadingIndex = 1.0f;

                }



                if (this.loadingIndex < operationStatus.progress) {

                    this.loadingIndex = operationStatus.progress;



                }

            } else if (this.isLoadingMission) {

                // Reached when the bar is not drawn and isLoadingMission is set; clearing both
                // flags makes this run once per load.
                isLoadingMission = false;

                keepOnShowing = false;

                GUI.skin.label.normal.textColor = Color.white;

                lingeringTextureTime -= 0.1f;
                
            } else if (!loading) {

                // If loading continues while operationStatus is null and isLoadingMission is
                // false, no branch runs and keepOnShowing stays set.
                isLoadingMission = false;

                keepOnShowing = false;

            }

        }

    }



    /// <summary>
    /// True only when the current scene is one of the listed mission scenes or the tutorial; any
    /// other scene gives false.
    /// </summary>
    private bool IsLoadingMission() {

        if (Application.loadedLevelName == "mission_01_Brest" || Application.loadedLevelName == "mission_04_Brody" ||

            Application.loadedLevelName == "mission_04_Kursk" ||

            Application.loadedLevelName == "mission_05_Mogilev" || Application.loadedLevelName == "mission_06_Smolensk_road" ||

            Application.loadedLevelName == "mission_07_Smolensk_city" || Application.loadedLevelName == "mission_08_Tallinn" ||

            Application.loadedLevelName == "mission_09_Leningrad" || Application.loadedLevelName == "mission_10_Viazma" ||

            Application.loadedLevelName == "mission_11_Tula" || Application.loadedLevelName == "mission_12_Demyansk" ||

             Application.loadedLevelName == "mission_13_Kharkov" || Application.loadedLevelName == "mission_14_Sevastopol" ||

             Application.loadedLevelName == "mission_15_Rostov-on-don" || Application.loadedLevelName == "mission_16_Krasnodar" ||

             Application.loadedLevelName == "mission_17_Stalingrad" || Application.loadedLevelName == "mission_18_Op_Mars" ||

             Application.loadedLevelName == "mission_19_Milerov" || Application.loadedLevelName == "mission_20_Rhzev3" ||

             Application.loadedLevelName == "mission_21_Kursk" || Application.loadedLevelName == "mission_22_mius" ||

             Application.loadedLevelName == "mission_23_Belgorod" || Application.loadedLevelName == "mission_24_Kremenchuk" ||

             Application.loadedLevelName == "mission_25_Lenino" || Application.loadedLevelName == "mission_26_Kiev" ||

             Application.loadedLevelName == "mission_27_Korsun" || Application.loadedLevelName == "mission_28_Bobruysk" ||

             Application.loadedLevelName == "mission_29_Vistula" || Application.loadedLevelName == "tutorial") {

            return true;

        }



        return false;

    }

}
