using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.Server;
using FireSocket.Packets;
using Elnovex;

public partial class MonopolyScene : OblalinMonoBehaviour
{
	public GameObject auctionPanel;
	public GameObject bankruptButton;
	public GameObject boardCanvas;
	public GameObject boardCenter;
	public GameObject[] boxes;
	public GameObject bugPanel;
	public GameObject buildButton;
	public GameObject buildButton2D;
	public GameObject buildSellPanel;
	public GameObject buildSellPanelContent;
	public GameObject buttonsCanvas2D;
	public GameObject buttonsCanvas3D;
	public Camera camera2D;
	public GameObject cashParticle;
	public GameObject castPanel;
	public GameObject[] cells;
	public GameObject chatPanel;
	public Animator chestCardAnimator;
	public RuntimeAnimatorController chestCardController;
	public RuntimeAnimatorController chestCardController2D;
	public GameObject chooseDicePanel;
	public GameObject coinsPanelCanvas;
	public GameObject dice1;
	public Animator dice1Animator;
	public GameObject dice2;
	public Animator dice2Animator;
	public GameObject dice3;
	public Animator dice3Animator;
	public RuntimeAnimatorController[] diceControllers;
	public RuntimeAnimatorController[] diceControllers2D;
	public GameObject diceTransform1;
	public GameObject diceTransform2;
	public GameObject extrasPanel;
	public GameObject finishTurnButton;
	public GameObject forSalePanel;
	public GameObject gameOverPanel;
	public GameObject[] housePlaceholders;
	public GameObject immunityButton;
	public GameObject inventoryPanel;
	public GameObject jail;
	public GameObject landBoughtPanel;
	public GameObject landInfoPanel;
	public Animator luckCardAnimator;
	public RuntimeAnimatorController luckCardController;
	public RuntimeAnimatorController luckCardController2D;
	public Camera mainCamera;
	public GameObject mortgageButton;
	public GameObject mortgageButton2D;
	public GameObject mortgageRedeemPanel;
	public GameObject mortgageRedeemPanelContent;
	public GameObject olympics;
	public GameObject optionsMenu;
	public GameObject redeemButton;
	public GameObject redeemButton2D;
	public GameObject rightPanel;
	public GameObject rollButtonImage;
	public RussianRouletteController russianRouletteController;
	public GameObject russianRoulettePanel;
	public Button saveButton;
	public GameObject seatOutPanel;
	public GameObject sellButton;
	public GameObject sellButton2D;
	public Material shieldMaterial;
	public GameObject statusImage;
	public GameObject tabela;
	public GameObject tornadoParticle;
	public GameObject tradeButton;
	public GameObject tradeButton2D;
	public GameObject tradeButtons;
	public GameObject tradePanel;
	public GameObject travelButton;
	public GameObject travelPanel;
	public WheelOfFortuneController wheelOfFortuneController;
	public GameObject wheelOfFortunePanel;

	private GameObject uiCanvas;
	private GameObject jailPanel;
	private GameObject rentPanel;
	private GameObject mortagedPanel;
	private GameObject passToPlayerPanel;
	private int forSaleLandID;
	private int auctionLandID;
	private List<PlayerVO> tradeOpponents = new List<PlayerVO>();
	// Each start of the fast-play or turn timer bumps its index, so an older coroutine sees it is stale and stops.
	private int fastPlayIndex = 0;
	private int timerIndex = 0;
	// In a fast game the dice are rolled for the local player when nothing else was done this long.
	private const float FAST_PLAY_SECS = 3f;
	private const float HOUSE_SPACING = 0.6f;
	
	/// <summary>
	/// Finds the scene's objects into the fields, shows only the board of _model.gameType and wires
	/// every button to its handler. Objects inactive in the scene are reached through
	/// Utils.FindInactiveGameObject from an active parent; the animator controllers and the shield
	/// material are assets assigned in the Inspector.
	/// </summary>
	public void setupUI()
	{
		uiCanvas = GameObject.Find("UI Canvas");
		Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);
		
		// board: one child of "Boards" per board type, named like _model.gameType
		GameObject board = null;
		Transform boards = GameObject.Find("Boards").transform;
		for (int i = 0; i < boards.childCount; i++)
		{
			GameObject b = boards.GetChild(i).gameObject;
			b.SetActive(b.name == _model.gameType);
			if (b.name == _model.gameType)
			{
				board = b;
			}
		}
		
		boardCanvas = Utils.FindInactiveGameObject(board, "BoardCanvas");
		boardCenter = Utils.FindInactiveGameObject(board, "BoardCenter");
		jail        = Utils.FindInactiveGameObject(board, "Jail");
		tabela      = Utils.FindInactiveGameObject(board, "Tabela");
		olympics    = Utils.FindInactiveGameObject(board, "Olympics");
		olympics.SetActive(false);
		
		// boxes[i] is the land "land<i>" that lights up and takes the clicks, cells[i] where pawns stand on it
		boxes = new GameObject[40];
		cells = new GameObject[40];
		for (int i = 0; i < 40; i++)
		{
			boxes[i] = Utils.FindInactiveGameObject(board, "land" + i);
			cells[i] = Utils.FindInactiveGameObject(board, "Cell" + i);
			
			BoxMono box = boxes[i].GetComponent<BoxMono>();
			box.landID = i;
			box.onBoxClick = onLandClick;
		}
		
		Transform housesHolder = Utils.FindInactiveGameObject(board, "HousePlaceholders").transform;
		housePlaceholders = new GameObject[housesHolder.childCount];
		for (int i = 0; i < housesHolder.childCount; i++)
		{
			housePlaceholders[i] = housesHolder.GetChild(i).gameObject;
		}
		
