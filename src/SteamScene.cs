/*
 * Logs the player in through Steam. Start reads the Steam ID and a cleaned persona name, then
 * requests the public profile XML. Success, failure and timeout all lead to registerLoginUser,
 * which calls the registration URL. onRegisterResult parses the comma-separated reply, fills the
 * model, may upload the Elo score to a Steam leaderboard, and loads the lobby. The logginIn flag
 * drives the waiting cover on every update, and each end state clears it. A taken nickname opens
 * an input popup and repeats the registration with the name the player enters.
 */
using System;
using System.Text;

using System.Xml.Linq;
using Steamworks;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

using Elnovex;
using Oblalin.Client;

public class SteamScene : Oblalin.Client.OblalinMonoBehaviour {
	private ModelLocator model;	
	private GameObject uiCanvas;
	private Button guestButton, loginRegisterButton, facebookLoginButton, backButton;
	private Button loginButton, registerButton;
	private Canvas buttonsCanvas;
	private GameObject loginCanvas;
	private Text usernameError, passwordError;
	private InputField usernameInput, passwordInput;
	private string fbResultUsername = string.Empty, fbResultOrigUsername = string.Empty, fbResultExtID = string.Empty;
	private GameObject waitingCover;
	private string urlLoginFB = string.Empty;
	/// <summary>
	/// Starts true, so the waiting cover shows from the first update until a result path sets it
	/// false.
	/// </summary>
	private bool logginIn = true;
	private int fbResultID;

	/// <summary>
	/// fullName and avatarURL stay empty when the profile request fails or lacks those tags.
	/// </summary>
	private string steamID = string.Empty, steamName = string.Empty, fullName = string.Empty, avatarURL = string.Empty;
	/// <summary>
	/// Both CallResult fields are created at the end of Start. They must exist before
	/// onRegisterResult calls leaderboardHandler.Set.
	/// </summary>
	private Steamworks.CallResult<LeaderboardScoreUploaded_t> m_callResultUploadScore;

	void Start() {
		model = ModelLocator.getInstance();
		// setupUI runs before the Steam check, so the popup manager is already active when the
		// failure popup is shown.
		setupUI();


		if (!SteamManager.Initialized) {
			PopupManager.instance.ShowPopup(
				"Unable to initialize Steam. Please login to Steam and try again");
			Utils.trace("Unable to initialize Steam. Please login to Steam and try again");
			// Clearing the flag hides the waiting cover. Returning here means no request is sent
			// and no CallResult is created.
			logginIn = false;
			return;
		}

		steamID = SteamUser.GetSteamID().ToString();
		steamName = SteamFriends.GetPersonaName();
		// Replace removes every occurrence, so each loop body runs at most once. Example: "John
		// (Doe), Jr" becomes "JohnDoeJr". The result is used as the username and in later popup
		// text.
		while (steamName.IndexOf(" ") >= 0) {
			steamName = steamName.Replace(" ", string.Empty);
		}
		while (steamName.IndexOf(",") >= 0) {
			steamName = steamName.Replace(",", string.Empty);
		}
		while (steamName.IndexOf("'") >= 0) {
			steamName = steamName.Replace("'", string.Empty);
		}
		while (steamName.IndexOf("(") >= 0) {
			steamName = steamName.Replace("(", string.Empty);
		}
		while (steamName.IndexOf(")") >= 0) {
			steamName = steamName.Replace(")", string.Empty);
		}
		while (steamName.IndexOf("%") >= 0) {
			steamName = steamName.Replace("%", string.Empty);
		}


		string apiURL = "http://steamcommunity.com/profiles/" + steamID + "/?xml=1";
		WWWClient userRequest = new WWWClient(this, apiURL);
		// All three outcomes call registerLoginUser, so registration goes on with whatever profile
		// data was read. The limit is 8 seconds.
		userRequest.OnDone = onUserDataResult; 
		userRequest.Request();
		userRequest.OnFail = onUserDataFailed;
		userRequest.OnDisposed = onUserDataTimedOut;
		userRequest.Timeout = 8f;

		Utils.trace(steamName + " | " + steamID);

		m_callResultUploadScore = CallResult<LeaderboardScoreUploaded_t>.Create(OnScoreUploadResult);
		leaderboardHandler = CallResult<LeaderboardFindResult_t>.Create(onLeaderBoard);
	}

	private void setupUI() {
		// GameObject.Find only returns active objects and gives null for a missing name, which
		// makes GetComponent throw. The waiting cover and popup manager are looked up under the
		// canvas with Utils.FindInactiveGameObject instead.
		uiCanvas = GameObject.Find("UI Canvas");
		waitingCover = Utils.FindInactiveGameObject(uiCanvas, "WaitingCanvas");
		
		Image logoImage = GameObject.Find("LogoImage").GetComponent<Image>();
		Utils.addEventListener(logoImage, onLogoClick, EventTriggerType.PointerClick);

		backButton = GameObject.Find("BackButton").GetComponent<Button>();
		backButton.onClick.AddListener(() => { onBackClick(); });

		Text versionText = GameObject.Find("VersionText").GetComponent<Text>();
		versionText.text = Texts.inst.get("Version") + " " + Application.version;

		GameObject popupManager = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");
		popupManager.SetActive(true);
	}
	
