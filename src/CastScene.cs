/*
 * Lets a user watch a running game by pass code. Start builds the UI and opens a socket connection
 * stored in the shared model; a "connecting" overlay stays up until onConnect swaps it for the
 * watch panel. joinWatchRoom splits the code into a game-type digit and a room id, then loads
 * MonopolyScene in watch mode. A failed connection or disconnect shows a popup that returns to the
 * start scene, and back or Escape closes the connection first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Elnovex;
using Oblalin.Client;

public class CastScene : OblalinMonoBehaviour
{
	private ModelLocator model = ModelLocator.getInstance();
	private Button backButton;
	private Button exitButton;
	private GameObject connectCanvas;
	private GameObject uiCanvas;

    private GameObject watchPanel;    

   	private bool clientDropped = false;    


	protected override void Awake ()
	{			
		base.Awake ();

	}


	// Use this for initialization
	void Start ()
	{


		model = ModelLocator.getInstance ();
		setupUI ();

        // The connection is kept in the model rather than in this scene, so the watch response and
        // later scenes can reach it; callbacks are set before Connect.
        model.watchConnection = new UnitySocketClient (Config.BGO_HOST, Config.GAME_PORT);
		model.watchConnection.RegisterPacketHandler (FireSocket.Packets.Commands.WATCH_RESPONSE, onWatchResponse);            
		model.watchConnection.onConnectCallback = this.onConnect;
		model.watchConnection.onFailedCallback = this.onFailed;
        model.watchConnection.onDisconnectCallback = this.onDisconnected;
		model.watchConnection.Connect ();
	}


	private void setupUI() 
	{
		uiCanvas = GameObject.Find ("UI Canvas");
        watchPanel = Utils.FindInactiveGameObject(uiCanvas, "WatchPanel");
		GameObject popupManager = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");
		popupManager.SetActive(true);

		backButton = GameObject.Find ("BackButton").GetComponent<Button>();

		backButton.onClick.AddListener(() => {
					   onBackClick();
				   });


		var titleText = GameObject.Find("UI Canvas/TitleText").GetComponent<Text>();
		
		titleText.text = Texts.inst.get(titleText.text).ToUpper();
		
		// additional text
		var mainPanel = Utils.FindInactiveGameObject(watchPanel, "YellowPanel");

		mainPanel.transform.Find("TitleText").GetComponent<Text>().text = 
			Texts.inst.get("WATCH ON TV");
		mainPanel.transform.Find("MessageText").GetComponent<Text>().text = 
			Texts.inst.get("Once you start a game with your friends or family, simply show this screen on your TV and enter the pass code from your game's options menu"); 
		mainPanel.transform.Find("CodeText").GetComponent<Text>().text = 
			Texts.inst.get("Enter code below"); 
		mainPanel.transform.Find("WatchButton/Text").GetComponent<Text>().text = 
			Texts.inst.get("JOIN GAME");     

		mainPanel.transform.Find("WatchButton").GetComponent<Button>().onClick.AddListener (() => {
			joinWatchRoom();
		});
		
		// Hidden until the connection succeeds; the connecting canvas is what the user sees
		// meanwhile.
		watchPanel.SetActive(false);

		connectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ConnectCanvas");
		var ccText = connectCanvas.GetComponentInChildren<Text>();
		ccText.text = Texts.inst.get("Connecting..");


    }

    private void onConnect(bool isReconnect)
    {
        Utils.trace("[INFO] onConnect isReconnect:" + isReconnect);
        clientDropped = false;
        connectCanvas.SetActive(false);
        watchPanel.SetActive(true);
    }

    private void onWatchResponse(Packet packet)
    {
        // A non-zero error code is stored in a static on MonopolyScene, where the loaded game
        // scene can read it; zero is ignored.
        var watchResponse = (WatchResponseCmd) packet.message;

        if (watchResponse.errorCode != 0)
            MonopolyScene.pendingWatchResult = watchResponse.errorCode;
    }

    private void onFailed (bool isReconnect)
    {
        Utils.trace("[INFO] onConnectFailed->>calling onDisconnect");
        // Connection failure and disconnect share one path, so both show the same popup.
        onDisconnected (isReconnect);
    }
    
    private void onDisconnected(bool isReconnect)
    {
        Utils.trace("[INFO] onDisconnected");
		
		PopupManager.instance.ShowPopup(
			Texts.inst.get("Connection failed. Please try again"),
		    Texts.inst.get("OK"),
			delegate(int buttonIndex) 
			{
				Scenes.Load("InitScene");
				
			});
	}


	public void joinWatchRoom() {

        string fullCode = GameObject.Find("CodeInputField").GetComponent<InputField>().text;  

        // Rejects an empty code or one that Utils.parseInt reads as 0.
        if(fullCode.Length == 0 || Utils.parseInt(fullCode) == 0 || fullCode == string.Empty) {
            PopupManager.instance.ShowPopup(Texts.inst.get("Invalid code or the game room does not exist!"));
            return;
        }

        // The first digit picks the game type, counting from 1, and the rest is the room id. For
        // example, "31234" gives index 2 and room "1234".
        string gameTypePrefix = fullCode.Substring(0, 1);
        int gameTypeIndex = Utils.parseInt(gameTypePrefix)-1;
        string roomIdStr = fullCode.Substring(1);

        if (gameTypeIndex < 0 || gameTypeIndex >= model.gameTypes.Length) {                        
            PopupManager.instance.ShowPopup(Texts.inst.get("Invalid code or the game room does not exist!"));
            return;
        }

        model.roomID = Utils.parseInt(roomIdStr);
        model.gameType = model.gameTypes[gameTypeIndex];
        // The room id is passed both through the model and as a scene argument.
        Scenes.Load("MonopolyScene", "roomID", roomIdStr, "isWatch", "true");
		
	}

	public void OnSceneExit () {
		Debug.Log ("ON SCENE EXIT !!!");
	}
	
	private void onBackClick() 
	{
		endConnection();

		Scenes.Load("InitScene");
	}

	private void endConnection ()
	{
		if (model.watchConnection != null) {
                // The connection is closed and then removed from the model, so no later scene sees
                // it.
                model.watchConnection.Disconnect(false, true);
		}
	
		clientDropped = false;
	   
	   model.watchConnection = null;

	}

	protected override void OblalinUpdate()
	{

		base.OblalinUpdate ();

		if (Time.time >= nextUpdate) {
			nextUpdate = Mathf.FloorToInt (Time.time) + 1;
			UpdateEverySecond ();
		}

		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			onBackClick ();
		}

	}

	private int nextUpdate = 1;

	void UpdateEverySecond ()
	{

	}
	

}