		// Colour pawns stand on the start cell; how far each stands from its centre is the pawn's offset on every cell.
		GameObject pawns = GameObject.Find("Pawns");
		playerPawns = new Dictionary<string, GameObject>();
		pawnOffsets = new Dictionary<string, Vector3>();
		string[] colorIDs  = new string[] { "blue", "pink", "green", "yellow", "orange", "grey" };
		string[] pawnNames = new string[] { "Pawn Blue", "Pawn Pink", "Pawn Green", "Pawn Yellow", "Pawn Orange", "Pawn Grey" };
		for (int i = 0; i < colorIDs.Length; i++)
		{
			GameObject pawn = Utils.FindInactiveGameObject(pawns, pawnNames[i]);
			playerPawns.Add(colorIDs[i], pawn);
			pawnOffsets.Add(colorIDs[i], pawn.transform.position - cells[0].transform.position);
			pawn.SetActive(false);
		}
		foreach (string pawnID in _model.pawnsPrices.Keys)
		{
			GameObject pawn = Utils.FindInactiveGameObject(pawns, pawnID);
			if (pawn != null  &&  !playerPawns.ContainsKey(pawnID))
			{
				playerPawns.Add(pawnID, pawn);
				pawn.SetActive(false);
			}
		}
		
		GameObject dices = GameObject.Find("Dices");
		diceTransform1 = Utils.FindInactiveGameObject(dices, "DiceTransform1");
		diceTransform2 = Utils.FindInactiveGameObject(dices, "DiceTransform2");
		dice1 = Utils.FindInactiveGameObject(dices, "Dice1");
		dice2 = Utils.FindInactiveGameObject(dices, "Dice2");
		dice3 = Utils.FindInactiveGameObject(dices, "Dice3");
		dice1Animator = dice1.GetComponent<Animator>();
		dice2Animator = dice2.GetComponent<Animator>();
		dice3Animator = dice3.GetComponent<Animator>();
		luckCardAnimator  = GameObject.Find("LuckCard").GetComponent<Animator>();
		chestCardAnimator = GameObject.Find("ChestCard").GetComponent<Animator>();
		cashParticle    = GameObject.Find("CashParticle");
		tornadoParticle = GameObject.Find("TornadoParticle");
		
		GameObject cameras = GameObject.Find("Cameras");
		mainCamera = Utils.FindInactiveGameObject(cameras, "Main Camera").GetComponent<Camera>();
		camera2D   = Utils.FindInactiveGameObject(cameras, "2D Camera").GetComponent<Camera>();
		is3DView = mainCamera.gameObject.activeSelf;
		
		// player panels PlayerA..PlayerF, shown when players_info arrives
		rightPanel = Utils.FindInactiveGameObject(uiCanvas, "RightPanel");
		playerViews = new Dictionary<string, GameObject>();
		foreach (string viewID in new string[] { "PlayerA", "PlayerB", "PlayerC", "PlayerD", "PlayerE", "PlayerF" })
		{
			GameObject playerView = Utils.FindInactiveGameObject(rightPanel, viewID);
			playerViews.Add(viewID, playerView);
			Utils.addEventListener(playerView.GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerClick);
		}
		rightPanel.SetActive(false);
		
		// turn buttons
		rollButtonImage = Utils.FindInactiveGameObject(uiCanvas, "RollButtonImage");
		Utils.addEventListener(rollButtonImage.GetComponent<Image>(), onRollClick, EventTriggerType.PointerClick);
		rollButtonImage.SetActive(false);
		
		immunityButton = Utils.FindInactiveGameObject(uiCanvas, "ImmunityButton");
		immunityButton.GetComponent<Button>().onClick.AddListener(() => { onImmunityClick(); });
		immunityButton.SetActive(false);
		
		finishTurnButton = Utils.FindInactiveGameObject(uiCanvas, "FinishTurnButton");
		finishTurnButton.GetComponent<Button>().onClick.AddListener(() => { onEndTurnClick(); });
		bankruptButton = Utils.FindInactiveGameObject(uiCanvas, "BankruptButton");
		bankruptButton.GetComponent<Button>().onClick.AddListener(() => { onBankruptClick(); });
		setEndButton(false, false);
		
		statusImage = Utils.FindInactiveGameObject(uiCanvas, "StatusImage");
		statusImage.SetActive(false);
		
		// action buttons, once for the 3D and once for the 2D view
		buttonsCanvas3D = Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas3D");
		buttonsCanvas2D = Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas2D");
		buildButton      = Utils.FindInactiveGameObject(buttonsCanvas3D, "BuildButton");
		buildButton2D    = Utils.FindInactiveGameObject(buttonsCanvas2D, "BuildButton");
		sellButton       = Utils.FindInactiveGameObject(buttonsCanvas3D, "SellButton");
		sellButton2D     = Utils.FindInactiveGameObject(buttonsCanvas2D, "SellButton");
		mortgageButton   = Utils.FindInactiveGameObject(buttonsCanvas3D, "MortgageButton");
		mortgageButton2D = Utils.FindInactiveGameObject(buttonsCanvas2D, "MortgageButton");
		redeemButton     = Utils.FindInactiveGameObject(buttonsCanvas3D, "RedeemButton");
		redeemButton2D   = Utils.FindInactiveGameObject(buttonsCanvas2D, "RedeemButton");
		tradeButton      = Utils.FindInactiveGameObject(buttonsCanvas3D, "TradeButton");
		tradeButton2D    = Utils.FindInactiveGameObject(buttonsCanvas2D, "TradeButton");
		foreach (GameObject b in new GameObject[] { buildButton, buildButton2D })
		{
			Button btn = b.GetComponent<Button>();
			btn.onClick.AddListener(() => { onBuildClick(btn); });
		}
		foreach (GameObject b in new GameObject[] { sellButton, sellButton2D })
		{
			b.GetComponent<Button>().onClick.AddListener(() => { onSellClick(); });
		}
		foreach (GameObject b in new GameObject[] { mortgageButton, mortgageButton2D })
		{
			b.GetComponent<Button>().onClick.AddListener(() => { onMortgageClick(); });
		}
		foreach (GameObject b in new GameObject[] { redeemButton, redeemButton2D })
		{
			b.GetComponent<Button>().onClick.AddListener(() => { onRedeemClick(); });
		}
		foreach (GameObject b in new GameObject[] { tradeButton, tradeButton2D })
		{
			b.GetComponent<Button>().onClick.AddListener(() => { onTradeClick(); });
		}
		