	private void onUserDataResult(WWW www) {
		Utils.trace("onUserDataResult:: " + (www == null? "null" : www.text));

		try {
			string xml = www.text;
			
			// The values are cleared before parsing. A missing profile root makes Element return
			// null and the next Element call throw, which the catch reports before registration
			// continues.
			avatarURL = string.Empty;
			fullName = string.Empty;
			XDocument steamDoc = XDocument.Parse(xml);
			XElement avatarTag = steamDoc.Element("profile").Element("avatarFull");
			XElement fullNameTag = steamDoc.Element("profile").Element("realname");
			
			if(avatarTag != null) {
				avatarURL = avatarTag.Value;
			}
			
			if(fullNameTag != null) {
				fullName = fullNameTag.Value;
			}
		} catch(Exception e) {
			// The same text goes to the local trace and to model.reportProblem.
			Utils.trace("[ERROR][STEAM] Steam user error: " + steamID + " | " + steamName + " | " + fullName + " | " + avatarURL + " | " + e.Message);
			model.reportProblem("[ERROR][STEAM] Steam user error: " + steamID + " | " + steamName + " | " + fullName + " | " + avatarURL + " | " + e.Message);
		}

		registerLoginUser(steamID, steamName, fullName, avatarURL);
	}

	private void onUserDataFailed(WWW www) {
		Utils.trace("onUserDataFailed:: " + (www == null? "null" : www.text));
		registerLoginUser(steamID, steamName, fullName, avatarURL);
	}

	private void onUserDataTimedOut() {
		Utils.trace("onUserDataTimedOut");
		registerLoginUser(steamID, steamName, fullName, avatarURL);
	}

	private void registerLoginUser(string id, string username, string name, string avatar) {

		Utils.trace("[STEAM] registerLoginUser id: " + id + " [username]: " + username + " [name]: " + name + " [avatar]: " + avatar);

		// Any name containing "/" or ":" is replaced by "user". An empty username then falls back
		// to this name.
		if (name.IndexOf("/") != -1 || name.IndexOf(":") != -1) {
			name = "user";
		}

		if (username.Length == 0) {
			username = name;
		}

		// The avatar URL is sent as a base64 path segment. Username and name are percent-escaped.
		byte[] binaryAvatar = Encoding.UTF8.GetBytes(avatar);
		string base64Avatar = Convert.ToBase64String(binaryAvatar);

		string registerURL = Config.REGISTER_STEAM_URL + "/id/" + id
		                                                              + "/username/" + Uri.EscapeDataString(username)
		                                                              + "/name/" + Uri.EscapeDataString(name)
		                                                              + "/avatar/" + base64Avatar;

		// These removals apply to the whole URL, including the Config prefix and the ID.
		while (registerURL.IndexOf(" ") >= 0) {
			registerURL = registerURL.Replace(" ", string.Empty);
		}

		while (registerURL.IndexOf("|") >= 0) {
			registerURL = registerURL.Replace("|", string.Empty);
		}

		while (registerURL.IndexOf("<") >= 0) {
			registerURL = registerURL.Replace("<", string.Empty);
		}

		while (registerURL.IndexOf(">") >= 0) {
			registerURL = registerURL.Replace(">", string.Empty);
		}

		Utils.trace("[STEAM] registerLoginUser URL: " + registerURL);
		WWWClient regRequest = new WWWClient(this, registerURL);
		// OnDone goes to onRegisterResult, OnFail to onRegisterFailed and OnDisposed to
		// onRegisterTimeout, with an 8-second limit.
		regRequest.OnDone = onRegisterResult; 
		regRequest.Request();
		regRequest.OnFail = onRegisterFailed;
		regRequest.OnDisposed = onRegisterTimeout;
		regRequest.Timeout = 8f;
	}

	private void onRegisterFailed(WWW www) {
		Utils.trace("[ERROR] onRegisterFailed " + www.text);
		// The popup shows the WWW error, while the trace logs the response text.
		PopupManager.instance.ShowPopup("Register failed. Reason: " + www.error);
		logginIn = false;
	}

	private void onRegisterTimeout() {
		Utils.trace("[ERROR] onRegisterTimeout ");
		PopupManager.instance.ShowPopup("Register Timed out. Do you have internet? Please try again");
		logginIn = false;
	}

