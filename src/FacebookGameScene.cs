/*
 * Runs the scene where a player sets up a Facebook table. It loads the player's Facebook friends
 * and invitable friends through the Graph API, lets the player pick up to three friends and the
 * game options, and asks the server for a new table. Friend ids from the Graph reply go to the
 * server. Its online-status reply arrives through a packet handler, is queued, and is handled one
 * packet per frame in OblalinUpdate before the players list is redrawn. Both tabs share one
 * selectedTab index: 0 shows the players canvas and 1 the invite canvas, whose list is filtered by
 * the search text. The model's facebookWaiting flag links the Start request to the waiting canvas
 * and the Start button.
 */
using Facebook.Unity;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Elnovex;
using Oblalin.Client;
using SimpleLongJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FacebookGameScene : OblalinMonoBehaviour {
    /// <summary>
    /// Shared model holding the server connection, the game type and the facebookWaiting flag that
    /// OblalinUpdate reads every frame.
    /// </summary>
    ModelLocator _model = ModelLocator.getInstance();
    private Button backBtn, startBtn, inviteBtn, refreshBtn;
    private Slider moneySlider;
    private InputField searchInput;
    private Slider fastGameToggle, rentToggle, preboughtToggle, speedDiceToggle;
    private GameObject playersTab, inviteTab, waitingFacebookCanvas;
    /// <summary>
    /// Starting money sent with the new table; Start sets it to 2000 and MoneySliderChange keeps it
    /// a multiple of 100.
    /// </summary>
    private int selectedMoney;
    /// <summary>
    /// Filled by onAnyCommand and drained oldest first by OblalinUpdate.
    /// </summary>
    private ThreadSafeList<Packet> _commandsQueue = new ThreadSafeList<Packet>();

    /// <summary>
    /// Replaced as a whole on each invitable-friends reply; the search filter and onInviteClick
    /// both read it.
    /// </summary>
    private List<InvitableFriend> allFriendsData = new List<InvitableFriend>();

    /// <summary>
    /// Friends from /me/friends. handleCommand updates their online and selected fields in place,
    /// and onStartClick reads them.
    /// </summary>
    private List<GameFriend> myOblalinFBFriends = new List<GameFriend>();
    private Text inviteTab1Text, inviteTab2Text, playersTab1Text, playersTab2Text;
    private GameObject playersSpinner1, inviteSpinner1;
    private Image scrollHolderImagePlayers, scrollHolderImageInvite;
    /// <summary>
    /// Set once the invitable list has arrived; until then, switching to tab 1 shows the invite
    /// spinner instead of a list.
    /// </summary>
    private bool invitablesLoaded = false;
    /// <summary>
    /// 0 for players, 1 for invite; OblalinUpdate only changes the Start button while this is 0.
    /// </summary>
    private int selectedTab;

    void Start() {
        bool testingMode = false;

        // Must run first, because the slider, spinners and scroll holders used below are looked up
        // there.
        setupUI();
        // Sets the starting money to 2000 before any slider callback has rounded it.
        moneySlider.value = 2000;
        selectedMoney = (int)moneySlider.value;

        selectTab(0);
        playersSpinner1.SetActive(true);
        if (!testingMode) {
            // Both Graph requests finish asynchronously, and their callbacks fill the lists later.
            getInvitableFriends();
            refreshFBOblalinFriends();
        }

        // The players list is only drawn from the online-status reply registered here and handled
        // in OblalinUpdate.
        if (_model.connection != null) {
            _model.connection.RegisterPacketHandler(Commands.FB_ONLINE_FRIENDS_RESPONSE, onAnyCommand);
            _model.connection.RegisterPacketHandler(Commands.FB_NO_ONLINE_RESPONSE, onAnyCommand);
        }

        if (!testingMode) {
            // Clears any items the scene was saved with in both scroll lists; Destroy takes effect
            // at the end of the frame.
            foreach (Transform child in scrollHolderImagePlayers.transform) {
                UnityEngine.Object.Destroy(child.gameObject);
            }
            foreach (Transform child in scrollHolderImageInvite.transform) {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    private void setupUI() {
        playersTab = GameObject.Find("PlayersCanvas");
        inviteTab = GameObject.Find("InviteCanvas");

        waitingFacebookCanvas = GameObject.Find("WaitingCanvas");

        // Activated before the lookups below because GameObject.Find only returns active objects.
        inviteTab.SetActive(true);
        GameObject uiCanvas = GameObject.Find("UI Canvas");
        // The popup manager may be inactive, so it is found with the inactive-aware helper and
        // switched on; the Graph and start handlers show popups through it.
        GameObject popupManagerCanvas = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");

        popupManagerCanvas.SetActive(true);

        backBtn = GameObject.Find("BackButton").GetComponent<Button>();
        startBtn = GameObject.Find("StartButton").GetComponent<Button>();
        inviteBtn = GameObject.Find("InviteButton").GetComponent<Button>();
        refreshBtn = GameObject.Find("RefreshButton").GetComponent<Button>();
        moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
        // The first Text under the money slider is its caption; MoneySliderChange writes the
        // amount into the second one.
        moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
        searchInput = GameObject.Find("SearchInputField").GetComponent<InputField>();
        scrollHolderImagePlayers = GameObject.Find("ScrollHolderImagePlayers").GetComponent<Image>();
        scrollHolderImageInvite = GameObject.Find("ScrollHolderImageInvite").GetComponent<Image>();
        fastGameToggle = GameObject.Find("FastGameImprovedToggle").GetComponent<Slider>();
        // Text children 0 and 1 of each two-state slider hold the yes and no labels; onStartClick
        // treats value 1 as yes.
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
        playersSpinner1 = GameObject.Find("PlayersSpinner1");
        inviteSpinner1 = GameObject.Find("InviteSpinner1");

        backBtn.onClick.AddListener(delegate {
            onBackClick();
        });

        startBtn.onClick.AddListener(delegate {
            onStartClick();
        });

        inviteBtn.onClick.AddListener(delegate {
            onInviteClick();
        });

        refreshBtn.onClick.AddListener(delegate {
            refreshFBOblalinFriends();
        });

        var playersText = GameObject.Find("PlayersText").GetComponent<Text>();
        var title = GameObject.Find("TitleText").GetComponent<Text>();
        var fastGameText = GameObject.Find("FastGameText").GetComponent<Text>();
        var jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();
        var preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>();
        var speedDiceText = GameObject.Find("SpeedDiceText").GetComponent<Text>();

        playersText.text = Texts.inst.get("Players").ToUpper();
        // These labels use their own scene text as the translation key.
        title.text = Texts.inst.get(title.text);
        fastGameText.text = Texts.inst.get("Fast").ToUpper();
        jailRentText.text = Texts.inst.get("Collect rent in jail").ToUpper();
        preboughtText.text = Texts.inst.get("Prebought lands").ToUpper();
        speedDiceText.text = Texts.inst.get("Speed dice").ToUpper();

        startBtn.GetComponentInChildren<Text>().text = Texts.inst.get(startBtn.GetComponentInChildren<Text>().text);
        inviteBtn.GetComponentInChildren<Text>().text = Texts.inst.get(inviteBtn.GetComponentInChildren<Text>().text);

        inviteTab1Text = GameObject.Find("InviteTab1Text").GetComponent<Text>();
        inviteTab2Text = GameObject.Find("InviteTab2Text").GetComponent<Text>();
        playersTab1Text = GameObject.Find("PlayersTab1Text").GetComponent<Text>();
        playersTab2Text = GameObject.Find("PlayersTab2Text").GetComponent<Text>();

        inviteTab1Text.text = Texts.inst.get(inviteTab1Text.text);
        inviteTab2Text.text = Texts.inst.get(inviteTab2Text.text);
        playersTab1Text.text = Texts.inst.get(playersTab1Text.text);
        playersTab2Text.text = Texts.inst.get(playersTab2Text.text);


        // Each tab's second label switches tabs: the players tab's label opens invites (1), and
        // the invite tab's label returns to players (0).
        Utils.addEventListener(playersTab2Text, onPlayersTab2Click, EventTriggerType.PointerDown);
        Utils.addEventListener(inviteTab2Text, onInviteTab2Click, EventTriggerType.PointerDown);
    }

    void getInvitableFriends() {
        IDictionary<string, string> fbRequestParams = new Dictionary<string, string>();
        // Asks for up to 2000 invitable friends in one request.
        fbRequestParams.Add("limit", "2000");
        FB.API("/me/invitable_friends", HttpMethod.GET, e => {
            onFBInvitableGraphResult(e);
        }, fbRequestParams);
    }

    void onFBInvitableGraphResult(IGraphResult result) {
        try {
            // On error a popup is shown and the previous invitable list is kept.
            if (result.Error != null) {
                PopupManager.instance.ShowPopup(result.Error);
            } else {
                JSONNode response = JSON.Parse(result.RawResult);
                JSONArray responses = response["data"].AsArray;
                // A fresh list, so a repeated reply replaces the old entries instead of adding to
                // them.
                allFriendsData = new List<InvitableFriend>();

                inviteSpinner1.SetActive(false);

                for (int i = 0, length = responses.Count; i < length; i++) {
                    string nameFriend = responses[i]["name"].Value;
                    string idFriend = responses[i]["id"].Value;
                    JSONNode picture = responses[i]["picture"]["data"]["url"];
                    // Entries with an empty name or id are skipped.
                    if (nameFriend.Length > 0 && idFriend.Length > 0) {
                        allFriendsData.Add(new InvitableFriend(idFriend, nameFriend, picture));
                    }
                }
                invitablesLoaded = true;
                // Only redraws when the invite canvas is visible; otherwise selectTab(1) draws it
                // later, because invitablesLoaded is now true.
                if (inviteTab.activeSelf) {
                    inviteSpinner1.SetActive(false);
                    invalidateInvites();
                }
            }
        } catch (Exception e) {
            // A failure here is only logged, and the player sees nothing.
            Utils.trace("[ERROR]FB Exception: " + e.Message + "|" + e.StackTrace);
        }
    }

    void refreshFBOblalinFriends() {
        // Forces the players tab, empties its list and shows the spinner until the reply arrives;
        // the refresh button uses the same path.
        selectTab(0);
        foreach (Transform child in scrollHolderImagePlayers.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        playersSpinner1.SetActive(true);
        // Requests names and 60x60 pictures, with no extra parameters.
        FB.API("/me/friends?fields=picture.width(60).height(60),name", HttpMethod.GET, e => { onFBGameFriendsGraphResult(e); }, (IDictionary<string, string>)null);
    }

    void onFBGameFriendsGraphResult(IGraphResult result) {
        if (result == null)
            return;
        Debug.Log("Graph result GAME FRIENDS" + result.ToString());
        if (result.Error != null) {
            PopupManager.instance.ShowPopup(result.Error);
            return;
        }
        JSONNode response = JSON.Parse(result.RawResult);
        // A reply without a data node is dropped, and the spinner stays on.
        if (response["data"] == null)
            return;

        JSONArray responses = response["data"].AsArray;

        if (responses == null) {
            Utils.trace("[ERROR] fb no friends data: " + result.RawResult);
            return;
        }

        // Rebuilt from scratch, so online and selected states from an earlier reply reset to 0 and
        // false until the server answers again.
        myOblalinFBFriends = new List<GameFriend>();
        selectTab(0);
        if (playersSpinner1 != null) {
            playersSpinner1.SetActive(false);
        }
        int length = responses.Count;
        List<long> ids = new List<long>();
        for (int i = 0; i < length; i++) {
            string nameFriend = responses[i]["name"].Value;
            string idFriend = responses[i]["id"].Value;
            long id = Convert.ToInt64(idFriend);
            string avatar = string.Empty;
            // A friend without a picture keeps an empty avatar URL and is not skipped.
            try {
                avatar = responses[i]["picture"]["data"]["url"].Value;
            } catch (Exception) {
                Utils.trace("[ERROR] fb friend pic problem: id:" + id + " [JSON]: " + result.RawResult);
            }
            // A friend is kept and queried only with a non-empty name and a positive id.
            if (nameFriend != null && nameFriend.Length > 0 && id > 0) {
                myOblalinFBFriends.Add(new GameFriend(id, nameFriend, avatar));
                ids.Add(id);
            }
        }
        // The list is not drawn here; it is drawn when the server's online-status reply is
        // handled.
        if (ids.Count > 0) {
            Debug.Log("Requesting online statuses from server");
            if (_model.connection != null)
                _model.connection.Send("get facebook online", new GetOnlineFacebookFriends(ids.ToArray()));
        }
    }

    void onPlayersTab2Click(Text t) {
        selectTab(1);
    }

    void onInviteTab2Click(Text t) {
        selectTab(0);
    }

    /// <summary>
    /// Index 0 shows players and 1 shows invites; any other value hides both. Switching to invites
    /// either shows the spinner or redraws the filtered list.
    /// </summary>
    public void selectTab(int index) {
        try {
            selectedTab = index;
            playersTab.SetActive(index == 0);
            inviteTab.SetActive(index == 1);
            if (index == 1 && !invitablesLoaded) {
                inviteSpinner1.SetActive(true);
            }
            if (index == 1 && invitablesLoaded) {
                invalidateInvites();
            }
        } catch (Exception e) {
            Utils.trace("[ERROR] FB Exception: " + e.Message + "|" + e.StackTrace);
        }
    }

    public void OnSceneExit() {
        Debug.Log("FB VIEW SCENE EXIT !!!");
    }

    /// <summary>
    /// Packet handlers may run off the main thread, so packets are only queued here. They are
    /// handled one per frame in OblalinUpdate, where touching Unity objects is allowed.
    /// </summary>
    private void onAnyCommand(Packet packet) {
        _commandsQueue.Add(packet);
    }


    /// <summary>
    /// Rounds num to the nearest multiple of places. Example: 2049 / 100 = 20.49, which rounds to
    /// 20 and gives 2000. Mathf.Round sends halves to the even integer, so 2150 gives 2200 and 2050
    /// gives 2000.
    /// </summary>
    float round(int num, int places) {
        float res = (float)num / places;
        float rounded = Mathf.Round(res);
        return rounded * places;
    }

    /// <summary>
    /// Reads the slider itself instead of newValue, rounds it to hundreds and shows it, for example
    /// as "$ 2000".
    /// </summary>
    public void MoneySliderChange(
       float newValue) {
        Text label = moneySlider.GetComponentsInChildren<Text>()[1];
        selectedMoney = (int)round((int)moneySlider.value, 100);
        label.text = "$ " + selectedMoney;
    }

    void onBackClick() {
        // Also reached through Escape in OblalinUpdate.
        Scenes.Load("LoggedLobbyScene");
    }

    void onStartClick() {
        if (_model.connection != null) {
            List<FBParticipant> participants = new List<FBParticipant>();
            // Takes the first three selected friends in list order; after handleCommand's sort,
            // active friends come first.
            foreach (GameFriend i in myOblalinFBFriends) {
                if (i.selected && participants.Count < 3) {
                    participants.Add(new FBParticipant(i.id));
                }
            }
            if (participants.Count == 0) {
                PopupManager.instance.ShowPopup(Texts.inst.get("Select at least one online friend"));
                return;
            }
            // Each two-state slider counts as on only at value 1; the money is the rounded slider
            // amount.
            _model.connection.Send("new fb table", new NewFBTable(participants.ToArray(), _model.gameType, new NewFBTableCustomData(selectedMoney, rentToggle.value == 1, fastGameToggle.value == 1, preboughtToggle.value == 1, speedDiceToggle.value == 1)));
            // Setting this flag shows the waiting canvas and disables Start through OblalinUpdate.
            // Nothing in this class clears it again.
            _model.facebookWaiting = true;
        }
    }

    void handleCommand(string name, Message message) {
        // Copies each reported status onto the matching friend and clears the selection of anyone
        // not active (2), so busy or offline friends drop out of the Start selection.
        if (name == Commands.FB_ONLINE_FRIENDS_RESPONSE) {
            selectTab(0);
            playersSpinner1.SetActive(false);
            FBOnlineFriendsCmd msg = (FBOnlineFriendsCmd)message;
            foreach (FriendObjectCmd i in msg.friends) {
                // Reported ids that are not in the current list are ignored.
                GameFriend userData = getFriendElement(i.id);
                if (userData != null) {
                    userData.online = i.online;
                    if (userData.online != 2) {
                        userData.selected = false;
                    }
                }
            }
            // Sorts by status, highest first: values 0, 2, 1 become 2, 1, 0, so active friends are
            // listed first.
            myOblalinFBFriends.Sort((a, b) => { return b.online - a.online; });
            invalidatePlayers();
        } else if (name == Commands.FB_NO_ONLINE_RESPONSE) {

        }
    }

    void invalidatePlayers() {
        // Rebuilds the whole players list on every call; destroyed items disappear at the end of
        // the frame.
        selectTab(0);
        foreach (Transform child in scrollHolderImagePlayers.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        foreach (GameFriend i in myOblalinFBFriends) {
            GameObject item = (GameObject)Instantiate(Resources.Load("Prefabs/FacebookPlayerItem"));
            Text nameText = item.transform.Find("NameText").GetComponent<Text>();
            nameText.text = "" + i.name;
            Image onlineImage = item.transform.Find("OnlineImage").GetComponent<Image>();
            // Status 2 maps to the online sprite, 1 to busy, and any other value to offline.
            string imgName = i.online == 2 ? "online" : (i.online == 1 ? "busy" : "offline");
            onlineImage.sprite = Resources.Load<Sprite>("Images/" + imgName);
            GameObject checkmarkImage = item.transform.Find("CheckmarkImage").gameObject;
            checkmarkImage.SetActive(false);
            ScrollableItemClick component = item.transform.GetComponent(typeof(ScrollableItemClick)) as ScrollableItemClick;
            // The click handler gets this same GameFriend instance, so any change it makes to
            // selected is seen by onStartClick.
            component.gameFriend = i;
            LoadImage avatarImage = item.transform.Find("AvatarImage").GetComponent(typeof(LoadImage)) as LoadImage;
            avatarImage.load(i.avatarURL);
            item.transform.SetParent(scrollHolderImagePlayers.transform);
        }
    }

    void onLoadFailed(WWW www) {
        Utils.trace("[WARNING] login failed: " + www.error);
    }

    void onLoginTimeout() {
        Utils.trace("[WARNING] login timeout");
    }

    /// <summary>
    /// Shows the checkmark child of the given item.
    /// </summary>
    void onItemClick(Canvas target) {
        GameObject checkmarkImage = target.transform.Find("CheckmarkImage").GetComponent<Image>().transform.gameObject;
        checkmarkImage.SetActive(true);
    }

    public void invalidateInvites() {
        // An empty search, after trimming, clears the list and shows nobody.
        string search = searchInput.text.Trim();
        foreach (Transform child in scrollHolderImageInvite.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        if (search.Length == 0) {
            return;
        }
        List<InvitableFriend> aux = new List<InvitableFriend>();
        foreach (InvitableFriend f in allFriendsData) {
            // Case-insensitive substring match: "an" matches both "Ann" and "Diana".
            if (f.name.ToLower().IndexOf(search.ToLower()) > -1) {
                aux.Add(f);
            }
        }
        foreach (InvitableFriend f in aux) {
            GameObject item = (GameObject)Instantiate(Resources.Load("Prefabs/FacebookPlayerItem"));
            Text nameText = item.transform.Find("NameText").GetComponent<Text>();
            nameText.text = "" + f.name;
            GameObject onlineImage = item.transform.Find("OnlineImage").gameObject;
            onlineImage.SetActive(false);
            GameObject checkmarkImage = item.transform.Find("CheckmarkImage").gameObject;
            // Invitable friends keep their selection across redraws, so the checkmark is set from
            // it.
            checkmarkImage.SetActive(f.selected);
            ScrollableItemClick component = item.transform.GetComponent(typeof(ScrollableItemClick)) as ScrollableItemClick;
            component.invitableFriend = f;
            LoadImage avatarImage = item.transform.Find("AvatarImage").GetComponent(typeof(LoadImage)) as LoadImage;
            avatarImage.load(f.avatarURL);
            item.transform.SetParent(scrollHolderImageInvite.transform);
        }
    }

    /// <summary>
    /// Linear search by id; returns null when the id is not in the list.
    /// </summary>
    private GameFriend getFriendElement(long id) {
        foreach (GameFriend i in myOblalinFBFriends) {
            if (i.id == id) {
                return i;
            }
        }
        return null;
    }

    void onInviteClick() {
        List<string> selected = new List<string>();
        // Collects the ids of every selected invitable friend, including those hidden by the
        // current search.
        foreach (InvitableFriend i in allFriendsData) {
            if (i.selected) {
                selected.Add("" + i.id);
            }
        }
        string message = Texts.inst.get("Come to play") + " Oblalin Monopoly";
        // Sends one app request with the translated message to all selected ids; onInviteDone gets
        // the result.
        FB.AppRequest(message, selected, null, null, null, null, null, onInviteDone);
    }

    void onInviteDone(IAppRequestResult result) {
        // Only a successful request shows the notice and returns to the players tab; an error
        // shows nothing.
        if (result.Error == null) {
            PopupManager.instance.ShowPopup(Texts.inst.get("When your friends join, they will be listed here"));
            selectTab(0);
        }
    }

    protected override void OblalinUpdate() {
        base.OblalinUpdate();
        // Keeps the waiting canvas in step with the model flag and touches it only when the two
        // differ.
        if (waitingFacebookCanvas != null && _model.facebookWaiting != waitingFacebookCanvas.activeSelf) {
            waitingFacebookCanvas.SetActive(_model.facebookWaiting);
        }
        // Disables Start while the flag is set and enables it again once the flag is cleared, but
        // only while the players tab is selected.
        if (_model.facebookWaiting == startBtn.interactable && selectedTab == 0) {
            startBtn.interactable = !_model.facebookWaiting;
        }

        // Handles one queued packet per frame, oldest first, so a burst of replies is spread over
        // several frames.
        if (_commandsQueue.Count > 0) {
            Packet p = _commandsQueue[0];

            _commandsQueue.RemoveAt(0);
            handleCommand(p.name, p.message);
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {

            onBackClick();
        }
    }
}
