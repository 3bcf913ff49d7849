/*
 * Runs the turn and options side of the Monopoly scene: it switches whose turn it is, sends
 * end-turn, bankrupt and dice-choice requests through sendGame, and sets which action buttons can
 * be pressed. It also marks land ownership on the board, shows the land-bought and game-over
 * panels, and switches between 2D and 3D views. Most methods read or write shared scene state:
 * _model, the players and playerViews collections, is3DView, chatEnabled and chatMessages, and the
 * canBuild/canSell-style flags. Order matters in a few places. The end and bankrupt buttons are
 * hidden before a request goes out, and onViewClick flips is3DView before setView reads it to pick
 * cameras, canvases and positions.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Oblalin.Client;
using Oblalin.Model;
using FireSocket.Packets;
using Elnovex;

public partial class MonopolyScene : OblalinMonoBehaviour
{
    /// <summary>
    /// Records the new current player and redraws every player panel. The given player gets the
    /// selected sprite and everyone else gets the plain one. Panels of players whose bancrpted flag
    /// is set keep their sprite, but hasTurn is still updated for them. A "_6players" suffix
    /// chooses the alternate art only when the view has exactly six players. With four players, for
    /// example, the paths are "Images/player/panel" and "Images/player/panel_selected".
    /// </summary>
    public void setTurn(PlayerVO player, int overrideRemainingSecs = -1)
    {
        _model.currentPlayer = player;

        var sixPlayersAddon = _model.view.players.Count == 6 ? "_6players" : string.Empty;

        foreach (PlayerVO p in players)
        {
            if (p != player)
            {
                if (!p.bancrpted)
                {
                    playerViews[p.viewID].GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/player/panel" + sixPlayersAddon);
                }
                p.hasTurn = false;
            }
            else
            {
                if(!p.bancrpted)
                {
                    playerViews[p.viewID].GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/player/panel_selected" + sixPlayersAddon);
                }
                p.hasTurn = true;
            }
        }
        // Set again outside the loop, so the flag is true even when the given player is not an
        // entry of players.
        player.hasTurn = true;

        // The turn timer only runs in multiplayer mode. Other modes keep whatever currentTimerTime
        // held.
        if(_model.mode == ModelLocator.MULTIPLAYER)
        {
            // Any override of zero or less, including the default -1, falls back to timeToThink.
            // An override of 12 starts the timer at 12 seconds.
            currentTimerTime = (overrideRemainingSecs <= 0 ? timeToThink : overrideRemainingSecs);
            setTimerTime(currentTimerTime);
        }

        // Any popup still open from the previous turn is closed once the turn changes.
        PopupManager.instance.HidePopup();
    }

    private void onEndTurnClick()
    {
        // Both end and bankrupt buttons are hidden before the request is sent, so they cannot be
        // pressed again while it is pending.
        setEndButton(false, false);

        if (tutorialMode)
            tutorial.onDoneClick();

        // Ending normally and going bankrupt send the same "complete_round" message. Only the
        // boolean differs: true here, false in bankrupt().
        sendGame("complete_round", new CompleteRoundRequestCmd(true));
    }

    private void onBankruptClick()
    {
        // Bankruptcy needs confirmation. The callback acts only on button index 0, the first label
        // passed ("Yes"). Any other index does nothing.
        PopupManager.instance.ShowPopup(Texts.inst.get("Are you sure ?"), Texts.inst.get("Yes"),
            Texts.inst.get("No"), (buttonIndex) =>
            {
                if (buttonIndex == 0)
                    bankrupt();
            });      
    }

    /// <summary>
    /// Public entry that sends the bankrupt request without the confirmation popup used by
    /// onBankruptClick.
    /// </summary>
    public void bankrupt()
    {
        setEndButton(false, false);

        sendGame("complete_round", new CompleteRoundRequestCmd(false));
    }

    /// <summary>
    /// The chooser's green bar is cleared and the panel hidden before the chosen die index is sent
    /// as "choose_dice".
    /// </summary>
    private void onPlayDice(int which)
    {
        GameObject greenbarobj = chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;
        GreenBarMono greenbarscript = greenbarobj.GetComponent<GreenBarMono>();
        greenbarscript.clear();
        chooseDicePanel.SetActive(false);
        
        sendGame("choose_dice", new ChooseDiceRequestCmd(which));
    }

    /// <summary>
    /// When shown, exactly one of the two buttons is visible. canEnd true shows the finish button,
    /// false shows the bankrupt button instead. A seated-out player returns early, leaving both
    /// buttons as they were. When hidden, both buttons are turned off regardless of canEnd.
    /// </summary>
    public void setEndButton(bool show, bool canEnd)
    {
        if (show)
        {
            if (_model.seatedOut)
            {
                    return;
            }
            finishTurnButton.SetActive(canEnd);
            // The label and icon read "PASS" only in pass-to-player mode and "DONE" otherwise, so
            // one button serves both modes.
            finishTurnButton.GetComponentInChildren<Text>().text = _model.mode != ModelLocator.PASS_TO_PLAYER ? Texts.inst.get("DONE") : Texts.inst.get("PASS");

            finishTurnButton.transform.Find("IconImage").GetComponent<Image>().sprite =
                _model.mode != ModelLocator.PASS_TO_PLAYER ? Resources.Load<Sprite>("Images/done") : Resources.Load<Sprite>("Images/passSmall");

            bankruptButton.SetActive(!canEnd);
            // The dice are hidden whenever the end or bankrupt button appears.
            hideDices();
        }
        else
        {
            finishTurnButton.SetActive(false);
            bankruptButton.SetActive(false);
        }
    }

    /// <summary>
    /// Every action exists as a 2D and a 3D button, and both copies always get the same
    /// interactable value. Each one requires its tutorial flag, a non-zero currentPlayerID, and the
    /// local player being that current player. Build, trade and redeem are also blocked while
    /// build/sell panels are open. Sell and mortgage are blocked while mortgage/redeem panels are
    /// open.
    /// </summary>
    public void updateButtons()
    {
        bool hasBuildSellPanels = hasActivePanels(true);
        bool hasMortgageRedeemPanels = hasActivePanels(false);

        bool shouldShow = tutorialEnabledBuild && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasBuildSellPanels && canBuild;
        buildButton2D.GetComponent<Button>().interactable = buildButton.GetComponent<Button>().interactable = shouldShow;

        // Trade has no can-flag of its own, unlike the other actions.
        shouldShow = tutorialEnabledTrade && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasBuildSellPanels;
        tradeButton2D.GetComponent<Button>().interactable = tradeButton.GetComponent<Button>().interactable = shouldShow;

        shouldShow = tutorialEnabledSell && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasMortgageRedeemPanels && canSell;
        sellButton2D.GetComponent<Button>().interactable = sellButton.GetComponent<Button>().interactable = shouldShow;

        shouldShow = tutorialEnabledMortgage && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasMortgageRedeemPanels && canMortage;
        mortgageButton2D.GetComponent<Button>().interactable = mortgageButton.GetComponent<Button>().interactable = shouldShow;

        shouldShow = tutorialEnabledRedeem && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasBuildSellPanels && canUnmortage;
        redeemButton2D.GetComponent<Button>().interactable = redeemButton.GetComponent<Button>().interactable = shouldShow;
        
        // Travel is shown or hidden rather than made non-interactable, and it ignores the tutorial
        // flags.
        travelButton.SetActive(currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !hasBuildSellPanels && canTravel);


        // Collapses the open trade sub-buttons when the trade button has just become disabled, so
        // they can't be used out of turn.
        if (tradeButtons.activeSelf && !tradeButton.GetComponent<Button>().interactable)
        {
            tradeButtons.SetActive(false);
        }
    }

    /// <summary>
    /// Linear search over propertyCards; the first card whose id matches wins. A null list is
    /// logged and returns null. Null entries are logged and skipped without stopping the search.
    /// Without clone the stored instance itself is returned, so changes to it affect the shared
    /// list.
    /// </summary>
    public CardVO getPropertyCardByID(string cardID, bool clone = false)
    {
        CardVO card = null;

        if (propertyCards == null)
        {
            Utils.trace("[ERROR] getPropertyCardByID - propertyCards are null, " + cardID);
            return null;
        }

        foreach (CardVO c in propertyCards)
        {
            if (c == null)
            {
                Utils.trace("[ERROR] getPropertyCardByID - card is null, " + cardID);
            }

            if (c != null && c.id == cardID)
            {
                card = c;
                break;
            }
        }

        if (card != null)
        {
            if (clone)
            {
                return card.clone();
            }

            return card;
        }

        return null;
    }


    /// <summary>
    /// Shows the owner marker on the board cell. The marker is found by name as card.name +
    /// "_OwnerImage". A missing marker returns silently, while the other failures are traced. A
    /// non-zero alpha makes the stripe visible; ownBankLand sets alpha 0 to hide it.
    /// </summary>
    public void ownLand(string pawnID, string ownerColorID, CardVO card)
    {
        if (card == null)
        {
            Utils.trace("[ERROR] preventing exception. No card");
            return;
        }

        if (boardCanvas == null)
        {
            Utils.trace("[ERROR] boardCanvas is null");
            return;
        }
        
        Transform cellOwnImageStripe = boardCanvas.transform.Find(card.name + "_OwnerImage");
        if (cellOwnImageStripe == null)
        {
            return;
        }

        Image cellOwnImage = cellOwnImageStripe.GetComponent<Image>();
        if (cellOwnImage == null)
        {
            Utils.trace("[ERROR] cellOwnImage is null");
            return;
        }

        cellOwnImage.color = new Color(255f, 255f, 255f, 255f);
        // An empty pawnID means the owner has no custom pawn, so a default sprite keyed by the
        // owner's colour is used instead, e.g. "Images/pawns/default_" + ownerColorID.
        if (pawnID == string.Empty)
        {
            cellOwnImage.sprite = Resources.Load<Sprite>("Images/pawns/default_" + ownerColorID);
        }
        else
        {
            cellOwnImage.sprite = Resources.Load<Sprite>("Images/pawns/" + pawnID);
        }
    }

    /// <summary>
    /// Reverses ownLand. It clears the marker sprite, makes it fully transparent, and resets the
    /// cell's houses to zero. Unlike ownLand it does not check card or boardCanvas for null, so
    /// callers must pass a valid card after the board exists.
    /// </summary>
    public void ownBankLand(CardVO card)
    {
        Transform cellOwnImageStripe = boardCanvas.transform.Find(card.name + "_OwnerImage");

        if (cellOwnImageStripe == null)
        {
            return;
        }
       
        Image cellOwnImage = cellOwnImageStripe.GetComponent<Image>();
        cellOwnImage.sprite = null;
        cellOwnImage.color = new Color(255f, 255f, 255f, 0f);


        setHouses(card.getLandID(), 0, false);
    }

    public void showLandBoughtPanel(PlayerVO owner, int landID, int price)
    {
        Utils.trace("[INFO]showLandBoughtPanel -> removePanels()");
        // Other panels are removed first so this panel appears on its own.
        removePanels();

        landBoughtPanel.SetActive(true);
        GameObject panel = Utils.FindInactiveGameObject(landBoughtPanel, "Panel");
        Position2D pos = panel.GetComponent<Position2D>();
        // The panel is placed for the current view before it is filled in.
        pos.setView(is3DView);

        Text title = landBoughtPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
        title.text = Texts.inst.get("LAND BOUGHT");

        Text priceText = landBoughtPanel.transform.Find("Panel/PriceText").GetComponentInChildren<Text>();
        priceText.text = "$" + price;

        Text ownerText = landBoughtPanel.transform.Find("Panel/OwnerText").GetComponentInChildren<Text>();
        ownerText.text = owner.username;

        Image pawnImage = landBoughtPanel.transform.Find("Panel/PawnImage").GetComponentInChildren<Image>();


        // Same pawn-sprite rule as ownLand: an empty pawnID falls back to the colour-keyed default
        // sprite.
        if (owner.pawnID == string.Empty)
        {

            pawnImage.sprite = Resources.Load<Sprite>("Images/pawns/default_" + owner.colorID);
        }
        else
        {
            pawnImage.sprite = Resources.Load<Sprite>("Images/pawns/" + owner.pawnID);
        }

        GameObject landCard = landBoughtPanel.transform.Find("Panel/LandCard").gameObject;
        GameObject companyCard = landBoughtPanel.transform.Find("Panel/CompanyCard").gameObject;
        GameObject stationCard = landBoughtPanel.transform.Find("Panel/StationCard").gameObject;

        // Card ids are built as "land" + landID, so landID 5 looks up "land5". The card's type
        // then selects which of the three card templates is shown and filled by setCardTexts.
        CardVO card = getPropertyCardByID("land" + landID);
       
        if (card != null)
        {
            landCard.SetActive(card.type == "land");
            companyCard.SetActive(card.type == "company");
            stationCard.SetActive(card.type == "station");

            GameObject posCard = card.type == "land" ? landCard :
                (card.type == "company" ? companyCard : stationCard);

            setCardTexts(posCard, card);
        }
        else
        {
            Utils.trace("[WARNING] unable to find card " + landID);
        }

        // The panel closes itself after 2.3 seconds through a coroutine, so no caller has to hide
        // it.
        StartCoroutine(HidePanelAfter(2.3f, landBoughtPanel));
    }

    /// <summary>
    /// orderArray holds player ids in ranking order. Every stat array is read at the same index i,
    /// so moneys[i] belongs to the player orderArray[i]. The panel has four slots. Rows 3 and 4 are
    /// shown only when orderArray has more than two or three entries, and the loop stops at four.
    /// </summary>
    public void showGameOverPanel(int[] orderArray, int[] moneys, int[] worths, int[] doublesrolled, int[] jailvisits, int[] rentspaid, int[] rentsreceived, int playTimeSecs)
    {
        gameOverPanel.SetActive(true);
        GameObject panel = Utils.FindInactiveGameObject(gameOverPanel, "Panel");
        Position2D pos = panel.GetComponent<Position2D>();
        pos.setView(is3DView);

        Text title = gameOverPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
        title.text = Texts.inst.get("GAME OVER");

        Text buttonText = gameOverPanel.transform.Find("Panel/LobbyButton").GetComponentInChildren<Text>();
        buttonText.text = Texts.inst.get("LOBBY");

        gameOverPanel.transform.Find("Panel/Money").GetComponent<Text>().text = Texts.inst.get("Money");
        gameOverPanel.transform.Find("Panel/TotalWorth").GetComponent<Text>().text = Texts.inst.get("Net worth");
        gameOverPanel.transform.Find("Panel/DoublesRolled").GetComponent<Text>().text = Texts.inst.get("Doubles rolled");
        gameOverPanel.transform.Find("Panel/JailVisits").GetComponent<Text>().text = Texts.inst.get("Jail visits");
        gameOverPanel.transform.Find("Panel/RentsPaid").GetComponent<Text>().text = Texts.inst.get("Rents paid");
        gameOverPanel.transform.Find("Panel/RentsReceived").GetComponent<Text>().text = Texts.inst.get("Rents received");

        GameObject p1 = gameOverPanel.transform.Find("Panel/Player1").gameObject;
        GameObject p2 = gameOverPanel.transform.Find("Panel/Player2").gameObject;
        GameObject p3 = gameOverPanel.transform.Find("Panel/Player3").gameObject;
        GameObject p4 = gameOverPanel.transform.Find("Panel/Player4").gameObject;
        GameObject[] playersInfoObjs = new GameObject[] { p1, p2, p3, p4 };

        GameObject p1vals = gameOverPanel.transform.Find("Panel/Player1Values").gameObject;
        GameObject p2vals = gameOverPanel.transform.Find("Panel/Player2Values").gameObject;
        GameObject p3vals = gameOverPanel.transform.Find("Panel/Player3Values").gameObject;
        GameObject p4vals = gameOverPanel.transform.Find("Panel/Player4Values").gameObject;
        GameObject[] playersValsObjs = new GameObject[] { p1vals, p2vals, p3vals, p4vals };

        p3.SetActive(orderArray.Length > 2);
        p4.SetActive(orderArray.Length > 3);
        p3vals.SetActive(orderArray.Length > 2);
        p4vals.SetActive(orderArray.Length > 3);

        string timeString = Utils.secondsToHoursAndMinutes(playTimeSecs);

        gameOverPanel.transform.Find("Panel/PlayTimeText").GetComponent<Text>().text = Texts.inst.get("PLAY TIME") + ": " + timeString ; 

        for(int i = 0; i < Math.Min(orderArray.Length, 4); i++)
        {
            GameObject playerInfo = playersInfoObjs[i];
            int playerId = orderArray[i];

            PlayerVO player = getPlayerByID(playerId);
            if (player != null && playerInfo != null)
            {
                playerInfo.transform.Find("UsernameText").GetComponent<Text>().text = player.username;
                // The avatar is downloaded only when the player has an avatar URL. On completion
                // the texture becomes a sprite covering the whole image with a centred pivot.
                if (player.avatar != string.Empty)
                {
                    Image avatarImg = playerInfo.transform.Find("Avatar/AvatarImage").GetComponent<Image>();
                    WWWClient req = new WWWClient(this, player.avatar);
                    req.OnDone = delegate (WWW www)
                    {
                        avatarImg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    };
                    req.Request();
                    req.Timeout = 8f;
                }
            }

            GameObject playerValues = playersValsObjs[i];
            if(player != null && playerValues != null)
            {
                // Each stat is highlighted when it equals that array's maximum, which is the first
                // element after a descending sort, so ties are all highlighted. With moneys {300,
                // 500, 500}, entries 1 and 2 turn green and entry 0 red. The other stats fall back
                // to white rather than red. Jail visits use yellow and rents paid use red as their
                // highlight colour.
                playerValues.transform.Find("MoneyValue").GetComponent<Text>().color = moneys.OrderByDescending(c => c).ToArray()[0] != moneys[i] ? Color.red : Color.green;
                playerValues.transform.Find("MoneyValue").GetComponent<Text>().text = "$ " + moneys[i];


                playerValues.transform.Find("WorthValue").GetComponent<Text>().color = worths.OrderByDescending(c => c).ToArray()[0] != worths[i] ? Color.white : Color.green;
                playerValues.transform.Find("WorthValue").GetComponent<Text>().text = "$ "+worths[i];

                playerValues.transform.Find("DoublesValue").GetComponent<Text>().color = doublesrolled.OrderByDescending(c => c).ToArray()[0] != doublesrolled[i] ? Color.white : Color.green;
                playerValues.transform.Find("DoublesValue").GetComponent<Text>().text = "" + doublesrolled[i];
                
                playerValues.transform.Find("JailsValue").GetComponent<Text>().color = jailvisits.OrderByDescending(c => c).ToArray()[0] != jailvisits[i] ? Color.white : Color.yellow;
                playerValues.transform.Find("JailsValue").GetComponent<Text>().text = "" + jailvisits[i];

                playerValues.transform.Find("RentsPaid").GetComponent<Text>().color = rentspaid.OrderByDescending(c => c).ToArray()[0] != rentspaid[i] ? Color.white : Color.red;
                playerValues.transform.Find("RentsPaid").GetComponent<Text>().text = "$ " + rentspaid[i];

                playerValues.transform.Find("RentsReceived").GetComponent<Text>().color = rentsreceived.OrderByDescending(c => c).ToArray()[0] != rentsreceived[i] ? Color.white : Color.green;
                playerValues.transform.Find("RentsReceived").GetComponent<Text>().text = "$ " + rentsreceived[i];

            }
        }
    }

    private void onOptions()
    {
        optionsMenu.SetActive(!optionsMenu.activeSelf);
    }

    /// <summary>
    /// The chat panel always opens, but when chat is disabled the transcript is not rebuilt. When
    /// enabled, the text is cleared and every stored message is appended with a trailing newline.
    /// </summary>
    private void onChatClick()
    {
        chatPanel.SetActive(true);
        if (!chatEnabled)
        {
            return;
        }

        Utils.trace("[INFO]OpeningChat");
        Text txt = chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
        txt.text = string.Empty;
        foreach (string s in chatMessages)
        {
            txt.text += s + "\n";
        }
    }

    /// <summary>
    /// Closes the options menu and flips the view flag before setView reads it.
    /// </summary>
    private void onViewClick()
    {
        optionsMenu.SetActive(false);
        is3DView = !is3DView;
        setView();
    }

    /// <summary>
    /// Applies is3DView to pawns, hotels, cameras and on-screen controls. The aspect ratio picks
    /// out two bands: about 4:3 (1.32–1.34, e.g. 1024x768 is 1.333) and 1.48–1.55 (e.g. 960x640 is
    /// 1.5). In those bands, switching to 2D leaves the button canvases as they were. Switching to
    /// 3D always shows the 3D canvas.
    /// </summary>
    public void setView()
    {
        double aspectRatio = (double)Screen.width / (double)Screen.height;
        bool dontSwitchButtons =  (aspectRatio < 1.34 && aspectRatio > 1.32);
        bool dontSwitchButtonsHD = (aspectRatio > 1.48 && aspectRatio < 1.55);

        // Only active pawns with a name are re-oriented. Inactive pawns keep their old rotation
        // until the next call.
        foreach (KeyValuePair<string, GameObject> entry in playerPawns)
        {
            GameObject pawn = entry.Value;
            if (pawn != null && pawn.activeSelf && pawn.name != null)
                updatePawnView(pawn, !is3DView);
        }

        // Only a placeholder whose first child is named "Hotel" is rotated. Empty placeholders are
        // skipped, and houses are left unchanged.
        foreach (GameObject housePlaceholder in housePlaceholders)
        {
            if (housePlaceholder.transform.childCount == 0)
            {
                continue;
            }

            Transform t = housePlaceholder.transform.GetChild(0);         
            if (t != null && t.gameObject.name == "Hotel")
            {
                t.transform.localEulerAngles = is3DView ? new Vector3(0f, 0f, 90f) : new Vector3(13.59f, 26.93f, 90f);
            }
        }

        // Exactly one camera is active at a time. updateGame is called on whichever camera has
        // just been enabled.
        if (is3DView == false)
        {
            camera2D.gameObject.SetActive(true);
            camera2D.GetComponent<Oblalin2DCamera>().updateGame();

            mainCamera.gameObject.SetActive(false);


            if (!dontSwitchButtons && !dontSwitchButtonsHD)
            {
                buttonsCanvas2D.SetActive(true);
                buttonsCanvas3D.SetActive(false);
            }
            
            // Position2D components move each control between their 2D and 3D layouts. The travel
            // button uses PositionRatioFull, with true meaning the 3D layout.
            rollButtonImage.GetComponent<Position2D>().set2D();

            finishTurnButton.GetComponent<Position2D>().set2D();
            bankruptButton.GetComponent<Position2D>().set2D();
         
            buildSellPanelContent.GetComponent<Position2D>().set2D();
            mortgageRedeemPanelContent.GetComponent<Position2D>().set2D();


            statusImage.GetComponent<Position2D>().set2D();

            tradeButtons.GetComponent<Position2D>().set2D();

            travelButton.GetComponent<PositionRatioFull>().setPos(false);
        }
        else
        {
            camera2D.gameObject.SetActive(false);

            mainCamera.gameObject.SetActive(true);
            mainCamera.GetComponent<Oblalin3DCamera>().updateGame();


            buttonsCanvas2D.SetActive(false);
            buttonsCanvas3D.SetActive(true);

            rollButtonImage.GetComponent<Position2D>().set3D();

            finishTurnButton.GetComponent<Position2D>().set3D();
            bankruptButton.GetComponent<Position2D>().set3D();

            buildSellPanelContent.GetComponent<Position2D>().set3D();
            mortgageRedeemPanelContent.GetComponent<Position2D>().set3D();

            statusImage.GetComponent<Position2D>().set3D();


            tradeButtons.GetComponent<Position2D>().set3D();

            travelButton.GetComponent<PositionRatioFull>().setPos(true);
        }
    }

    /// <summary>
    /// Sets a fixed rotation per pawn model, chosen by the GameObject's name, with separate angles
    /// for 2D and 3D. All six coloured default pawns share one pair, and their 3D rotation is zero.
    /// A name not listed leaves the pawn's rotation unchanged.
    /// </summary>
    private void updatePawnView(GameObject pawn, bool is2D)
    {
        string pawnType = pawn.name;

        if(pawnType == null)
        {
            return;
        }
        switch(pawnType)
        {
            case "Pawn Blue":
            case "Pawn Green":
            case "Pawn Pink":
            case "Pawn Yellow":
            case "Pawn Orange":
            case "Pawn Grey":
                pawn.transform.localEulerAngles = is2D ? new Vector3(335f, 0f, 0f) : new Vector3();
                break;
            case "palm":
                pawn.transform.localEulerAngles = is2D ? new Vector3(56f, 0f, 0f) : new Vector3(89.98f, 0f, 0f);
                break;
            case "devil":
                pawn.transform.localEulerAngles = is2D ? new Vector3(337f, 177f, 2.6f) : new Vector3(294.4f, 205.6f, 332.2f);
                break;
            case "skull":
                pawn.transform.localEulerAngles = is2D ? new Vector3(310f, 189f, 0f) : new Vector3(285f, 270f, 270f);
                break;
            case "pisa":
                pawn.transform.localEulerAngles = is2D ? new Vector3(70f, 0f, 0f) : new Vector3(81.23f, 0f, 0f);
                break;
            case "smile":
                pawn.transform.localEulerAngles = is2D ? new Vector3(341f, 178f, 354f) : new Vector3(305f, 178f, 354f);
                break;
            case "chip":
                pawn.transform.localEulerAngles = is2D ? new Vector3(62f, 0f, 0f) : new Vector3(89.98f, 0f, 0f);
                break;
            case "eifell":
                pawn.transform.localEulerAngles = is2D ? new Vector3(49.4f, 5.96f, 5.96f) : new Vector3(78f, 0f, 0f);
                break;
            case "football":
                pawn.transform.localEulerAngles = is2D ? new Vector3(350f, 252.6f, 311f) : new Vector3(285f, 270f, 270f);
                break;
            case "beer":
                pawn.transform.localEulerAngles = is2D ? new Vector3(62f, 0f, 0f) : new Vector3(81.23f, 90f, 90f);
                break;
            case "heels":
                pawn.transform.localEulerAngles = is2D ? new Vector3(62f, 0f, 0f) : new Vector3(89.98f, 0f, 0f);
                break;
            case "horse":
                pawn.transform.localEulerAngles = is2D ? new Vector3(0f, -90f, -60f) : new Vector3(0f, -90f, -90f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing while the chat panel is hidden. Otherwise a normalized vertical position of 0
    /// scrolls the ScrollRect to the bottom, where the newest message is.
    /// </summary>
    public void updateChatScroll()
    {
        if (!chatPanel.activeSelf)
        {
            return;
        }
        ScrollRect scrollRect = chatPanel.transform.Find("YellowPanel/AreaInputField").GetComponent<ScrollRect>();
        scrollRect.verticalNormalizedPosition = 0f;
    }


    /// <summary>
    /// Empty messages and messages longer than Config.CHAT_MESSAGE_MAX are dropped without sending.
    /// An over-long message stays in the input field. A sent message clears the field.
    /// </summary>
    public void onChatSendClick()
    {
        Utils.trace("[INFO]ChatSend");

        InputField input = chatPanel.transform.Find("YellowPanel/InputField").GetComponent<InputField>();
        if (input.text.Length == 0)
        {
            return;
        }
        if (input.text.Length > Config.CHAT_MESSAGE_MAX)
        {
            return;
        }

        sendGame("room_message", new ChatRoomRequestCmd(input.text));
        input.text = string.Empty;

        //put carret to input
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //press RETURN to send
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
                // On Windows, when Return or keypad Enter sent the message this frame, the input
                // field is re-selected and clicked so typing can continue. With no EventSystem, or
                // if that fails, the method simply returns.
                if(EventSystem.current == null) {
                    return;
                }
                try {
                    EventSystem.current.SetSelectedGameObject(input.gameObject, null);
                    input.OnPointerClick(new PointerEventData(EventSystem.current));
                }catch(Exception) {
                    return;
                }
            }           
        }
    }

    /// <summary>
    /// A slider value of 1 turns chat on and any other value turns it off. The value is saved as an
    /// int under "chatEnabled". Turning chat off (value 0) while the panel is open wipes both the
    /// visible transcript and the stored message list.
    /// </summary>
    private void onChatOnOffChange(Slider slider, float value)
    {
        chatEnabled = value == 1;
        PlayerPrefs.SetInt("chatEnabled", (int)value);

        if (chatPanel.activeSelf && value == 0)
        {
            Text txt = chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
            txt.text = string.Empty;
            chatMessages = new List<string>();
        }
    }


    private void onMusicClick(Button target)
    {
        SoundUtils.instance.muteMusic(SoundUtils.instance.hasMusic);
    }

    /// <summary>
    /// Toggles effects sound by passing the negation of the current mute state.
    /// </summary>
    private void onFXClick(Button target)
    {
        SoundUtils.instance.mute(!SoundUtils.instance.isMute);
    }

    /// <summary>
    /// Closes the options menu and opens the bug panel. The panel's YellowPanel child is found with
    /// FindInactiveGameObject before onShow(true) is called on its component.
    /// </summary>
    private void onBugClick()
    {
        optionsMenu.SetActive(false);
        bugPanel.SetActive(true);
        BugReportPanelMono bugReportPanelMono = Utils.FindInactiveGameObject(bugPanel, "YellowPanel").GetComponent<BugReportPanelMono>();
        bugReportPanelMono.onShow(true);
    }

    private void onCastClick()
    {
        optionsMenu.SetActive(false);
        castPanel.SetActive(true);
        Utils.FindInactiveGameObject(castPanel, "YellowPanel").GetComponent<CastPanelMono>().onShow();
    }

    /// <summary>
    /// Guests, meaning nicknames starting with "Guest", get a popup and no extras panel, except
    /// when Config.OS is "apple". For everyone else the panel is shown, positioned for the current
    /// view, and its coin count refreshed.
    /// </summary>
    private void onExtrasClick()
    {
        optionsMenu.SetActive(false);
        
        if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            PopupManager.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
            return;
        }

        extrasPanel.SetActive(true);
        GameObject panel = Utils.FindInactiveGameObject(extrasPanel, "YellowPanel");

        Position2D pos = panel.GetComponent<Position2D>();
        pos.setView(is3DView);

        ExtrasPanelMono epanel = extrasPanel.transform.Find("YellowPanel").GetComponent<ExtrasPanelMono>();
        epanel.updateCoins();
    }

    /// <summary>
    /// A narrower guest rule than onExtrasClick: only guests on "android" are kept from the coins
    /// canvas, and they get no popup.
    /// </summary>
    private void showCoinsPanel()
    {
        if ((_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS == "android"))
        {
            return;
        }

        coinsPanelCanvas.SetActive(true);
    }
}
