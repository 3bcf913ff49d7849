/*
 * Drives the form for creating a multiplayer room. Start builds and translates the UI, then
 * restores the last-used settings from PlayerPrefs. It also subscribes to the new-table reply on
 * the shared connection, and OnSceneExit removes that subscription. The player count and money
 * picked in the form live in two fields, which select and MoneySliderChange write and
 * onCreateClick reads when it sends the request and saves the choices. A successful reply loads
 * the waiting scene with the new room id. The pawn, board, dice and coins panels are opened from
 * here, and guests are blocked from some of them depending on the platform.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FireSocket;
using FireSocket.Packets.Incoming;
using System;
using FireSocket.Packets;
using System.Collections.Generic;
using Elnovex;
using Oblalin.Client;

public class CreateRoomScene : OblalinMonoBehaviour {
    /// <summary>
    /// Shared model holding the connection, the player's own info and the game type used for the
    /// request.
    /// </summary>
    ModelLocator _model = ModelLocator.getInstance();

    Button plrs2Btn;
    Button plrs3Btn;
    Button plrs4Btn;
    Button plrs5Btn;
    Button plrs6Btn;

    Button backBtn;
    Button createBtn;
    Button pawnBtn;
    Button boardBtn;
    Button diceBtn;
    Slider moneySlider;
    GameObject passInput;
    Slider passToggle;
    Slider fastGameToggle;
    Slider rentToggle;
    Slider preboughtToggle;
    Slider speedDiceToggle;

    /// <summary>
    /// Written by select and read by onCreateClick, so the request carries the last highlighted
    /// player count.
    /// </summary>
    int selectedNumPlayers;
    /// <summary>
    /// Changed only by MoneySliderChange and always a multiple of 100 when set there; it keeps its
    /// default of 0 until that method runs.
    /// </summary>
    int selectedMoney;

    GameObject uiCanvas;

    GameObject pawnsMenu;
    GameObject boardsMenu;
    GameObject dicesMenu;
    GameObject coinsPanelCanvas;

    /// <summary>
    /// setupUI must run first, because select and the slider assignments below use the control
    /// fields it fills.
    /// </summary>
    void Start() {

        setupUI();

        // The saved count must be 2 to 6, since select looks up a button named after it. The
        // defaults are 3 players, 2000 money and every toggle off.
        select(PlayerPrefs.GetInt("mpNumPlayers", 3));
        moneySlider.value = PlayerPrefs.GetInt("mpMoney", 2000);
        rentToggle.value = PlayerPrefs.GetInt("mpRentInJail", 0);
        preboughtToggle.value = PlayerPrefs.GetInt("mpPreboughtLands", 0);
        speedDiceToggle.value = PlayerPrefs.GetInt("mpSpeedDice", 0);

        // The reply handler is only registered when a connection exists; onCreateClick also
        // returns early without one, so no request can be sent without a handler.
        if (_model.connection != null) {
            _model.connection.RegisterPacketHandler(Commands.NEW_TABLE_RESPONSE, onNewTable);
        }
    }

    void setupUI() {
        uiCanvas = GameObject.Find("UI Canvas");
        // The popup manager is switched on so the guest-restriction popups below have somewhere to
        // show.
        Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);

        // Setup controls
        backBtn = GameObject.Find("BackButton").GetComponent<Button>();
        createBtn = GameObject.Find("CreateButton").GetComponent<Button>();
        pawnBtn = GameObject.Find("PawnButton").GetComponent<Button>();
        boardBtn = GameObject.Find("BoardButton").GetComponent<Button>();
        diceBtn = GameObject.Find("DiceButton").GetComponent<Button>();

        plrs2Btn = GameObject.Find("2Players").GetComponent<Button>();
        plrs3Btn = GameObject.Find("3Players").GetComponent<Button>();
        plrs4Btn = GameObject.Find("4Players").GetComponent<Button>();
        plrs5Btn = GameObject.Find("5Players").GetComponent<Button>();
        plrs6Btn = GameObject.Find("6Players").GetComponent<Button>();

        moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
        // Each toggle is a Slider whose first child Text is the Yes label and second the No label;
        // value 1 means yes and 0 means no.
        moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
        passToggle = GameObject.Find("PasswordImprovedToggle").GetComponent<Slider>();
        passToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        passToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
        fastGameToggle = GameObject.Find("FastGameImprovedToggle").GetComponent<Slider>();
        fastGameToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        fastGameToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
        rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
        rentToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        rentToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
        preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
        preboughtToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        preboughtToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();
        speedDiceToggle = GameObject.Find("SpeedDiceImprovedToggle").GetComponent<Slider>();
        speedDiceToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        speedDiceToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        passInput = GameObject.Find("PasswordInputField");
        // Hidden until the password toggle is set to yes; onCreateClick sends an empty password
        // while it is hidden.
        passInput.SetActive(false);

        // Setup events
        Utils.addEventListener(plrs2Btn, (b) => select(2), EventTriggerType.PointerDown);
        Utils.addEventListener(plrs3Btn, (b) => select(3), EventTriggerType.PointerDown);
        Utils.addEventListener(plrs4Btn, (b) => select(4), EventTriggerType.PointerDown);
        Utils.addEventListener(plrs5Btn, (b) => select(5), EventTriggerType.PointerDown);
        Utils.addEventListener(plrs6Btn, (b) => select(6), EventTriggerType.PointerDown);

        backBtn.onClick.AddListener(() => onBackClick());
        createBtn.onClick.AddListener(() => onCreateClick());

        Text playersText = GameObject.Find("PlayersText").GetComponent<Text>();
        Text settingsText = GameObject.Find("SettingsText").GetComponent<Text>();
        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Text passwordText = GameObject.Find("PasswordText").GetComponent<Text>();
        Text fastGameText = GameObject.Find("FastGameText").GetComponent<Text>();
        Text jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();
        Text preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>();
        Text speedGameText = GameObject.Find("SpeedGameText").GetComponent<Text>();

        playersText.text = Texts.inst.get("Players").ToUpper();
        // These labels use their current text in the scene as the translation key instead of a
        // fixed string.
        settingsText.text = Texts.inst.get(settingsText.text);
        titleText.text = Texts.inst.get(titleText.text);
        passwordText.text = Texts.inst.get("Password").ToUpper();
        fastGameText.text = Texts.inst.get("Fast").ToUpper();
        jailRentText.text = Texts.inst.get("Collect rent in jail").ToUpper();
        preboughtText.text = Texts.inst.get("Prebought lands").ToUpper();
        speedGameText.text = Texts.inst.get("Speed dice").ToUpper();

        pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get(pawnBtn.GetComponentInChildren<Text>().text);
        boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get(boardBtn.GetComponentInChildren<Text>().text);
        boardBtn.onClick.AddListener(() => onBoardClick());
        diceBtn.GetComponentInChildren<Text>().text = Texts.inst.get(diceBtn.GetComponentInChildren<Text>().text);
        diceBtn.onClick.AddListener(() => onDiceClick());
        createBtn.GetComponentInChildren<Text>().text = Texts.inst.get(createBtn.GetComponentInChildren<Text>().text);

        coinsPanelCanvas = Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel");
        coinsPanelCanvas.SetActive(false);

        pawnBtn.onClick.AddListener(() => onPawnClick());
        GameObject pawnsPanelCanvas = Utils.FindInactiveGameObject(uiCanvas, "PawnsImagePanel");
        pawnsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/PawnsMenu"));
        // The pawn, board and dice menus all open the coins panel through onCoinsClick, so the
        // guest check there also applies to them.
        pawnsMenu.GetComponent<PawnsMenuMono>().coinsMenuCallback = onCoinsClick;
        pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = false;
        pawnsMenu.transform.SetParent(pawnsPanelCanvas.transform, false);
        pawnsMenu.SetActive(false);

        GameObject boardsPanelCanvas = Utils.FindInactiveGameObject(uiCanvas, "BoardsImagePanel");
        boardsPanelCanvas.SetActive(true);
        // Existing children of the boards panel are destroyed so only the newly created board menu
        // remains under it.
        foreach (Transform t in boardsPanelCanvas.transform)
            GameObject.Destroy(t.gameObject);
        boardsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BoardMenu"));
        boardsMenu.GetComponent<BoardsMenuMono>().coinsMenuCallback = onCoinsClick;
        boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = false;
        boardsMenu.transform.SetParent(boardsPanelCanvas.transform, false);
        boardsMenu.SetActive(false);

        dicesMenu = Utils.FindInactiveGameObject(uiCanvas, "DicesImagePanel");
        dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono>().coinsMenuCallback = onCoinsClick;
        dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono>().isAnonymousUser = false;
        dicesMenu.SetActive(false);
    }

    void onPawnClick() {

        // A nickname starting with Guest counts as a guest; guests are refused here unless the
        // platform is apple.
        if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple") {
            PopupManager.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
            return;
        }

        pawnsMenu.SetActive(true);
    }

    void onBoardClick() {

        if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple") {
            PopupManager.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
            return;
        }

        boardsMenu.SetActive(true);
        boardsMenu.GetComponent<BoardsMenuMono>().show();
    }

    /// <summary>
    /// Unlike the pawn and board menus, the dice menu has no guest check.
    /// </summary>
    void onDiceClick() {

        dicesMenu.SetActive(true);
    }

    void onCoinsClick() {

        // The coins check is narrower: guests are refused only when the platform is android.
        if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS == "android") {
            PopupManager.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
            return;
        }

        coinsPanelCanvas.SetActive(true);
    }

    /// <summary>
    /// Removes the new-table handler so replies stop reaching this scene once it is left.
    /// </summary>
    public void OnSceneExit() {
        Debug.Log("ON CreateRoom SCENE EXIT !!!");
        if (_model.connection != null) {
            _model.connection.DeregisterPacketHandler(Commands.NEW_TABLE_RESPONSE);
        }
    }

    void onNewTable(Packet packet) {
        NewTableResponseCmd cmd = (NewTableResponseCmd) packet.message;
        // Any error gives the create button back for another try; an invalid-parameters reply is
        // also logged.
        createBtn.interactable = cmd.errorCode != BaseErrorCodes.ERRCODE_NO_ERROR;
        if(cmd.errorCode == BaseErrorCodes.ERRCODE_INVALID_COMMAND_PARAMETERS) {
            Utils.trace("Room created with invalid parameters");
            return;
        } else if (cmd.errorCode == BaseErrorCodes.ERRCODE_NO_ERROR) {
            // A success reply whose isStarting flag is set loads no scene, and the create button
            // stays disabled.
            if(!cmd.isStarting)
                Scenes.Load("WaitingOpenScene", "roomID", cmd.roomID + string.Empty, "justCreated", "true");
            return;
        }
    }

    void select(int value) {

        selectedNumPlayers = value;

        // Every count button is dimmed to 0.3 alpha, then only the chosen one is brought back to
        // full opacity.
        alpha(plrs2Btn, 0.3f);
        alpha(plrs3Btn, 0.3f);
        alpha(plrs4Btn, 0.3f);
        alpha(plrs5Btn, 0.3f);
        alpha(plrs6Btn, 0.3f);

        Button btn = GameObject.Find(value + "Players").GetComponent<Button>();
        alpha(btn, 1.0f);

        // If 5 or 6 players are selected the fast game must be disabled
        if(value >= 5) {
            // The value is cleared before the toggle is locked, so onCreateClick sends fast game
            // as off for 5 or 6 players.
            fastGameToggle.value = 0;
            fastGameToggle.enabled = fastGameToggle.interactable = false;
        } else {
            fastGameToggle.enabled = fastGameToggle.interactable = true;
        }
    }

    void alpha(Button btn, float alpha) {
        Color c = btn.GetComponent<Image>().color;
        btn.GetComponent<Image>().color = new Color(c.r, c.g, c.b, alpha);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places. Example with places 100: 2049 gives 20.49,
    /// which rounds to 20 and returns 2000. Mathf.Round sends halves to the even number, so 2050
    /// gives 2000 and 2150 gives 2200.
    /// </summary>
    float round(int num,int places) {
        float res = num / (float)places;
        float rounded = Mathf.Round(res);
        return rounded * places;
    }

    /// <summary>
    /// Public and called with the slider's new value. It rounds the value to the nearest 100 and
    /// shows it in the slider's second Text as "$ 2000".
    /// </summary>
    public void MoneySliderChange(float newValue) {
        Text pText = moneySlider.GetComponentsInChildren<Text>()[1];
        selectedMoney = (int) round((int)newValue, 100);
        pText.text = "$ " + selectedMoney;
    }

    public void PasswordChange() {

        // Values between 0 and 1 are ignored, so the password field only changes when the toggle
        // is exactly yes or no.
        if(passToggle.value != 0 && passToggle.value != 1)
            return;

        passInput.SetActive(passToggle.value == 1);
    }

    void onBackClick() {
        Scenes.Load("LoggedLobbyScene");
    }

    void onCreateClick() {

        if (_model.connection == null)
            return;

        // The button stays disabled until onNewTable re-enables it on an error reply, which blocks
        // duplicate requests.
        createBtn.interactable = false;
        string password = !passInput.activeSelf ? string.Empty : passInput.GetComponent<InputField>().text;

        // The fifth custom flag is always sent as true; the other flags are true only when their
        // toggle is exactly 1.
        _model.connection.Send("new table", new NewTable(_model.gameType, selectedNumPlayers, password,
                                                            new NewTableCustomData(selectedMoney, rentToggle.value == 1,
                                                                                   fastGameToggle.value == 1,
                                                                                   preboughtToggle.value == 1,
                                                                                   true,
                                                                                   speedDiceToggle.value == 1)), 0);

        PlayerPrefs.SetInt("mpNumPlayers", selectedNumPlayers);
        // Money is saved from the slider with the same rounding used for selectedMoney, so the
        // value restored in Start matches what was sent.
        PlayerPrefs.SetInt("mpMoney", (int) round((int) moneySlider.value, 100));
        PlayerPrefs.SetInt("mpRentInJail", rentToggle.value == 1 ? 1 : 0);
        PlayerPrefs.SetInt("mpPreboughtLands", preboughtToggle.value == 1 ? 1 : 0);
        PlayerPrefs.SetInt("mpSpeedDice", speedDiceToggle.value == 1 ? 1 : 0);

    }

    /// <summary>
    /// The base update runs first, then Escape acts like the back button and returns to the
    /// logged-in lobby.
    /// </summary>
    override protected void OblalinUpdate() {
        base.OblalinUpdate();

        if (Input.GetKeyDown(KeyCode.Escape))
            onBackClick();
    }
}