		// one button per opponent to trade with
		tradeButtons = Utils.FindInactiveGameObject(uiCanvas, "TradeButtons");
		Button[] tradeWithButtons = tradeButtons.GetComponentsInChildren<Button>(true);
		for (int i = 0; i < tradeWithButtons.Length; i++)
		{
			int index = i;
			tradeWithButtons[i].onClick.AddListener(() => { onTradeWithClick(index); });
		}
		tradeButtons.SetActive(false);
		
		travelButton = Utils.FindInactiveGameObject(uiCanvas, "TravelButton");
		travelButton.GetComponent<Button>().onClick.AddListener(() => { onTravelClick(); });
		travelButton.SetActive(false);
		
		// land action panels
		buildSellPanel = Utils.FindInactiveGameObject(uiCanvas, "BuildSellPanel");
		buildSellPanelContent = buildSellPanel.transform.Find("Panel").gameObject;
		Utils.addEventListener(buildSellPanel.transform.Find("Panel/CloseImage").GetComponent<Image>(), onBuildSellCloseClick, EventTriggerType.PointerClick);
		buildSellPanel.SetActive(false);
		
		mortgageRedeemPanel = Utils.FindInactiveGameObject(uiCanvas, "MortgageRedeemPanel");
		mortgageRedeemPanelContent = mortgageRedeemPanel.transform.Find("Panel").gameObject;
		Utils.addEventListener(mortgageRedeemPanel.transform.Find("Panel/CloseImage").GetComponent<Image>(), onMortRedeemCloseClick, EventTriggerType.PointerClick);
		mortgageRedeemPanel.SetActive(false);
		
		travelPanel = Utils.FindInactiveGameObject(uiCanvas, "TravelPanel");
		Utils.addEventListener(travelPanel.transform.Find("Panel/CloseImage").GetComponent<Image>(), onTravelCloseClick, EventTriggerType.PointerClick);
		travelPanel.SetActive(false);
		
		landInfoPanel = Utils.FindInactiveGameObject(uiCanvas, "LandInfoPanel");
		Utils.addEventListener(landInfoPanel.transform.Find("Panel/CloseImage").GetComponent<Image>(), onLandPanelClose, EventTriggerType.PointerClick);
		landInfoPanel.SetActive(false);
		
		// buying and auctions
		forSalePanel = Utils.FindInactiveGameObject(uiCanvas, "ForSalePanel");
		forSalePanel.transform.Find("Panel/BuyButton").GetComponent<Button>().onClick.AddListener(() => { onBuyClick(); });
		forSalePanel.transform.Find("Panel/AuctionButton").GetComponent<Button>().onClick.AddListener(() => { onAuctionClick(); });
		forSalePanel.SetActive(false);
		
		auctionPanel = Utils.FindInactiveGameObject(uiCanvas, "AuctionPanel");
		auctionPanel.transform.Find("Panel/BidButton").GetComponent<Button>().onClick.AddListener(() => { onBidClick(); });
		auctionPanel.transform.Find("Panel/GiveButton").GetComponent<Button>().onClick.AddListener(() => { onGiveClick(); });
		auctionPanel.SetActive(false);
		
		landBoughtPanel = Utils.FindInactiveGameObject(uiCanvas, "LandBoughtPanel");
		landBoughtPanel.SetActive(false);
		
		// information panels
		jailPanel = Utils.FindInactiveGameObject(uiCanvas, "JailPanel");
		jailPanel.transform.Find("Panel/PayButton").GetComponent<Button>().onClick.AddListener(() => { onJailEscapeClick("pay"); });
		jailPanel.transform.Find("Panel/CardButton").GetComponent<Button>().onClick.AddListener(() => { onJailEscapeClick("card"); });
		jailPanel.SetActive(false);
		
		rentPanel = Utils.FindInactiveGameObject(uiCanvas, "RentPanel");
		rentPanel.SetActive(false);
		
		mortagedPanel = Utils.FindInactiveGameObject(uiCanvas, "MortgagedPanel");
		mortagedPanel.SetActive(false);
		
		passToPlayerPanel = Utils.FindInactiveGameObject(uiCanvas, "PassToPlayerPanel");
		passToPlayerPanel.transform.Find("Panel/OkButton").GetComponent<Button>().onClick.AddListener(() => { passToPlayerPanel.SetActive(false); });
		passToPlayerPanel.SetActive(false);
		
