/*
 * Runs the sign-in screen: it wires up the buttons and translated labels, can log in on its own
 * from saved credentials, and offers guest, username/password, lost-password and Facebook sign-in.
 * Each path sends an HTTP request through WWWClient or UnityWebRequest. On success, onLoginResult
 * or onGuestLoginResult copy the server's JSON into model.selfPlayerInfo and load
 * LoggedLobbyScene. The logginIn flag is the shared busy state: request paths set it, their
 * callbacks clear it, and OblalinUpdate shows the waiting cover to match it every frame. The
 * Facebook path runs SDK or browser login, then a Graph /me query, a registration request, an
 * optional nickname change, and finally facebookDone, which reuses onLoginResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Facebook.Unity;
using SimpleLongJSON;
using Elnovex;
using Oblalin.Client;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System;


/// <summary>
/// Per-frame work goes through the OblalinUpdate override from the base class, not through a Unity
/// Update method.
/// </summary>
public class OnlineScene : OblalinMonoBehaviour {
	private ModelLocator model;
	private GameObject uiCanvas;
	private Button guestButton;
	private Button loginRegisterButton;
	private Button facebookLoginButton;
	private Button backButton;
	private Button exitButton;
	private Button loginButton;
	private Button registerButton;
	private Canvas buttonsCanvas;
	private GameObject loginCanvas;
	private Text usernameError, passwordError;
	private InputField usernameInput, passwordInput;
	private GameObject waitingCover;

	/// <summary>
	/// These hold the Facebook registration reply between asynchronous callbacks. fbResultUsername
	/// is the nickname the player typed. fbResultOrigUsername is the server's name, which is used
	/// when the nickname change fails.
	/// </summary>
	private string fbResultUsername = string.Empty;
	private string fbResultOrigUsername = string.Empty;
	private string fbResultExtID = string.Empty;
	private int fbResultID;
	private string urlLoginFB = string.Empty;

	/// <summary>
	/// A new GUID is made for each scene instance. It is sent as the OAuth state and reused as the
	/// key when polling for the desktop token, so the poll is tied to this login attempt.
	/// </summary>
	private string fbTokenKey = Guid.NewGuid().ToString();

	/// <summary>
	/// While this is true, OblalinUpdate keeps the waiting cover visible. The cover stays up until
	/// some callback sets it back to false.
	/// </summary>
	private bool logginIn = false;
	
	private void Start() {
		model = ModelLocator.getInstance();

		setupUI();
		realInit();

		// The login canvas is hidden only after setupUI has run, because GameObject.Find returns
		// only active objects. If it were hidden earlier, the lookups of its inputs, buttons and
		// texts would fail.
		loginCanvas.SetActive(false);
		// Found and hidden in one step while still active. Once it is deactivated, GameObject.Find
		// can no longer locate it.
		GameObject.Find("ExitButton").SetActive(Application.platform == RuntimePlatform.Android);
		
		// The flag lives on the shared model, so FB.Init runs once even when this scene is loaded
		// again. It is set before the call, so an Init that throws is not retried.
		if(!model.fbInited) {
			model.fbInited = true;
			try {
				FB.Init(OnInitComplete, OnHideUnity);
			} catch (Exception e) {
				Utils.trace("[ERROR] FB INIT exception: " + e.Message);
			} 
		}
	}
	private void setupUI() {
		uiCanvas = GameObject.Find("UI Canvas");
		// The waiting cover and the popup manager are looked up under the canvas with
		// FindInactiveGameObject. The other lookups in this method use GameObject.Find, which
		// returns only active objects.
		waitingCover = uiCanvas.FindInactiveGameObject("WaitingCanvas");

		guestButton = GameObject.Find("GuestButton").GetComponent<Button>();
		guestButton.onClick.AddListener(()=> {
			onGuestClick();
		});

		loginRegisterButton = GameObject.Find("LoginRegisterButton").GetComponent<Button>();
		loginRegisterButton.onClick.AddListener(()=> {
			onLoginRegisterClick();
		});

		facebookLoginButton = GameObject.Find("FacebookLoginButton").GetComponent<Button>();
		facebookLoginButton.onClick.AddListener(()=> { onFBLoginClick(); });

		Image logoImage = GameObject.Find("LogoImage").GetComponent<Image>();
		Utils.addEventListener(logoImage, onLogoClick, EventTriggerType.PointerClick);
		
		backButton = GameObject.Find("BackButton").GetComponent<Button>();
		backButton.onClick.AddListener(()=> { onBackClick(); });
		
		exitButton = GameObject.Find("ExitButton").GetComponent<Button>();
		exitButton.onClick.AddListener(()=> { onExitClick(); });

		loginButton = GameObject.Find("LoginButton").GetComponent<Button>();
		loginButton.onClick.AddListener(()=> { onLoginClick(); });

		registerButton = GameObject.Find("RegisterButton").GetComponent<Button>();
		registerButton.onClick.AddListener(()=> { onRegisterClick(); });
		
		usernameInput = GameObject.Find("UsernameInput").GetComponent<InputField>();
		passwordInput = GameObject.Find("PasswordInput").GetComponent<InputField>();

		usernameError = GameObject.Find("UsernameErrorText").GetComponent<Text>();
		passwordError = GameObject.Find("PasswordErrorText").GetComponent<Text>();

		// texty
		guestButton.GetComponentInChildren<Text>().text = Texts.inst.get(guestButton.GetComponentInChildren<Text>().text);
		facebookLoginButton.GetComponentInChildren<Text>().text = Texts.inst.get(facebookLoginButton.GetComponentInChildren<Text>().text);
		loginRegisterButton.GetComponentInChildren<Text>().text = Texts.inst.get("Login") + " / " + Texts.inst.get("Register");

		loginButton.GetComponentInChildren<Text>().text = Texts.inst.get(loginButton.GetComponentInChildren<Text>().text);
		registerButton.GetComponentInChildren<Text>().text = Texts.inst.get(registerButton.GetComponentInChildren<Text>().text);

		buttonsCanvas = GameObject.Find("ButtonsCanvas").GetComponent<Canvas>();
		loginCanvas = GameObject.Find("LoginCanvas");

		Text fieldtext1 = GameObject.Find("UsernameText").GetComponent<Text>();
		Text fieldtext2 = GameObject.Find("PasswordText").GetComponent<Text>();
		fieldtext1.text = Texts.inst.get(fieldtext1.text);
		fieldtext2.text = Texts.inst.get(fieldtext2.text);

		Text lostPassText = GameObject.Find("LostPasswordText").GetComponent<Text>();
		GameObject underlineImage = GameObject.Find("UnderlineImage");
		lostPassText.text = Texts.inst.get(lostPassText.text);
		// The underline is 75% of the label's width and 3 units high. For example, a label 200
		// wide gives an underline of 150 by 3.
		underlineImage.GetComponent<Image>().rectTransform.SetSize(new Vector2(lostPassText.rectTransform.GetSize().x * 0.75f, 3));

		Utils.addEventListener(lostPassText, onLostPassClick, EventTriggerType.PointerDown);

		// Only the username error is cleared here. onLoginClick clears both before it validates.
		usernameError.text = string.Empty;

		Text versionText = GameObject.Find("VersionText").GetComponent<Text>();
		versionText.text = Texts.inst.get("Version") + " " + Application.version;

		GameObject popupManager = uiCanvas.FindInactiveGameObject("PopupManager");
		popupManager.SetActive(true);

		// The cover starts visible. On the first OblalinUpdate it is turned off unless realInit
		// has set logginIn for an automatic login.
		waitingCover.SetActive(true);
	}


	private void realInit() {
		// Automatic login needs all three: the saved rememberMe flag equals 1, model.clientDropped
		// is false, and the dontLogin scene parameter is empty.
		if(PlayerPrefs.GetInt("rememberMe") == 1 &&
		   !model.clientDropped &&
		   Scenes.getParam("dontLogin") == string.Empty) {
			
			model.selfPlayerInfo.nickname = PlayerPrefs.GetString("rememberMeUsername");
			model.selfPlayerInfo.password = PlayerPrefs.GetString("rememberMePassword");
			model.selfPlayerInfo.id = PlayerPrefs.GetInt("rememberMeID");

			logginIn = true;

			// Credentials go into URL path segments, so they are escaped. For example, the
			// nickname "a b/c" becomes "a%20b%2Fc" and cannot split the path.
			var client = new WWWClient(this, Config.LOGIN_URL + "/username/" + Uri.EscapeDataString(model.selfPlayerInfo.nickname) + "/password/" + Uri.EscapeDataString(model.selfPlayerInfo.password) + "/gameID/" + Config.GAME_ID);
			client.OnDone = this.onLoginResult;
			client.Request();
			client.OnFail = this.onLoginFailed;
			client.OnDisposed = this.onLoginTimeout;
			client.Timeout = 8;

		}

	}

	/// <summary>
	/// FB.Init needs an init callback and a hide-Unity callback. Both do nothing here.
	/// </summary>
	private void OnInitComplete() {
	}
	 
	private void OnHideUnity(bool isGameShown) {
	}

	private void onLoginResult(WWW www) {
		Debug.Log("LoginDone");
		logginIn = false;
		
		// A body of exactly "1" is handled as rejected credentials. Clearing rememberMe stops the
		// next start from trying the same saved pair again.
		if(www.text == "1") {
			PlayerPrefs.SetInt("rememberMe", 0);
			PopupManager.instance.ShowPopup(Texts.inst.get("Wrong username or password"));
			
		} else {
			try {
				// A parse error or a failed field read lands in the catch below. It shows the
				// generic failure popup and stays on this scene.
				JSONNode info = JSON.Parse(www.text);
				
				string nick = info["nickname"].Value;
				string pass = info["password"].Value;

				model.selfPlayerInfo.nickname = nick;
				model.selfPlayerInfo.password = pass;
				model.selfPlayerInfo.id = Utils.parseInt(info["id"].Value);
				model.selfPlayerInfo.firstName = info["first_name"].Value;
				model.selfPlayerInfo.lastName = info["last_name"].Value;
				model.selfPlayerInfo.avatar = info["avatar_thumb"].Value;
				
				model.numCoins = Utils.parseInt(info["coins"].Value);
				model.selfPlayerInfo.age = Utils.parseInt(info["age"].Value);
				model.selfPlayerInfo.gender = info["gender"].Value;
				model.selfPlayerInfo.eloPoints = Utils.parseInt(info["elo_points"].Value);
				model.selfPlayerInfo.vip = false;
				// An external_id of "" or "0" becomes an empty string, and any other value is
				// kept. For example, "0" gives "" and "12345" gives "12345".
				model.selfPlayerInfo.externalID = info["external_id"].Value != string.Empty && info["external_id"].Value != "0" ? info["external_id"].Value : string.Empty;
				model.selfPlayerInfo.role = Utils.parseInt(info["role"].Value);
				
				// Credentials are saved only for accounts whose role is above guest and whose
				// external_id is exactly "0". Guests and accounts with any other external_id,
				// including an empty one, are not remembered.
				if(model.selfPlayerInfo.role > ModelLocator.ROLE_GUEST && info["external_id"].Value == "0") {
					//enable rememberme
					PlayerPrefs.SetInt("rememberMe", 1);
					PlayerPrefs.SetString("rememberMeUsername", nick);
					PlayerPrefs.SetString("rememberMePassword", pass);
					PlayerPrefs.SetInt("rememberMeID", model.selfPlayerInfo.id);
				}
				Scenes.Load("LoggedLobbyScene");
				
			} catch(Exception e) {
				Utils.trace("[ERROR]onLoginResult:" + e.Message);
				PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
			}
			
		}
		
	}
	
	private void onLoginFailed(WWW www) {
		PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
		logginIn = false;
	}
	
	/// <summary>
	/// The parameter defaults to null, so the method can serve as a WWWClient OnFail delegate and
	/// can also be called with no argument.
	/// </summary>
	private void onGuestLoginFailed(WWW www = null) {
		logginIn = false;
		guestButton.enabled = true;
		PopupManager.instance.ShowPopup(Texts.inst.get("Guest login failed. Please try again"));
	}

	private void onLoginTimeout() {
		logginIn = false;
		PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
	}
	
	private void onGuestLoginTimeout() {
		logginIn = false;
		guestButton.enabled = true;
		PopupManager.instance.ShowPopup(Texts.inst.get("Guest login failed. Please try again"));
	}
	
	private void onGuestClick() {
		// The guest button is disabled to block repeat requests. Each guest result, failure and
		// timeout callback enables it again.
		guestButton.enabled = false;
		logginIn = true;

		var client = new WWWClient(this, Config.GUEST_URL);
		client.OnDone = this.onGuestLoginResult;
		client.Request();
		client.OnFail = this.onGuestLoginFailed;
		client.OnDisposed = this.onGuestLoginTimeout;
		client.Timeout = 8;
	}
	
	private void onGuestLoginResult(WWW www) {
		Debug.Log("LoginDone");
		// A body of "[]" is treated as guest login being refused, and the player is asked to
		// register instead.
		if(www.text == "[]") {
			PopupManager.instance.ShowPopup(Texts.inst.get("You cant use guest account anymore. Please register"));
			logginIn = false;
			guestButton.enabled = true;

		} else {
			Debug.Log("LoginDone");
			// The busy state and the button are reset before parsing, so a parse failure leaves
			// the screen usable. Guest credentials are never written to PlayerPrefs.
			logginIn = false;
			guestButton.enabled = true;
			
			try {
				JSONNode info = JSON.Parse(www.text);
				
				string nick = info["nickname"].Value;
				string pass = info["password"].Value;

				model.selfPlayerInfo.nickname = nick;
				model.selfPlayerInfo.password = pass;
				model.selfPlayerInfo.id = Utils.parseInt(info["id"].Value);
				model.selfPlayerInfo.firstName = info["first_name"].Value;
				model.selfPlayerInfo.lastName = info["last_name"].Value;
				model.selfPlayerInfo.avatar = info["avatar_thumb"].Value;
				
				model.numCoins = Utils.parseInt(info["coins"].Value);
				model.selfPlayerInfo.age = Utils.parseInt(info["age"].Value);
				model.selfPlayerInfo.gender = info["gender"].Value;
				model.selfPlayerInfo.eloPoints = Utils.parseInt(info["elo_points"].Value);
				model.selfPlayerInfo.vip = false;
				model.selfPlayerInfo.externalID = info["external_id"].Value != string.Empty && info["external_id"].Value != "0" ? info["external_id"].Value : string.Empty;
				model.selfPlayerInfo.role = Utils.parseInt(info["role"].Value);
				
				Scenes.Load("LoggedLobbyScene");
				
			} catch(Exception e) {
				Utils.trace("[ERROR]onGuestLoginResult:" + e.Message);
				// Unlike the normal login path, the exception message is added to the popup.
				PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + e.Message);
			}
		}
	}

	//REAL LOGIN
	private void onLoginClick() {

		bool failedVerification = false;
		usernameError.text = string.Empty;
		passwordError.text = string.Empty;

		// Both fields are checked before returning, so both errors can show at once. For example,
		// "abc" with "secret" shows only the username error, and no request is sent.
		if(usernameInput.text.Length < 4) {
			usernameError.text = Texts.inst.get("Enter at least 4 symbols");
			failedVerification = true;
		} 
		
		if(passwordInput.text.Length < 4) {
			passwordError.text = Texts.inst.get("Enter at least 4 symbols");
			failedVerification = true;
		} 

		if(!failedVerification) {
			// The typed values are put on the model first. onLoginResult then overwrites them with
			// the values the server returns.
			model.selfPlayerInfo.nickname = usernameInput.text;
			model.selfPlayerInfo.password = passwordInput.text;

			logginIn = true;
			var client = new WWWClient(this, Config.LOGIN_URL + "/username/" + Uri.EscapeDataString(model.selfPlayerInfo.nickname) + "/password/" + Uri.EscapeDataString(model.selfPlayerInfo.password) + "/gameID/" + Config.GAME_ID);
			client.OnDone = this.onLoginResult;
			client.Request();
			client.OnFail = this.onLoginFailed;
			client.OnDisposed = this.onLoginTimeout;
			client.Timeout = 8;

		} 
	}

	private void onRegisterClick() {
		Scenes.Load("RegisterScene");
	}

	//LOST PASSWORD
	private void onLostPassClick(Text btn) {
		showLostPopUp(string.Empty);
	}

	/// <summary>
	/// errAdd is added to the prompt text. showProblematicLostPass reopens this same popup with a
	/// highlighted error, so an invalid email keeps the popup coming back until the player enters a
	/// valid one or presses Cancel. Button index 0 is the send button.
	/// </summary>
	private void showLostPopUp(string errAdd) {
		PopupManager.instance.ShowInputPopup2(Texts.inst.get("Enter you email and we will send you a new password") + errAdd, string.Empty, string.Empty, Texts.inst.get("Send new password"), Texts.inst.get("Cancel"),
		                                      delegate (string responseStr, int buttonindex) {
		                                      	if(buttonindex == 0) {
		                                      		if(RegexUtilities.IsValidEmail(responseStr)) {	
														var client = new WWWClient(this, Config.FORGOT_URL + "/email/" + Uri.EscapeDataString(responseStr));
														client.OnDone = this.onLostPassResult;
														client.Request();
														client.OnFail = this.onLostPassFailed;
														client.OnDisposed = this.onLostPassTimeout;
														// This request allows a 10 second timeout, where the
														// login requests allow 8.
														client.Timeout = 10;
		                                      		} else {
														showProblematicLostPass(Texts.inst.get("Invalid email"));
													}
		                                      	}
		                                      });
	}

	private void showProblematicLostPass(string errText) {
		showLostPopUp("\n\n<color=highlight>" + errText + "</color>");
	}
	
	private void onLostPassResult(WWW www) {
		// Status 1 reopens the popup with a "does not exist" error, and status 9 confirms the
		// email was sent. Any other value, including an unparsable body, shows nothing.
		int status = Utils.parseInt(www.text);
		if(status == 1) {
			showProblematicLostPass(Texts.inst.get("The email does not exist"));
			
		} else if (status == 9) {
			PopupManager.instance.ShowPopup(Texts.inst.get("New password was sent"));
		}
	}
	
	private void onLostPassFailed(WWW www) {
		PopupManager.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
	}
	
	private void onLostPassTimeout() {
		PopupManager.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
	}

	/// <summary>
	/// The login fields are shown, and LoginRegisterButton is hidden and its Facebook neighbour
	/// moved to its height. The buttons canvas is then pinned to the bottom edge with an inset of
	/// 100 and a height of 300. The button's Y position is read before it is deactivated, because
	/// GameObject.Find cannot find it afterwards.
	/// </summary>
	private void onLoginRegisterClick() {
		Debug.Log("onLoginRegisterClick");
		loginCanvas.SetActive(true);
		float newPosY;
		newPosY = GameObject.Find("LoginRegisterButton").transform.position.y;
		GameObject.Find("LoginRegisterButton").SetActive(false);
		GameObject.Find("FacebookLoginButton").transform.position = new Vector3(GameObject.Find("FacebookLoginButton").transform.position.x, newPosY);
		buttonsCanvas.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 100, 300);
	}

    private void onFBLoginClick() {
        Debug.Log("onFBLoginClick");
        // In the code shown, the button is made interactable again only when CheckForToken gives
        // up.
        facebookLoginButton.interactable = false;

        logginIn = true;
        // Logging out first means the read-permission login below does not reuse an earlier
        // Facebook session.
        FB.LogOut();
        // Android and Apple builds use the SDK login directly. Every other platform opens the
        // OAuth page in the browser, with fbTokenKey as the state, and polls a server for the
        // token.
        if (Config.OS == "android" || Config.OS == "apple")
        {
            try
            {
                FB.LogInWithReadPermissions(new List<string>(Config.FACEBOOK_PERMISSIONS), this.HandleResult);
            }
            catch (Exception)
            {
                Utils.trace("[WARNING] fb login failed");
            }
        }
        else { 

            // START OF THE EDITOR LOGIN
            string OAuthQuery = String.Format("https://graph.facebook.com/oauth/authorize?client_id={0}&redirect_uri={1}&state={2}&scope={3}",
                Config.FACEBOOK_APP_ID,
                Config.FACEBOOK_DESKTOP_LOGIN_URL,
                fbTokenKey,
                String.Join(",", Config.FACEBOOK_PERMISSIONS));

            Application.OpenURL(OAuthQuery);

            // Once the polled token is set as the editor access token, the same SDK call runs, so
            // HandleResult handles both platforms the same way.
            StartCoroutine(CheckForToken((access_token) => {
                Utils.trace("[INFO]User token got");
                Facebook.Unity.Editor.EditorFacebook.accessToken = access_token;
                try
                {
                    FB.LogInWithReadPermissions(new List<string>(Config.FACEBOOK_PERMISSIONS), this.HandleResult);
                }
                catch (Exception)
                {
                    Utils.trace("[WARNING] fb login failed 2");
                }
               

            }));

            // END OF THE EDITOR LOGIN
        }
    }

    /// <summary>
    /// Polls at most 30 times, one GET per pass. A body longer than 10 characters is taken as the
    /// token, and polling stops. "no_key", "not_exist" and empty bodies wait one second before the
    /// next try, while other short bodies retry at once. If every pass comes back empty, polling
    /// gives up after about 30 seconds plus request time.
    /// </summary>
    private IEnumerator CheckForToken(Action<string> result) {
		var logged = false;
		for (int i = 0; i < 30; ++i) {
			var url = Config.FACEBOOK_DESKTOP_GET_TOKEN_URL + "/key/" + fbTokenKey;
			var downloader = new WWW(url);
			yield return downloader;
			string accessToken = downloader.text;
			Debug.Log("TOKEN RESPONSE LENGTH: " + (accessToken == null ? 0 : accessToken.Length));

			if (accessToken.Length > 10) {
				result(accessToken);
                logged = true;
				yield break;
			} else {
				if (accessToken == "no_key" || accessToken == "not_exist" || accessToken == null || accessToken == string.Empty) {
					yield return new WaitForSeconds(1);
				}
			}
		}
		// logged stays false only when all 30 passes run out, because the success path leaves
		// through yield break.
		if(!logged) {
            PopupManager.instance.ShowPopup("Unable to login with facebook. Please try again");
            facebookLoginButton.interactable = true;
            logginIn = false;
        }
    }

	private void onLogoClick(Image target) {
		Application.OpenURL(Config.WEB_URL);
	}
	
    /// <summary>
    /// A null result and an empty RawResult show a failure popup with a cause. An SDK error shows
    /// that error text. A cancel just clears the busy flag. Any other result goes on to the Graph
    /// query, and logginIn stays true.
    /// </summary>
    protected void HandleResult(IResult result) {
        if (result == null) {
            Utils.trace("[ERROR]FB - LOG ERROR");
            fbLoginFailed("null result");
            logginIn = false;
            return;
        }
        if (!String.IsNullOrEmpty(result.Error)) {
            PopupManager.instance.ShowPopup("Login failed\n " + result.Error);
            logginIn = false;
        }
        else if (result.Cancelled) {
            logginIn = false;
        }
        else if (!String.IsNullOrEmpty(result.RawResult)) {
            FB.API("/me?fields=id,name,gender,first_name,last_name,email", HttpMethod.GET, (IGraphResult e) => { onFBUserInfo(e); });
        }
        else {
            logginIn = false;
            fbLoginFailed("empty response");
        }
    }
    
    private void onFBUserInfo(IGraphResult result) {
        if (result == null) {
            PopupManager.instance.ShowPopup("Error loggin in.");
            return;
        }
        if (result.Error != null && result.Error != string.Empty) {
            PopupManager.instance.ShowPopup(result.Error);
            return;
        }

        // A missing result, a result with an error, a missing dictionary or a missing "id" each
        // end the chain here with a popup.
        IDictionary<string, object> dict = result.ResultDictionary;
        if (dict == null) {
            Utils.trace("[ERROR] #onFBUserInfo result.ResultDictionary is NULL");
            PopupManager.instance.ShowPopup("Error loggin in.");
            return;
        }

        if(!dict.ContainsKey("id")) {
            PopupManager.instance.ShowPopup("Error loggin in. Please try again");
            Utils.trace("[ERROR] Unable to login with facebook. No ID");
            return;
        }

        // Name, email and gender are optional and default to empty. The values are cast straight
        // to string.
        string firstName = !dict.ContainsKey("first_name") ? string.Empty : (string) dict["first_name"];
        string lastName = !dict.ContainsKey("last_name") ? string.Empty : (string) dict["last_name"];
        string email = !dict.ContainsKey("email") ? string.Empty : (string) dict["email"];
        string gender = !dict.ContainsKey("gender") ? string.Empty : (string) dict["gender"];
        string fbID = (string) dict["id"];
        // The email segment is left out when there is no email, while gender and names are always
        // sent, even when empty. For example, no email and gender "male" gives
        // ".../is_new_scoped_id/yep/gender/male/...".
        string urlEmail = !dict.ContainsKey("email") ? string.Empty : "/email/" + Uri.EscapeDataString(email);

        // Spaces are removed from the names, so "Mary Ann" becomes "MaryAnn".
        firstName = firstName.Replace(" ", string.Empty);
        lastName = lastName.Replace(" ", string.Empty);
        // The URL is kept in the urlLoginFB field, which onFBLoginFailed also reads.
        urlLoginFB = Config.REGISTER_FB_URL + "/id/" + fbID + "/is_new_scoped_id/yep" + urlEmail + "/gender/" + Uri.EscapeDataString(gender) + "/first_name/" + Uri.EscapeDataString(firstName) + "/last_name/" + Uri.EscapeDataString(lastName);
        
        // Clearing rememberMe stops the next start from logging in automatically with any saved
        // username and password.
        PlayerPrefs.SetInt("rememberMe", 0);

        startFBLogin(urlLoginFB);
    }

    private void startFBLogin(string url) {
        StartCoroutine(LoginFB(url));
    }

    /// <summary>
    /// A network error shows the failure popup with the request's error text. Otherwise the body,
    /// or an empty string if there is no download handler, goes to onFBLoginResult. The request is
    /// disposed either way.
    /// </summary>
    private IEnumerator LoginFB(string urlLoginFB) {
        var www = UnityWebRequest.Get(urlLoginFB); 
        if (null == www) {
            yield break;
        }

        // Wait for the download to complete.
        yield return www.Send();
        if (null != www && www.isNetworkError) {
            PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + www.error);

        }
        else {
            var text = null == www || null == www.downloadHandler ? string.Empty : www.downloadHandler.text;
            onFBLoginResult(text);
        }
        www.Dispose();
    }
    
    private void onFBFail(WWW data) {
        PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + data.error);
    }
    
    private void onFBFailTimeout() {
        PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
    }
    
    /// <summary>
    /// A one-character reply is a status code: 1 shows the failure popup and 6 reports too many
    /// registrations. Any other single character falls through to comma parsing and fails the
    /// length check. Success is four comma fields starting with 9. For example, "9,f_123,456,789"
    /// stores f_123, 456 and 789, and because of the "f_" prefix the player is asked to choose a
    /// username.
    /// </summary>
    private void onFBLoginResult(string text) {
        // The busy flag is cleared here, so the cover is hidden while the nickname popup is open.
        // facebookDone does not set it again.
        logginIn = false;
        if(text.Length == 1) {
            switch(Utils.parseInt(text)) {
                
            case 1://unknown result
                onFBLoginTimeout();
                return;
            case 6: // too many registrations
                PopupManager.instance.ShowPopup("Too many registrations from this IP. Please report this problem");
                return;
            }
        }
        string[] textVals = text.Split(',');
        if (textVals == null)
        {
            return;
        }
        if(textVals.Length != 4 || Utils.parseInt(textVals[0]) != 9) {
            PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
        } else {

            fbResultOrigUsername = textVals[1];
            fbResultExtID = textVals[2];
            fbResultID = Utils.parseInt(textVals[3]);

            if(fbResultOrigUsername.IndexOf("f_") == 0) {
                PopupManager.instance.ShowInputPopup(Texts.inst.get("Select username") + "\n\n",
                                                     string.Empty,
                                                     string.Empty,
                                                     "OK",
                                                     delegate (string responseStr, int buttonIndex) {
                    // The first prompt needs more than 3 characters. The retry prompt in
                    // showProblematicNickname sends whatever is typed and leaves the check to the
                    // server.
                    if(responseStr.Length > 3) {
                        fbResultUsername = responseStr;

						// The new nickname and account id are sent as form fields to
						// CHANGE_NICK_URL.
						var client = new WWWClient(this, Config.CHANGE_NICK_URL);
						client.AddData("new_nickname", responseStr);
						client.AddData("id", fbResultID.ToString());
						client.OnDone = this.onChangeNickResult;
						client.Request();
						client.OnFail = this.onChangeNickFailed;
						client.OnDisposed = this.onChangeNickTimeout;
						client.Timeout = 8;
					} else {
						showProblematicNickname(Texts.inst.get("Invalid nickname"));
                    }
                });
                
            } else {
                facebookDone(fbResultOrigUsername,  fbResultExtID, fbResultID);
            }            
        }
    }
    
    /// <summary>
    /// "ok" logs in with the chosen nickname. The three known error codes get their own messages,
    /// and any other reply gets "Error. Try again". The player is prompted again until the change
    /// succeeds or the request fails.
    /// </summary>
    private void onChangeNickResult(WWW www) {
        string text = www.text;
        if(text == "ok") {
            facebookDone(fbResultUsername, fbResultExtID, fbResultID);
        } else {
            string err = "Error. Try again";
            switch(text) {
                
            case "not_logged":
                err = "You are not logged in";
                break;
            case "nickname_taken":
                err = "Nickname is taken";
                break;
            case "invalid_nickname":
                err = "Invalid nickname";
                break;
            }
            showProblematicNickname(Texts.inst.get(err));
        }
    }

    private void showProblematicNickname(string errID) {
        PopupManager.instance.ShowInputPopup(Texts.inst.get("Select username") + "\n\n<color=highlight>" + errID + "</color>", string.Empty, string.Empty, "OK",
                                             delegate (string responseStr, int buttonIndex) {
                fbResultUsername = responseStr;
                
				var client = new WWWClient(this, Config.CHANGE_NICK_URL);
				client.AddData("new_nickname", responseStr);
				client.AddData("id", fbResultID.ToString());
				client.OnDone = this.onChangeNickResult;
				client.Request();
				client.OnFail = this.onChangeNickFailed;
				client.OnDisposed = this.onChangeNickTimeout;
				client.Timeout = 8;
            });
    }
    
    /// <summary>
    /// If the change request fails or times out, login goes ahead with the original server
    /// username.
    /// </summary>
    private void onChangeNickFailed(WWW www) {
        facebookDone(fbResultOrigUsername,  fbResultExtID, fbResultID);
    }
    
    private void onChangeNickTimeout() {
        facebookDone(fbResultOrigUsername,  fbResultExtID, fbResultID);
    }

    /// <summary>
    /// Logs in with the external id instead of a password and reuses onLoginResult. That method
    /// saves credentials only when external_id is "0", so this login is not remembered unless the
    /// server returns "0".
    /// </summary>
    private void facebookDone(string username, string extID, int id) {
        model.selfPlayerInfo.nickname = username;
        model.selfPlayerInfo.id = id;
        model.loggedWithFacebook = true;

		var client = new WWWClient(this, Config.LOGIN_URL + "/username/" + Uri.EscapeDataString(model.selfPlayerInfo.nickname) + "/external_id/" + extID + "/gameID/" + Config.GAME_ID);
		client.OnDone = this.onLoginResult;
		client.Request();
		client.OnFail = this.onLoginFailed;
		client.OnDisposed = this.onLoginTimeout;
		client.Timeout = 8;
    }
    
    private void onFBLoginFailed(WWW www) {
        string errorInfo = www == null ? string.Empty : www.error + "|" + urlLoginFB;
        PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
    }
    
    private void onFBLoginTimeout() {
        PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
    }
    
    /// <summary>
    /// HandleResult calls this method, and the cause is added to the popup text.
    /// </summary>
    private void fbLoginFailed(string cause) {
        PopupManager.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + cause);
     }
    
    private void onBackClick() {
        Debug.Log("onBackClick");

        Scenes.Load("InitScene");
    }
    
    private void onExitClick() {
        Application.Quit();
    }
	
	/// <summary>
	/// Stopping the coroutines keeps token polling and LoginFB from calling back into this scene's
	/// objects after the scene is unloaded.
	/// </summary>
	private void OnDestroy() {
		StopAllCoroutines();
	}
	protected override void OblalinUpdate() {
		base.OblalinUpdate();

		// SetActive is called only when the cover's own active state differs from logginIn, so
		// nothing changes on frames where they already match.
		if(waitingCover != null && logginIn != waitingCover.activeSelf) {
			waitingCover.SetActive(logginIn);
		}

		// Escape also receives the Android back key in Unity, so both keys return to InitScene.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			onBackClick();
		}
	}
}
