/*
 * Runs the start menu: Awake keeps the push-notification and intro-music objects alive across
 * scene loads and, on the first open only, hooks the log handlers and sets frame rate and window
 * size. Start then wires every button through setupUI, restores saved choices and the language,
 * and on the first open counts launches, starts ads and push notifications and may show a promo or
 * a rating prompt. The static firstGameOpen flag splits once-per-process work from work done on
 * every reload of this scene. handleUnityLog posts uncaught exceptions to a report URL, and the
 * click handlers mostly load other scenes through Scenes.Load.
 */
using System.Collections;
using System.Collections.Generic;
using Elnovex;
using UnityEngine;
using System.Text;
using UnityEngine.SceneManagement;
using Oblalin.Client;
using Oblalin.Server;
using UnityEngine.UI;


using Oblalin;

/// <summary>
/// The fields are filled by setupUI, which Start calls first. updateTexts, updateFont,
/// onLangSelected and OblalinUpdate dereference them, so they must not run before setupUI.
/// </summary>
public class InitScene : OblalinMonoBehaviour {
    /// <summary>
    /// Shared model; Start copies the saved pawn, dice and name-type choices into it, and
    /// handleUnityLog reads room, board and player data from the same singleton.
    /// </summary>
    private ModelLocator _model = ModelLocator.getInstance();
    private GameObject uiCanvas;
    private GameObject buttonsCanvas;
    private GameObject languageCanvas;
    private GameObject langsHolder;
    private GameObject bugPanel;
    private GameObject myAchievementsPanel;
    private GameObject myAchievementsHolder;

    private Button onlineBtn;
    private Button soloBtn;
    private Button passBtn;
    private Button bluetoothBtn;
    private Button rulesBtn;
    private Button achievementsBtn;
    private Button changeLang;
    /// <summary>
    /// Static, so it outlives reloads of this scene; only the music object of the first load is
    /// made persistent and started.
    /// </summary>
    private static bool introMusicPlayed = false;

    /// <summary>
    /// True until the first Start clears it. Awake runs before Start, so on the first load both see
    /// true, and on later loads both see false.
    /// </summary>
    public static bool firstGameOpen = true;

    protected override void Awake() {
        //Allows PushNotifications to persist through all scenes
        GameObject pushManager = GameObject.Find("PushNotifications");
        // Marked persistent only on the first load; Start fetches the PushNotifications component
        // from this object in its own first-open block.
        if ( firstGameOpen) DontDestroyOnLoad(pushManager);

        playIntroMusic();
        base.Awake();
        if ( firstGameOpen) { 
            // Subscribed only while firstGameOpen is true, so reloading this scene does not add
            // the handler again.
            Application.logMessageReceivedThreaded += handleUnityLog;
            Application.logMessageReceived += handleUnityLog;
            // Mobile runs at 35 frames per second. Desktop runs at 60 in a 16:9 window, 1024x576
            // when Config.OS is "mac" and 1280x720 otherwise.
            if ( !Utils.isDesktop()) Application.targetFrameRate = 35;
            if ( Utils.isDesktop()) {
            	Application.targetFrameRate = 60;
            	if ( Config.OS == "mac") Screen.SetResolution ( 1024, 576, false);
            	else Screen.SetResolution ( 1280, 720, false);
            }
        }
        
    }

	/// <summary>
	/// The intro music object of the first load of this scene is kept across scene loads and
	/// starts playing then; the static flag leaves the copies of later loads to their scene.
	/// </summary>
	void playIntroMusic() {
        GameObject introMusic = GameObject.Find("IntroMusic");
        if ( !introMusicPlayed) DontDestroyOnLoad(introMusic);

        if ( !introMusicPlayed) {
        	introMusic.GetComponent<AudioSource>().Play();
            introMusicPlayed = true;
        }
    }
	
