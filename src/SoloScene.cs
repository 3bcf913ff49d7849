/*
 * Runs the solo-game setup screen. Start calls setupUI to find the scene widgets by name,
 * translate their labels and wire their handlers, then restores the last choices from PlayerPrefs.
 * The player count lives in selectedNumPlayers and changes through select, which also dims the
 * other count buttons. onStartClick packs the chosen options into a string dictionary for the game
 * scene and then saves the same choices back to PlayerPrefs; onResumeClick sends the stored saved
 * game instead. OblalinUpdate handles Escape and, about once a second, refreshes the remove-ads
 * button.
 */
using Oblalin.Client;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoloScene : OblalinMonoBehaviour
{
    private Button plrs2Btn;
    private Button plrs3Btn;
    private Button plrs4Btn;
    private Button plrs5Btn;
    private Button plrs6Btn;
    private Button backBtn;

    private Button pawnBtn;
    private Button boardBtn;
    private Button diceBtn;
    private Button startBtn;
    private Button resumeBtn;

    private Button removeADSButton;

    private Slider moneySlider;
    private Slider robotsSlider;
    private InputField nameInput;

    private Slider rentToggle;
    private Slider preboughtToggle;
    private Slider fastToggle;
    private Slider speedDiceToggle;

    private Text title;

    private GameObject pawnsMenu;
    private GameObject boardsMenu;
    private GameObject dicesMenu;
    private GameObject soloCanvas;

    /// <summary>
    /// Starts at 3 but Start replaces it through select; it is sent as numPlayers, and onStartClick
    /// creates one robot fewer than this count.
    /// </summary>
    private int selectedNumPlayers = 3;
    /// <summary>
    /// The whole-second Time.time mark at which UpdateEverySecond runs next.
    /// </summary>
    private int nextUpdate = 1;

    // Use this for initialization
    void Start()
    {
        // Must come first, because select and the slider handlers use widget fields that are only
        // filled inside setupUI.
        setupUI();
        select(PlayerPrefs.GetInt("soloNumPlayers", 3));

        moneySlider.value = PlayerPrefs.GetInt("soloMoney", 2000);
        robotsSlider.value = PlayerPrefs.GetInt("soloRobotSetting", 1);
        try
        {
            // Called directly so the value labels match the restored slider values.
            // RobotsSliderChange indexes a four-entry array, so a stored setting outside 0 to 3
            // throws; the catch logs it and lets the rest of Start run.
            MoneySliderChange(moneySlider.value);
            RobotsSliderChange(robotsSlider.value);
        }
        catch (Exception e)
        {
            Utils.trace("[ERROR] Slider Exception " + e.Message);
        }

        // Replaces the placeholder name set in setupUI with the saved one.
        nameInput.text = PlayerPrefs.GetString("soloPlayerName", Texts.inst.get("Player"));

        // These Sliders act as yes/no switches: 1 means yes, and onStartClick treats any other
        // value as no.
        rentToggle.value = PlayerPrefs.GetInt("soloRentInJail", 0);
        preboughtToggle.value = PlayerPrefs.GetInt("soloPreboughtLands", 0);
        fastToggle.value = PlayerPrefs.GetInt("soloFastMode", 0);
        speedDiceToggle.value = PlayerPrefs.GetInt("soloSpeedDice", 0);
    }

    private void setupUI()
    {
        soloCanvas = GameObject.Find("Solo Canvas");
        // GameObject.Find returns only active objects, so inactive children such as PopupManager
        // are reached through the canvas.
        Utils.FindInactiveGameObject(soloCanvas, "PopupManager").SetActive(true);

        backBtn = GameObject.Find("BackButton").GetComponent<Button>();
        plrs2Btn = GameObject.Find("2Players").GetComponent<Button>();
        plrs3Btn = GameObject.Find("3Players").GetComponent<Button>();
        plrs4Btn = GameObject.Find("4Players").GetComponent<Button>();
        plrs5Btn = GameObject.Find("5Players").GetComponent<Button>();
        plrs6Btn = GameObject.Find("6Players").GetComponent<Button>();

        pawnBtn = GameObject.Find("PawnButton").GetComponent<Button>();
        boardBtn = GameObject.Find("BoardButton").GetComponent<Button>();
        diceBtn = GameObject.Find("DiceButton").GetComponent<Button>();
        startBtn = GameObject.Find("StartButton").GetComponent<Button>();
        resumeBtn = GameObject.Find("ResumeButton").GetComponent<Button>();

        //right panel
        moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
        robotsSlider = GameObject.Find("RobotsSlider").GetComponent<Slider>();
        nameInput = GameObject.Find("NameInputField").GetComponent<InputField>();
        nameInput.text = Texts.inst.get("Player");

        backBtn.onClick.AddListener(() => { onBackClick(); });
        removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
        removeADSButton.onClick.AddListener(() => { onRemoveADSClick(); });
        // The label's current text is used as the lookup key and replaced by its translation. The
        // start, resume, pawn, board and dice buttons follow the same pattern.
        removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);
        updateNoADSButton();

        // Player-count buttons are wired through their EventTrigger components rather than
        // onClick, so each of these buttons needs an EventTrigger.
        addButtonEvent(plrs2Btn, 2);
        addButtonEvent(plrs3Btn, 3);
        addButtonEvent(plrs4Btn, 4);
        addButtonEvent(plrs5Btn, 5);
        addButtonEvent(plrs6Btn, 6);

        //texts
        Text plrsText = GameObject.Find("PlayersText").GetComponent<Text>();
        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Text nameText = GameObject.Find("NameText").GetComponent<Text>();
        Text jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();
        Text preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>();
        Text fastGameText = GameObject.Find("FastGameText").GetComponent<Text>();
        Text speedDiceText = GameObject.Find("SpeedDiceText").GetComponent<Text>();
        title = GameObject.Find("TitleText").GetComponent<Text>();

        title.text = Texts.inst.get("New game").ToUpper();
        plrsText.text = Texts.inst.get("Players").ToUpper();
        titleText.text = Texts.inst.get(titleText.text);
        nameText.text = Texts.inst.get("Player").ToUpper();
        jailRentText.text = Texts.inst.get("Collect rent in jail").ToUpper();
        preboughtText.text = Texts.inst.get("Prebought lands").ToUpper();
        fastGameText.text = Texts.inst.get("Fast").ToUpper();
        speedDiceText.text = Texts.inst.get("Speed dice").ToUpper();

        startBtn.GetComponentInChildren<Text>().text = Texts.inst.get(startBtn.GetComponentInChildren<Text>().text);
        resumeBtn.GetComponentInChildren<Text>().text = Texts.inst.get(resumeBtn.GetComponentInChildren<Text>().text);
        startBtn.onClick.AddListener(() => { onStartClick(); });
        resumeBtn.onClick.AddListener(() => { onResumeClick(); });

        pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get(pawnBtn.GetComponentInChildren<Text>().text);
        pawnBtn.onClick.AddListener(() => { onPawnClick(); });
        boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get(boardBtn.GetComponentInChildren<Text>().text);
        boardBtn.onClick.AddListener(() => { onBoardClick(); });
        diceBtn.GetComponentInChildren<Text>().text = Texts.inst.get(diceBtn.GetComponentInChildren<Text>().text);
        diceBtn.onClick.AddListener(() => { onDiceClick(); });

        rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
        // Child Text order follows the hierarchy: the first label is the yes side and the second
        // is the no side.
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

        // Index 0 is the caption. Index 1 is the value label that MoneySliderChange and
        // RobotsSliderChange rewrite.
        moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
        robotsSlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Robots");

        //menus
        GameObject pawnsImagePanel = Utils.FindInactiveGameObject(soloCanvas, "PawnsImagePanel");
        pawnsImagePanel.SetActive(true);
        // Removes whatever already sits under the panel. Destroy is deferred to the end of the
        // frame, and the new menu is attached after this loop, so it is not removed.
        foreach (Transform child in pawnsImagePanel.transform)
        {
            Destroy(child.gameObject);
        }
        pawnsMenu = Instantiate(Resources.Load("Prefabs/PawnsMenu")) as GameObject;
        pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        pawnsMenu.transform.SetParent(pawnsImagePanel.transform, false);
        // The menus start hidden; the pawn, board and dice buttons reveal them.
        pawnsMenu.SetActive(false);

        GameObject boardsImagePanel = Utils.FindInactiveGameObject(soloCanvas, "BoardsImagePanel");
        boardsImagePanel.SetActive(true);
        foreach (Transform child in boardsImagePanel.transform)
        {
            Destroy(child.gameObject);
        }
        boardsMenu = Instantiate(Resources.Load("Prefabs/BoardMenu")) as GameObject;
        boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        boardsMenu.transform.SetParent(boardsImagePanel.transform, false);
        boardsMenu.SetActive(false);

        // The dice menu is not instantiated. The existing scene panel is used and shown or hidden
        // as a whole.
        dicesMenu = Utils.FindInactiveGameObject(soloCanvas, "DicesImagePanel");
        GameObject subdiceMenu = dicesMenu.transform.Find("DicesMenu").gameObject;
        subdiceMenu.GetComponent<DicesMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        dicesMenu.SetActive(false);

        // Resume is enabled only when the stored saved game is longer than three characters.
        resumeBtn.interactable = (PlayerPrefs.GetString("savedGame1", string.Empty).Length > 3);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places. For example, 2370 / 100 = 23.7, which rounds
    /// to 24 and returns 2400. Mathf.Round sends an exact .5 to the even neighbour, so 2250 gives
    /// 2200 and 2350 gives 2400.
    /// </summary>
    private float round(int num, int places)
    {
        float res = (float)num / places;
        float rounded = Mathf.Round(res);
        return rounded * places;
    }

    private void onPawnClick()
    {
        pawnsMenu.SetActive(true);
    }

    private void onBoardClick()
    {
        boardsMenu.SetActive(true);
        // Activating the board menu is not enough on its own; show must also be called on it.
        boardsMenu.GetComponent<BoardsMenuMono>().show();
    }

    private void onDiceClick()
    {
        dicesMenu.SetActive(true);
    }

    public void MoneySliderChange(float newValue)
    {
        Text text = moneySlider.GetComponentsInChildren<Text>()[1];
        // Shows the same rounded amount that onStartClick sends as startMoney, so 2370 displays as
        // "$ 2400".
        text.text = "$ " + round((int)newValue, 100);
    }

    public void RobotsSliderChange(float newValue)
    {
        Text text = robotsSlider.GetComponentsInChildren<Text>()[1];
        // The slider value picks the entry after truncation: 0 Easy, 1 Medium, 2 Hard, 3 Random.
        string[] levels = { "Easy", "Medium", "Hard", "Random" };
        text.text = Texts.inst.get(levels[(int)newValue]);
    }

    private void addButtonEvent(Button btn, int callValue)
    {
        EventTrigger trigger = btn.GetComponent<EventTrigger>();
        var pointerIn = new EventTrigger.Entry();
        pointerIn.eventID = EventTriggerType.PointerClick;
        pointerIn.callback = new EventTrigger.TriggerEvent();
        // The lambda captures this call's callValue, so each button selects its own count.
        UnityEngine.Events.UnityAction<BaseEventData> pointerInDelegate = e => select(callValue);
        pointerIn.callback.AddListener(pointerInDelegate);
        trigger.triggers.Add(pointerIn);
    }

    private void onBackClick()
    {
        Scenes.Load("InitScene");
    }

    private void onRemoveADSClick()
    {
        Billing.getInstance().removeADS();
    }

    private void select(int value)
    {
        // All five buttons are dimmed to 30% opacity, then only the chosen one is restored to full
        // opacity.
        alpha(plrs2Btn, 0.3f);
        alpha(plrs3Btn, 0.3f);
        alpha(plrs4Btn, 0.3f);
        alpha(plrs5Btn, 0.3f);
        alpha(plrs6Btn, 0.3f);
        selectedNumPlayers = value;

        // The button is found by name, so select(4) looks up "4Players". A value with no matching
        // object fails here.
        Button button = GameObject.Find(value + "Players").GetComponent<Button>();
        alpha(button, 1f);
    }

    private void alpha(Button btn, float alpha)
    {

        // Only the alpha changes; the image keeps its RGB colour.
        Color c = btn.GetComponent<Image>().color;
        btn.GetComponent<Image>().color = new Color(c.r, c.g, c.b, alpha);
    }

    private void onStartClick()
    {

        List<string> robotLevels = new List<string>();
        // One entry per robot seat, so 4 players give 3 entries. A setting below 3 is copied as is
        // ("1" for Medium). Random (3) draws a level separately for each robot.
        for (int i = 0; i < selectedNumPlayers - 1; i++)
        {
            robotLevels.Add((robotsSlider.value < 3f ? robotsSlider.value.ToString() : Utils.randRange(0, 2).ToString()) + "");
        }

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("isSinglePlayer", "true");
        data.Add("startMoney", round((int)moneySlider.value, 100) + "");
        data.Add("numPlayers", selectedNumPlayers + "");
        data.Add("isRobots", "true");
        // The levels are joined with "|", for example "1|1|1".
        data.Add("robotLevels", string.Join("|", robotLevels.ToArray()));
        data.Add("rentInJail", rentToggle.value != 1f ? "false" : "true");
        data.Add("parkingPays", "true");
        data.Add("fastMode", fastToggle.value != 1f ? "false" : "true");
        data.Add("speedDice", speedDiceToggle.value != 1f ? "false" : "true");
        data.Add("preboughtLands", preboughtToggle.value != 1f ? "false" : "true");
        // An empty name falls back to the translated default, both here and in the saved
        // preference.
        data.Add("playerName", nameInput.text.Length != 0 ? nameInput.text : Texts.inst.get("Player"));

        Scenes.Load("MonopolyScene", data);

        // The same choices are stored so the next Start restores them. Money is stored after
        // rounding.
        PlayerPrefs.SetInt("soloNumPlayers", selectedNumPlayers);
        PlayerPrefs.SetInt("soloMoney", (int)round((int)moneySlider.value, 100));
        PlayerPrefs.SetInt("soloRobotSetting", (int)robotsSlider.value);
        PlayerPrefs.SetString("soloPlayerName", nameInput.text.Length != 0 ? nameInput.text : Texts.inst.get("Player"));
        PlayerPrefs.SetInt("soloRentInJail", rentToggle.value != 1f ? 0 : 1);
        PlayerPrefs.SetInt("soloPreboughtLands", preboughtToggle.value != 1f ? 0 : 1);
        PlayerPrefs.SetInt("soloFastMode", fastToggle.value != 1f ? 0 : 1);
        PlayerPrefs.SetInt("soloSpeedDice", speedDiceToggle.value != 1f ? 0 : 1);
    }

    private void onResumeClick()
    {

        string savedGame = PlayerPrefs.GetString("savedGame1", string.Empty);
        // Only a non-empty saved string loads the game scene. The restoreGame entry replaces the
        // setup options that onStartClick would send.
        if (savedGame.Length > 0)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("isSinglePlayer", "true");
            data.Add("restoreGame", savedGame);
            data.Add("isRobots", "true");
            Scenes.Load("MonopolyScene", data);
        }
    }

    protected override void OblalinUpdate()
    {
        base.OblalinUpdate();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackClick();
        }

        if (Time.time >= nextUpdate)
        {
            // The mark moves to the next whole second after now: at Time.time 3.4 it becomes 4.
            // After a long frame, UpdateEverySecond still runs only once.
            nextUpdate = Mathf.FloorToInt(Time.time) + 1;
            UpdateEverySecond();
        }
    }
    private void UpdateEverySecond()
    {
        updateNoADSButton();
    }

    private void updateNoADSButton()
    {
        // Guards against the field being unset or the button being destroyed before the one-second
        // check runs.
        if (removeADSButton != null && removeADSButton.gameObject != null)
        {
            // The button shows only when IAP is enabled, on Android, after purchases are restored,
            // and while ads are still enabled.
            removeADSButton.gameObject.SetActive(Config.ENABLE_IAP &&
                Config.OS == "android" &&
                Billing.getInstance().restored &&
                !Billing.getInstance().adsDisabled);
        }
    }
}
