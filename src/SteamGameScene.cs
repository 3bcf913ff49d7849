/*
 * Runs the screen for starting a private game with Steam friends. Start wires the UI from scene
 * objects found by name and gathers the user's immediate Steam friends for the invite tab. It then
 * posts their ids to a web endpoint, and the reply becomes the players tab, whose ids go over the
 * socket connection to ask for online status. Status packets are queued by onAnyCommand and
 * handled later in OblalinUpdate, which updates, sorts and redraws the players list. The start
 * button sends a new-table request with up to three selected players and the chosen rules, and the
 * invite button sends Steam game invitations.
 */
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Elnovex;
using Oblalin.Client;
using SimpleLongJSON;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class SteamGameScene : OblalinMonoBehaviour
{
    /// <summary>
    /// Shared model instance. Its connection carries the socket traffic, and its gameType goes into
    /// the new-table request.
    /// </summary>
    private ModelLocator _model = ModelLocator.getInstance();
    private Button backBtn;
    private Button startBtn;
    private Button inviteBtn;
    private Button refreshBtn;
    private Slider moneySlider;
    private InputField searchInput;
    private Slider fastGameToggle;
    private Slider rentToggle;
    private Slider preboughtToggle;
    private Slider speedDiceToggle;
    private GameObject playersTab;
    private GameObject inviteTab;
    private GameObject waitingFacebookCanvas;
    /// <summary>
    /// Starting money sent with the new table; MoneySliderChange keeps it at a multiple of 100.
    /// </summary>
    private int selectedMoney;
    private Text inviteTab1Text;
    private Text inviteTab2Text;
    private Text playersTab1Text;
    private Text playersTab2Text;
    private GameObject playersSpinner1;
    private Image scrollHolderImagePlayers;
    private Image scrollHolderImageInvite;
    /// <summary>
    /// Set by selectTab: 0 means the players tab is shown, 1 the invite tab.
    /// </summary>
    private int selectedTab;
    /// <summary>
    /// Immediate Steam friends gathered in Start. Their ids are posted to the server, and the
    /// invite tab filters and lists them. Each entry keeps its own selected flag, so selections
    /// survive redraws.
    /// </summary>
    private List<SteamInvitableFriend> allFriendsData = new List<SteamInvitableFriend>();
    /// <summary>
    /// Friends returned by the server for the posted ids, shown on the players tab. The list is
    /// replaced on every server reply and updated in place by online-status packets.
    /// </summary>
    private List<GameFriend> myOblalinFBFriends = new List<GameFriend>();
    /// <summary>
    /// Textures behind the invite-tab avatar sprites. invalidateInvites destroys and clears them
    /// before building new ones, so each redraw frees the previous set.
    /// </summary>
    private List<Texture2D> avatarTextures = new List<Texture2D>();
    /// <summary>
    /// Packets arrive through connection handlers; they are queued here and handled one per frame
    /// in OblalinUpdate so UI work stays on the main loop.
    /// </summary>
    private ThreadSafeList<Packet> _commandsQueue = new ThreadSafeList<Packet>();

    /// <summary>
    /// setupUI must run first, since every later step uses the fields it fills. The Steam friend
    /// list must be complete before refreshFBOblalinFriends reads it to build the request.
    /// </summary>
    private void Start()
    {
        // Stays false, so the scroll holders are always emptied at the end of Start.
        bool skipRequests = false;
        setupUI();

        // Starts the slider at 2000. selectedMoney is read straight from the slider here, without
        // the rounding MoneySliderChange applies.
        moneySlider.value = 2000;
        selectedMoney = (int)moneySlider.value;

        selectTab(0);
        // The spinner stays visible until the server reply or a status packet hides it.
        playersSpinner1.SetActive(true);

        {
            // Built before refreshFBOblalinFriends, which sends these ids to the server; an empty
            // list sends an empty "steam_ids" value.
            allFriendsData = new List<SteamInvitableFriend>();

            // The count and GetFriendByIndex both use the immediate (regular friend) flag; indices
            // only line up when the flags match.
            int steamMemberCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);

            for (int i = 0; i < steamMemberCount; i++)
            {
                var steamID = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                var steamName = SteamFriends.GetFriendPersonaName(steamID);

                // The int is a Steam image handle, not pixels. getPlayerAvatar turns it into a
                // sprite when the invite tab is drawn and returns null if the handle has no image
                // data.
                int steamAvatar = SteamFriends.GetLargeFriendAvatar(steamID);

               
                // The Steam id is stored as its decimal text; onInviteClick parses it back with
                // Convert.ToUInt64 to address the invitation.
                allFriendsData.Add(new SteamInvitableFriend(steamID.ToString(), steamName,steamAvatar));
            }
        }

        // The delayed redraw is scheduled only when the invite tab is the active one at this
        // point.
        if (this.inviteTab.activeSelf)
        {
            this.StartCoroutine(this.InvalidateInvitesAfter(1.5f));
        }

        // Posts the ids, and the reply goes to onGameFriendsResponse. The players list itself is
        // drawn only once a status packet reaches handleCommand.
        refreshFBOblalinFriends();

        // Both packet kinds only go into the queue. Without a connection no status handler is
        // registered, and the players list is not drawn.
        if (_model.connection != null)
        {
            _model.connection.RegisterPacketHandler(Commands.FB_ONLINE_FRIENDS_RESPONSE, onAnyCommand);
            _model.connection.RegisterPacketHandler(Commands.FB_NO_ONLINE_RESPONSE, onAnyCommand);
        }

        if (!skipRequests)
        {
            // Unity's Destroy takes effect at the end of the frame, so removing children while
            // looping over the transform does not disturb the loop.
            foreach (Transform child in scrollHolderImagePlayers.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            foreach (Transform child in scrollHolderImageInvite.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then redraws the invite list so it reflects the
    /// current search text and selections.
    /// </summary>
    private IEnumerator InvalidateInvitesAfter(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);

        this.invalidateInvites();
    }

    //Only for squared matrix
    private static Color32[] RotateMatrix(Color32[] matrix, int n)
    {
        // Square n×n only: ret[i*n+j] takes source row n-j-1, column i, which is a quarter turn.
        // For n=2 and source rows [a b][c d], the result rows are [c a][d b]. The input must hold
        // at least n*n entries.
        Color32[] ret = new Color32[n * n];

        for (int i = 0; i < n; ++i)
        {
            for (int j = 0; j < n; ++j)
            {
                ret[i * n + j] = matrix[(n - j - 1) * n + i];
            }
        }

        return ret;
    }
    /// <summary>
    /// Turns a Steam image handle into a sprite. It reads the size and RGBA pixels, loads them into
    /// a texture, copies the pixels to rotated positions in a second texture and wraps that in a
    /// sprite. Returns null when the size is unknown or zero, or when the pixel copy fails.
    /// </summary>
    private Sprite getPlayerAvatar(int FriendAvatar)
    { 
        uint ImageWidth;
        uint ImageHeight;
        bool success = SteamUtils.GetImageSize(FriendAvatar, out ImageWidth, out ImageHeight);

        if (success && ImageWidth > 0 && ImageHeight > 0)
        {
            // Four bytes per pixel (RGBA): a 184×184 avatar needs 184*184*4 = 135,424 bytes, and
            // the same length is passed to GetImageRGBA.
            byte[] Image = new byte[ImageWidth * ImageHeight * 4];
            success = SteamUtils.GetImageRGBA(FriendAvatar, Image, (int)(ImageWidth * ImageHeight * 4));

            if (success)
            {
                // RGBA32 with no mipmaps matches the 4 bytes per pixel filled above, which
                // LoadRawTextureData reads as-is. The last argument marks the data as linear.
                Texture2D avatar = new Texture2D((int)ImageWidth, (int)ImageHeight, TextureFormat.RGBA32, false, true);
                avatar.LoadRawTextureData(Image);
                avatar.Apply();

                Texture2D result = new Texture2D(avatar.width, avatar.height);

                // Compute in radians for rotation
                float angle_deg = 270;
                // 270 degrees is 3π/2 radians, about 4.712.
                float angle_rad = angle_deg * Mathf.PI / 180;

                //rotate
                for (int i = 0; i < avatar.height; i++)
                {
                    for (int j = 0; j < avatar.width; j++)
                    {
                        var targetI = i;
                        var targetJ = j;
                        // rotate
                        var tempCoordX = (j) * Mathf.Cos(angle_rad) - (i) * Mathf.Sin(angle_rad);
                        var tempCoordY = (i) * Mathf.Cos(angle_rad) + (j) * Mathf.Sin(angle_rad);

                        result.SetPixel(Mathf.RoundToInt(tempCoordX), Mathf.RoundToInt(tempCoordY), avatar.GetPixel(targetI, targetJ));

                    }
                }

                // Apply uploads the SetPixel changes to the GPU; the sprite draws from that
                // uploaded copy.
                result.Apply();
                // The source texture is no longer needed. The rotated one is kept in
                // avatarTextures because the sprite still refers to it, and invalidateInvites
                // destroys it on the next redraw.
                Destroy(avatar);
                avatarTextures.Add(result);
                // The sprite covers a fixed 184 by 184 area starting at the texture's corner.
                return Sprite.Create(result, new Rect(0, 0, 184, 184), new Vector2(184, 184));
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up every control by its scene object name, translates labels through Texts.inst, and
    /// attaches button and tab-click handlers. GameObject.Find returns only active objects; the
    /// invite canvas and popup manager are switched on before the Find calls below run.
    /// </summary>
    private void setupUI()
    {
        GameObject UICanvas = GameObject.Find("UI Canvas");

        playersTab = Utils.FindInactiveGameObject(UICanvas, "PlayersCanvas");
        inviteTab = Utils.FindInactiveGameObject(UICanvas, "InviteCanvas");
        waitingFacebookCanvas = GameObject.Find("WaitingCanvas");
        inviteTab.SetActive(true);
        Utils.FindInactiveGameObject(UICanvas, "PopupManager").SetActive(true);
        backBtn = GameObject.Find("BackButton").GetComponent<Button>();
        startBtn = GameObject.Find("StartButton").GetComponent<Button>();
        inviteBtn = GameObject.Find("InviteButton").GetComponent<Button>();
        refreshBtn = GameObject.Find("RefreshButton").GetComponent<Button>();
        // The slider's first Text child is its label. The second shows the amount and is rewritten
        // by MoneySliderChange.
        moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>(); moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
        searchInput = GameObject.Find("SearchInputField").GetComponent<InputField>();

        scrollHolderImagePlayers = GameObject.Find("ScrollHolderImagePlayers").GetComponent<Image>();
        scrollHolderImageInvite = GameObject.Find("ScrollHolderImageInvite").GetComponent<Image>();

        fastGameToggle = GameObject.Find("FastGameImprovedToggle").GetComponent<Slider>();
        // Each rule toggle is a slider whose first Text child reads Yes and second reads No;
        // onStartClick treats a value of exactly 1 as the rule being on.
        fastGameToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper(); fastGameToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
        rentToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper(); rentToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
        preboughtToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper(); preboughtToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        speedDiceToggle = GameObject.Find("SpeedDiceImprovedToggle").GetComponent<Slider>();
        speedDiceToggle.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper(); speedDiceToggle.GetComponentsInChildren<Text>()[1].text = Texts.inst.get("No").ToUpper();

        playersSpinner1 = GameObject.Find("PlayersSpinner1");

        backBtn.onClick.AddListener(() => onBackClick());
        startBtn.onClick.AddListener(() => onStartClick());
        inviteBtn.onClick.AddListener(() => onInviteClick());
        // Refresh reruns the whole server request, which also empties the players list.
        refreshBtn.onClick.AddListener(() => refreshFBOblalinFriends());

        Text playersText = GameObject.Find("PlayersText").GetComponent<Text>();
        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Text fastGameText = GameObject.Find("FastGameText").GetComponent<Text>();
        Text jailRentText = GameObject.Find("JailRentText").GetComponent<Text>();
        Text preboughtText = GameObject.Find("PreboughtText").GetComponent<Text>();
        Text speedDiceText = GameObject.Find("SpeedDiceText").GetComponent<Text>();
        playersText.text = Texts.inst.get("Players").ToUpper();
        // These labels use their current scene text as the translation key, so running setupUI
        // twice would look up already translated text.
        titleText.text = Texts.inst.get(titleText.text);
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
        // The second text on each tab switches to the other tab: the players tab's goes to the
        // invite tab (1), and the invite tab's goes back to players (0).
        Utils.addEventListener(this.playersTab2Text, this.onPlayersTab2Click, EventTriggerType.PointerClick);
        Utils.addEventListener(this.inviteTab2Text, this.onInviteTab2Click, EventTriggerType.PointerClick);
    }

    /// <summary>
    /// Shows the players tab, empties its list and posts the Steam ids to the friends endpoint with
    /// an 8-second timeout.
    /// </summary>
    private void refreshFBOblalinFriends()
    {
        selectTab(0);
        foreach (Transform child in scrollHolderImagePlayers.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        selectTab(0);
        WWWClient w = new WWWClient(this, Config.GET_STEAM_FRIENDS_URL);

        // Joins ids with commas and no trailing comma. Ids 111, 222 and 333 give "111,222,333", a
        // single id gives "111", and no friends give an empty string.
        string compiledSteamIds = string.Empty;
        for (var i = 0; i < this.allFriendsData.Count; i++)
        {
            compiledSteamIds = compiledSteamIds + this.allFriendsData[i].id; 

            if (i < allFriendsData.Count - 1) 
            {
                compiledSteamIds = compiledSteamIds + ",";
            }
        }

        w.AddData("steam_ids", compiledSteamIds);
        // Success goes to onGameFriendsResponse; failure and disposal each show a popup and return
        // to the lobby scene.
        w.OnDone = new WWWClient.FinishedDelegate(this.onGameFriendsResponse);
        w.Request();
        w.OnFail = new WWWClient.FinishedDelegate(this.onGameFriendsFailed);
        w.OnDisposed = new WWWClient.DisposedDelegate(this.onGameFriendsTimedOut);
        w.Timeout = 8f;
    }

    private void onGameFriendsFailed(WWW data)
    {
        PopupManager.instance.ShowPopup("Problem getting steam friends..Please try again..");
        Scenes.Load("LoggedLobbyScene");
    }

    private void onGameFriendsTimedOut()
    {
        PopupManager.instance.ShowPopup("Problem getting steam friends..Please try again..");
        Scenes.Load("LoggedLobbyScene");
    }

    /// <summary>
    /// Expects a JSON array of objects with id, external_id, avatar and nickname. external_id holds
    /// the Steam id and becomes both the GameFriend id and an entry in the status request.
    /// Convert.ToInt64 throws on an empty or non-numeric external_id, which stops the loop before
    /// any status request is sent.
    /// </summary>
    private void onGameFriendsResponse(WWW data)
    {     
          string text = data.text;
          JSONNode someResult = JSON.Parse(text);
          JSONArray array = someResult.AsArray;
        
          selectTab(0);
          
           if (playersSpinner1 != null)
           {
            playersSpinner1.SetActive(false);
           }

            int count = array.Count;
            // Replacing the list drops earlier online states and selections.
            this.myOblalinFBFriends = new List<GameFriend>();
            var steamIdList = new List<long>();

            for (int i = 0; i < count; i++)
            {
                int id = Utils.parseInt(array[i]["id"].Value);
                string external_id = array[i]["external_id"].Value;
                string avatar = array[i]["avatar"].Value; 
                string nickname = array[i]["nickname"].Value; 
                // New entries start with status 0 and unselected, so they would draw as offline.
                // This method does not draw them; they appear only when a status packet is
                // handled.
                myOblalinFBFriends.Add(new GameFriend(Convert.ToInt64(external_id), nickname, avatar, 0, false));
                steamIdList.Add(Convert.ToInt64(external_id));
            }

            // An empty reply sends no status request, leaving the players list empty with the
            // spinner hidden.
            if (steamIdList.Count > 0)
            {
                Debug.Log("Requesting online statuses from server");
                if (_model.connection != null)
                {
                    long[] idsLong = steamIdList.ToArray();
                    // Sends every id, in reply order, as a long array.
                    this._model.connection.Send("get facebook online", new GetOnlineFacebookFriends(idsLong));
                }
            }
    }


    private void onPlayersTab2Click(Text t)
    {
        this.selectTab(1);
    }

    private void onInviteTab2Click(Text t)
    {
        this.selectTab(0);
    }


    /// <summary>
    /// 0 shows only the players tab and 1 only the invite tab; any other value hides both. Choosing
    /// 1 rebuilds the invite list and its avatar textures each time. Exceptions are logged and
    /// swallowed, so callers carry on.
    /// </summary>
    public void selectTab(int index)
    {
        try
        {
            this.selectedTab = index;
            this.playersTab.SetActive(index == 0);
            this.inviteTab.SetActive(index == 1);
            if (index == 1)
            {
                this.invalidateInvites();
            }
        }
        catch (Exception ex)
        {
            Utils.trace("[ERROR] FB Exception: " + ex.Message + "|" + ex.StackTrace);
        }
    }

    public void OnSceneExit()
    {
        Debug.Log("FB VIEW SCENE EXIT !!!");
    }

    /// <summary>
    /// Only queues the packet; handleCommand runs later from OblalinUpdate.
    /// </summary>
    private void onAnyCommand(Packet packet)
    {
        this._commandsQueue.Add(packet);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places: 2345 gives 23.45, then 23, then 2300.
    /// Mathf.Round sends .5 to the even number, so 2250 gives 2200 and 2350 gives 2400.
    /// </summary>
    float round(int num, int places)
    {
        float n = (float)num / places;
        float rnum = Mathf.Round(n);
        return rnum * places;
    }

	/// <summary>
	/// Ignores newValue and reads the slider directly. The value is truncated to int, rounded to a
	/// multiple of 100 and shown as, for example, "$ 2300".
	/// </summary>
	public void MoneySliderChange(float newValue)
	{
		Text text = this.moneySlider.GetComponentsInChildren<Text>()[1];
        this.selectedMoney = (int)round((int)this.moneySlider.value, 100);

        text.text = "$ " + this.selectedMoney;
	}
    
    private void onBackClick()
    {
        Scenes.Load("LoggedLobbyScene");
    }

    /// <summary>
    /// Does nothing without a connection. Otherwise it takes, in list order, at most the first
    /// three selected players, so with five selected only the first three go. An empty selection
    /// shows a popup instead of sending.
    /// </summary>
    private void onStartClick()
    {
        if (_model.connection != null)
        {
            List<FBParticipant> participants = new List<FBParticipant>();
            foreach (GameFriend friend in this.myOblalinFBFriends)
            {
                if (friend.selected && participants.Count < 3)
                {
                    long steamID = Convert.ToInt64(friend.id);
                    participants.Add(new FBParticipant(steamID));
                }

            }
            if (participants.Count == 0)
            {
                PopupManager.instance.ShowPopup(Texts.inst.get("Select at least one online friend"));
                return;
            }
            // Rule flags go in the order money, rent, fast game, prebought lands, speed dice, each
            // true only when its slider is exactly 1.
            _model.connection.Send("new fb table", new NewFBTable(participants.ToArray(),
              this._model.gameType,
              new NewFBTableCustomData(this.selectedMoney, this.rentToggle.value == 1, this.fastGameToggle.value == 1, this.preboughtToggle.value == 1, this.speedDiceToggle.value == 1)));
        }
    }

    /// <summary>
    /// For a status reply, shows the players tab, hides the spinner and copies each reported status
    /// onto the matching friend; ids not in the list are skipped. It then unselects anyone whose
    /// status is not 2, sorts and redraws. A no-online reply changes nothing.
    /// </summary>
    private void handleCommand(string name, Message message)
    {
        if (name == Commands.FB_ONLINE_FRIENDS_RESPONSE)
        {
            this.selectTab(0);
            this.playersSpinner1.SetActive(false);
            FBOnlineFriendsCmd onlineFriendsCmd = (FireSocket.Packets.Incoming.FBOnlineFriendsCmd)message;
            foreach (FriendObjectCmd fbFriendObject in onlineFriendsCmd.friends)
            {
                GameFriend friendElement = this.getFriendElement(fbFriendObject.id);
                if (friendElement != null)
                {
                    friendElement.online = fbFriendObject.online;
                    if (friendElement.online != 2)
                    {
                        friendElement.selected = false;
                    }
                }
            }
            // Sorts by status descending, so statuses 0, 2, 1 become 2, 1, 0, which
            // invalidatePlayers draws as online, busy, offline. List.Sort is not stable, so
            // friends with equal status may change order between replies.
            this.myOblalinFBFriends.Sort((GameFriend a, GameFriend b) => b.online - a.online);
            this.invalidatePlayers();
        }
        else
        {
            if (name == Commands.FB_NO_ONLINE_RESPONSE)
            {
            }
        }
    }

    /// <summary>
    /// Rebuilds the players list from scratch, one prefab item per friend in current list order.
    /// </summary>
    private void invalidatePlayers()
    {
        this.selectTab(0);
        foreach (Transform child in scrollHolderImagePlayers.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (GameFriend current in this.myOblalinFBFriends)
        {
            GameObject item = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/FacebookPlayerItem"));
            Text nameText = item.transform.Find("NameText").GetComponent<Text>();
            nameText.text = string.Empty + current.name;
            Image onlineImage = item.transform.Find("OnlineImage").GetComponent<Image>();
            // Status 2 maps to online, 1 to busy, and anything else to offline.
            string imgName = (current.online != 2) ? ((current.online != 1) ? "offline" : "busy") : "online";
            onlineImage.sprite = Resources.Load<Sprite>("Images/" + imgName);
            GameObject checkmarkImage = item.transform.Find("CheckmarkImage").gameObject;
            // The checkmark starts hidden on every redraw, even for friends still marked selected.
            checkmarkImage.SetActive(false);
            ScrollableItemClick component = item.transform.GetComponent<ScrollableItemClick>();
            // The click component gets the same GameFriend object that is held in the list.
            component.gameFriend = current;
            LoadImage avatarImage = item.transform.Find("AvatarImage").GetComponent<LoadImage>();
            avatarImage.load(current.avatarURL);
            item.transform.SetParent(this.scrollHolderImagePlayers.transform);
        }
    }
    private void onLoadFailed(WWW www)
    {
        Utils.trace("[WARNING] login failed: " + www.error);
    }
    private void onLoginTimeout()
    {
        Utils.trace("[WARNING] login timeout");
    }
    private void onItemClick(Canvas target)
    {
        // Only ever shows the checkmark; nothing here hides it again.
        GameObject checkmarkImage = target.transform.Find("CheckmarkImage").GetComponent<Image>().transform.gameObject;
        checkmarkImage.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the invite list from allFriendsData filtered by the search box, destroying old
    /// items and avatar textures first. A name matches when it contains the trimmed search text
    /// ignoring case, so "an" matches "Daniel" and "ANNA"; an empty search keeps everyone.
    /// </summary>
    public void invalidateInvites()
    {
        string searchText = searchInput.text.Trim();

        foreach (Transform child in scrollHolderImageInvite.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Texture2D texture in avatarTextures)
        {
            Destroy(texture);
        }
        avatarTextures.Clear();
        List<SteamInvitableFriend> filteredFriends = new List<SteamInvitableFriend>();
        foreach (SteamInvitableFriend a in this.allFriendsData)
        {
            if (searchText.Length == 0 || a.name.ToLower().IndexOf(searchText.ToLower()) > -1)
            {
                filteredFriends.Add(a);
            }
        }

        

        foreach (SteamInvitableFriend friend in filteredFriends)
        {
            GameObject item = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/SteamPlayerItem"));

            Text nameText = item.transform.Find("NameText").GetComponent<Text>();


            nameText.text = string.Empty + friend.name;
            GameObject onlineImage = item.transform.Find("OnlineImage").gameObject;
            onlineImage.SetActive(false);
            GameObject checkmarkImage = item.transform.Find("CheckmarkImage").gameObject;
            // The checkmark mirrors the stored selection, so selections made before a search or
            // tab switch still show.
            checkmarkImage.SetActive(friend.selected);
            SteamScrollableItemClick component = item.transform.GetComponent<SteamScrollableItemClick>();
            component.invitableFriend = friend;

            LoadImage avatarImage = item.transform.Find("AvatarImage").GetComponent<LoadImage>();
            var imageLoad = getPlayerAvatar(friend.avatarHandler);
            // Without image data, the prefab's own avatar image stays.
            if (imageLoad != null) 
            {
                avatarImage.sprite = imageLoad;
            }
            item.transform.SetParent(this.scrollHolderImageInvite.transform);
        }
    }

    /// <summary>
    /// Linear search that returns the first friend with the given id, or null when none matches.
    /// </summary>
    private GameFriend getFriendElement(long id)
    {
        foreach (GameFriend current in this.myOblalinFBFriends)
        {
            if (current.id == id)
            {
                return current;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends a Steam game invitation to each selected invite-list friend and reports the results in
    /// one popup. Names are appended as ":\n" + name: if A and C were sent and B failed, the popup
    /// reads "Invitations sent to:\nA:\nC", a blank line, then "Invitations NOT sent to:\nB". With
    /// nothing selected, the popup holds only the blank lines.
    /// </summary>
    private void onInviteClick() 
    {
        var unsuccessfulList = new List<string>();
        var successfulListStr = string.Empty;
        var unsuccessfulListStr = string.Empty;

        foreach (var player in allFriendsData)
        {
            if (player.selected)
            {

               var invitationSuccessful = SteamFriends.InviteUserToGame(new CSteamID(Convert.ToUInt64(player.id)),  Texts.inst.get("Come to play") + " Oblalin Monopoly");
               
               if (invitationSuccessful)
               {
                    successfulListStr = successfulListStr + ":\n" + player.name;
               } 
               else
               {
                   unsuccessfulListStr = unsuccessfulListStr + ":\n" + player.name;
               }
            }
        }

        var resultSuccessfulText = successfulListStr == string.Empty ? string.Empty : Texts.inst.get("Invitations sent to") + successfulListStr;
        var resultUnsuccessfulText = unsuccessfulListStr == string.Empty ? string.Empty : Texts.inst.get("Invitations NOT sent to") + unsuccessfulListStr;

        PopupManager.instance.ShowPopup(resultSuccessfulText + "\n\n" + resultUnsuccessfulText);
    }

    private void onInviteDone(Facebook.Unity.IAppRequestResult result)
    {
        // Shows the join message and the players tab only when the result has no error; an error
        // produces nothing.
        if (result.Error == null)
        {
            PopupManager.instance.ShowPopup(Texts.inst.get("When your friends join, they will be listed here"));
            this.selectTab(0);
        }
    }
    protected override void OblalinUpdate()
    {
        // Handles at most one queued packet per call, oldest first, so a burst of packets is
        // spread over several frames. Escape works like the back button.
        base.OblalinUpdate();
        if (this._commandsQueue.Count > 0)
        {
            Packet packet = this._commandsQueue[0];
            this._commandsQueue.RemoveAt(0);
            this.handleCommand(packet.name, packet.message);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.onBackClick();
        }
    }
}