    /// <summary>
    /// Only LogType.Exception entries are handled: each is traced, and unless a filter matches, a
    /// report is posted to Config.SUGGEST_URL. Any exception thrown while building or sending the
    /// report is swallowed by the catch.
    /// </summary>
    public static void handleUnityLog( string logString, string stackTrace, LogType type) {
        if ( type == LogType.Exception) {
            Utils.trace("[ERROR][EXCEPTION] " + logString + "\n [STACK] +" + stackTrace);
            try {
                Debug.Log ( "UNCAUGHT EXCEPTION");
                // WWWClient is built on the current scene, so with no scene registered in the
                // model, no report is sent.
                OblalinMonoBehaviour scene = ModelLocator.getInstance().currentMonoScene;
                // Each entry is a case-sensitive substring searched for in both the message and
                // the stack trace. A single hit drops the report; for example, a message
                // containing "IOException: Disk full" returns before any request is made.
                string[] exceptionsToExclude = new string[] { "get_Item (Int32 index) UnityEngine.UI.InputField",
                    "SetDrawRangeToContainCaretPosition",
                    "Could not find a part of the path",
                    "UnityEngine.RectTransformUtility.PixelAdjust",
                    "IOException: Disk full",
                    "do not forget to call Shutdown() afterwards",
                };
                if ( scene == null) return;
                for ( int i = 0; i < exceptionsToExclude.Length; i++) {
                    if ( logString != null && logString.IndexOf ( exceptionsToExclude[i]) != -1) return;
                    if ( stackTrace != null && stackTrace.IndexOf ( exceptionsToExclude[i]) != -1) return;
                }
                WWWClient connection = new WWWClient( scene, Config.SUGGEST_URL);

                connection.AddData("gameID", "OBLALIN EXCEPTION UNITY");
                connection.AddData("version", Application.version);
                connection.AddData("os", Config.OS);
                // If selfPlayerInfo is null, this line throws, and the report ends quietly in the
                // catch below.
                connection.AddData("username", ModelLocator.getInstance().selfPlayerInfo.nickname);
                string texts = "[OBLALIN EXCEPTION UNITY]" +
                    "\n roomID:" + ModelLocator.getInstance().roomID +
                    "\n BOARD:" + ModelLocator.getInstance().gameType +
                    "\n VERSION [" + Application.version + "]" +
                    "\n CONFOS [" + Config.OS + "]" +
                    "\n OS [" + SystemInfo.operatingSystem + "]" +
                    "\n DEVICE [" + SystemInfo.deviceModel + "]" +
                    "\n LANG [" + Texts.inst.lang + "] plrID:" + ModelLocator.getInstance().selfPlayerInfo.id +
                    "\n EXCEPTION: " + logString + "\n " + stackTrace +
                    "\n TRACES:\n" + Utils.traceTexts.Substring ( System.Math.Max(0, Utils.traceTexts.Length-30000));

                connection.AddData("msg", texts);
                // Both result handlers are empty, so the server response is ignored.
                connection.OnDone = InitScene.onReportResult;
                connection.Request();
                connection.OnFail = InitScene.onReportFailed;
                connection.Timeout = 8;
            }
            catch ( System.Exception) { }
        }
    }

    
    /// <summary>
    /// Plain GameObject.Find only returns active objects. Objects that may be inactive are
    /// therefore looked up under a known parent with Utils.FindInactiveGameObject.
    /// </summary>
    void setupUI() {
        uiCanvas = GameObject.Find ( "Init Canvas");
        {
            // Activated here, before Start or any click handler shows a popup through
            // PopupManager.instance.
            Utils.FindInactiveGameObject ( uiCanvas, "PopupManager").SetActive(true);
        }
        onlineBtn = GameObject.Find ( "OnlineButton").GetComponent<Button>();
        soloBtn = GameObject.Find ( "SoloButton").GetComponent<Button>();
        passBtn = GameObject.Find ( "PassNPlayButton").GetComponent<Button>();


        buttonsCanvas = Utils.FindInactiveGameObject( uiCanvas, "ButtonsCanvas");
        bluetoothBtn = Utils.FindInactiveGameObject ( buttonsCanvas, "BluetoothButton").GetComponent<Button>();
        rulesBtn = GameObject.Find ( "RulesButton").GetComponent<Button>();
        achievementsBtn = GameObject.Find("AchievementsButton").GetComponent<Button>();

        changeLang = GameObject.Find ( "ChangeLangButton").GetComponent<Button>();
        changeLang.GetComponent<Button>().onClick.AddListener( ()=>{ onChangeLangClick(); });

        Button shareBtn = GameObject.Find ( "ShareButton").GetComponent<Button>();

        languageCanvas = Utils.FindInactiveGameObject ( uiCanvas, "LanguageSelectorCanvas");
        langsHolder = Utils.FindInactiveGameObject ( languageCanvas, "HolderCanvas");

        myAchievementsPanel = Utils.FindInactiveGameObject(uiCanvas,"MyAchievementsPanel");
        // Hidden after the lookup; onMyAchievementsClick shows it and the close image hides it
        // again.
        myAchievementsPanel.SetActive(false);
        myAchievementsHolder = Utils.FindInactiveGameObject( Utils.FindInactiveGameObject( myAchievementsPanel ,"Panel"),"Holder");
        Image closeMyAchievementsImage = Utils.FindInactiveGameObject ( myAchievementsPanel, "CloseImage").GetComponent<Image>();
        Utils.addEventListener ( closeMyAchievementsImage,
            delegate (Image img) {
                myAchievementsPanel.SetActive ( false);
            }
        );

        GameObject exitButton = GameObject.Find("ExitButton");
        exitButton.GetComponent<Button>().onClick.AddListener( () => {
            onExitClick();
        });
        // The exit button shows only on the macOS player or when Utils.isDesktop() is true.
        exitButton.SetActive( Application.platform == RuntimePlatform.OSXPlayer || Utils.isDesktop());

        
        GameObject fsButton= GameObject.Find ( "FSButton");
        fsButton.GetComponent<Button>().onClick.AddListener( () => {
            onFSClick();
        });
        // The fullscreen toggle shows only when Config.OS is "steam".
        fsButton.SetActive( Config.OS == "steam");
        
        // No visibility rule is applied, so the cast button keeps the active state the scene gives
        // it.
        GameObject castButton= GameObject.Find ( "CastButton");
        castButton.GetComponent<Button>().onClick.AddListener( () => {
            onCastClick();
        });
        onlineBtn.onClick.AddListener(()=>{
            onOnlineClick();
        });
        soloBtn.onClick.AddListener(()=>{
            onSoloClick();
        });
        passBtn.onClick.AddListener(()=>{
            onPassClick();
        });
        rulesBtn.onClick.AddListener(()=>{
            onRulesClick();
        });

        shareBtn.onClick.AddListener(()=>{
            onShareClick();
        });
        achievementsBtn.onClick.AddListener(()=>{
            onMyAchievementsClick();
        });
        bluetoothBtn.onClick.AddListener(()=>{
            onBluetoothClick();
        });
        // The Bluetooth button exists only on Android. The buttons canvas is 100 units taller when
        // it shows, 535 instead of 435.
        bluetoothBtn.gameObject.SetActive ( Config.OS == "android");
        buttonsCanvas.GetComponent<RectTransform>().SetHeight( !bluetoothBtn.gameObject.activeSelf ? 435 : 535);
        shareBtn.gameObject.SetActive ( !Utils.isDesktop());
        // Each flag button's GameObject name serves as the language code passed to onLangSelected.
        Button[] flagButtons = langsHolder.GetComponentsInChildren<Button>();

        foreach (Button btn in flagButtons) {
            // Copied into a local on each pass so every delegate captures its own code rather than
            // a shared loop variable.
            string sel = btn.name;
            btn.onClick.AddListener( delegate { onLangSelected(sel); });
        }
        // Uses whatever language Texts.inst holds at this moment. Start calls it again once the
        // language is chosen.
        updateFont();
        
        // The bug panel's title and send labels are set once here. onLangSelected does not refresh
        // them.
        bugPanel = Utils.FindInactiveGameObject( uiCanvas, "BugReportPanel");
        {
            Text title = bugPanel.transform.Find ( "YellowPanel/TitleText").GetComponent<Text>();
            title.text = Texts.inst.get("REPORT BUG");
            Text text = bugPanel.transform.Find ( "YellowPanel/SendButton/Text").GetComponent<Text>();
            text.text = Texts.inst.get("SEND");
            bugPanel.SetActive ( false);
        }
    }
    
