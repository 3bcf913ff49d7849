/*
 * Runs the lobby screen for a signed-in player. It wires the buttons and cosmetic menus, opens the
 * game socket if none exists, and runs a room search that gives up after a timeout. Start calls
 * setupUI before realInit, because realInit, showState and enableButtons use the buttons and
 * canvases that setupUI looks up. Other code talks to the scene by setting the static pending
 * fields; OblalinUpdate applies them to the UI each frame and then clears them. The search is
 * tracked in the static seekingRoom and elapsedSecs, which UpdateEverySecond advances once per
 * whole second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using FireSocket.Packets;

using Elnovex;
using Oblalin.Client;
using com.google.play.billing;

using System;
using System.Linq;


/// <summary>
/// Lobby scene for a logged-in player. Static pending* fields are set from outside, possibly off
/// the main thread by socket handlers, and are only applied to the UI inside OblalinUpdate.
/// </summary>
public class LoggedLobbyScene : OblalinMonoBehaviour
{
	/// <summary>
	/// An empty value means nothing is pending. It is applied only while the current scene is
	/// LoggedLobbyScene, so it waits until then. The values "init", "reconnect", "logged" and
	/// "start" each select a panel in showState; any other value hides all four panels.
	/// </summary>
	public static string pendingState = string.Empty;
	/// <summary>
	/// Shown once as a popup on the next frame, then reset to empty.
	/// </summary>
	public static string pendingAdminMessage = string.Empty;
	/// <summary>
	/// These are static, so cancelSeekTimer can stop the search without a scene instance.
	/// elapsedSecs counts once-per-second ticks only while seekingRoom is true.
	/// </summary>
	public static int elapsedSecs;
	public static bool seekingRoom;

	/// <summary>
	/// Setting this makes the next frame copy model.numCoins into the coins button label.
	/// </summary>
	public static bool pendingCoinsUpdate;

	/// <summary>
	/// When set, the next frame cancels the search and logs out. The instance flag below then
	/// delays the move to OnlineScene until the next whole-second tick.
	/// </summary>
	public static bool pendingOverride;
	bool pendingInSecondOverride = false;

	Button backButton;
	Button exitButton;

	Button startButton;
	Button showRoomsButton;
	Button createRoomButton;
	Button facebookGameButton;
	Button steamGameButton;
	Button removeADSButton;
	Button cancelButton;
	Button coinsButton;

	GameObject buttonsCanvas;
	GameObject reconnectCanvas;
	GameObject connectCanvas;
	GameObject startGameCanvas;
	GameObject coinsPanelCanvas;
	GameObject uiCanvas;

	ModelLocator model = ModelLocator.getInstance();
	
	Text nicknameText;
	Image avatarImage;

	Slider progressSlider;

	/// <summary>
	/// Seconds before a search gives up. It is also the divisor for the progress percentage.
	/// </summary>
	private int SEEK_ROOM_TIMEOUT_S = 30;

	GameObject pawnsMenu;
	GameObject dicesMenu;
	GameObject boardsMenu;
	GameObject top100Panel;
	
	/// <summary>
	/// A Time.time threshold in whole seconds. Starting at 1 makes the first tick fire once a
	/// second has passed.
	/// </summary>
	private int nextUpdate = 1;
	
	/// <summary>
	/// Resets only the counters. A search panel already on screen stays up until something else
	/// changes the state.
	/// </summary>
	public static void cancelSeekTimer()
	{
		elapsedSecs = 0;
		seekingRoom = false;
	}

	protected override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	void Start ()
	{
		setupUI();
		
		realInit();

		// GameObject.Find returns only active objects. These two lookups work because setupUI has
		// already run on the same, still active, objects.
		GameObject.Find("ExitButton").SetActive(Application.platform == RuntimePlatform.Android || Utils.isDesktop());
		GameObject.Find("CoinsButton").SetActive(Config.ENABLE_IAP && (Config.ANDROID_STORE == "google" || Config.ANDROID_STORE == "amazon"));

		updateNoADSButton();

		// If the rewarded-ad fetch fails, the error is only logged, so Start still finishes.
		try {
			AdinCube.Rewarded.Fetch();
		} catch(Exception e) {
			Utils.trace("[ERROR] Rewarded ADS problem: " + e.Message);
		}
	}

	void setupUI()
	{
		uiCanvas = GameObject.Find("UI Canvas");

		startButton = GameObject.Find("StartButton").GetComponent<Button>();
		startButton.onClick.AddListener(() => {
			this.onStartClick();
		});
		// Each label uses its text from the scene as the lookup key and is replaced by the
		// localized string.
		startButton.GetComponentInChildren<Text>().text = Texts.inst.get(startButton.GetComponentInChildren<Text>().text);

		showRoomsButton = GameObject.Find("ShowRoomsButton").GetComponent<Button>();
		showRoomsButton.onClick.AddListener(() => {
			this.onShowRoomsClick();
		});
		showRoomsButton.GetComponentInChildren<Text>().text = Texts.inst.get(showRoomsButton.GetComponentInChildren<Text>().text);

		createRoomButton = GameObject.Find("CreateRoomButton").GetComponent<Button>();
		createRoomButton.onClick.AddListener(() => {
			this.onCreateRoomClick();
		});
		createRoomButton.GetComponentInChildren<Text>().text = Texts.inst.get(createRoomButton.GetComponentInChildren<Text>().text);

		// FindInactiveGameObject is used where the target or its parent may be inactive, since
		// GameObject.Find would not return it.
		facebookGameButton = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas"), "FacebookGameButton").GetComponent<Button>();
		facebookGameButton.onClick.AddListener(() => {
			this.onFBGameClick();
		});
		facebookGameButton.GetComponentInChildren<Text>().text = Texts.inst.get("FACEBOOK GAME");
		// This line and the matching Steam line show exactly one of the two buttons, depending on
		// whether Config.OS is "steam".
		facebookGameButton.gameObject.SetActive(Config.OS != "steam");
		
		steamGameButton = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas"), "SteamGameButton").GetComponent<Button>();
		steamGameButton.onClick.AddListener(() => {
			this.onSteamGameClick();
		});
		steamGameButton.GetComponentInChildren<Text>().text = "STEAM " + Texts.inst.get("game").ToUpper();
		steamGameButton.gameObject.SetActive(Config.OS == "steam");

		removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
		removeADSButton.onClick.AddListener(() => {
			this.onRemoveADSClick();
		});
		removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);
		
		GameObject popupManager = Utils.FindInactiveGameObject(this.uiCanvas, "PopupManager");
		popupManager.SetActive (true);

		backButton = GameObject.Find("BackButton").GetComponent<Button>();
		backButton.onClick.AddListener(() => {
			onBackClick();
		});
		
		exitButton = GameObject.Find("ExitButton").GetComponent<Button>();
		exitButton.onClick.AddListener(() => {
			onExitClick();
		});

		Text versionText = GameObject.Find("VersionText").GetComponent<Text>();
		versionText.text = (Texts.inst.get("Version") + " " + Application.version);

		coinsButton = GameObject.Find("CoinsButton").GetComponent<Button>();
		coinsButton.onClick.AddListener(() => {
			this.onCoinsClick();
		});
		
		Text title = GameObject.Find("TitleText").GetComponent<Text>();
		title.text = Texts.inst.get(title.text).ToUpper();

		nicknameText = GameObject.Find("NicknameText").GetComponent<Text>();
		avatarImage = GameObject.Find ("AvatarImage").GetComponent<Image>();
		buttonsCanvas = Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas");
		
		reconnectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ReconnectCanvas");
		connectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ConnectCanvas");
		startGameCanvas = Utils.FindInactiveGameObject(uiCanvas, "StartGameCanvas");
		Utils.FindInactiveGameObject(startGameCanvas, "SeekingText").GetComponent<Text>().text = Texts.inst.get("Seeking opponent..").ToUpper();

		cancelButton = Utils.FindInactiveGameObject(startGameCanvas, "CancelButton").GetComponent<Button>();
		cancelButton.onClick.AddListener(() => {
			onCancelClick();
		});
		cancelButton.GetComponentInChildren<Text>().text = Texts.inst.get(cancelButton.GetComponentInChildren<Text>().text);

		reconnectCanvas.GetComponentInChildren<Text>().text = Texts.inst.get(reconnectCanvas.GetComponentInChildren<Text>().text);
		connectCanvas.GetComponentInChildren<Text>().text = Texts.inst.get(connectCanvas.GetComponentInChildren<Text>().text);
		
		Text text = Utils.FindInactiveGameObject(startGameCanvas, "SeekingText").GetComponent<Text>();
		text.text = Texts.inst.get(text.text);

		progressSlider = Utils.FindInactiveGameObject(startGameCanvas, "ProgressSlider").GetComponent<Slider>();

		// The parent panel is activated so its YellowPanel can be found and hidden. The shop then
		// opens by showing YellowPanel and the parent, which its CloseImage hides.
		Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel").SetActive (true);
		coinsPanelCanvas = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel"), "YellowPanel");
		coinsPanelCanvas.SetActive (false);
		Image pawnSelector = GameObject.Find ("PawnButtonImage").GetComponent<Image>();
		Utils.addEventListener (pawnSelector, this.onPawnClick, EventTriggerType.PointerClick);
	
	
		GameObject pawnsMenuContainer = Utils.FindInactiveGameObject (uiCanvas, "PawnsImagePanel");
		// The menu is built from a prefab at runtime. Passing false to SetParent keeps the
		// prefab's local layout inside the container. The coinsMenuCallback lets the menu open the
		// coin shop through the same guest check as the coins button.
		pawnsMenu = (GameObject) Instantiate(Resources.Load ("Prefabs/PawnsMenu"));
		pawnsMenu.GetComponent<PawnsMenuMono> ().coinsMenuCallback = this.onCoinsClick;
		pawnsMenu.GetComponent<PawnsMenuMono> ().isAnonymousUser = false;
		pawnsMenu.transform.SetParent (pawnsMenuContainer.transform, false);
		pawnsMenu.SetActive (false);

		Image dicesSelector = GameObject.Find ("DiceButtonImage").GetComponent<Image>();
		Utils.addEventListener (dicesSelector, this.onDiceColorClick, EventTriggerType.PointerClick);

		this.dicesMenu = Utils.FindInactiveGameObject (this.uiCanvas, "DicesImagePanel");
		this.dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono> ().coinsMenuCallback = this.onCoinsClick;
		this.dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono> ().isAnonymousUser = false;
		this.dicesMenu.SetActive (false);

		Image boardsSelector = GameObject.Find ("BoardButtonImage").GetComponent<Image>();
		Utils.addEventListener (boardsSelector, this.onBoardClick, EventTriggerType.PointerClick);

		GameObject boardsContainer = Utils.FindInactiveGameObject (this.uiCanvas, "BoardsImagePanel");

		// The container is activated, and any children already in it are destroyed, before the
		// boards prefab is added. Destroy takes effect at the end of the frame.
		boardsContainer.SetActive (true);
		
		foreach (Transform child in boardsContainer.transform) {
			GameObject.Destroy(child.gameObject);
		}
		
		boardsMenu = (GameObject) Instantiate(Resources.Load("Prefabs/BoardMenu"));
		boardsMenu.GetComponent<BoardsMenuMono> ().coinsMenuCallback = this.onCoinsClick;
		boardsMenu.GetComponent<BoardsMenuMono> ().isAnonymousUser = false;
		boardsMenu.transform.SetParent( boardsContainer.transform, false);
		boardsMenu.SetActive(false);

		Image ranksButton = Utils.FindInactiveGameObject (this.uiCanvas, "RanksImage").GetComponent<Image>();
		// The ranks image reacts on PointerDown, while the other selectors react on PointerClick.
		Utils.addEventListener (ranksButton, onRanksClick, EventTriggerType.PointerDown );
		top100Panel = Utils.FindInactiveGameObject (this.uiCanvas, "RanksPanel").gameObject;
		top100Panel.SetActive (false);
	}

	private void realInit()
	{
		// The id is stored only once: when none is saved yet, the id is positive and the nickname
		// contains "Guest" nowhere.
		if(PlayerPrefs.GetInt("online_player_id", 0) == 0 && model.selfPlayerInfo.id > 0 && model.selfPlayerInfo.nickname.IndexOf("Guest") == -1)
		{
			PlayerPrefs.SetInt("online_player_id", model.selfPlayerInfo.id);
		}
		
		Oblalin.Server.AchievementsManager.getInstance().tryGiveCoins();
		
		nicknameText.text = model.selfPlayerInfo.nickname;
		setNumCoins(model.numCoins);
		
		if(model.selfPlayerInfo.avatar != null && model.selfPlayerInfo.avatar.Length > 0)
		{
			// A random r query value is added to the avatar URL. The separator is '&' if a '?' is
			// already there. A relative path such as "avatars/7.png" gets Config.WEB_URL in front
			// and "?r=N" after it. A value that contains "http" anywhere is used as it stands.
			char sep = (model.selfPlayerInfo.avatar.IndexOf('?') > -1) ? '&' : '?';
			string server = (model.selfPlayerInfo.avatar.IndexOf("http") > -1) ? string.Empty : Config.WEB_URL;
			loadImageSprite(server + model.selfPlayerInfo.avatar + sep + "r=" + new System.Random().Next(1, 9999999));
		}

		enableButtons();
		
		model = ModelLocator.getInstance(); // in case recreated
		
		// The socket and its handlers are set up only when the model has no connection. Later
		// visits to this scene reuse the existing connection and its registered handlers.
		if(model.connection == null)
		{
			model.connection = new FireSocket.UnitySocketClient(Config.BGO_HOST, Config.GAME_PORT);
			model.connection.RegisterPacketHandler(Commands.CONNECTION_OVERRIDEN, model.onConnectionOverriden);
			model.connection.RegisterPacketHandler(Commands.GAME_STARTING, model.onGameStarting);
			model.connection.RegisterPacketHandler(Commands.SEAT_OUT_RESPONSE, model.onSeatOut);
			model.connection.RegisterPacketHandler(Commands.ACCEPT_FB_GAME_RESPONSE, model.onAcceptNewFBGame);
			model.connection.RegisterPacketHandler(Commands.FB_GAME_ABORTED_RESPONSE, model.onFBGameAborted);
			model.connection.RegisterPacketHandler(Commands.ADMIN_MESSAGE, model.onAdminMessage);
			model.connection.RegisterPacketHandler(Commands.ROOM_LOG_MESSAGE, model.onRoomLog);
			
			model.connection.onConnectCallback = model.onConnect;
			model.connection.onFailedCallback = model.onFailed;
			model.connection.onDisconnectCallback = model.onDisconnected;
			
			model.connection.Connect();
		}

		if(model.pushNotifications != null && model.selfPlayerInfo != null)
		{
			model.pushNotifications.register(model.selfPlayerInfo.id, model.selfPlayerInfo.role == ModelLocator.ROLE_GUEST);
		}

		// An unconnected socket shows the connecting panel, and a connected one shows the lobby
		// buttons.
		showState((model.connection.isConnected == false) ? "init" : "logged");

		// The interstitial ad plays only if all of these hold: ads are always on, they have not
		// been removed, the scene parameter showAds is "true", and the OS is android or apple.
		if(Config.ALWAYS_SHOW_ADS && !Billing.getInstance().adsDisabled && Scenes.getParam("showAds") == "true")
		{
			if(Config.OS == "android" || Config.OS == "apple")
			{
				AdinCube.Interstitial.Show();
			}
		}
	}

	private void updateNoADSButton()
	{
		if(this.removeADSButton != null && this.removeADSButton.gameObject != null)
		{
			var numGameOpens = PlayerPrefs.GetInt("numGameOpens", 0);
			// The button is shown only when IAP is enabled, the OS is android, billing has
			// restored, ads are still on and the game has been opened more than once.
			// UpdateEverySecond calls this again every second, so the button can appear once those
			// conditions become true.
			this.removeADSButton.gameObject.SetActive (Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance().restored && !Billing.getInstance().adsDisabled && numGameOpens > 1);
		}
	}

	void onRanksClick ( Image target )
	{
		top100Panel.SetActive (true);
		top100Panel.GetComponentInChildren<Top100Mono> ().show ();
	}

	public void onProfileClick ()
	{
		// A guest here is a nickname that begins with "Guest". realInit instead checks for "Guest"
		// anywhere in the name. Apple builds skip this check, and the same check guards the pawn,
		// dice, board and coins handlers.
		if (this.model.selfPlayerInfo.nickname.IndexOf ("Guest") == 0 && Config.OS != "apple") {
			PopupManager.instance.ShowPopup( Texts.inst.get ("Guests cant access profile menu. Please register"));
			return;
		}
		Scenes.Load ("ProfileScene");
	
	}

	void loadImageSprite(string url)
	{
		WWWClient client = new WWWClient(this, url);
		client.OnDone = delegate(WWW www) 
		{
			// The sprite covers the whole downloaded texture and has a centered pivot.
			avatarImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
		};

		client.Request();
		client.Timeout = 8;
	}
	
	private void onStartClick()
	{
		startSeeking();
	}
	
	private void onShowRoomsClick()
	{
		Scenes.Load("DesktopRoomsScene");

	}
	
	private void onCreateRoomClick()
	{
		Scenes.Load("CreateRoomScene");
	}

	private void onFBGameClick()
	{
		// The popup appears only when the value is false. The is check lets a null value, where
		// the type allows one, go on to load the scene.
		if(model.loggedWithFacebook is bool && model.loggedWithFacebook == false)
		{
			PopupManager.instance.ShowPopup(Texts.inst.get("Please go back and login with Facebook to use this feature"));
			return;
		}
		
		Scenes.Load("FacebookGameScene");
	}
	
	private void onSteamGameClick()
	{
		Scenes.Load("SteamGameScene");
	}
	
	private void onRemoveADSClick()
	{
		Billing.getInstance().removeADS();
	}

	private void onPawnClick( Image target )
	{
		if (this.model.selfPlayerInfo.nickname.IndexOf ("Guest") == 0 && Config.OS != "apple") {
			PopupManager.instance.ShowPopup( Texts.inst.get ("Guests cant access profile menu. Please register"));
			return;
		}

		pawnsMenu.SetActive(true);
	}

	private void onDiceColorClick( Image target )
	{
		if (this.model.selfPlayerInfo.nickname.IndexOf ("Guest") == 0 && Config.OS != "apple") {
			PopupManager.instance.ShowPopup( Texts.inst.get ("Guests cant access profile menu. Please register"));
			return;
		}

		dicesMenu.SetActive(true);
	}
	

	private void onBoardClick( Image target )
	{
		if (this.model.selfPlayerInfo.nickname.IndexOf ("Guest") == 0 && Config.OS != "apple") {
			PopupManager.instance.ShowPopup( Texts.inst.get ("Guests cant access profile menu. Please register"));
			return;
		}

		boardsMenu.SetActive(true);
		boardsMenu.GetComponent<BoardsMenuMono> ().show ();
	}
	
	
	private void onCoinsClick()
	{
		if (this.model.selfPlayerInfo.nickname.IndexOf ("Guest") == 0 && Config.OS != "apple") {
			PopupManager.instance.ShowPopup( Texts.inst.get ("Guests cant access profile menu. Please register"));
			return;
		}

		coinsPanelCanvas.SetActive(true);
		coinsPanelCanvas.transform.parent.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Without a connection nothing changes. With one, the "find room" request is sent, and then
	/// the search panel, counter and progress bar are reset to start the timeout.
	/// </summary>
	private void startSeeking()
	{
		if(model.connection != null)
			model.connection.Send("find room", 0);
		else
			return;
		
		showState("start");
		elapsedSecs = 0;
		seekingRoom = true;
		progressSlider.value = 0;
	}
	
	private void onCancelClick()
	{
		// "dont find room" is sent whenever a connection exists, even if no search is running.
		if(model.connection != null)
			model.connection.Send("dont find room", 0);
		
		seekingRoom = false;
		elapsedSecs = 0;
		showState("logged");
	}
	
	public void OnSceneExit()
	{
		// This changes no UI. It tells the server to stop searching and resets the static timer so
		// a later lobby does not resume a stale search.
		UnityEngine.Debug.Log("ON SCENE EXIT !!!");
		if(ModelLocator.getInstance().connection != null)
			ModelLocator.getInstance().connection.Send("dont find room", 0);
		
		cancelSeekTimer();
	}
	
	private void showState(string state)
	{
		// All four panels are hidden first, so at most one is visible afterwards.
		buttonsCanvas.SetActive(false);
		reconnectCanvas.SetActive(false);
		connectCanvas.SetActive(false);
		startGameCanvas.SetActive(false);
		
		if(state == "init")
		{
			connectCanvas.SetActive(true);
		}
		else if(state == "reconnect")
		{
			reconnectCanvas.SetActive(true);
		}
		else if(state == "logged")
		{
			buttonsCanvas.SetActive(true);
		}
		else if(state == "start")
		{
			startGameCanvas.SetActive(true);
		}
	}
	
	private void enableButtons()
	{
		// On Steam, the Steam button is the one enabled in place of the Facebook button.
		Button facebookGameButtonToUse = (Config.OS == "steam") ? steamGameButton : facebookGameButton; 
		facebookGameButtonToUse.interactable = true;
		createRoomButton.interactable = true;
		showRoomsButton.interactable = true;
		startButton.interactable = true;
	}
	
	private void disableButtons()
	{
		Button facebookGameButtonToUse = (Config.OS == "steam") ? steamGameButton : facebookGameButton; 
		facebookGameButtonToUse.interactable = false;
		createRoomButton.interactable = false;
		showRoomsButton.interactable = false;
		startButton.interactable = false;
	}
	
	private void setNumCoins(int coins)
	{
		coinsButton.GetComponentInChildren<Text>().text = coins.ToString();
	}
	
	private void onBackClick()
	{
		// The search is cancelled before logout, while the connection can still send. Steam builds
		// then return to InitScene, and other builds go to OnlineScene with dontLogin set.
		onCancelClick();
		model.logout();

		if(Config.OS == "steam")
			Scenes.Load("InitScene");
		else
			Scenes.Load("OnlineScene", "dontLogin", "true");
	}
	
	private void onExitClick()
	{
		Debug.Log ("onExitClick");
		model.endFlurrySession();

		Application.Quit();
	}
	
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();
		
		// update run every second starts in 0
		if (Time.time >= nextUpdate) {
			// The next threshold is the next whole second after now. At 3.4 it becomes 4. If a
			// frame stalls until 6.7, only one tick fires and the next threshold is 7, so
			// elapsedSecs counts ticks, not real seconds.
			nextUpdate = Mathf.FloorToInt((Time.time + 1));
			UpdateEverySecond();
		}

		// If another scene is current, the value is kept for a later frame.
		if(pendingState != string.Empty && Scenes.currentSceneName == "LoggedLobbyScene")
		{
			showState(pendingState);
			pendingState = string.Empty;
		}
		
		if(pendingOverride == true)
		{
			pendingOverride = false;
			PopupManager.instance.ShowPopup(Texts.inst.get("You were logged in from another computer. Disconnecting"));
			// Logout happens now. The scene change waits for pendingInSecondOverride, so it comes
			// up to about a second after the popup.
			onCancelClick();
			model.logout();

			pendingInSecondOverride = true;
		}
		
		if(pendingAdminMessage != string.Empty)
		{
			PopupManager.instance.ShowPopup(pendingAdminMessage);
			pendingAdminMessage = string.Empty;
		}
		
		if(pendingCoinsUpdate)
		{
			pendingCoinsUpdate= false;
			setNumCoins(model.numCoins);
		}

		// On Android the system back key reports as Escape, so it acts like the back button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			onBackClick();
		}
	}

	void UpdateEverySecond(){
		if(seekingRoom)
		{
			elapsedSecs ++;
			
			// When the timeout is reached, the search ends and the buttons return without setting
			// the bar to 100.
			if(elapsedSecs >= SEEK_ROOM_TIMEOUT_S)
			{
				elapsedSecs = 0;
				seekingRoom = false;
				showState("logged");
			}
			else
			{
				// Integer percent of the timeout: 12 ticks out of 30 gives 1200 / 30 = 40.
				int val = (elapsedSecs * 100 / SEEK_ROOM_TIMEOUT_S);
				progressSlider.value = val;
			}
		}
		
		if(pendingInSecondOverride == true)
		{
			pendingInSecondOverride = false;
			// This runs on the tick after an override was handled and clears the flag first, so
			// OnlineScene is loaded only once.
			Scenes.Load("OnlineScene", "dontLogin", "true");
		}

		updateNoADSButton();
	}

}
