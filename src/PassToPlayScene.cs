/*
 * Drives the pass-and-play setup screen. It wires the scene's buttons, sliders and name fields,
 * restores the last choices from PlayerPrefs, and on start packs them into a string dictionary for
 * Scenes.Load of MonopolyScene. Start must run setupUI first, because select and the slider
 * handlers use the fields it fills and the pawn menu it creates. select sets the seat count, which
 * decides which name fields show, the pawn menu's selection limit and the robot slider's range;
 * NumRobotsSliderChange then relabels the trailing seats. onStartClick writes the choices back to
 * the ptp keys that Start reads, and OblalinUpdate handles Escape and a once-per-second check of
 * the ad-removal button.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PassToPlayScene : Oblalin.Client.OblalinMonoBehaviour
{
    private Button plrs2Btn;
    private Button plrs3Btn;
    private Button plrs4Btn;
    private Button plrs5Btn;
    private Button plrs6Btn;

    private Button backBtn;

    private Button pawnBtn;
    private Button boardBtn;
    private Button startBtn;
    private Button resumeBtn;
    private Button removeADSButton;

    private Slider moneySlider;
    private Slider numRobotsSlider;
    private GameObject player1;
    private GameObject player2;
    private GameObject player3;
    private GameObject player4;
    private GameObject player5;
    private GameObject player6;

    /// <summary>
    /// Seat count, 2 to 6; select keeps the pawn menu limit and the robot slider range in step with
    /// it.
    /// </summary>
    private int selectedNumPlayers = 2;

    /// <summary>
    /// These three sliders act as yes/no switches: a value of exactly 1 means yes, and anything
    /// else is sent and saved as no.
    /// </summary>
    private Slider rentToggle;
    private Slider preboughtToggle;
	private Slider speedDiceToggle;
	/// <summary>
	/// Robot seat count, always reread from the robot slider in NumRobotsSliderChange rather than
	/// taken from its argument.
	/// </summary>
	private int addNumRobots;

    private GameObject pawnsMenu;
    private GameObject boardsMenu;

    private GameObject soloCanvas;
    
    private Text title;
	
	/// <summary>
	/// Whole second at which the next once-per-second check runs, compared against Time.time in
	/// OblalinUpdate; starting at 1 means no check runs before one second has passed.
	/// </summary>
	private int nextUpdate = 1;

    // Use this for initialization
    private void Start()
    {
        // setupUI must come first: select reads pawnsMenu and the seat buttons, and every
        // assignment below needs the components it found.
        this.setupUI();

        // select may hide fields 3 to 6, so the name restore below fills only the seats that are
        // shown; hidden fields keep the default labels from setupUI.
        this.select(PlayerPrefs.GetInt("ptpNumPlayers", 2));
        this.moneySlider.value = PlayerPrefs.GetInt("ptpMoney", 2000);
        // The handler is called here so the value label matches the restored amount.
        this.MoneySliderChange(this.moneySlider.value);

        this.player1.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName1", Texts.inst.get("Player") + " 1");
        this.player2.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName2", Texts.inst.get("Player") + " 2");

        if (this.selectedNumPlayers > 2)
        {
            this.player3.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName3", Texts.inst.get("Player") + " 3");
        }
        if (this.selectedNumPlayers > 3)
        {
            this.player4.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName4", Texts.inst.get("Player") + " 4");
        }
        if (this.selectedNumPlayers > 4)
        {
            this.player5.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName5", Texts.inst.get("Player") + " 5");
        }
        if (this.selectedNumPlayers > 5)
        {
            this.player6.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName6", Texts.inst.get("Player") + " 6");
        }
		
		// The saved count can exceed the range select just set; Slider clamps the value, and
		// NumRobotsSliderChange reassigns addNumRobots from the slider, so a saved 3 with 3 seats
		// (max 1) ends as 1. This runs after the names are restored, so robot labels win on robot
		// seats.
		this.addNumRobots = PlayerPrefs.GetInt("ptpNumRobots", 0);
		this.numRobotsSlider.value = this.addNumRobots;
		this.NumRobotsSliderChange(this.numRobotsSlider.value);

        this.rentToggle.value = PlayerPrefs.GetInt("ptpRentInJail", 0);
        this.preboughtToggle.value = PlayerPrefs.GetInt("ptpPreboughtLands", 0);
        this.speedDiceToggle.value = PlayerPrefs.GetInt("ptpSpeedDice", 0);
    }

    private void setupUI()
    {
        // GameObject.Find only returns active objects, so PopupManager and the image panels are
        // looked up under the canvas through Utils.FindInactiveGameObject.
        this.soloCanvas = GameObject.Find("Solo Canvas");
        GameObject popupManager = Utils.FindInactiveGameObject(this.soloCanvas, "PopupManager");
        popupManager.SetActive(true);

        this.backBtn = GameObject.Find("BackButton").GetComponent<Button>();

        this.plrs2Btn = GameObject.Find("2Players").GetComponent<Button>();
        this.plrs3Btn = GameObject.Find("3Players").GetComponent<Button>();
        this.plrs4Btn = GameObject.Find("4Players").GetComponent<Button>();
        this.plrs5Btn = GameObject.Find("5Players").GetComponent<Button>();
        this.plrs6Btn = GameObject.Find("6Players").GetComponent<Button>();

        this.pawnBtn = GameObject.Find("PawnButton").GetComponent<Button>();
        this.boardBtn = GameObject.Find("BoardButton").GetComponent<Button>();
        this.startBtn = GameObject.Find("StartButton").GetComponent<Button>();
        this.resumeBtn = GameObject.Find("ResumeButton").GetComponent<Button>();

        this.moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
        this.numRobotsSlider = GameObject.Find("RobotsNumSlider").GetComponent<Slider>();

        // All six name fields are found here; once select hides the extra ones, GameObject.Find
        // could no longer return them.
        this.player1 = GameObject.Find("/Solo Canvas/InputsHolder/Name1InputField");
        this.player2 = GameObject.Find("/Solo Canvas/InputsHolder/Name2InputField");
        this.player3 = GameObject.Find("/Solo Canvas/InputsHolder/Name3InputField");
        this.player4 = GameObject.Find("/Solo Canvas/InputsHolder/Name4InputField");
        this.player5 = GameObject.Find("/Solo Canvas/InputsHolder/Name5InputField");
        this.player6 = GameObject.Find("/Solo Canvas/InputsHolder/Name6InputField");

        this.player1.GetComponent<InputField>().text = Texts.inst.get("Player") + " 1";
        this.player2.GetComponent<InputField>().text = Texts.inst.get("Player") + " 2";
        this.player3.GetComponent<InputField>().text = Texts.inst.get("Player") + " 3";
        this.player4.GetComponent<InputField>().text = Texts.inst.get("Player") + " 4";
        this.player5.GetComponent<InputField>().text = Texts.inst.get("Player") + " 5";
        this.player6.GetComponent<InputField>().text = Texts.inst.get("Player") + " 6";

        this.backBtn.onClick.AddListener(() => { this.onBackClick(); });

		// Seat buttons react on pointer release through their EventTrigger, not through onClick.
		this.addButtonEvent(this.plrs2Btn, 2);
		this.addButtonEvent(this.plrs3Btn, 3);
		this.addButtonEvent(this.plrs4Btn, 4);
		this.addButtonEvent(this.plrs5Btn, 5);
		this.addButtonEvent(this.plrs6Btn, 6);
		
        Text playersText = GameObject.Find("PlayersText").GetComponent<Text>();
        Text settingsText = GameObject.Find("SettingsText").GetComponent<Text>();
        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Text jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();
        Text preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>();
		Text speedDiceText = GameObject.Find("SpeedDiceText").GetComponent<Text>();

        this.title = GameObject.Find("TitleText").GetComponent<Text>();
        this.title.text = Texts.inst.get("New game").ToUpper();
        playersText.text = Texts.inst.get("Players").ToUpper();
        // Here and for the button captions, the label's current text is passed to Texts.inst.get
        // as its key and replaced by the result.
        settingsText.text = Texts.inst.get(settingsText.text);
        titleText.text = Texts.inst.get(titleText.text);
        jailRentText.text = Texts.inst.get("Collect rent in jail").ToUpper();
        preboughtText.text = Texts.inst.get("Prebought lands").ToUpper();
		speedDiceText.text = Texts.inst.get("Speed dice").ToUpper();

        this.startBtn.GetComponentInChildren<Text>().text = Texts.inst.get(this.startBtn.GetComponentInChildren<Text>().text);
        this.resumeBtn.GetComponentInChildren<Text>().text = Texts.inst.get(this.resumeBtn.GetComponentInChildren<Text>().text);

        this.startBtn.onClick.AddListener(() => { this.onStartClick(); });
        this.resumeBtn.onClick.AddListener(() => { this.onResumeClick(); });

        this.pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get(this.pawnBtn.GetComponentInChildren<Text>().text);
        this.pawnBtn.onClick.AddListener(() => { this.onPawnClick(); });
        this.boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get(this.boardBtn.GetComponentInChildren<Text>().text);
        this.boardBtn.onClick.AddListener(() => { this.onBoardClick(); });

        this.rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
        // Indexes 0 and 1 follow the child order of the switch: the first Text shows yes, the
        // second no.
        this.rentToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        this.rentToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        this.preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
        this.preboughtToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        this.preboughtToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        this.speedDiceToggle = GameObject.Find("SpeedDiceImprovedToggle").GetComponent<Slider>();
        this.speedDiceToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
        this.speedDiceToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        // On both sliders child Text 0 is the caption and child Text 1 the value label written by
        // the change handlers.
        this.moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
        this.numRobotsSlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Robots");

        this.removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
        this.removeADSButton.onClick.AddListener(() => { this.onRemoveADSClick(); });
        this.removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(this.removeADSButton.GetComponentInChildren<Text>().text);
		
        // Sets the first visibility now. OblalinUpdate then re-checks it once per second, since the
        // billing state can change while this screen is open.
        this.updateNoADSButton();
		
		GameObject pawnImgPanel = Utils.FindInactiveGameObject(this.soloCanvas, "PawnsImagePanel");
        pawnImgPanel.SetActive(true);
		// Old children are removed before the new menu is added; Destroy takes effect at the end
		// of the frame.
		foreach (Transform transform in pawnImgPanel.transform)
		{
			Destroy(transform.gameObject);
		}
        this.pawnsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/PawnsMenu"));
        this.pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        // selectedNumPlayers still holds its initial 2 here; the select call in Start sets the
        // real limit.
        this.pawnsMenu.GetComponent<PawnsMenuMono>().numSelectionsAllowed = this.selectedNumPlayers;
        // Passing false keeps the prefab's local layout under the panel instead of its world
        // position.
        this.pawnsMenu.transform.SetParent(pawnImgPanel.transform, false);
        // Hidden until onPawnClick or onBoardClick activates the matching menu.
        this.pawnsMenu.SetActive(false);
		
        GameObject boardImgPanel = Utils.FindInactiveGameObject(this.soloCanvas, "BoardsImagePanel");
        boardImgPanel.SetActive(true);
		foreach (Transform transform in boardImgPanel.transform)
		{
			Destroy(transform.gameObject);
		}
        this.boardsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BoardMenu"));
        this.boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        this.boardsMenu.transform.SetParent(boardImgPanel.transform, false);
        this.boardsMenu.SetActive(false);

        // Enabled only when a saved game string longer than 3 characters exists; onResumeClick
        // itself acts on any non-empty string.
        this.resumeBtn.interactable = (PlayerPrefs.GetString("savedPassGame1", string.Empty).Length > 3);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places, e.g. 2345 with 100: 23.45 rounds to 23, giving
    /// 2300. Mathf.Round sends halves to the even number, so 2250 gives 2200 and 2350 gives 2400.
    /// </summary>
    private float round(int num, int places)
    {
        float res = (float)num / places;
        float rounded = Mathf.Round(res);
        return rounded * places;
    }

    private void onPawnClick()
    {
        this.pawnsMenu.SetActive(true);
    }

    private void onBoardClick()
    {
        this.boardsMenu.SetActive(true);
        this.boardsMenu.GetComponent<BoardsMenuMono>().show();
    }

    public void MoneySliderChange(float newValue)
    {
        Text label = this.moneySlider.GetComponentsInChildren<Text>()[1];
        // Shows the same rounded amount that onStartClick sends as startMoney, e.g. a slider at
        // 1960 shows $ 2000.
        label.text = "$ " + round((int)newValue, 100);
    }

    /// <summary>
    /// Robots take the last name fields, as the server makes the last seats the robots: with 5
    /// players and 2 robots, fields 4 and 5 read "Robot 1" and "Robot 2". Other fields from 3 upward
    /// that read a robot label get the default player labels back; a name typed or restored stays.
    /// </summary>
    public void NumRobotsSliderChange(float newValue)
    {
        Text label = this.numRobotsSlider.GetComponentsInChildren<Text>()[1];
	    // Reads the slider rather than newValue, so the call from Start uses the value after the
	    // slider clamped it.
	    label.text = string.Empty + (int)this.numRobotsSlider.value;
	    this.addNumRobots = (int)this.numRobotsSlider.value;

	    // fields[i - 3] maps seat 3 to player3; seats 1 and 2 are never robots, since select caps
	    // the slider at seats minus 2.
	    GameObject[] fields = { this.player3, this.player4, this.player5, this.player6 };
	    for (int i = 3; i <= this.selectedNumPlayers; i++)
	    {
		    int robot = i - (this.selectedNumPlayers - this.addNumRobots);
		    // With 4 seats and 1 robot, seat 4 gives robot 1 and is relabelled; seat 3 gives 0 and
		    // keeps its name unless it starts with the robot label from an earlier count, in which
		    // case it reverts to the seat 3 player label.
		    if (robot > 0 || fields[i - 3].GetComponent<InputField>().text.StartsWith(Texts.inst.get("Robot") + " "))
			    fields[i - 3].GetComponent<InputField>().text = robot > 0 ? Texts.inst.get("Robot") + " " + robot : Texts.inst.get("Player") + " " + i;
	    }
    }

    private void onStartClick()
    {
        // Each seat starts from its default label and takes the field text only when non-empty;
        // seats 3 to 6 also need an active field, so hidden seats always send defaults.
        string name1 = Texts.inst.get("Player") + " 1";
        string name2 = Texts.inst.get("Player") + " 2";
        string name3 = Texts.inst.get("Player") + " 3";
        string name4 = Texts.inst.get("Player") + " 4";
        string name5 = Texts.inst.get("Player") + " 5";
        string name6 = Texts.inst.get("Player") + " 6";

        if (this.player1.GetComponent<InputField>().text.Length > 0)
        {
            name1 = this.player1.GetComponent<InputField>().text;
        }

        if (this.player2.GetComponent<InputField>().text.Length > 0)
        {
            name2 = this.player2.GetComponent<InputField>().text;
        }

        if (this.player3.gameObject.activeSelf && this.player3.GetComponent<InputField>().text.Length > 0)
        {
            name3 = this.player3.GetComponent<InputField>().text;
        }

        if (this.player4.gameObject.activeSelf && this.player4.GetComponent<InputField>().text.Length > 0)
        {
            name4 = this.player4.GetComponent<InputField>().text;
        }

        if (this.player5.gameObject.activeSelf && this.player5.GetComponent<InputField>().text.Length > 0)
        {
            name5 = this.player5.GetComponent<InputField>().text;
        }

        if (this.player6.gameObject.activeSelf && this.player6.GetComponent<InputField>().text.Length > 0)
        {
            name6 = this.player6.GetComponent<InputField>().text;
        }

        // All six names are always filled, whatever the seat count.
        string[] names = { name1, name2, name3, name4, name5, name6 };

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("isSinglePlayer", "true");

        parameters.Add("startMoney", round((int)this.moneySlider.value, 100) + string.Empty);
        parameters.Add("numPlayers", this.selectedNumPlayers + string.Empty);
        // isRobots stays false; robot seats are passed as the ptpAddRobots count instead.
        parameters.Add("isRobots", "false");
        parameters.Add("ptpAddRobots", this.addNumRobots + string.Empty);
        // Names travel through a static field on SinglePlayerServer rather than the parameter
        // dictionary, and are set before the scene load.
        Oblalin.Server.SinglePlayerServer.playerNames = names;

        parameters.Add("rentInJail", this.rentToggle.value == 1f ? "true" : "false");
        parameters.Add("parkingPays", "true");
        parameters.Add("speedDice", this.speedDiceToggle.value == 1f ? "true" : "false");
        parameters.Add("preboughtLands", this.preboughtToggle.value == 1f ? "true" : "false");

        Scenes.Load("MonopolyScene", parameters);

        // These are the keys Start reads back. Robot labels in the name fields are saved as names
        // too and relabelled on the next Start.
        PlayerPrefs.SetInt("ptpNumPlayers", this.selectedNumPlayers);
        PlayerPrefs.SetInt("ptpMoney", (int)this.round((int)this.moneySlider.value, 100));
        PlayerPrefs.SetString("ptpPlrName1", names[0]);
        PlayerPrefs.SetString("ptpPlrName2", names[1]);
        PlayerPrefs.SetString("ptpPlrName3", names[2]);
        PlayerPrefs.SetString("ptpPlrName4", names[3]);
        PlayerPrefs.SetString("ptpPlrName5", names[4]);
        PlayerPrefs.SetString("ptpPlrName6", names[5]);
        PlayerPrefs.SetInt("ptpNumRobots", this.addNumRobots);

        PlayerPrefs.SetInt("ptpRentInJail", this.rentToggle.value == 1f ? 1 : 0);
        PlayerPrefs.SetInt("ptpPreboughtLands", this.preboughtToggle.value == 1f ? 1 : 0);
        PlayerPrefs.SetInt("ptpSpeedDice", this.speedDiceToggle.value == 1f ? 1 : 0);
    }

    private void onResumeClick()
    {
        string restoreState = PlayerPrefs.GetString("savedPassGame1", string.Empty);
        // Only the saved string goes with restoreGame; none of this screen's settings are sent.
        if (restoreState.Length > 0)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("isSinglePlayer", "true");
            parameters.Add("restoreGame", restoreState);
            Scenes.Load("MonopolyScene", parameters);
        }
    }

    private void onRemoveADSClick()
    {
        Billing.getInstance().removeADS();
    }

	private void addButtonEvent(Button btn, int callValue)
	{
		// The button must already carry an EventTrigger; GetComponent returns null otherwise and
		// the triggers access below throws.
		EventTrigger trigger = btn.GetComponent<EventTrigger>();

		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback = new EventTrigger.TriggerEvent();
		// callValue is a parameter, so each closure keeps its own seat count.
		UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((data) =>
			{
				this.select(callValue);
			});
		entry.callback.AddListener(callback);

		trigger.triggers.Add(entry);
	}

    private void onBackClick()
    {
        Scenes.Load("InitScene");
    }
    
    private void select(int value)
    {
        // All five seat buttons are dimmed to 0.3 alpha, then the chosen one is set back to full.
        this.alpha(this.plrs2Btn, 0.3f);
        this.alpha(this.plrs3Btn, 0.3f);
        this.alpha(this.plrs4Btn, 0.3f);
        this.alpha(this.plrs5Btn, 0.3f);
        this.alpha(this.plrs6Btn, 0.3f);

        this.selectedNumPlayers = value;
        this.pawnsMenu.GetComponent<PawnsMenuMono>().numSelectionsAllowed = this.selectedNumPlayers;
        // The button is found by the name value + "Players", so value must be 2 to 6; any other
        // saved count makes Find return null and this line throw.
        Button btn = GameObject.Find(value + "Players").GetComponent<Button>();
        this.alpha(btn, 1f);

        this.player3.SetActive(value >= 3);
        this.player4.SetActive(value >= 4);
        this.player5.SetActive(value >= 5);
        this.player6.SetActive(value >= 6);

        // The robot count resets to 0 on every seat change and the range becomes seats minus 2: 2
        // seats give max 0, 6 seats give 4.
        this.numRobotsSlider.value = 0;
        this.numRobotsSlider.maxValue = System.Math.Max(0, this.selectedNumPlayers - 2);

        // With max 0 the slider is locked and its Fill Area hidden.
        this.numRobotsSlider.interactable = this.numRobotsSlider.maxValue > 0;
		this.numRobotsSlider.transform.Find("Fill Area").gameObject.SetActive(this.numRobotsSlider.maxValue > 0);
    }

    private void alpha(Button btn, float alpha)
    {
        // Color is a struct, so the changed copy must be assigned back to the Image.
        Color color = btn.GetComponent<Image>().color;
        btn.GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
    }
    
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();
		
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			this.onBackClick();
		}
		// At Time.time 3.7 the next check moves to 4, so UpdateEverySecond runs at most once per
		// whole second, and a gap of several seconds yields one call, not several.
		if (Time.time >= this.nextUpdate)
		{
			this.nextUpdate = Mathf.FloorToInt(Time.time) + 1;
			this.UpdateEverySecond();
		}
	}
	
	private void UpdateEverySecond()
	{
		this.updateNoADSButton();
	}
	
    private void updateNoADSButton()
    {
        // The button shows only with IAP enabled on Android, once Billing's restored flag is set
        // and while adsDisabled is false.
        if (this.removeADSButton != null && this.removeADSButton.gameObject != null)
        {
            this.removeADSButton.gameObject.SetActive(Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance().restored && !Billing.getInstance().adsDisabled);
        }
    }
}