    static void onReportResult ( WWW www) {
    }
    static void onReportFailed ( WWW www) {
    }
    /// <summary>
    /// Order matters: setupUI must run before the language is applied, since onLangSelected and
    /// updateTexts use the buttons it finds.
    /// </summary>
    void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        setupUI();

        _model.selectedPawn = PlayerPrefs.GetString("selectedPawn", string.Empty);
        _model.selectedDice = PlayerPrefs.GetString("selectedDice", string.Empty);


        string selLang = PlayerPrefs.GetString("selLang", string.Empty);

        // The preselected language is used only when nothing is saved; a saved choice always wins.
        // If both are empty, the language picker is shown.
        if ( Config.PRESELECTED_LANG != string.Empty && selLang == string.Empty) {
            selLang = Config.PRESELECTED_LANG;
        }
        bool showLang = selLang == string.Empty;
        buttonsCanvas.SetActive( !showLang);
        languageCanvas.SetActive( showLang);
        achievementsBtn.gameObject.SetActive( !showLang);
        
        // When the picker is shown, nothing is applied here. onLangSelected runs later, when a
        // flag is clicked.
        if ( showLang) {
        }
        else {
            onLangSelected( selLang);
        }

        // Runs in both branches, so labels and fonts are set even while the picker is shown.
        updateFont();
        updateTexts();