		gameOverPanel = Utils.FindInactiveGameObject(uiCanvas, "GameOverPanel");
		gameOverPanel.transform.Find("Panel/LobbyButton").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(LoadExitSceneDelayed()); });
		gameOverPanel.SetActive(false);
		
		seatOutPanel = Utils.FindInactiveGameObject(uiCanvas, "SeatOutPanel");
		seatOutPanel.transform.Find("Panel/RejoinButton").GetComponent<Button>().onClick.AddListener(() => { onSeatOutRejoin(); });
		seatOutPanel.SetActive(false);
		
		// trade, inventory, dice choice, wheel and roulette: their scripts sit on the panels
		tradePanel = Utils.FindInactiveGameObject(uiCanvas, "TradePanel");
		tradePanel.SetActive(false);
		
		inventoryPanel = Utils.FindInactiveGameObject(uiCanvas, "InventoryPanel");
		inventoryPanel.SetActive(false);
		
		chooseDicePanel = Utils.FindInactiveGameObject(uiCanvas, "ChooseDicePanel");
		chooseDicePanel.transform.Find("Panel/Dice1").GetComponent<Button>().onClick.AddListener(() => { onPlayDice(1); });
		chooseDicePanel.transform.Find("Panel/Dice2").GetComponent<Button>().onClick.AddListener(() => { onPlayDice(2); });
		chooseDicePanel.transform.Find("Panel/DiceSum").GetComponent<Button>().onClick.AddListener(() => { onPlayDice(3); });
		chooseDicePanel.SetActive(false);
		
		wheelOfFortunePanel = Utils.FindInactiveGameObject(uiCanvas, "WheelOfFortunePanel");
		wheelOfFortuneController = wheelOfFortunePanel.GetComponent<WheelOfFortuneController>();
		wheelOfFortunePanel.SetActive(false);
		
		russianRoulettePanel = Utils.FindInactiveGameObject(uiCanvas, "RussianRoulettePanel");
		russianRouletteController = russianRoulettePanel.GetComponent<RussianRouletteController>();
		russianRoulettePanel.SetActive(false);
		
		// chat
		chatPanel = Utils.FindInactiveGameObject(uiCanvas, "ChatPanel");
		Utils.FindInactiveGameObject(uiCanvas, "ChatButton").GetComponent<Button>().onClick.AddListener(() => { onChatClick(); });
		chatPanel.transform.Find("YellowPanel/SendButton").GetComponent<Button>().onClick.AddListener(() => { onChatSendClick(); });
		Utils.addEventListener(chatPanel.transform.Find("YellowPanel/CloseImage").GetComponent<Image>(), (img) => { chatPanel.SetActive(false); }, EventTriggerType.PointerClick);
		Slider chatSlider = chatPanel.transform.Find("YellowPanel/ChatSlider").GetComponent<Slider>();
		chatEnabled = PlayerPrefs.GetInt("chatEnabled", 1) == 1;
		chatSlider.value = chatEnabled ? 1 : 0;
		chatSlider.onValueChanged.AddListener((value) => { onChatOnOffChange(chatSlider, value); });
		chatPanel.SetActive(false);
		
		// options menu
		optionsMenu = Utils.FindInactiveGameObject(uiCanvas, "OptionsMenu");
		Utils.FindInactiveGameObject(uiCanvas, "OptionsButton").GetComponent<Button>().onClick.AddListener(() => { onOptions(); });
		optionsMenu.transform.Find("ViewButton").GetComponent<Button>().onClick.AddListener(() => { onViewClick(); });
		Button musicButton = optionsMenu.transform.Find("MusicButton").GetComponent<Button>();
		musicButton.onClick.AddListener(() => { onMusicClick(musicButton); });
		Button fxButton = optionsMenu.transform.Find("FXButton").GetComponent<Button>();
		fxButton.onClick.AddListener(() => { onFXClick(fxButton); });
		optionsMenu.transform.Find("BugButton").GetComponent<Button>().onClick.AddListener(() => { onBugClick(); });
		optionsMenu.transform.Find("CastButton").GetComponent<Button>().onClick.AddListener(() => { onCastClick(); });
		optionsMenu.transform.Find("ExtrasButton").GetComponent<Button>().onClick.AddListener(() => { onExtrasClick(); });
		saveButton = optionsMenu.transform.Find("SaveButton").GetComponent<Button>();
		saveButton.onClick.AddListener(() => { onSaveClick(); });
		optionsMenu.transform.Find("LeaveButton").GetComponent<Button>().onClick.AddListener(() => { onLeaveClick(); });
		optionsMenu.SetActive(false);
		
		bugPanel = Utils.FindInactiveGameObject(uiCanvas, "BugReportPanel");
		bugPanel.SetActive(false);
		castPanel = Utils.FindInactiveGameObject(uiCanvas, "CastPanel");
		castPanel.SetActive(false);
		extrasPanel = Utils.FindInactiveGameObject(uiCanvas, "ExtrasPanel");
		extrasPanel.transform.Find("YellowPanel/CoinsButton").GetComponent<Button>().onClick.AddListener(() => { showCoinsPanel(); });
		extrasPanel.SetActive(false);
		coinsPanelCanvas = Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel");
		coinsPanelCanvas.SetActive(false);
	}
	
	/// <summary>
	/// Leaves a running game after a confirmation; a solo or pass-and-play game is saved by leaveGame.
	/// </summary>
	private void onLeaveClick()
	{
		optionsMenu.SetActive(false);
		PopupManager.instance.ShowPopup(Texts.inst.get("Are you sure ?"), Texts.inst.get("Yes"), Texts.inst.get("No"), (buttonIndex) =>
			{
				// Index 0 is the "Yes" button.
				if (buttonIndex == 0)
				{
					leaveGame();
					loadExitScene();
				}
			});
	}
	
	/// <summary>
	/// The board's land click: whichever land mode is on (build, sell, mortgage, redeem, travel,
	/// tornado hit, olympics) sends its request for the land; with none on, the land's card is shown.
	/// Lands greyed out by disableLands never get here (BoxMono ignores them).
	/// </summary>
	private void onLandClick(int landID)
	{
		if (buildEnabled)
		{
			sendGame("build", new BuildRequestCmd(landID));
		}
		else if (sellEnabled)
		{
			sendGame("sell", new SellRequestCmd(landID));
		}
		else if (mortageEnabled || unmortageEnabled)
		{
			// A land is taken out of the selection once clicked; the server refuses a second request for it.
			boxes[landID].GetComponent<BoxMono>().disabled = true;
			boxes[landID].GetComponent<Renderer>().material.color = new Color32(80, 80, 80, 255);
			sendGame("mortage_unmortage", new MortageRequestCmd(landID, mortageEnabled));
		}
		else if (travelEnabled)
		{
			onTravelCloseClick();
			sendGame("travel", new TravelRequestCmd(landID));
		}
		else if (hitEnabled)
		{
			hitEnabled = false;
			enableLands();
			sendGame("hit", new HitRequestCmd(landID));
		}
		else if (olympicsSelectionEnabled)
		{
			olympicsSelectionEnabled = false;
			enableLands();
			sendGame("olympics_request", new OlympicsRequestCmd(landID));
		}
		else
		{
			showLandInfoPanel(landID);
		}
	}
	
	private void showLandInfoPanel(int landID)
	{
		CardVO card = getPropertyCardByID("land" + landID);
		if (card == null)
		{
			return;
		}
		
		landInfoPanel.SetActive(true);
		showCard(landInfoPanel, card);
	}
	
	/// <summary>
	/// Shows the land, company or station card of a panel ("Panel/LandCard", "Panel/CompanyCard",
	/// "Panel/StationCard") for the card's type, as showLandBoughtPanel does.
	/// </summary>
	private void showCard(GameObject panel, CardVO card)
	{
		GameObject landCard    = panel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCard = panel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCard = panel.transform.Find("Panel/StationCard").gameObject;
		
		landCard.SetActive(card.type == "land");
		companyCard.SetActive(card.type == "company");
		stationCard.SetActive(card.type == "station");
		
		setCardTexts(card.type == "land" ? landCard : (card.type == "company" ? companyCard : stationCard), card);
	}
	
	/// <summary>
	/// Card name (a text key, with the city-name set's prefix), mortgage value, and for a land its
	/// colour, rents (plain, 1 to 4 houses, hotel) and building costs.
	/// </summary>
	public void setCardTexts(GameObject cardObject, CardVO card)
	{
		cardObject.transform.Find("NameText").GetComponent<Text>().text = getCardName(card);
		cardObject.transform.Find("MortgageText").GetComponent<Text>().text = "$" + card.mortage;
		
		if (card is LandVO)
		{
			LandVO land = (LandVO)card;
			cardObject.transform.Find("ColorImage").GetComponent<Image>().color = _model.colors[land.colorID];
			cardObject.transform.Find("RentText").GetComponent<Text>().text   = "$" + land.rents[0];
			cardObject.transform.Find("House1Text").GetComponent<Text>().text = "$" + land.rents[1];
			cardObject.transform.Find("House2Text").GetComponent<Text>().text = "$" + land.rents[2];
			cardObject.transform.Find("House3Text").GetComponent<Text>().text = "$" + land.rents[3];
			cardObject.transform.Find("House4Text").GetComponent<Text>().text = "$" + land.rents[4];
			cardObject.transform.Find("HotelText").GetComponent<Text>().text  = "$" + land.rents[5];
			cardObject.transform.Find("HouseCostText").GetComponent<Text>().text = "$" + land.houseCost;
			cardObject.transform.Find("HotelCostText").GetComponent<Text>().text = "$" + land.hotelCost;
		}
	}
	
	private string getCardName(CardVO card)
	{
		string nameType = getNameType();
		return Texts.inst.get((nameType != string.Empty ? nameType + "_" : string.Empty) + card.name);
	}
	
	/// <summary>
	/// One small property card (Prefabs/PropertyItem) under holder, for the trade and inventory
	/// lists; its mark shows the card's trade selection.
	/// </summary>
	public GameObject addPropertyItem(Transform holder, CardVO card, bool isLeft)
	{
		GameObject item = (GameObject)Instantiate(Resources.Load("Prefabs/PropertyItem"));
		item.transform.SetParent(holder, false);
		
		PropertyMono property = item.GetComponent<PropertyMono>();
		property.card = card;
		property.isLeft = isLeft;
		
		item.transform.Find("NameText").GetComponent<Text>().text = getCardName(card);
		item.transform.Find("MortgagedImage").gameObject.SetActive(card.isMortaged);
		item.transform.Find("SelectedImage").gameObject.SetActive(card.tradeSelected);
		return item;
	}
	
	/// <summary>
	/// Houses (Prefabs/House) stand in a row on the land's placeholder "HousePlaceholder<landID>";
	/// a hotel (Prefabs/Hotel) replaces them, named "Hotel" so setView can turn it. Lands without a
	/// placeholder (stations, companies, corners) show nothing.
	/// </summary>
	public void setHouses(int landID, int numHouses, bool hasHotel)
	{
		GameObject placeholder = Array.Find(housePlaceholders, h => h.name == "HousePlaceholder" + landID);
		if (placeholder == null)
		{
			return;
		}
		
		Transform holder = placeholder.transform;
		bool hotelShown = holder.childCount > 0  &&  holder.GetChild(0).name == "Hotel";
		if (hotelShown == hasHotel  &&  (hasHotel || holder.childCount == numHouses))
		{
			return;
		}
		
		for (int i = holder.childCount - 1; i >= 0; i--)
		{
			GameObject old = holder.GetChild(i).gameObject;
			old.transform.SetParent(null, false);
			Destroy(old);
		}
		
		if (hasHotel)
		{
			GameObject hotel = (GameObject)Instantiate(Resources.Load("Prefabs/Hotel"));
			hotel.name = "Hotel";
			hotel.transform.SetParent(holder, false);
			hotel.transform.localEulerAngles = is3DView ? new Vector3(0f, 0f, 90f) : new Vector3(13.59f, 26.93f, 90f);
			return;
		}
		
		for (int i = 0; i < numHouses; i++)
		{
			GameObject house = (GameObject)Instantiate(Resources.Load("Prefabs/House"));
			house.name = "House";
			house.transform.SetParent(holder, false);
			house.transform.localPosition = new Vector3(i * HOUSE_SPACING, 0f, 0f);
		}
	}
	
	/// <summary>
	/// A mortgaged land shows its owner stripe red. update_properties calls ownLand (which makes the
	/// stripe white) right before this, so a redeemed land is already back to white.
	/// </summary>
	public void setMortage(int landID, bool isMortaged)
	{
		CardVO card = getPropertyCardByID("land" + landID);
		if (card == null  ||  !isMortaged)
		{
			return;
		}
		
		Transform cellOwnImageStripe = boardCanvas.transform.Find(card.name + "_OwnerImage");
		if (cellOwnImageStripe == null)
		{
			return;
		}
		cellOwnImageStripe.GetComponent<Image>().color = new Color(1f, 0.25f, 0.25f, 1f);
	}
	
	/// <summary>
	/// Closes every panel that belongs to one moment of the game (land for sale, auction, jail, rent,
	/// trade, dice choice, wheel, roulette, land actions) and refreshes the action buttons. The
	/// pass-to-player, game over, chat, options and inventory panels stay: the player closes them.
	/// </summary>
	public void removePanels()
	{
		forSalePanel.SetActive(false);
		auctionPanel.SetActive(false);
		jailPanel.SetActive(false);
		rentPanel.SetActive(false);
		mortagedPanel.SetActive(false);
		landInfoPanel.SetActive(false);
		tradePanel.SetActive(false);
		TradePanel.panelEnabled = false;
		tradeButtons.SetActive(false);
		chooseDicePanel.SetActive(false);
		wheelOfFortunePanel.SetActive(false);
		russianRoulettePanel.SetActive(false);
		
		if (buildSellPanel.activeSelf || mortgageRedeemPanel.activeSelf || travelPanel.activeSelf)
		{
			buildSellPanel.SetActive(false);
			mortgageRedeemPanel.SetActive(false);
			travelPanel.SetActive(false);
			enableLands();
			disableAllAction();
		}
		
		updateButtons();
	}
	
	/// <summary>
	/// With buildSell, whether building (and redeeming, trading, travelling) has to wait: while a land
	/// is for sale or auctioned or a trade is open. Without, whether selling and mortgaging has to
	/// wait: only while a trade is open, since they raise the money a purchase or an auction needs.
	/// </summary>
	public bool hasActivePanels(bool buildSell = true)
	{
		if (buildSell)
		{
			return forSalePanel.activeSelf || auctionPanel.activeSelf || tradePanel.activeSelf;
		}
		return tradePanel.activeSelf;
	}
	
	private void onRollClick(Image target = null)
	{
		cancelFastPlay();
		rollButtonImage.SetActive(false);
		jailPanel.SetActive(false);
		
		sendGame("roll_dices_request", new RollDicesRequestCmd());
	}
	
	private void onImmunityClick()
	{
		_model.player.hasImmunity = false;
		immunityButton.SetActive(false);
		
		sendGame("immune_request", new ImmuneRequestCmd());
	}
	
	/// <summary>
	/// The chance immunity card: after the card has been seen, the shield button appears; it can be
	/// used from the player's next turn, before rolling (current_player_turn enables it).
	/// </summary>
	public IEnumerator ShowShieldAfter(float secs)
	{
		yield return new WaitForSeconds(secs);
		
		_model.player.hasImmunity = true;
		immunityButton.SetActive(true);
		immunityButton.GetComponent<Button>().interactable = false;
	}
	
	/// <summary>
	/// In a fast game the dice are rolled for the local player FAST_PLAY_SECS after the turn starts,
	/// unless the player rolls or opens a land action first (cancelFastPlay).
	/// </summary>
	public void initFastGameTimer()
	{
		if (!isFastGame)
		{
			return;
		}
		fastPlayIndex++;
		StartCoroutine(FastPlayAfter(fastPlayIndex));
	}
	
	public void cancelFastPlay()
	{
		fastPlayIndex++;
	}
	
	private IEnumerator FastPlayAfter(int index)
	{
		yield return new WaitForSeconds(FAST_PLAY_SECS);
		
		if (index == fastPlayIndex  &&  rollButtonImage.activeSelf)
		{
			onRollClick();
		}
	}
	
	/// <summary>
	/// Online turn timer: counts currentTimerTime down once a second on the current player's panel
	/// ("TimerText") until the next turn restarts it.
	/// </summary>
	public void setTimerTime(int secs)
	{
		currentTimerTime = secs;
		timerIndex++;
		
		foreach (GameObject playerView in playerViews.Values)
		{
			playerView.transform.Find("TimerText").GetComponent<Text>().text = string.Empty;
		}
		StartCoroutine(TurnTimer(timerIndex, _model.currentPlayer));
	}
	
	private IEnumerator TurnTimer(int index, PlayerVO player)
	{
		Text timerText = playerViews[player.viewID].transform.Find("TimerText").GetComponent<Text>();
		while (index == timerIndex  &&  currentTimerTime >= 0)
		{
			player.remainingSecs = currentTimerTime;
			player.timeString = Utils.secondsToMinutes(currentTimerTime);
			timerText.text = player.timeString;
			
			yield return new WaitForSeconds(1f);
			currentTimerTime--;
		}
	}
	
	public void showJailPanel(PlayerVO player)
	{
		jailPanel.SetActive(true);
		
		jailPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("JAIL");
		jailPanel.transform.Find("Panel/Text").GetComponent<Text>().text = Texts.inst.get("PAY $100, USE YOUR CARD OR ROLL A DOUBLE TO GET OUT");
		// The server ignores a payment without $100 and a card the player does not have.
		jailPanel.transform.Find("Panel/PayButton").GetComponent<Button>().interactable = player.money >= 100;
		jailPanel.transform.Find("Panel/CardButton").gameObject.SetActive(player.hasJailCard);
	}
	
	private void onJailEscapeClick(string type)
	{
		jailPanel.SetActive(false);
		if (type == "card")
		{
			_model.player.hasJailCard = false;
		}
		
		sendGame("escape_jail", new JailEscapeRequestCmd(type));
	}
	
	/// <summary>
	/// The land the current player stands on: buy it at twice its mortgage value, or start an
	/// auction. The panel stays until the land is bought (showLandBoughtPanel removes it), so a
	/// refused purchase can be retried after mortgaging.
	/// </summary>
	public void showForSalePanel(int landID)
	{
		CardVO card = getPropertyCardByID("land" + landID);
		if (card == null)
		{
			Utils.trace("[WARNING] unable to find card for sale " + landID);
			return;
		}
		forSaleLandID = landID;
		int price = card.mortage * 2;
		
		forSalePanel.SetActive(true);
		forSalePanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("FOR SALE");
		forSalePanel.transform.Find("Panel/PriceText").GetComponent<Text>().text = "$" + price;
		forSalePanel.transform.Find("Panel/BuyButton").GetComponent<Button>().interactable = _model.player.money >= price;
		showCard(forSalePanel, card);
	}
	
	private void onBuyClick()
	{
		sendGame("buy_land", new BuyLandRequestCmd());
	}
	
	/// <summary>
	/// The current player opens the auction: the auction panel shows with the player as first
	/// bidder; the first bid_land sent from it starts the bidding round.
	/// </summary>
	private void onAuctionClick()
	{
		forSalePanel.SetActive(false);
		
		currentBidderID = _model.player.playerID;
		currentBidderUsername = _model.player.username;
		highestBid = 0;
		highestBidderID = 0;
		bidHistory = new List<BidItem>();
		
		showBidPanel(forSaleLandID);
	}
	
	/// <summary>
	/// The auction of a land as every player sees it after each bid: highest bid, whose turn it is
	/// and the bids so far; only the current bidder can bid or give up.
	/// </summary>
	public void showBidPanel(int landID)
	{
		CardVO card = getPropertyCardByID("land" + landID);
		if (card == null)
		{
			Utils.trace("[WARNING] unable to find card for auction " + landID);
			return;
		}
		auctionLandID = landID;
		
		forSalePanel.SetActive(false);
		auctionPanel.SetActive(true);
		showCard(auctionPanel, card);
		
		PlayerVO highestBidder = highestBid > 0 ? getPlayerByID(highestBidderID) : null;
		auctionPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("AUCTION");
		auctionPanel.transform.Find("Panel/HighestBidText").GetComponent<Text>().text = highestBidder == null ? "-" : "$" + highestBid + " " + highestBidder.username;
		auctionPanel.transform.Find("Panel/BidderText").GetComponent<Text>().text = Texts.inst.get("BIDDING") + ": " + currentBidderUsername;
		
		string history = string.Empty;
		foreach (BidItem item in bidHistory)
		{
			history += item.username + ": " + (item.bid > 0 ? "$" + item.bid : Texts.inst.get("pass")) + "\n";
		}
		auctionPanel.transform.Find("Panel/HistoryText").GetComponent<Text>().text = history;
		
		bool isMyBid = _model.player != null  &&  currentBidderID == _model.player.playerID;
		auctionPanel.transform.Find("Panel/BidInputField").GetComponent<InputField>().text = (highestBid + 10).ToString();
		auctionPanel.transform.Find("Panel/BidButton").GetComponent<Button>().interactable = isMyBid  &&  _model.player.money > highestBid;
		auctionPanel.transform.Find("Panel/GiveButton").GetComponent<Button>().interactable = isMyBid;
	}
	
	private void onBidClick()
	{
		int bid = Utils.parseInt(auctionPanel.transform.Find("Panel/BidInputField").GetComponent<InputField>().text);
		// The server refuses a bid under the highest one; a bid of 0 would open an auction nobody bid in.
		if (bid <= highestBid)
		{
			return;
		}
		
		sendGame("bid_land", new BidLandRequestCmd(bid, auctionLandID));
	}
	
	/// <summary>
	/// Leaves the auction; the panel comes back with the next player_bid while others still bid.
	/// </summary>
	private void onGiveClick()
	{
		auctionPanel.SetActive(false);
		
		sendGame("give_land", new GiveLandRequestCmd(auctionLandID));
	}
	
	/// <summary>
	/// Money changed (a mortgage): the buy button and the auction's bid button follow the new balance.
	/// </summary>
	public void updateForSaleAndAuctionPanels()
	{
		if (forSalePanel.activeSelf)
		{
			showForSalePanel(forSaleLandID);
		}
		if (auctionPanel.activeSelf)
		{
			showBidPanel(auctionLandID);
		}
	}
	
	public void showRentPanel(int rent, PlayerVO loser, PlayerVO winner)
	{
		if (loser == null  ||  winner == null)
		{
			Utils.trace("[ERROR] rent players not found");
			return;
		}
		
		rentPanel.SetActive(true);
		GameObject panel = Utils.FindInactiveGameObject(rentPanel, "Panel");
		panel.GetComponent<Position2D>().setView(is3DView);
		
		rentPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("RENT");
		rentPanel.transform.Find("Panel/Text").GetComponent<Text>().text = loser.username + " " + Texts.inst.get("paid") + " $" + rent + " " + Texts.inst.get("to") + " " + winner.username;
		
		StartCoroutine(HidePanelAfter(2.3f, rentPanel));
	}
	
	/// <summary>
	/// Another player mortgaged or redeemed a land.
	/// </summary>
	public void showMortagePanel(PlayerVO player, int landID, bool mortaging)
	{
		CardVO card = getPropertyCardByID("land" + landID);
		string landName = card == null ? string.Empty : getCardName(card);
		
		mortagedPanel.SetActive(true);
		mortagedPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = mortaging ? Texts.inst.get("MORTGAGED") : Texts.inst.get("UNMORTGAGED");
		mortagedPanel.transform.Find("Panel/Text").GetComponent<Text>().text = player.username + " " + (mortaging ? Texts.inst.get("mortgaged") : Texts.inst.get("unmortgaged")) + " " + landName;
		
		StartCoroutine(HidePanelAfter(2.3f, mortagedPanel));
	}
	
	/// <summary>
	/// Pass-and-play: covers the board until the named player has the device and presses OK. Robots
	/// need no device, as in SinglePlayerServer.passToPlayer.
	/// </summary>
	public void showPassToPlayerPanel(PlayerVO player)
	{
		if (player == null  ||  player.playerID < 0)
		{
			return;
		}
		
		passToPlayerPanel.SetActive(true);
		passToPlayerPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("PASS THE DEVICE TO");
		passToPlayerPanel.transform.Find("Panel/Text").GetComponent<Text>().text = player.username;
		passToPlayerPanel.transform.Find("Panel/PawnImage").GetComponent<Image>().sprite = player.pawnID == string.Empty ?
			Resources.Load<Sprite>("Images/pawns/default_" + player.colorID) : Resources.Load<Sprite>("Images/pawns/" + player.pawnID);
	}
	
	/// <summary>
	/// The trade button opens the list of opponents (tradeButtons); picking one opens an empty offer.
	/// </summary>
	private void onTradeClick()
	{
		optionsMenu.SetActive(false);
		if (tradeButtons.activeSelf)
		{
			tradeButtons.SetActive(false);
			return;
		}
		
		tradeOpponents = new List<PlayerVO>();
		foreach (PlayerVO p in players)
		{
			if (p != _model.player  &&  !p.bancrpted)
			{
				tradeOpponents.Add(p);
			}
		}
		
		Button[] tradeWithButtons = tradeButtons.GetComponentsInChildren<Button>(true);
		for (int i = 0; i < tradeWithButtons.Length; i++)
		{
			tradeWithButtons[i].gameObject.SetActive(i < tradeOpponents.Count);
			if (i < tradeOpponents.Count)
			{
				tradeWithButtons[i].GetComponentInChildren<Text>().text = tradeOpponents[i].username;
			}
		}
		tradeButtons.SetActive(true);
	}
	
	private void onTradeWithClick(int index)
	{
		tradeButtons.SetActive(false);
		cancelFastPlay();
		
		foreach (CardVO card in propertyCards)
		{
			card.tradeSelected = false;
		}
		PlayerVO other = tradeOpponents[index];
		_model.player.tradeMoney = 0;
		other.tradeMoney = 0;
		
		showTradePanel(_model.player, other, false, false, null);
	}
	
	/// <summary>
	/// fromPlayer offers to toPlayer. isOffer: an offer received (answered by toPlayer); isOver: the
	/// finished trade with the switchedCards; neither: the local player composes an offer.
	/// </summary>
	public void showTradePanel(PlayerVO fromPlayer, PlayerVO toPlayer, bool isOffer, bool isOver, List<CardVO> switchedCards)
	{
		tradeButtons.SetActive(false);
		tradePanel.SetActive(true);
		tradePanel.GetComponent<TradePanel>().show(fromPlayer, toPlayer, isOffer, isOver, switchedCards);
	}
	
	public void SetStatus(string status)
	{
		statusImage.SetActive(true);
		statusImage.GetComponentInChildren<Text>().text = status;
		
		StartCoroutine(HidePanelAfter(3f, statusImage));
	}
	
	public IEnumerator HidePanelAfter(float secs, GameObject panel)
	{
		yield return new WaitForSeconds(secs);
		
		panel.SetActive(false);
	}
	
	/// <summary>
	/// One popup (Prefabs/AchievementPopup) per unlocked achievement; AchievementMono on its child
	/// fills it and destroys it when closed.
	/// </summary>
	public void showAchievement(Achievement achievement)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/AchievementPopup"));
		popup.transform.SetParent(uiCanvas.transform, false);
		popup.GetComponentInChildren<AchievementMono>().setData(achievement);
		
		SoundUtils.instance.playSound(SoundUtils.ACHIEVEMENT, 0f, -1);
	}
}
