/*
 * Runs a Unity main menu. At start it loads saved options into the sliders, quality, volume,
 * brightness and camera viewport, lays the menu out for a platform string, and unlocks cleared
 * levels. It then fetches a notification and per-level top scores from Scoreoid web calls. Screens
 * are reached by tweening the camera with HOTween between fixed positions, and Update and GoBack
 * read that position and the selected UI object to decide what Escape does. Two text tickers run
 * through InvokeRepeating with the same sliding-window scheme. OUYA product and purchase callbacks
 * fill in the buy price and switch the demo to the full game, which is stored in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using InControl;
using Holoville.HOTween;

[Serializable]
public class MainMenu_UiControl : MonoBehaviour, OuyaSDK.IMenuButtonUpListener, OuyaSDK.IMenuAppearingListener, OuyaSDK.IPauseListener, OuyaSDK.IResumeListener, OuyaSDK.IPurchaseListener, OuyaSDK.IGetProductsListener {
    /// <summary>
    /// Marker that SelectLevel moves onto the chosen lock_NN tile and that LoadTopScores pulses in
    /// scale once that level's scores are shown.
    /// </summary>
    public GameObject levelSelector;
    /// <summary>
    /// The camera's position decides which screen is visible. The GoTo methods tween it, Update
    /// tests it for Escape, and SelectLevel tests it before moving focus.
    /// </summary>
    public GameObject cam;
    public GameObject leftTrapdoor;
    public GameObject rightTrapdoor;
    public UISlider graphicSlider;
    public UISlider brightnessSlider;
    public UISlider sfxSlider;
    public UISlider tvSlider;
    /// <summary>
    /// These four icons are toggled together by ConfigureMenus, SwitchMultiplayer and LoadOptions;
    /// the player 2 icons are visible only in two-player mode.
    /// </summary>
    public GameObject topScoresPlayer1Icon;
    public GameObject topScoresPlayer2Icon;
    public GameObject yourScorePlayer1Icon;
    public GameObject yourScorePlayer2Icon;
    public GameObject panelClosing;

    /// <summary>
    /// Sent as game_id with every Scoreoid request in ShowNotification and LoadTopScores.
    /// </summary>
    string scoreoidGameId = "YOUR_SCOREOID_GAME_ID";
    bool isFullGame;
    /// <summary>
    /// ChangeQualitySettings acts only on the exact values 0, 0.5 and 1.
    /// </summary>
    float graphicLevel = 0.5f;
    float brightnessLevel;
    float sfxLevel = 0.5f;
    /// <summary>
    /// Fraction of the screen trimmed on each side; it is one tenth of the TV slider value.
    /// </summary>
    float tvMargin;
    /// <summary>
    /// Highest unlocked level, counted from 1. LoadOptions caps it at 3 while the game is not the
    /// full version.
    /// </summary>
    int currentLevel = 1;
    /// <summary>
    /// Two-digit level id such as "07", used in lock_ object names, scene names and PlayerPrefs
    /// keys.
    /// </summary>
    string selectedLevel;
    /// <summary>
    /// Static, so all instances share these fields; Start reassigns them each time it runs.
    /// </summary>
    static TextMesh topScore1, topScore2, topScore3;
    /// <summary>
    /// Cache of the top three names and scores per [player count, level - 1], kept as strings. An
    /// empty string means no data.
    /// </summary>
    static string[,] topScore1_userName, topScore2_userName, topScore3_userName, topScore1_score, topScore2_score, topScore3_score;
    /// <summary>
    /// Set once LoadTopScores has an answer for a player count and level, so selecting that level
    /// again skips the web call.
    /// </summary>
    static bool[,] topScoresLoaded;
    TextMesh yourScore;
    /// <summary>
    /// One-shot flag: Update selects PLAY the first frame nothing is selected.
    /// </summary>
    bool forcePlaySelection;
    string platform;
    /// <summary>
    /// Either 1 or 2. It indexes the score cache and appears in PlayerPrefs keys such as
    /// Level_07_bestScore2P.
    /// </summary>
    int numPlayers = 1;
    public TextMesh creditsText;
    /// <summary>
    /// Start index and width of the visible part of creditsString; ScrollCredits advances them.
    /// </summary>
    int creditsStart, creditsLength;
    string creditsString = "'2012-09-19 Steam 09' by sfx_author_01  ||  'Woosh slide-in' by sfx_author_02  ||  'Chop-Shing3.aif' by sfx_author_03  ||  'Gama laser.wav' by sfx_author_04  ||  'bubbles.wav' by sfx_author_05  ||  'ChopShing2.aif' by sfx_author_03  ||  'sewing_machine.wav' by sfx_author_06  ||  'texture04.wav' by sfx_author_07  ||  'md1trk21.AIF' by sfx_author_08  ||  'Large Machine Walking.wav' by sfx_author_09  ||  'display_magnetic_field.flac' by sfx_author_10  ||  'ambient_industrial001.wav' by sfx_author_11  ||  'Projecteur cinEma.wav' by sfx_author_12  ||  'VERY LOUD Slow Knife.wav' by sfx_author_13  ||  'glass wave sound.aif' by sfx_author_14";
    public GameObject notificationBar;
    public TextMesh notificationText;
    /// <summary>
    /// Start index and width of the visible part of notificationString. DisplayNotification resets
    /// both to 0 and ScrollNotification advances them.
    /// </summary>
    int notificationStart, notificationLength;
    string notificationString = string.Empty;
    TextMesh buyButtonText;
    /// <summary>
    /// Start sets this in the demo so that Update requests the price once the OUYA purchase layer
    /// is ready.
    /// </summary>
    bool needToGetPrice;
    /// <summary>
    /// Price in cents taken from the product list; it stays 0 until that list arrives.
    /// </summary>
    int fullGamePrice;
    
    /// <summary>
    /// Runs before Start, so platform is already set when LoadOptions and ConfigureMenus read it.
    /// </summary>
    public void Awake() {
        InputManager.Setup();
        OuyaSDK.registerPurchaseListener(this);
        OuyaSDK.registerGetProductsListener(this);
        OuyaSDK.registerMenuButtonUpListener(this);
        OuyaSDK.registerMenuAppearingListener(this);
        OuyaSDK.registerPauseListener(this);
        OuyaSDK.registerResumeListener(this);
        panelClosing.SetActive(false);
        QualitySettings.vSyncCount = 0;

        // Every platform test in this class reads this value.
        platform = "WEBPLAYER";

        // This vSyncCount of 1 replaces the 0 assigned a few lines above.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
        // Lets the keyboard and a controller move the UI selection, which GoBack and the selectOn
        // links depend on.
        cam.GetComponent<UICamera>().useKeyboard = true;
        cam.GetComponent<UICamera>().useController = true;
    }

    /// <summary>
    /// Mirrors each registration made in Awake, one for one.
    /// </summary>
    public void OnDestroy() {        
        OuyaSDK.unregisterPurchaseListener(this);
        OuyaSDK.unregisterGetProductsListener(this);
        OuyaSDK.unregisterMenuButtonUpListener(this);
        OuyaSDK.unregisterMenuAppearingListener(this);
        OuyaSDK.unregisterPauseListener(this);
        OuyaSDK.unregisterResumeListener(this);
    }

    public void Start() {
        // Base grey for the trapdoor material. OnBrightnessSliderChange, reached through
        // LoadOptions on the next line, brightens it from this value.
        leftTrapdoor.renderer.sharedMaterial.color = new Color(0.55f, 0.55f, 0.55f, 1);
        // Must run before the isFullGame branch below, because it is what reads gameVersion and
        // caps currentLevel.
        LoadOptions();
        StartCoroutine( ScoresManager.CheckOfflineData(false) );
                
        ConfigureMenus();
        
        // Three rows so that numPlayers 1 and 2 index directly; 29 columns cover indexes 0 to 28.
        topScore1_userName = new string[3,29];
        topScore2_userName = new string[3,29];
        topScore3_userName = new string[3,29];
        topScore1_score = new string[3,29];
        topScore2_score = new string[3,29];
        topScore3_score = new string[3,29];
        topScoresLoaded = new bool[3,29];
        for (int i = 0; i <= 28; i++) {
            topScoresLoaded[0,i] = false;
            topScoresLoaded[1,i] = false;
            topScoresLoaded[2,i] = false;
        }
        // GameObject.Find returns only active objects, so these text objects must be active when
        // Start runs.
        topScore1 = (TextMesh)GameObject.Find("topScore1").GetComponent(typeof(TextMesh));
        topScore2 = (TextMesh)GameObject.Find("topScore2").GetComponent(typeof(TextMesh));
        topScore3 = (TextMesh)GameObject.Find("topScore3").GetComponent(typeof(TextMesh));
        yourScore = (TextMesh)GameObject.Find("topScoreYOU").GetComponent(typeof(TextMesh));
        buyButtonText = (TextMesh)GameObject.Find("BUY_text").GetComponent(typeof(TextMesh));
        forcePlaySelection = true;

        // Full game: hide BUY and show the full-game greeting. Demo: show the demo start text
        // below level 3 or the demo end text at the cap, and request the price.
        if (isFullGame) {
            UnlockFullGame();
            StartCoroutine( ShowNotification("Start_Full") );
            needToGetPrice = false;
        }
        else {
            if (currentLevel < 3) StartCoroutine( ShowNotification("Start_Demo") );
            else StartCoroutine( ShowNotification("End_Demo") );
            needToGetPrice = true;
        }            
        // Runs after the score arrays exist, because it ends in SelectLevel, which starts
        // LoadTopScores.
        CheckProgress();
    }
            
    /// <summary>
    /// Adjusts the menu by platform string. The console cases hide the graphics option. The Android
    /// and desktop/web cases hide the TV margin, and with fewer than two joysticks they also hide
    /// the player-count plate and icons and relink the navigation between the sliders and BACK.
    /// </summary>
    public virtual void ConfigureMenus() {
        switch (platform) {
            case "OUYA":
                GameObject.Find("GRAPHIC_LEVEL").SetActive(false);
                GameObject.Find("MultiplayerNotice").SetActive(false);
                break;
            case "AMAZONSB":
                GameObject.Find("GRAPHIC_LEVEL").SetActive(false);
                GameObject.Find("MultiplayerNotice").SetActive(false);
                break;
            case "ANDROID":
                GameObject.Find("TV_MARGIN").SetActive(false);
                // With two or more joysticks the multiplayer notice is hidden and the player-count
                // plate stays usable.
                if (Input.GetJoystickNames().Length >= 2) GameObject.Find("MultiplayerNotice").SetActive(false);
                else {
                    GameObject.Find("MENU_numPlayersPlate").SetActive(false);
                    topScoresPlayer1Icon.SetActive(false);
                    yourScorePlayer1Icon.SetActive(false);
                    topScoresPlayer2Icon.SetActive(false);
                    yourScorePlayer2Icon.SetActive(false);
                    ((UIButtonKeys)GameObject.Find("BACK").GetComponent(typeof(UIButtonKeys))).selectOnLeft = (UIButtonKeys)GameObject.Find("lock_28").GetComponent(typeof(UIButtonKeys));
                }
                ((UIButtonKeys)GameObject.Find("Brightness_Slider").GetComponent(typeof(UIButtonKeys))).selectOnUp = (UIButtonKeys)GameObject.Find("Graphic_Slider").GetComponent(typeof(UIButtonKeys));  
                ((UIButtonKeys)GameObject.Find("BACK").GetComponent(typeof(UIButtonKeys))).selectOnLeft = (UIButtonKeys)GameObject.Find("Graphic_Slider").GetComponent(typeof(UIButtonKeys));
                break;
            // Four platform strings share this case; the webplayer test inside it adds a layout of
            // its own.
            case "WEBPLAYER":
            case "STANDALONE_WIN":
            case "STANDALONE_OSX":
            case "STANDALONE_LINUX":
                GameObject.Find("TV_MARGIN").SetActive(false);
                if (Input.GetJoystickNames().Length >= 2) GameObject.Find("MultiplayerNotice").SetActive(false);
                else {
                    GameObject.Find("MENU_numPlayersPlate").SetActive(false);
                    topScoresPlayer1Icon.SetActive(false);
                    yourScorePlayer1Icon.SetActive(false);
                    topScoresPlayer2Icon.SetActive(false);
                    yourScorePlayer2Icon.SetActive(false);
                    ((UIButtonKeys)GameObject.Find("BACK").GetComponent(typeof(UIButtonKeys))).selectOnLeft = (UIButtonKeys)GameObject.Find("lock_28").GetComponent(typeof(UIButtonKeys));
                }                
                ((UIButtonKeys)GameObject.Find("Brightness_Slider").GetComponent(typeof(UIButtonKeys))).selectOnUp = (UIButtonKeys)GameObject.Find("Graphic_Slider").GetComponent(typeof(UIButtonKeys));  
                ((UIButtonKeys)GameObject.Find("BACK").GetComponent(typeof(UIButtonKeys))).selectOnLeft = (UIButtonKeys)GameObject.Find("Graphic_Slider").GetComponent(typeof(UIButtonKeys));
                // With no EXIT button the navigation wraps from CREDITS to PLAY, and four buttons
                // shift.
                if (platform == "WEBPLAYER") {
                    // A webplayer has no EXIT button, so the start menu is rearranged without it
                    GameObject.Find("EXIT").SetActive(false);
                    ((UIButtonKeys)GameObject.Find("CREDITS").GetComponent(typeof(UIButtonKeys))).selectOnDown = (UIButtonKeys)GameObject.Find("PLAY").GetComponent(typeof(UIButtonKeys));
                    ((UIButtonKeys)GameObject.Find("PLAY").GetComponent(typeof(UIButtonKeys))).selectOnUp = (UIButtonKeys)GameObject.Find("CREDITS").GetComponent(typeof(UIButtonKeys));

                    // PLAY, BUY, CONF and CREDITS each move down 0.6 world units, so their spacing
                    // is unchanged.
                    var playPosition = GameObject.Find("PLAY").transform.position;
                    playPosition.y -= 0.6f;
                    GameObject.Find("PLAY").transform.position = playPosition;

                    var buyPosition = GameObject.Find("BUY").transform.position;
                    buyPosition.y -= 0.6f;
                    GameObject.Find("BUY").transform.position = buyPosition;

                    var confPosition = GameObject.Find("CONF").transform.position;
                    confPosition.y -= 0.6f;
                    GameObject.Find("CONF").transform.position = confPosition;

                    var creditsPosition = GameObject.Find("CREDITS").transform.position;
                    creditsPosition.y -= 0.6f;
                    GameObject.Find("CREDITS").transform.position = creditsPosition;
                }
                break;
            // Any other platform string only hides the graphics option.
            default:
                GameObject.Find("GRAPHIC_LEVEL").SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Hides BUY and closes the gap it leaves. PLAY and CONF are linked to each other for
    /// navigation, PLAY moves down 0.6, and CONF, CREDITS and EXIT each move up 0.7.
    /// </summary>
    public virtual void UnlockFullGame() {
        GameObject.Find("BUY").SetActive(false);
        ((UIButtonKeys)GameObject.Find("PLAY").GetComponent(typeof(UIButtonKeys))).selectOnDown = (UIButtonKeys)GameObject.Find("CONF").GetComponent(typeof(UIButtonKeys));
        ((UIButtonKeys)GameObject.Find("CONF").GetComponent(typeof(UIButtonKeys))).selectOnUp = (UIButtonKeys)GameObject.Find("PLAY").GetComponent(typeof(UIButtonKeys)); 
        var playPosition = GameObject.Find("PLAY").transform.position;
        playPosition.y -= 0.6f;
        GameObject.Find("PLAY").transform.position = playPosition;
        var confPosition = GameObject.Find("CONF").transform.position;
        confPosition.y += 0.7f;
        GameObject.Find("CONF").transform.position = confPosition;
        var creditsPosition = GameObject.Find("CREDITS").transform.position;
        creditsPosition.y += 0.7f;
        GameObject.Find("CREDITS").transform.position = creditsPosition;
        var exitPosition = GameObject.Find("EXIT").transform.position;
        exitPosition.y += 0.7f;
        GameObject.Find("EXIT").transform.position = exitPosition;
    }

    /// <summary>
    /// Removes every PlayerPrefs key, including gameVersion, currentLevel, the options and the
    /// stored best scores.
    /// </summary>
    public virtual void DeletePrefs() {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Hides the lock on every level from 1 to currentLevel, then selects currentLevel. With
    /// currentLevel 12, lock_01 through lock_09 and lock_10 through lock_12 are hidden and
    /// selectedLevel becomes "12".
    /// </summary>
    public virtual void CheckProgress() {
		for (int i = 1; i <= currentLevel; i++) {
			// Tile names use two digits, so the padding branch handles levels 1 to 9.
			if (i < 10) GameObject.Find("lock_0"+i).renderer.enabled = false;
			else GameObject.Find("lock_"+i).renderer.enabled = false;
		}
		if (currentLevel < 10) selectedLevel = "0"+currentLevel;
		else selectedLevel = currentLevel.ToString();
		SelectLevel(selectedLevel);
    }

    public virtual void Update () {
        // Polls input first so the key checks below see this frame's state.
        InputManager.Update();

        // Checked every frame until the OUYA purchase layer reports it is ready; the price is then
        // requested only once.
        if (needToGetPrice && OuyaSDK.isIAPInitComplete()) {
            GetPrice();
            needToGetPrice = false;
        }

        // Done in Update rather than Start so that it waits until nothing else is selected.
        if (forcePlaySelection && UICamera.selectedObject == null) {            
            UICamera.selectedObject = GameObject.Find("PLAY");
            forcePlaySelection = false;
        }
        
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Only at the exact start-screen camera position does Escape try to quit, and on OUYA
            // it does nothing there. On any other screen it steps back through GoBack.
            if (cam.transform.position.x == -0.85f && cam.transform.position.y == 12.4f) {
                if (platform != "OUYA") Application.Quit();
            } else GoBack();
        }
    }

    /// <summary>
    /// Compares against the stored value before SaveOptions overwrites it, so quality is rebuilt
    /// only when the graphics level has changed.
    /// </summary>
    public virtual void SaveOptionsAndGoToStart() {
        if (graphicLevel != PlayerPrefs.GetFloat("graphicLevel")) ChangeQualitySettings();
        SaveOptions();
        GoToStart();
    }
    /// <summary>
    /// Chooses the step back from the selected object's name. A level tile goes to BACK_LS, the
    /// player plate to START, and a slider to BACK. A screen's back button goes to the start
    /// screen, and from BACK the options are saved first.
    /// </summary>
    public virtual void GoBack() {
        // With nothing selected there is no step to take.
        if (UICamera.selectedObject == null) return;
        if (UICamera.selectedObject.name.StartsWith("lock")) UICamera.selectedObject = GameObject.Find("BACK_LS");
        else {
            switch(UICamera.selectedObject.name) {
                case "MENU_numPlayersPlate":
                    UICamera.selectedObject = GameObject.Find("START");
                    break;
                case "START":
                    GoToStart();
                    break;
                case "BACK_LS":
                    GoToStart();
                    break;
                case "BACK":
                    SaveOptionsAndGoToStart();
                    break;
                case "CREDITSBACK":
                    GoToStart();
                    break;
                case "Graphic_Slider":
                    UICamera.selectedObject = GameObject.Find("BACK");
                    break;
                case "TV_Slider":
                    UICamera.selectedObject = GameObject.Find("BACK");
                    break;
                case "Brightness_Slider":
                    UICamera.selectedObject = GameObject.Find("BACK");
                    break;
                case "SFX_Slider":
                    UICamera.selectedObject = GameObject.Find("BACK");
                    break;
                default:
                    break;                
            }
        }   
    }
    
    /// <summary>
    /// Stops the credits ticker and restarts the notification ticker, which the other screens stop
    /// when they open.
    /// </summary>
    public virtual void GoToStart() {        
        CancelInvoke("ScrollCredits");
        DisplayNotification();
        
        // A 1.5 s ease-out to the start position that Update tests when Escape is pressed.
        var myParms = new TweenParms().Prop("position", new Vector3(-0.85f, 12.4f, -14.65f)).Ease(EaseType.EaseOutQuad);
        HOTween.To(cam.transform, 1.5f, myParms); 
        UICamera.selectedObject = GameObject.Find("PLAY");
    }
    
    /// <summary>
    /// Stops the notification ticker and moves the camera up to the options view, with focus on
    /// BACK.
    /// </summary>
    public virtual void GoToConf() {
        CancelInvoke("ScrollNotification");
        var myParms = new TweenParms().Prop("position", new Vector3(-0.85f, 19.8f, -14.65f)).Ease(EaseType.EaseOutQuad);
        HOTween.To(cam.transform, 1.5f, myParms); 
        UICamera.selectedObject = GameObject.Find("BACK");
    }
    
    /// <summary>
    /// Stops the notification ticker and moves the camera across to the credits view, where the
    /// credits ticker starts.
    /// </summary>
    public virtual void GoToCredits() {
        CancelInvoke("ScrollNotification");
        var myParms = new TweenParms().Prop("position", new Vector3(-15.82f, 13.3f, -12.95f)).Ease(EaseType.EaseOutQuad);
        HOTween.To(cam.transform, 1.5f, myParms); 
        UICamera.selectedObject = GameObject.Find("CREDITSBACK");        
        // Cleared so the ticker starts from an empty window.
        creditsText.text = string.Empty;
        // The first call happens now, then every 0.2 s until GoToStart cancels it.
        InvokeRepeating("ScrollCredits", 0, 0.2f);
    }

    /// <summary>
    /// Widens the window by one character per call up to 70, then slides it along, and near the end
    /// shrinks it until it is empty and starts over. With a 100-character string, 70 calls widen
    /// it; once start reaches 31, which is greater than 100 - 70, each call raises start by one and
    /// lowers length by one, keeping the end at 100.
    /// </summary>
    public virtual void ScrollCredits() {
        if (creditsStart == 0) {
            creditsLength++;
            if (creditsLength == 70) creditsStart++;
        }
        else creditsStart++;
        
        if (creditsStart > creditsString.Length - creditsLength) {
            creditsLength--;
            if (creditsLength == 0) {
                creditsStart = 0;
                creditsLength = 0;
            }
        }
        creditsText.text = creditsString.Substring(creditsStart, creditsLength);
    }
    
    /// <summary>
    /// Posts to Scoreoid for notifications and keeps the content of the last entry whose title
    /// equals notificationTitle. If the request fails, it falls back to built-in text for that
    /// title. An empty result hides the bar.
    /// </summary>
    public virtual IEnumerator ShowNotification(string notificationTitle) {
        string url = "https://api.scoreoid.com/v1/getNotification";
		var form = new WWWForm();
		form.AddField("api_key", "YOUR_SCOREOID_API_KEY");
		form.AddField("game_id", scoreoidGameId);
        form.AddField("response", "json");
        
        WWW www = new WWW (url, form);
        yield return www;
        if (www.error == null) {
            var J = JSON.Parse(www.text);
            
            // Entries are read under J[0][0], each one nested one level deeper. The Replace strips
            // the quotes that ToString leaves around string values. If no title matches,
            // notificationString keeps its earlier value.
            int numNotifications = J[0][0].Count;
            for (int i = 0; i < numNotifications; i++) {                
                if (J[0][0][i][0]["title"].ToString().Replace ("\"", string.Empty) == notificationTitle) notificationString = J[0][0][i][0]["content"].ToString().Replace ("\"", string.Empty);
            }       
        }
        else switch(notificationTitle) {
            case "Start_Demo": notificationString = "Hello! - Welcome to the demo version of Twin Robots - 3 levels are available for free, both for single player and multiplayer (coop) - Have fun!"; break;
            case "Start_Full": notificationString = "Welcome back to Twin Robots!"; break;
            case "End_Demo": notificationString = "Well done! You have finished all the content available on this demo - You can now buy the full game to unlock all levels or keep practising on the free demo version - Thanks for playing!"; break;
            case "End_Full": notificationString = "You finished all levels, that's amazing! - Thank you very much for playing!"; break;
            case "Purchase_Ok": notificationString = "Thank you very much for your purchase!! - Hope you enjoy the full game!!"; break;
            case "Purchase_Failure": notificationString = "There's been a problem while attempting to purchase"; break;
            case "Purchase_Cancel": notificationString = "Purchase has been cancelled - Enjoy the free demo version!"; break;
            default: notificationString = string.Empty; break;
        }

        // A non-empty text restarts the ticker; an empty one hides the whole bar.
        if (notificationString != string.Empty) DisplayNotification();
        else notificationBar.SetActive(false);
    }
            
    /// <summary>
    /// Cancels any earlier repeat so only one ticker runs, then starts again from an empty window
    /// after a 1 s delay.
    /// </summary>
    public virtual void DisplayNotification() {
        CancelInvoke("ScrollNotification");        
        notificationBar.SetActive(true);
        notificationText.text = string.Empty;
        notificationStart = 0;
        notificationLength = 0;
        InvokeRepeating("ScrollNotification", 1, 0.2f);        
    }
    
    /// <summary>
    /// Same scheme as ScrollCredits with a width of 35. A text shorter than 35 characters never
    /// reaches that width: length climbs one past the text length, the check below lowers it back,
    /// and the whole text stays on screen.
    /// </summary>
    public virtual void ScrollNotification() {
        if (notificationStart == 0) {
            notificationLength++;
            if (notificationLength == 35) notificationStart++;
        }
        else notificationStart++;
        
        if (notificationStart > notificationString.Length - notificationLength) {
            notificationLength--;
            if (notificationLength == 0) {
                notificationStart = 0;
                notificationLength = 0;
            }
        }

        notificationText.text = notificationString.Substring(notificationStart, notificationLength);        
    }
    
    /// <summary>
    /// Leaves the application.
    /// </summary>
    public virtual void GoToExit() {
        Application.Quit();
    }
    
    /// <summary>
    /// Writes pending PlayerPrefs changes when the application quits.
    /// </summary>
    public void OnApplicationQuit() {
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// The webplayer opens a web page; OUYA starts a purchase, which is answered through the
    /// OuyaPurchaseOn callbacks. Other platforms do nothing.
    /// </summary>
    public virtual void GoToBuy() {
        if (platform == "WEBPLAYER") Application.OpenURL("http://www.game-studio.example/games/twin-robots/#Downloads");
        else if (platform == "OUYA") OuyaSDK.requestPurchase(new OuyaSDK.Purchasable("TwinRobots_Unlock"));
    }
    
    /// <summary>
    /// Slides the trapdoors apart to local x of -4.45 and 4.45 while the camera drops to y 4.5.
    /// SelectLevel recognises that level-select view by y &lt; 5.
    /// </summary>
    public virtual void GoToLevelSelection() {
        CancelInvoke("ScrollNotification");
        
        var myParms1 = new TweenParms().Prop("localPosition", new Vector3(-4.45f, leftTrapdoor.transform.localPosition.y, leftTrapdoor.transform.localPosition.z)).Ease(EaseType.EaseOutQuad);
        HOTween.To(leftTrapdoor.transform, 1.5f, myParms1);
        var myParms2 = new TweenParms().Prop("localPosition", new Vector3( 4.45f, leftTrapdoor.transform.localPosition.y, leftTrapdoor.transform.localPosition.z)).Ease(EaseType.EaseOutQuad);
        HOTween.To(rightTrapdoor.transform, 1.5f, myParms2);
        var myParms = new TweenParms().Prop("position", new Vector3(-0.85f, 4.5f, -14.65f)).Ease(EaseType.EaseInOutQuad);
        HOTween.To(cam.transform, 1.5f, myParms); 
        UICamera.selectedObject = GameObject.Find("START");
    }
    
    /// <summary>
    /// Accepts a two-digit id or the literal "currentLevel", which is turned into the padded
    /// current level, so 3 becomes "03".
    /// </summary>
    public virtual void SelectLevel(string _lvl) {
        if (_lvl == "currentLevel") {
            if (currentLevel < 10) _lvl = "0" + currentLevel;
            else _lvl = currentLevel.ToString();
        }
        
		// The marker jumps onto the tile with that id.
		levelSelector.transform.position = GameObject.Find("lock_"+_lvl).transform.position;
		selectedLevel = _lvl;
        // Moves UI focus to the tile only while the level-select view is showing.
        if (cam.transform.position.y < 5) UICamera.selectedObject = GameObject.Find("lock_"+_lvl);
        StartCoroutine( LoadTopScores( int.Parse(selectedLevel) ));
    }

    /// <summary>
    /// The first press on a tile selects it; a second press on the tile already marked moves focus
    /// to START. Substring(5) drops "lock_", so lock_07 gives "07".
    /// </summary>
    public virtual void ConfirmLevelSelection(GameObject fromObj) {        
        if (levelSelector.transform.position != fromObj.transform.position) SelectLevel(fromObj.name.Substring(5));
        else UICamera.selectedObject = GameObject.Find("START");
    }

    /// <summary>
    /// Shows the local best for the selected level and player count, then fills the cache from
    /// Scoreoid on the first visit to a level, and finally writes the three top texts if that level
    /// is still selected.
    /// </summary>
    public virtual IEnumerator LoadTopScores(int _level) {
        // The local best is read using selectedLevel and numPlayers, for example
        // Level_07_bestScore2P, and is formatted as minutes and seconds.
        if (PlayerPrefs.HasKey("Level_" + selectedLevel + "_bestScore" + numPlayers + "P")) {
            float score = PlayerPrefs.GetInt("Level_" + selectedLevel + "_bestScore" + numPlayers + "P");
            var userName = PlayerPrefs.GetString("Level_" + selectedLevel + "_bestScoreName" + numPlayers + "P", "YOU");
            // A value of 125 is shown as 02:05.
            yourScore.text = string.Format ("{0:00}:{1:00}", Mathf.Floor (score / 60), Mathf.Floor (score % 60)) + " - " + userName;
        } else yourScore.text = "NO DATA";
        
        // Joins the player count and level as digits: 2 players on level 7 gives 27. It is sent as
        // difficulty, so each mode and level has its own board.
        int _falseLevel = int.Parse(numPlayers.ToString() + _level.ToString());
        if (!topScoresLoaded[numPlayers,_level]) {
            topScore1.text = "LOADING...";
            topScore2.text = "LOADING...";
            topScore3.text = "LOADING...";
            string url = "https://www.scoreoid.com/api/getScores";
            var form = new WWWForm();
            form.AddField("api_key", "YOUR_SCOREOID_API_KEY");
            form.AddField("game_id", scoreoidGameId);
            form.AddField("response", "json");
            // Ascending order with a limit of 3 returns the three lowest scores.
            form.AddField("order_by", "score, date");
            form.AddField("order", "asc");
            form.AddField("limit", "3");
            form.AddField("difficulty", _falseLevel);
            WWW www = new WWW (url, form);
            // The coroutine waits here, and the user may pick another level in the meantime.
            yield return www;
            if (www.error == null) {
                var J = JSON.Parse(www.text);
                
                // The cast to object makes this a plain reference test rather than the JSON node's
                // own equality. Each of the three rows is stored only if it exists.
                if ((object)J[0] != null) {
                    topScore1_userName[numPlayers,_level-1] = J[0]["Player"]["first_name"].ToString().Replace("\"", string.Empty);
                    topScore1_score[numPlayers,_level-1] = J[0]["Score"]["score"].ToString().Replace ("\"", string.Empty);
                }
                if ((object)J[1] != null) {
                    topScore2_userName[numPlayers,_level-1] = J[1]["Player"]["first_name"].ToString().Replace("\"", string.Empty);
                    topScore2_score[numPlayers,_level-1] = J[1]["Score"]["score"].ToString().Replace ("\"", string.Empty);
                }
                if ((object)J[2] != null) {
                    topScore3_userName[numPlayers,_level-1] = J[2]["Player"]["first_name"].ToString().Replace("\"", string.Empty);
                    topScore3_score[numPlayers,_level-1] = J[2]["Score"]["score"].ToString().Replace ("\"", string.Empty);
                }
            }
            else {
                // A failed request stores empty strings, which the display below shows as NO DATA.
                topScore1_userName[numPlayers,_level-1] = string.Empty;
                topScore1_score[numPlayers,_level-1] = string.Empty;
                topScore2_userName[numPlayers,_level-1] = string.Empty;
                topScore2_score[numPlayers,_level-1] = string.Empty;
                topScore3_userName[numPlayers,_level-1] = string.Empty;
                topScore3_score[numPlayers,_level-1] = string.Empty;
            }
            // Marks this player count and level as loaded, whatever the outcome.
            topScoresLoaded[numPlayers,_level] = true;
        }
        
        // A reply that arrives after another level has been picked leaves the texts alone.
        if (_level == int.Parse(selectedLevel)) {        
            if (topScore1_score[numPlayers,_level-1] != string.Empty) {
                var score1 =  int.Parse(topScore1_score[numPlayers,_level-1]);
                topScore1.text = string.Format ("{0:00}:{1:00}", Mathf.Floor (score1 / 60), Mathf.Floor (score1 % 60)) + " - " + topScore1_userName[numPlayers,_level-1];
            }
            else topScore1.text = "NO DATA";

            if (topScore2_score[numPlayers,_level-1] != string.Empty) {
                var score2 =  int.Parse(topScore2_score[numPlayers,_level-1]);
                topScore2.text = string.Format ("{0:00}:{1:00}", Mathf.Floor (score2 / 60), Mathf.Floor (score2 % 60))  + " - " + topScore2_userName[numPlayers,_level-1];
            }
            else topScore2.text = "NO DATA";

            if (topScore3_score[numPlayers,_level-1] != string.Empty) {
                var score3 =  int.Parse(topScore3_score[numPlayers,_level-1]);
                topScore3.text = string.Format ("{0:00}:{1:00}", Mathf.Floor (score3 / 60), Mathf.Floor (score3 % 60))  + " - " + topScore3_userName[numPlayers,_level-1];
            }
            else topScore3.text = "NO DATA";

            // Pulses the marker up to 1.2 scale and back, over 0.25 s each way.
            TweenParms tp = new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1)).Ease(EaseType.EaseOutQuad);          
            HOTween.To(levelSelector.transform, 0.25f, tp);
            yield return new WaitForSeconds(0.25f);          
            tp = new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutQuad);          
            HOTween.To(levelSelector.transform, 0.25f, tp);
        }
    }

    /// <summary>
    /// Toggles between 1 and 2 players and shows the matching label and icons.
    /// </summary>
    public void SwitchMultiplayer() {
        if (numPlayers == 1) {
            numPlayers = 2;
            ((TextMesh)GameObject.Find("NumOfPlayers_text").GetComponent(typeof(TextMesh))).text = "2 PLAYERS";
            topScoresPlayer1Icon.SetActive(true);
            yourScorePlayer1Icon.SetActive(true);
            topScoresPlayer2Icon.SetActive(true);
            yourScorePlayer2Icon.SetActive(true);
        } else {
            numPlayers = 1;
            ((TextMesh)GameObject.Find("NumOfPlayers_text").GetComponent(typeof(TextMesh))).text = "1 PLAYER";
            topScoresPlayer1Icon.SetActive(true);
            yourScorePlayer1Icon.SetActive(true);
            topScoresPlayer2Icon.SetActive(false);
            yourScorePlayer2Icon.SetActive(false);
        }
        // Saved straight away, then the scores reload for the new mode.
        PlayerPrefs.SetInt("numPlayers", numPlayers);
        StartCoroutine( LoadTopScores (int.Parse(selectedLevel)) );
    }
    
    public virtual void LoadLevel() {
        // With no joystick connected, the game always starts in one-player mode.
        if (Input.GetJoystickNames().Length == 0) numPlayers = 1;
        PlayerPrefs.SetInt("numPlayers", numPlayers);
		// On the listed platforms level 01 goes through the Controls scene first; every other case
		// loads Level_NN directly.
		if (selectedLevel == "01") {
			if (platform == "AMAZONSB" || platform == "OUYA" || platform == "STANDALONE_WIN" || platform == "STANDALONE_OSX" || platform == "STANDALONE_LINUX" || platform == "WEBPLAYER") Application.LoadLevel("Controls"); else Application.LoadLevel("Level_01");
		}
		else {
            Application.LoadLevel("Level_" + selectedLevel);
		}
    }
    
    /// <summary>
    /// Only records the level. ChangeQualitySettings applies it when the options are saved through
    /// SaveOptionsAndGoToStart.
    /// </summary>
    public virtual void OnGraphicSliderChange() { 
        graphicLevel = graphicSlider.sliderValue; 
        var barScale = GameObject.Find("GRAPHIC_bar").transform.localScale;
        barScale.z = 1;
        GameObject.Find("GRAPHIC_bar").transform.localScale = barScale;
    }
        
    public virtual void OnBrightnessSliderChange() { 
        brightnessLevel = brightnessSlider.sliderValue;

        // At slider 1, up to 0.5 is added to each ambient channel, giving (0.97, 0.90, 0.60).
        RenderSettings.ambientLight = new Color(0.47f + brightnessSlider.sliderValue/2, 0.40f + brightnessSlider.sliderValue/2, 0.10f + brightnessSlider.sliderValue/2 , 1);
        // Writes sharedMaterial, so every renderer that uses this material changes. At slider 1
        // the grey is 0.55 + 1/8 = 0.675.
        leftTrapdoor.renderer.sharedMaterial.color = new Color(0.55f + brightnessLevel/8, 0.55f + brightnessLevel/8, 0.55f + brightnessLevel/8 , 1);

        var barScale = GameObject.Find("BRIGHTNESS_bar").transform.localScale;
        barScale.z = 1;
        GameObject.Find("BRIGHTNESS_bar").transform.localScale = barScale;
    }
    
    public virtual void OnSfxSliderChange() { 
        sfxLevel = sfxSlider.sliderValue; 
        // Master volume follows the slider value directly.
        AudioListener.volume = sfxLevel;
        var barScale = GameObject.Find("SFX_bar").transform.localScale;
        barScale.z = 1;
        GameObject.Find("SFX_bar").transform.localScale = barScale;
    }
    
    public virtual void OnTvSliderChange() { 
        // A slider value of 0.5 gives a margin of 0.05 and a viewport of (0.05, 0.05, 0.9, 0.9).
        tvMargin = tvSlider.sliderValue / 10;
        cam.camera.rect = new Rect(tvMargin, tvMargin, 1 - tvMargin * 2, 1 - tvMargin * 2);
        var barScale = GameObject.Find("TV_bar").transform.localScale;
        barScale.z = 1;
        GameObject.Find("TV_bar").transform.localScale = barScale;
    }
        
    /// <summary>
    /// Reads each option from PlayerPrefs, or its default when the key is missing, and pushes it
    /// into its slider and handler. It then writes everything back through SaveOptions.
    /// </summary>
    public virtual void LoadOptions() {
        // Any other stored value leaves isFullGame as it already was.
        if (PlayerPrefs.GetString("gameVersion") == "FULL") isFullGame = true;
        // These platforms always use full quality and do not touch the graphics slider or quality
        // settings here.
        if (platform == "OUYA" || platform == "AMAZONSB") graphicLevel = 1;
        else {
            if (PlayerPrefs.HasKey("graphicLevel")) graphicLevel = PlayerPrefs.GetFloat("graphicLevel"); else graphicLevel = 1;
            graphicSlider.sliderValue = graphicLevel;
            ChangeQualitySettings();
        }
        if (PlayerPrefs.HasKey("brightnessLevel")) brightnessLevel = PlayerPrefs.GetFloat("brightnessLevel"); else brightnessLevel = 0;
        brightnessSlider.sliderValue = brightnessLevel; OnBrightnessSliderChange();
        if (PlayerPrefs.HasKey("sfxLevel")) sfxLevel = PlayerPrefs.GetFloat("sfxLevel"); else sfxLevel = 1;
        sfxSlider.sliderValue = sfxLevel; OnSfxSliderChange();
        if (PlayerPrefs.HasKey("currentLevel")) {
            currentLevel = PlayerPrefs.GetInt("currentLevel");
            // The demo never unlocks past level 3, even if saved progress is higher.
            if (!isFullGame && currentLevel >= 3) currentLevel = 3;
        }
        else currentLevel = 1;
        if (PlayerPrefs.HasKey("tvMargin")) tvMargin = PlayerPrefs.GetFloat("tvMargin"); else tvMargin = 0;
        // The slider holds ten times the stored margin, the inverse of OnTvSliderChange.
        tvSlider.sliderValue = tvMargin * 10; OnTvSliderChange();
        if (PlayerPrefs.HasKey("numPlayers")) {
            // Any stored value other than 1 selects the two-player layout.
            numPlayers = PlayerPrefs.GetInt("numPlayers", 1);
            if (numPlayers == 1) {
                ((TextMesh)GameObject.Find("NumOfPlayers_text").GetComponent(typeof(TextMesh))).text = "1 PLAYER";
                topScoresPlayer1Icon.SetActive(true);
                yourScorePlayer1Icon.SetActive(true);
                topScoresPlayer2Icon.SetActive(false);
                yourScorePlayer2Icon.SetActive(false);
            } else {
                ((TextMesh)GameObject.Find("NumOfPlayers_text").GetComponent(typeof(TextMesh))).text = "2 PLAYERS";
                topScoresPlayer1Icon.SetActive(true);
                yourScorePlayer1Icon.SetActive(true);
                topScoresPlayer2Icon.SetActive(true);
                yourScorePlayer2Icon.SetActive(true);
            }
        } 
        else {
            numPlayers = 1;
            topScoresPlayer1Icon.SetActive(true);
            yourScorePlayer1Icon.SetActive(true);
            topScoresPlayer2Icon.SetActive(false);
            yourScorePlayer2Icon.SetActive(false);
        }
        // Writes the values back, so keys that were missing now hold their defaults.
        SaveOptions();
    }
    
    public virtual void SaveOptions() {
        PlayerPrefs.SetFloat("graphicLevel", graphicLevel);
        PlayerPrefs.SetFloat("brightnessLevel", brightnessLevel);
        PlayerPrefs.SetFloat("sfxLevel", sfxLevel);
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.SetFloat("tvMargin", tvMargin);
        PlayerPrefs.SetInt("numPlayers", numPlayers);
        // Flushes at once rather than waiting for OnApplicationQuit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Maps graphicLevel to three presets; any other value leaves the current settings unchanged.
    /// Antialiasing is left alone on ANDROID.
    /// </summary>
    public virtual void ChangeQualitySettings() {
        if (graphicLevel == 1) {
            QualitySettings.pixelLightCount = 2;
            QualitySettings.masterTextureLimit  = 0;
            QualitySettings.anisotropicFiltering  = AnisotropicFiltering.Enable;
            if (platform != "ANDROID") QualitySettings.antiAliasing  = 4;
            QualitySettings.blendWeights  = BlendWeights.TwoBones;
            QualitySettings.lodBias  = 2;
            QualitySettings.particleRaycastBudget  = 64;
        }
        else if (graphicLevel == 0.5f) {
            QualitySettings.pixelLightCount = 1;
            QualitySettings.masterTextureLimit  = 0;
            QualitySettings.anisotropicFiltering  = AnisotropicFiltering.Enable;
            if (platform != "ANDROID") QualitySettings.antiAliasing  = 0;
            QualitySettings.blendWeights  = BlendWeights.TwoBones;
            QualitySettings.lodBias  = 0.70f;
            QualitySettings.particleRaycastBudget  = 64;
        }
        else if (graphicLevel == 0) {
            QualitySettings.pixelLightCount = 0;
            QualitySettings.masterTextureLimit  = 1;
            QualitySettings.anisotropicFiltering  = AnisotropicFiltering.Disable;
            if (platform != "ANDROID") QualitySettings.antiAliasing  = 0;
            QualitySettings.blendWeights  = BlendWeights.OneBone;
            QualitySettings.lodBias  = 0.30f;
            QualitySettings.particleRaycastBudget  = 4;
        }
    }

    /// <summary>
    /// Asks for the single unlock product; the answer arrives in the OuyaGetProductsOn callbacks.
    /// </summary>
    public void GetPrice() {
        List<OuyaSDK.Purchasable> purchasables = new List<OuyaSDK.Purchasable>();
        purchasables.Add(new OuyaSDK.Purchasable("TwinRobots_Unlock"));
        OuyaSDK.requestProductList(purchasables);
    }

    public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products) {
        foreach (OuyaSDK.Product p in products) {
            if (p.getIdentifier() == "TwinRobots_Unlock") {
                // 199 cents becomes 1.99, and the button reads BUY ($1.99).
                fullGamePrice = p.getPriceInCents();
                float fullGamePriceFloat = fullGamePrice * 1.0f;
                fullGamePriceFloat /= 100;
                buyButtonText.text = "BUY ($" + fullGamePriceFloat + ")";
            }
        }
    }

    /// <summary>
    /// Failure and cancel both leave a plain BUY label with no price.
    /// </summary>
    public void OuyaGetProductsOnFailure(int errorCode, string errorMessage) {
        buyButtonText.text = "BUY";
    }

    public void OuyaGetProductsOnCancel() {
        buyButtonText.text = "BUY";
    }

    /// <summary>
    /// Marks the game as full both in PlayerPrefs and in this object, lays the menu out again, and
    /// if stored progress sat at the demo cap of 3, unlocks and selects level 4.
    /// </summary>
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product) {
        // store the new game version
        PlayerPrefs.SetString("gameVersion", "FULL");
        isFullGame = true;
        // rearrange the start menu for the full game
        UnlockFullGame();
        // open the first level after the demo
		if (PlayerPrefs.GetInt("currentLevel") == 3) {
			// The test above reads the saved value that LoadOptions wrote from the capped
			// currentLevel, so a demo stopped at the cap advances to 4.
			PlayerPrefs.SetInt("currentLevel", 4);
			currentLevel = 4;
			GameObject.Find("lock_04").renderer.enabled = false;
			SelectLevel("04");
		}
		// Puts focus back on PLAY, since BUY has just been hidden.
		UICamera.selectedObject = GameObject.Find("PLAY");
		

        // display purchase ok notification
        StartCoroutine( ShowNotification("Purchase_Ok") );
        // tracking
        GA.API.Business.NewEvent("PURCHASE:BUY_FULL_GAME", "USD", fullGamePrice);
    }

    /// <summary>
    /// A failed or cancelled purchase only shows a notification; the demo state stays as it was.
    /// </summary>
    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage) {
        StartCoroutine( ShowNotification("Purchase_Failure") );
    }

    public void OuyaPurchaseOnCancel() {
        StartCoroutine( ShowNotification("Purchase_Cancel") );
    }

    /// <summary>
    /// Pause, resume and menu callbacks are required by the listener interfaces and do nothing
    /// here.
    /// </summary>
    public void OuyaOnPause() {
    }

    public void OuyaOnResume() {
    }

    public void OuyaMenuButtonUp() {
    }

    public void OuyaMenuAppearing() {
    }
}