        // Read by the themed-board and rating checks below. The server promo only counts there if
        // its OnDone callback has already run by then.
        bool hasPromo = false;
        if ( firstGameOpen) {
            
            firstGameOpen = false;
            // Incremented once per process and saved, so the first launch stores 1. Every "> 1"
            // check below therefore skips the very first launch.
            int numGameOpens = PlayerPrefs.GetInt ( "numGameOpens", 0);
            numGameOpens ++;
            PlayerPrefs.SetInt ( "numGameOpens", numGameOpens);
            
            // The interstitial SDK is started only for "android" and "apple", each with its own
            // key.
            if ( Config.OS == "android") {
                AdinCube.SetAndroidAppKey ( Config.ADINCUBE_KEY);
                AdinCube.Interstitial.Init();
            }
            else if ( Config.OS == "apple") { 
                AdinCube.SetIOSAppKey ( Config.ADINCUBE_IOS_KEY);
                AdinCube.Interstitial.Init();
            }

            // Finds the object that Awake made persistent on this same first load.
            GameObject go = GameObject.Find ( "PushNotifications");
            _model.pushNotifications = go.GetComponent<UTNotifications.PushNotifications>();
            _model.pushNotifications.init();
            
            // Needs a chosen language, because the promo URL includes Texts.inst.lang.
            if ( numGameOpens > 1 && !showLang) { 
                try {
                    WWWClient con = new WWWClient ( this, Config.WEB_URL + "/Games/getpromo/lang/" + Texts.inst.lang
                        + "/gameID/" + Config.GAME_ID + "/os/" + Config.OS
                        + "/version/" + Application.version + "/store/" + Config.ANDROID_STORE);
                    con.OnDone = delegate(WWW www) {
                        try {
                            
                            // hasPromo is set before parsing. The reply is split on '|' and must
                            // have at least 11 fields: URL, title, body, button label, five images
                            // and two "yes" flags. With fewer fields an index throws, the catch
                            // ends the handler, no panel is shown and hasPromo stays true.
                            if ( www != null && www.text != string.Empty) {
                                hasPromo = true;
                                string[] parts = www.text.Split ('|');
                                string url = parts[0];
                                string title = parts[1];
                                string body = parts[2];
                                string button = parts[3];
                                string img1 = parts[4];
                                string img2 = parts[5];
                                string img3 = parts[6];
                                string img4 = parts[7];
                                string img5 = parts[8];

                                // Only the exact text "yes" gives true; any other value gives
                                // false.
                                bool haveMoney = parts[9] == "yes";
                                bool noAds = parts[10] == "yes";
                                GameObject promoPanel = Utils.FindInactiveGameObject( uiCanvas,"PromoPanel");
                                PromoPanelMono mono = Utils.FindInactiveGameObject( promoPanel, "YellowPanel").GetComponent<PromoPanelMono>();
                                mono.onShow ( url, title, body, button, img1, img2, img3, img4, img5, haveMoney, noAds);
                            }
                        }
                        catch ( System.Exception) { 
                            
                        }
                    };
                    con.Request();
                    con.Timeout = 8;
                }
                catch ( System.Exception) { }
            }

            // Falls back to the themed-board panel. Its show() result becomes hasPromo, which also
            // blocks the rating prompt below.
            if ( !hasPromo && numGameOpens > 1 && !showLang) {
                // SHOW THEMED BOARDS PROMO
                GameObject boardsPromoPanel = Utils.FindInactiveGameObject( uiCanvas,"ThemedBoardPanel");
                ThemedBoardPanelMono boardsPromoMono = Utils.FindInactiveGameObject( boardsPromoPanel, "YellowPanel").GetComponent<ThemedBoardPanelMono>();
                hasPromo = boardsPromoMono.show();
            }

            // Called on first open only for its effect of obtaining the Billing instance; the
            // return value is discarded.
            Billing.getInstance();
        }

