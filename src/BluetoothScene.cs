/*
 * Runs the lobby for a local Bluetooth game. Start loads saved settings, then a popup picks host
 * or join; the answer sets which controls are shown and creates a fresh BluetoothManager in the
 * shared ModelLocator. The manager reports connected devices to onDevicesList, which keeps the
 * dictionary and rebuilds the player list. onStartClick validates the lobby and loads
 * MonopolyScene with the settings as string arguments; it runs from the start and resume buttons
 * and is also passed to the manager. OblalinUpdate pumps the manager every frame and refreshes the
 * remove-ads button about once a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Elnovex;
using FireSocket;
using FireSocket.Packets;
using Oblalin.Server;
using System;
using RDBackendPlugin;
using RDBackendPlugin.Commands;
using SimpleJSON;
using System.Text;
using ArabicSupport;
using Oblalin.Client;

public class BluetoothScene : OblalinMonoBehaviour
{	
	private ModelLocator _model = ModelLocator.getInstance();

	private Button backBtn;
	private Button pawnBtn;
	private Button boardBtn;
	private Button startBtn;
	private Button resumeBtn;
	private Button joinBtn;
    private Button removeADSButton;
    private Slider moneySlider;
	private Slider numRobotsSlider;
    /// <summary>
    /// Robots added by the host on top of the connected devices, kept in sync by
    /// NumRobotsSliderChange and counted in both the start check and the resume check.
    /// </summary>
    private int addNumRobots = 0;
	private InputField nameInput;
	private Text robotsText;

    /// <summary>
    /// These four settings are two-position sliders used as toggles: value 1 means yes and anything
    /// else means no, both when building scene arguments and when saving preferences.
    /// </summary>
    private Slider rentToggle;
    private Slider preboughtToggle;
    private Slider fastToggle;
    private Slider speedDiceToggle;
    private Text title;

    private GameObject pawnsMenu;
	private GameObject boardsMenu;

    private GameObject uiCanvas;

    /// <summary>
    /// Set once by the host/join popup; until the player answers, it stays false.
    /// </summary>
    private bool isHost = false;
    private bool hasSavedGame = false;

    private GameObject playersHolder;
    /// <summary>
    /// Replaced by the manager's dictionary in onDevicesList; keys are compared with ServerPlayer
    /// ids when resuming.
    /// </summary>
    private Dictionary<int, BTDevice> devices = new Dictionary<int, BTDevice>();

    /// <summary>
    /// Passed to BluetoothManager.init on both host and client, so both sides must use the same
    /// value to find each other.
    /// </summary>
    private string RANDOM_BLUETOOTH_UUID = "0a1a27e0-0e06-4f73-a43b-0b2a745985a8";

    // Use this for initialization
    void Start()
    {
        // Must run first, because it looks up the sliders and input field that the next lines
        // fill.
        setupUI();

        moneySlider.value = PlayerPrefs.GetInt("btMoney", 2000);
        // This overwrites the localized default name set in setupUI; if no name was saved, the
        // field is left empty, and start or join then asks for a username.
        nameInput.text = PlayerPrefs.GetString("btPlayerNameSaved", string.Empty);
        rentToggle.value = PlayerPrefs.GetInt("btRentInJail", 0);
        preboughtToggle.value = PlayerPrefs.GetInt("btPreboughtLands", 0);
        fastToggle.value = PlayerPrefs.GetInt("btFastMode", 0);
        speedDiceToggle.value = PlayerPrefs.GetInt("btSpeedDice", 0);

        // The length check counts only a stored string longer than three characters as a saved
        // game, and that enables the resume button for hosts.
        hasSavedGame = PlayerPrefs.GetString("savedBTGame1", string.Empty).Length > 3;

        PopupManager.instance.ShowPopup(Texts.inst.get("Do you want to host or join game?"), Texts.inst.get("HOST GAME"), Texts.inst.get("JOIN GAME"),
            delegate(int buttonIndex)
            {
                // Button index 0 is "HOST GAME"; any other index makes this device a joining
                // client.
                isHost = (buttonIndex == 0);

                joinBtn.gameObject.SetActive(!isHost);
                startBtn.gameObject.SetActive(isHost);
                resumeBtn.gameObject.SetActive(isHost);

                GameObject.Find("/UI Canvas/PlayersPanel").SetActive(isHost);
                GameObject.Find("/UI Canvas/PlayersText").SetActive(isHost);
                Utils.FindInactiveGameObject(uiCanvas, "ToggleCloak").gameObject.SetActive(!isHost);

                GameObject.Find("/UI Canvas/BoardButton").GetComponent<Button>().interactable = isHost;
                GameObject.Find("/UI Canvas/MoneySlider").GetComponent<Slider>().interactable = isHost;

                // Any manager left in the shared model is torn down before a new one is created,
                // so only one Bluetooth session is active.
                if(_model.bluetoothManager != null)
                {
                    _model.bluetoothManager.destroy();
                }

                resumeBtn.interactable = (hasSavedGame && isHost);

                GameObject.Find("/UI Canvas/RobotsSlider").SetActive(isHost);
                GameObject.Find("/UI Canvas/RobotsText").SetActive(isHost);

                {
                    _model.bluetoothManager = new BluetoothManager();
                    // onDevicesList receives device updates; onStartClick is handed over as a
                    // callback, so the manager can start the game through the same checks the
                    // buttons use.
                    _model.bluetoothManager.init(isHost, RANDOM_BLUETOOTH_UUID, onDevicesList, onStartClick);
                }
            });
    }

    private void setupUI()
    {
	    uiCanvas = GameObject.Find("UI Canvas");
        // Activated here so PopupManager.instance can be used by the host/join popup that Start
        // shows next.
        Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);
								
		backBtn = GameObject.Find("BackButton").GetComponent<Button>();
		pawnBtn= GameObject.Find("PawnButton").GetComponent<Button>();
		boardBtn= GameObject.Find("BoardButton").GetComponent<Button>();
  		// Start, resume and join begin inactive, so they are found with the helper that searches
  		// inactive objects instead of GameObject.Find.
  		startBtn= Utils.FindInactiveGameObject(uiCanvas, "StartButton").GetComponent<Button>();
        resumeBtn = Utils.FindInactiveGameObject(uiCanvas, "ResumeButton").GetComponent<Button>();
        joinBtn = Utils.FindInactiveGameObject(uiCanvas, "JoinButton").GetComponent<Button>();
		moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
		nameInput = GameObject.Find("NameInputField").GetComponent<InputField>();									
								
		// Placeholder name; Start replaces it with the saved value.
		nameInput.text = Texts.inst.get("Player");

		numRobotsSlider = GameObject.Find("RobotsSlider").GetComponent<Slider>();
		robotsText = GameObject.Find("RobotsText").GetComponent<Text>();
		robotsText.text = Texts.inst.get("Robots").ToUpper() + ": 0";

		backBtn.onClick.AddListener(() => {onBackClick();});
								
		removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
		removeADSButton.onClick.AddListener(() => {onRemoveADSClick();});
		// Button labels are localized by using their current scene text as the lookup key.
		removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);
								
		updateNoADSButton ();

        playersHolder = GameObject.Find("/UI Canvas/PlayersPanel/ScrollHolderImagePlayers");
        // Clears items left in the players list from the scene before devices arrive.
        foreach (Transform child in playersHolder.transform)
        {
			Destroy(child.gameObject);
		}
		
		Text  playersText = GameObject.Find("PlayersText").GetComponent<Text>();
		Text  settingsText = GameObject.Find("SettingsText").GetComponent<Text>();
		Text  titleText = GameObject.Find("TitleText").GetComponent<Text>();
		Text  nameText = GameObject.Find("NameText").GetComponent<Text>(); 
		Text  jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();  
		Text  preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>(); 
		Text  fastGameText = GameObject.Find("FastGameText").GetComponent<Text>();  
		Text  speedDiceText = GameObject.Find("SpeedDiceText").GetComponent<Text>();   

		title = GameObject.Find("TitleText").GetComponent<Text>();
		title.text = Texts.inst.get("New game").ToUpper(); 
		playersText.text = Texts.inst.get("Players").ToUpper()+":"; 
		// Settings and title labels use their scene text as the key; the others use fixed keys.
		settingsText.text = Texts.inst.get(settingsText.text);  
		titleText.text = Texts.inst.get(titleText.text); 
		nameText.text = Texts.inst.get("Player").ToUpper(); 
		jailRentText.text = Texts.inst.get("Collect rent in jail").ToUpper();   
		preboughtText.text = Texts.inst.get("Prebought lands").ToUpper();  
		fastGameText.text = Texts.inst.get("Fast").ToUpper();
		speedDiceText.text = Texts.inst.get("Speed dice").ToUpper();   
								
		startBtn.GetComponentInChildren<Text>().text = Texts.inst.get(startBtn.GetComponentInChildren<Text>().text);  
        resumeBtn.GetComponentInChildren<Text>().text = Texts.inst.get(resumeBtn.GetComponentInChildren<Text>().text);  

        startBtn.onClick.AddListener(() => { onStartClick (false); } );
        resumeBtn.onClick.AddListener(() => { onStartClick(true); });
        joinBtn.onClick.AddListener(() => { onJoinClick(); });
								
		pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get(pawnBtn.GetComponentInChildren<Text>().text);		
		pawnBtn.onClick.AddListener(() => { onPawnClick(); } );
								
								
		boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get(boardBtn.GetComponentInChildren<Text>().text);
		boardBtn.onClick.AddListener(() => { onBoardClick(); } ); 
								
		rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>(); 
		// Each toggle has two child labels: index 0 is the yes side and index 1 is the no side.
		rentToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
		rentToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
								
		preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
		preboughtToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
		preboughtToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
								
		fastToggle = GameObject.Find("FastToggle").GetComponent<Slider>(); 
		fastToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
		fastToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
								
		speedDiceToggle = GameObject.Find("SpeedDiceToggle").GetComponent<Slider>(); 
		speedDiceToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
		speedDiceToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
								
		moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");

		{
			GameObject parent = Utils.FindInactiveGameObject(uiCanvas, "PawnsImagePanel");

			// The panel is activated so the menu can be parented under it, and old children are
			// cleared first; the menu itself stays hidden until its button is clicked.
			parent.SetActive(true);
			foreach (Transform child in parent.transform) {
				Destroy(child.gameObject);
			}

			pawnsMenu = (GameObject)Instantiate (Resources.Load ("Prefabs/PawnsMenu"));
			pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
			pawnsMenu.transform.SetParent(parent.transform, false);
			pawnsMenu.SetActive(false);
		}
								
		{ 
			GameObject parent = Utils.FindInactiveGameObject(uiCanvas, "BoardsImagePanel");
									
			parent.SetActive(true);
			foreach (Transform child in parent.transform) {
				Destroy(child.gameObject);
			}

			boardsMenu = (GameObject)Instantiate (Resources.Load ("Prefabs/BoardMenu"));
			boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
			boardsMenu.transform.SetParent(parent.transform, false);
			boardsMenu.SetActive(false);
		}

        // Hidden until the host/join popup chooses a role.
        joinBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places. For example, 2049/100 = 20.49 → 20 → 2000, and
    /// 2150 → 21.5 → 22 → 2200, but 2050 → 20.5 → 20 → 2000, because Mathf.Round picks the even
    /// integer at .5.
    /// </summary>
    private float round(int num, int places)
    {
        float val = (float)num / places;
        float round_val = Mathf.Round(val);
        return round_val* places; 
    }
							
	private void onPawnClick()
	{
		pawnsMenu.SetActive (true);
							
	}
							
	private void onBoardClick()
	{
		boardsMenu.SetActive (true);
		boardsMenu.GetComponent<BoardsMenuMono>().show();
							
	}
							
	public void MoneySliderChange(float newValue) 
	{
		// The money value goes in the slider's second child Text, and the label reads the slider
		// itself rather than newValue; the first child holds the localized "Money" caption.
		Text money = moneySlider.GetComponentsInChildren<Text>()[1];
		money.text = "$ "+round((int)moneySlider.value, 100);
	}
							
	public void NumRobotsSliderChange(float newValue)
	{
		robotsText.text = Texts.inst.get("Robots").ToUpper()+": " + (int)numRobotsSlider.value;
        addNumRobots = (int)numRobotsSlider.value;
	}
							
	private void onBackClick() 
	{
		// Destroys the shared manager before leaving, so the next Bluetooth lobby starts fresh.
		if(_model.bluetoothManager != null)
		{
			_model.bluetoothManager.destroy();
		}
		Scenes.Load("InitScene");	
	}
							
	private void onRemoveADSClick() 
	{
		Billing.getInstance().removeADS();
	}

    /// <summary>
    /// Called by the manager. The devices are stored even when the list UI is missing, and every
    /// list item is destroyed and rebuilt from the full dictionary on each call.
    /// </summary>
    private void onDevicesList(Dictionary<int, BTDevice> devices)
    {
        this.devices = devices;

        if(playersHolder == null)
        {
            return;
        }

        foreach (Transform child in playersHolder.transform) 
        {
			Destroy(child.gameObject);
		}

        GameObject player = null;
        int c = 0;
        foreach (KeyValuePair<int, BTDevice> pair in devices) 
        {
            player = (GameObject)Instantiate(Resources.Load("Prefabs/BluetoothDeviceItem"));

            // Item names carry the device key, as in "player_3".
            player.name = "player_" + pair.Key;
            player.transform.Find("NicknameText").GetComponent<Text>().text = pair.Value.name;
            player.transform.SetParent(playersHolder.transform, false);

            c++;
        }
    }

    /// <summary>
    /// Checks run in this order: player count (host only), then username, then the saved game when
    /// resuming. A failed check shows a popup and returns before any scene load.
    /// </summary>
    private void onStartClick(bool isResume, string gameType = "")
    {
        // Counts joined devices plus robots, but is forced to 0 when no device has joined. With no
        // devices and two robots, the host is still refused; with two devices and one robot the
        // count is 3 and passes.
        int numPlayers = devices.Count + addNumRobots;
        if(devices.Count == 0)
        {
            numPlayers = 0;
        }

        if(isHost)
        {
            if(numPlayers == 0 || numPlayers > 3)
            {
                PopupManager.instance.ShowPopup(Texts.inst.get("Joined players must be 1, 2 or 3"));
                // Re-enables start so the host can try again after the popup.
                startBtn.interactable = true;
                return;
            }
        }

        if(nameInput.text == string.Empty)
        {
            PopupManager.instance.ShowPopup(Texts.inst.get("Select username"));
            startBtn.interactable = true;
            return;
        }

        // An empty gameType, as sent by the buttons, leaves the current model game type unchanged.
        if(gameType != string.Empty)
        {
            _model.gameType = gameType;
        }

        string restoreGame = PlayerPrefs.GetString("savedBTGame1", string.Empty);
        GameState restore;
        Dictionary<int, BTDevice> allDevices;
        if(isResume)
        {
            restore = null;
            try
            {
                // A parse exception is only logged; restore stays null, and the check below
                // reports the corrupt save.
                restore = (GameState)WrapSerializer.DeserializeObject(restoreGame, typeof(GameState), false);
            }
            catch(Exception e)
            {
                Utils.trace("[ERROR][BT] Restore Parse exception " + e.Message);
            }

            if(restore == null)
            {
                PopupManager.instance.ShowPopup("Saved game is corrupt");
                return;
            }

            allDevices = _model.bluetoothManager.getAllDevices(false);
         
            // The resumed game needs the same device ids and total player count as the saved one.
            if(!checkPlayers(allDevices, restore.players))
            {
                PopupManager.instance.ShowPopup(Texts.inst.get("Error") + "\n" + Texts.inst.get("Players are not the same"));
                return;
            }
        }

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("isSinglePlayer", "false");
        args.Add("isBluetoothGame", "true");
        args.Add("isBluetoothRestore", isResume ? "true" : "false");
        args.Add("iHost", isHost ? "true" : "false");
        args.Add("startMoney", round((int)moneySlider.value, 100) + string.Empty);
        // Counts connected devices plus this device; robots go separately in btAddRobots.
        args.Add("numPlayers", (devices.Count + 1) + string.Empty);
        args.Add("isRobots", "false");
        args.Add("rentInJail", (rentToggle.value == 1) ? "true" : "false");
        args.Add("parkingPays", "true");
        args.Add("fastMode", (fastToggle.value == 1) ? "true" : "false");
        args.Add("speedDice", (speedDiceToggle.value == 1) ? "true" : "false");
        args.Add("preboughtLands", (preboughtToggle.value == 1) ? "true" : "false");
        args.Add("playerName", nameInput.text);
        args.Add("btAddRobots", addNumRobots + string.Empty);
        // The saved string is passed only when resuming and when it is longer than five
        // characters.
        if(isResume && restoreGame.Length > 5) 
        {
            args.Add("restoreGame", restoreGame);
        }

        Scenes.Load("MonopolyScene", args);
        // The name is saved for both roles, but the game settings only for the host, since clients
        // cannot change them.
        PlayerPrefs.SetString("btPlayerNameSaved", nameInput.text);

        if(isHost)
        {
            // Stores the rounded amount, so a slider at 2149 is saved as 2100.
            PlayerPrefs.SetInt("btMoney", (int)round((int)moneySlider.value, 100));
            PlayerPrefs.SetInt("btRentInJail", (rentToggle.value == 1) ? 1 : 0);
            PlayerPrefs.SetInt("btPreboughtLands", (preboughtToggle.value == 1) ? 1 : 0);
            PlayerPrefs.SetInt("btFastMode", (fastToggle.value == 1) ? 1 : 0);
            PlayerPrefs.SetInt("btSpeedDice", (speedDiceToggle.value == 1) ? 1 : 0);
        }
    }

    /// <summary>
    /// Returns false unless devices plus robots exactly equal the saved player count, that count is
    /// 2 to 4, and every device key matches some player id. For example, two devices and one robot
    /// fit a three-player save whose ids include both keys. Player ids without a device, such as
    /// robots, are not checked.
    /// </summary>
    private bool checkPlayers(Dictionary<int, BTDevice> devices, ServerPlayer[] players)
    {
        if(devices.Count + addNumRobots != players.Length || players.Length < 2 || players.Length > 4)
        {
            return false;
        }

        foreach (KeyValuePair<int, BTDevice> pair in devices) 
        {
            bool contains = false;
            foreach(ServerPlayer p in players)
            {
                if(pair.Key == p.id)
                {
                    contains = true;
                    break;
                }
            }
            if(!contains)
            {
                return false;
            }
        }

        return true;
    }

    private void onJoinClick()
    {
        // Does nothing for a host or before the manager exists.
        if(_model.bluetoothManager != null && !isHost)
        {
            if(nameInput.text == string.Empty)
            {
                PopupManager.instance.ShowPopup(Texts.inst.get("Select username"));
                joinBtn.interactable = true;
                return;
            }

            // Without a manager server there is nothing to join, so the scene falls back to the
            // start scene.
            if(_model.bluetoothManager.server == null)
            {
                Utils.trace("[ERROR][BT] Bluetooth is null");
                Scenes.Load("InitScene");
                return;
            }

            _model.bluetoothManager.joinGame(nameInput.text);
        }
    }
							
	protected override void OblalinUpdate()
    {
		base.OblalinUpdate ();

		if (Input.GetKeyDown(KeyCode.Escape)){
			onBackClick();
		}

		// Throttles to once per whole second: at Time.time 3.4 the next run is set for 4.0.
		if (Time.time >= nextUpdate) {
			nextUpdate = Mathf.FloorToInt(Time.time) + 1;
			UpdateEverySecond();
		}


        if (_model.bluetoothManager != null)
        {
            // Pumped every frame while the lobby is open.
            _model.bluetoothManager.update();
        }
	}
							
							
	private int nextUpdate=1;
	void UpdateEverySecond() {		
		updateNoADSButton();
	}


	private void updateNoADSButton()
	{
		if (removeADSButton != null && removeADSButton.gameObject != null) {			
			// Shown only on Android with in-app purchases enabled, purchases restored and ads not
			// yet disabled; the check is repeated every second because these flags can change
			// after load.
			removeADSButton.gameObject.SetActive(Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance ().restored && !Billing.getInstance ().adsDisabled);
		}						
	}
}