	/// <summary>
	/// A reply of "nickname_taken" asks for a new name. A reply starting with "9," is a success
	/// list with at least six fields: index 1 is the nickname, 2 the player ID, 4 the coins and 5
	/// the Elo points. Indexes 0 and 3 are not read. Any other reply is shown raw as a failure.
	/// </summary>
	private void onRegisterResult(WWW www) {
		string response = www.text;
		Utils.trace("Register RESULT: " + response);

		if (response == "nickname_taken") {
			// After a retry, steamName holds the last name the player entered, so the message
			// quotes that name.
			showProblematicNickname("'" + steamName + "' " + Texts.inst.get("Nickname is taken"));
		
		} else if (response.IndexOf("9,") == 0) {

			string[] responseArr = response.Split(',');

			if (responseArr == null) {
				PopupManager.instance.ShowPopup("Register Response Error");
				logginIn = false;
				return;
			}

			if (responseArr.Length < 6) {
				Utils.trace("[ERROR] RESPONSE ARR: " + response);
				PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Response error: " + response));
				logginIn = false;
				return;
			}

			string nickname = responseArr[1];
			string playerID = responseArr[2];
			string coins = responseArr[4];
			int eloPoints = Utils.parseInt(responseArr[5]);

			model.selfPlayerInfo.nickname = nickname;
			model.selfPlayerInfo.id = Utils.parseInt(playerID);
			// The avatar and external ID come from the Steam data, not from the reply.
			model.selfPlayerInfo.avatar = avatarURL;
			model.selfPlayerInfo.externalID = steamID;
			model.selfPlayerInfo.eloPoints = eloPoints;
			model.numCoins = Utils.parseInt(coins);
			model.selfPlayerInfo.role = ModelLocator.ROLE_REGISTERED;
			logginIn = false;
			// Zero Elo skips the leaderboard. Otherwise the "Top Steam Players" board is found or
			// created, sorted descending, and its result goes to onLeaderBoard. The lobby loads
			// right away without waiting for it.
			if (eloPoints != 0){
				SteamAPICall_t ret = SteamUserStats.FindOrCreateLeaderboard("Top Steam Players", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
				leaderboardHandler.Set(ret);
			}

			Scenes.Load("LoggedLobbyScene");
		} else {
			PopupManager.instance.ShowPopup("Register failed. Reason: " + response);
			logginIn = false;
		}
	}

	CallResult<LeaderboardFindResult_t> leaderboardHandler;
	/// <summary>
	/// If the board is found, the current Elo is uploaded with ForceUpdate, which replaces the
	/// stored score even when the new one is lower. The upload result goes to OnScoreUploadResult.
	/// </summary>
	void onLeaderBoard(LeaderboardFindResult_t data, bool failure)
	{
		if(data.m_bLeaderboardFound == 0)
		{
			Debug.Log("Leaderboard not found");
			return;
		}
		SteamLeaderboard_t currentLeaderboard = data.m_hSteamLeaderboard;
		int steamScore = model.selfPlayerInfo.eloPoints;
		SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(currentLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, steamScore,new int[0], 0);
		m_callResultUploadScore.Set(hSteamAPICall);
	}

	void OnScoreUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
	{
		// Success needs both the success flag set to 1 and no call failure.
		if (pCallback.m_bSuccess == 1 && !failure)
		{
			Debug.Log("Score uploaded and m_nScore is : " + pCallback.m_nScore);
		}
		else
			Debug.Log("There was an error uploading the LeaderboardScoreUploaded_t.");
	}

	/// <summary>
	/// The button index is ignored. The entered text replaces steamName without the character
	/// stripping done in Start, and registration runs again.
	/// </summary>
	private void showProblematicNickname(string errID) {
		PopupManager.instance.ShowInputPopup(
			Texts.inst.get("Select username") + "\n\n<color=highlight>" + errID + "</color>",
			string.Empty,
			string.Empty,
			"OK", 
			(responseStr, buttonIndex) => {
				steamName = responseStr;
				registerLoginUser(steamID, steamName, fullName, avatarURL);
			}
		);
	}
	
	private void OnHideUnity(bool isGameShown) {
	}
	
	private void onLogoClick(Image target) {
		Application.OpenURL(Config.WEB_URL);
	}
	
	private void onBackClick() {
		Utils.trace("onBackClick");
		Scenes.Load("InitScene");
	}
	
	private void onExitClick() {
		Application.Quit();
	}
	
	private void OnDestroy() {
		// Stops any coroutines running on this behaviour when it is destroyed, for example on a
		// scene change.
		StopAllCoroutines ();
	}

	protected override void OblalinUpdate ()
	{
		base.OblalinUpdate();

		if (waitingCover != null) {
			// The cover is toggled only when its state differs from logginIn.
			if (logginIn != waitingCover.activeSelf) {
				waitingCover.SetActive(logginIn);
			}
		}

		// Escape acts like the back button and returns to InitScene.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			onBackClick();
		}
	}
}