        // Achievements are requested with a null callback only when the stats are not yet loaded.
        if ( Config.OS == "steam" && SteamManager.Initialized) {
            if ( !AchievementsManager.getInstance().steamStatsLoaded) AchievementsManager.getInstance().requestAchievements( null);
        }
        // An interstitial ad needs four things: Config.ALWAYS_SHOW_ADS, ads not disabled by
        // Billing, the scene parameter "showAds" set to "true", and an "android" or "apple" OS.
        if ( Config.ALWAYS_SHOW_ADS && !Billing.getInstance().adsDisabled && Scenes.getParam("showAds") == "true") {
            if ( Config.OS == "android" || Config.OS == "apple") {
                AdinCube.Interstitial.Show();
            }
        }

            
        // The prompt needs a second or later launch, no earlier prompt, no promo, and an OS other
        // than "steam". On "mac" and "apple" the server must also answer exactly "1". Because
        // rateShown is saved inside showRatePlease, the prompt appears at most once per preference
        // store.
        if ( PlayerPrefs.GetInt("numGameOpens") > 1 && PlayerPrefs.GetInt ( "rateShown", 0) == 0 && !hasPromo  && Config.OS != "steam") {
            if ( Config.OS == "mac" || Config.OS == "apple") { 
                try {
                    WWWClient connection = new WWWClient ( this, Config.WEB_URL + "/Games/enableglass");
                    connection.OnDone = delegate(WWW www) {
                        if ( www != null && www.text == "1") { 
                            showRatePlease();
                        };
                    };
                    connection.Request();
                    connection.Timeout = 8;
                }
                catch ( System.Exception) { }
            }
            else {
                showRatePlease();
            }
        }
        // The saved name type is copied to the model unless it is empty or "world"; otherwise the
        // model keeps its current value.
        string nt = PlayerPrefs.GetString ( "current_name_type", string.Empty);
        if ( nt != string.Empty && nt != "world") {
            _model.nameType = nt;
        }

    }

    /// <summary>
    /// rateShown is saved before the popup, so dismissing it still counts as shown. Button index 0
    /// is "Yes".
    /// </summary>
    void showRatePlease() {
        PlayerPrefs.SetInt ( "rateShown", 1);
        PopupManager.instance.ShowPopup ( Texts.inst.get("Do you like our game?"), Texts.inst.get("Yes"),Texts.inst.get("No"),
            delegate (int buttonIndex) {
                StartCoroutine ( showRateUsSubPopUp ( buttonIndex));
            }
        );
    }

    IEnumerator showRateUsSubPopUp ( int buttonIndex) {
        // Waits 0.7 seconds before the follow-up popup appears.
        yield return new WaitForSeconds(.7f);
        if ( buttonIndex == 0) {
            PopupManager.instance.ShowPopup ( Texts.inst.get("Can you rate our game in the store?"), Texts.inst.get("Yes"),Texts.inst.get("No"),
                delegate (int buttonIndexSub) {
                    // The first matching condition picks the store URL; if none matches, nothing
                    // opens.
                    if ( buttonIndexSub == 0) {
                        if ( Config.OS == "apple") Application.OpenURL ( Config.APPLE_STORE_URL);
                        else if ( Config.OS == "mac") Application.OpenURL ( Config.APPLE_OSX_STORE_URL);
                        else if ( Config.ANDROID_STORE == "google") Application.OpenURL ( Config.GOOGLE_PLAY_URL);
                        else if ( Config.ANDROID_STORE == "amazon") Application.OpenURL ( Config.AMAZON_STORE_URL);
                        else if ( Config.ANDROID_STORE == "samsung") Application.OpenURL ( Config.SAMSUNG_STORE_URL);
                    	else if ( Config.OS == "windows")Application.OpenURL ( Config.WINDOWS_STORE_URL);
                    }
                }
            );
        }
        else {
            // Answering "No" to liking the game leads to a feedback offer, which opens the bug
            // panel through BugReportPanelMono.onShow(false).
            PopupManager.instance.ShowPopup ( Texts.inst.get("Can you give us some feedback?"), Texts.inst.get("Yes"),Texts.inst.get("No"),
                delegate (int buttonIndex2) {
                    if ( buttonIndex2 == 0) {
                        bugPanel.SetActive ( true);
                        BugReportPanelMono mono = Utils.FindInactiveGameObject ( bugPanel, "YellowPanel").GetComponent<BugReportPanelMono>();
                        mono.onShow ( false);
                    }
                }
            );
        }
    }

    /// <summary>
    /// Refreshes the labels of the five main buttons from Texts.inst. It is called after every
    /// language load.
    /// </summary>
    void updateTexts() {
        onlineBtn.GetComponentInChildren<Text>().text = Texts.inst.get("PLAY ONLINE");
        soloBtn.GetComponentInChildren<Text>().text = Texts.inst.get("PLAY SOLO");
        passBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Pass to player");
        bluetoothBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Bluetooth game");
        rulesBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Rules");
    }
    void updateFont() {
        // AeroComic is used when Texts.inst.isEngABC is true, Impact otherwise; the choice applies
        // to the same five buttons.
        Font font = Texts.inst.isEngABC ? (Font)Resources.Load("Fonts/AeroComic") : (Font)Resources.Load("Fonts/impact");
        onlineBtn.GetComponentInChildren<Text>().font = font;
        soloBtn.GetComponentInChildren<Text>().font = font;
        passBtn.GetComponentInChildren<Text>().font = font;
        bluetoothBtn.GetComponentInChildren<Text>().font = font;
        rulesBtn.GetComponentInChildren<Text>().font = font;

    }

    /// <summary>
    /// The reverse of what onLangSelected shows: the picker appears, and the menu buttons and
    /// achievements are hidden.
    /// </summary>
    void onChangeLangClick() { 
        buttonsCanvas.SetActive ( false); 
        languageCanvas.SetActive ( true);
        achievementsBtn.gameObject.SetActive ( false);
        myAchievementsPanel.SetActive(false);
    }

    /// <summary>
    /// Loads Resources "Langs/&lt;code&gt;", then "Langs/COMMON" into the same language, and saves
    /// the code so the next Start skips the picker. A missing language file is traced and leaves
    /// the UI unchanged.
    /// </summary>
    void onLangSelected( string langCode) {
        
        TextAsset textFile = Resources.Load<TextAsset>("Langs/" + langCode);
        if ( textFile == null) {
            Utils.trace ( "[ERROR]lang not found " + langCode);
            return;
        }
        Texts.inst.Load( textFile.text, langCode, true);
        TextAsset f2 = Resources.Load<TextAsset>("Langs/COMMON");
        if ( f2 != null) Texts.inst.Load( f2.text, langCode, false);
        PlayerPrefs.SetString ( "selLang", langCode);
        
        if ( buttonsCanvas != null) buttonsCanvas.SetActive ( true);
        if ( languageCanvas != null) languageCanvas.SetActive ( false);
        achievementsBtn.gameObject.SetActive ( true);

        updateFont();
        updateTexts();
        GameObject go = GameObject.Find ( "ChangeLangIconImage");
        // If the flag icon object or its Image is missing, the method ends here, and the tutorial
        // offer below is skipped.
        if ( go == null || go.GetComponent<Image>() == null) return;
        go.GetComponent<Image>().sprite = Resources.Load <Sprite> ( "Images/flags/" + langCode);
        
        // The tutorial is offered only on the first launch (numGameOpens 1, which is also the
        // default when unset) and only once, since tutorialOffered is saved whichever button is
        // chosen.
        if ( PlayerPrefs.GetInt ( "numGameOpens", 1) == 1 && PlayerPrefs.GetInt ( "tutorialOffered", 0) == 0) {
            Utils.FindInactiveGameObject ( uiCanvas, "TutorialMan").SetActive ( true);
            PopupManager.instance.ShowPopup ( Texts.inst.get("It seems you are new. Would you like to start the tutorial?"), Texts.inst.get("Yes"),Texts.inst.get("No"),
                delegate (int buttonIndex) {
                    PlayerPrefs.SetInt ( "tutorialOffered", 1);
                    Utils.FindInactiveGameObject ( uiCanvas, "TutorialMan").SetActive ( false);
                    if ( buttonIndex == 0) {
                        Debug.Log ( "Starting tutorial..");
                        // The tutorial is a single-player, three-player robot game with 2000
                        // starting money. Two robot levels are joined as "0|0", and the settings
                        // are passed to MonopolyScene through Scenes.Load.
                        List<string> robotLevels = new List<string>();
                        robotLevels.Add ( "0");
                        robotLevels.Add ( "0");
                        Dictionary<string,string> dic = new Dictionary<string, string>();
                        dic.Add ( "isSinglePlayer", "true");
                        dic.Add ( "startMoney", "2000");
                        dic.Add ( "numPlayers", "3");
                        dic.Add ( "isRobots", "true");
                        dic.Add ( "robotLevels", string.Join("|", robotLevels.ToArray()));
                        dic.Add ( "rentInJail", "true");
                        dic.Add ( "parkingPays", "true");
                        dic.Add ( "preboughtLands", "false");
                        dic.Add ( "playerName", Texts.inst.get("Player"));
                        dic.Add ( "tutorialMode", "true");
                        Scenes.Load ( "MonopolyScene", dic);
                    }
                }
            );
        }
        
    }
    void onOnlineClick() {
        // When Config.OS is "steam", online play goes to SteamScene; otherwise it goes to
        // OnlineScene.
        if ( Config.OS == "steam") { 
            Scenes.Load ( "SteamScene");            
        }
        else {
            Scenes.Load ("OnlineScene");
        }
    }
    void onSoloClick() {
        Scenes.Load ( "SoloScene");
    }
    void onPassClick() {
        Scenes.Load ( "PassToPlayScene");
    }
    void onRulesClick() {
        Scenes.Load ( "RulesScene");
    }
    void onShareClick() {
        // Any exception while sharing is only traced, so a missing "/Scripts" object or UniShare
        // component does not break the menu.
        try {
            UniShare shareScript = GameObject.Find ( "/Scripts").GetComponent<UniShare>();
            shareScript.createdTexture = Resources.Load<Texture2D> ( "Images/boards/phone");
            // The text is the localized "Come to play", the game title and Utils.getStoreURL().
            shareScript.ShareText = Texts.inst.get("Come to play") + " Oblalin Monopoly \n " + Utils.getStoreURL();
            shareScript.ShareNativeImage ( shareScript.ShareText);
        }
        catch ( System.Exception e) {
            Utils.trace ( "[ERROR] Share exception: " + e.Message);
        }
    }

    void onMyAchievementsClick() {
        // The panel is filled inside the callback. An empty list returns early and leaves the
        // panel hidden.
        AchievementsManager.getInstance().requestAchievements ( delegate(List<Achievement> myAchievements) {
            if ( myAchievements.Count == 0) {
                return;
            }
            int totalCompleted = AchievementsManager.getInstance().numCompletedAchievements;
            myAchievementsPanel.SetActive(true);
            Text myAchievementsTitleText = myAchievementsPanel.transform.Find("TitleText").GetComponent<Text>();
            myAchievementsTitleText.text = Texts.inst.get("my_achievements");

            Text myAchievementsSoloText = myAchievementsPanel.transform.Find("SoloText").GetComponent<Text>();
            myAchievementsSoloText.text = Texts.inst.get("all_solo_require_hard_robot");

            Text myAchievementsTotalProgressText = myAchievementsPanel.transform.Find("TotalProgressText").GetComponent<Text>();
            myAchievementsTotalProgressText.text = Texts.inst.get("completed") + " " + totalCompleted + "/" + myAchievements.Count;

            // Old items are cleared before rebuilding, so reopening the panel does not duplicate
            // them.
            foreach(Transform child in myAchievementsHolder.transform) {
                Destroy(child.gameObject);
            }

            foreach ( Achievement ach in myAchievements) {
                
                // Uncompleted achievements use the grey prefab and the "_grey" icon variant.
                string res = "Prefabs/" + ( !ach.isCompleted() ? "MyAchievementItemGrey" : "MyAchievementItem");
                Object imgObj = Resources.Load(res);
                GameObject go = (GameObject)Instantiate(imgObj);

                Text txt = go.transform.Find("Text").GetComponent<Text>();
                txt.text = Texts.inst.get( ach.id);

                Text xpText = go.transform.Find("XPText").GetComponent<Text>();
                xpText.text = string.Empty + ach.xp;

                string imgName = "Images/Achievements/" + ach.id + ( !ach.isCompleted() ? "_grey" : string.Empty);
                Sprite sprite = Resources.Load <Sprite> ( imgName);
                Image img = go.transform.Find ( "IconImage").GetComponent<Image>();
                img.sprite = sprite;

                // A progress bar appears only for unfinished achievements with more than one step.
                // The fill is state over completedState: 3 of 4 gives 0.75 and "75%", and 2 of 3
                // gives 0.666…, truncated to "66%".
                if ( !ach.isCompleted() && ach.completedState > 1) {
                    Utils.FindInactiveGameObject( go, "PercentImageBG").SetActive ( true);
                    Image percImg = go.transform.Find ( "PercentImage").GetComponent<Image>();
                    percImg.fillAmount = ach.state / (float)(ach.completedState);
                    Text percentText = go.transform.Find("PercentText").GetComponent<Text>();
                    percentText.text = ((int)(percImg.fillAmount * 100)) + "%";
                }
                // worldPositionStays is false, so each item takes the holder's layout instead of
                // keeping its spawn position.
                go.transform.SetParent ( myAchievementsHolder.transform, false);
            }
            Text myAchievementsXPTotalProgressText = myAchievementsPanel.transform.Find("XPTotalProgressText")
                .GetComponent<Text>();
            myAchievementsXPTotalProgressText.text = Texts.inst.get("XP") + " " + AchievementsManager.getInstance().totalXP;
        });
    }
    void onBluetoothClick() {
        Scenes.Load ( "BluetoothScene");
    }
    void onExitClick() {
        Application.Quit();
    }
    void onFSClick() {
        // Screen.fullScreen changes only after this frame, so the new mode is the other one.
        MonopolyScene.isDesktopFullsScreen = !Screen.fullScreen;
        // Flips between windowed and fullscreen, always at 1280x720.
        if ( Screen.fullScreen) Screen.SetResolution( 1280, 720, false);
        else Screen.SetResolution(1280, 720, true);
    }
    void onCastClick() {
        Scenes.Load ( "CastScene");
    }

    /// <summary>
    /// Escape, which Unity also reports for the Android back button, closes the language picker
    /// back to the menu; with no picker open, it quits the app.
    /// </summary>
    protected override void OblalinUpdate() {
        base.OblalinUpdate();
        if ( Input.GetKeyDown ( KeyCode.Escape) ) {
            if ( languageCanvas.activeSelf) {
                buttonsCanvas.SetActive(true);
                languageCanvas.SetActive(false);
                achievementsBtn.gameObject.SetActive(true);
            }
            else {
                Application.Quit();
            }
        }
    }
}
