using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Oblalin.Model;
using FireSocket.Packets;

/// <summary>
/// Trade between two players: the offerer on the left, the other player on the right, each with the
/// money they pay (tradeMoney) and their lands. Composing, the local player marks lands of both
/// sides (PropertyMono toggles card.tradeSelected) and sends offer_trade; an offer received shows
/// the marked lands and is answered with trade_response; a finished trade shows what changed hands.
/// </summary>
public class TradePanel : MonoBehaviour
{
	/// <summary>Lands can be marked (PropertyMono) while this is on and the panel is not an offer received.</summary>
	public static bool panelEnabled = false;
	public static bool panelIsOffer = false;

	private ModelLocator _model = ModelLocator.getInstance();
	private PlayerVO leftPlayer;
	private PlayerVO rightPlayer;
	private List<CardVO> leftCards = new List<CardVO>();
	private List<CardVO> rightCards = new List<CardVO>();

	void Start()
	{
		transform.Find("Panel/OfferButton").GetComponent<Button>().onClick.AddListener(() => { onOfferClick(); });
		transform.Find("Panel/AcceptButton").GetComponent<Button>().onClick.AddListener(() => { onAnswer(true); });
		transform.Find("Panel/DeclineButton").GetComponent<Button>().onClick.AddListener(() => { onAnswer(false); });
		Utils.addEventListener(transform.Find("Panel/CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
	}

	public void show(PlayerVO fromPlayer, PlayerVO toPlayer, bool isOffer, bool isOver, List<CardVO> switchedCards)
	{
		leftPlayer = fromPlayer;
		rightPlayer = toPlayer;
		panelIsOffer = isOffer;
		panelEnabled = !isOver;

		leftCards = new List<CardVO>();
		rightCards = new List<CardVO>();
		List<CardVO> cards = isOver ? switchedCards : _model.view.propertyCards;
		foreach (CardVO card in cards)
		{
			// An offer shows only the lands in it; a finished trade lists each land under its giver.
			if (isOffer && !isOver && !card.tradeSelected)
			{
				continue;
			}
			if (card.ownerID == fromPlayer.playerID)
			{
				leftCards.Add(card);
			}
			else if (card.ownerID == toPlayer.playerID)
			{
				rightCards.Add(card);
			}
		}

		transform.Find("Panel/TitleText").GetComponent<Text>().text = isOver ? Texts.inst.get("TRADE DONE") : (isOffer ? Texts.inst.get("TRADE OFFER") : Texts.inst.get("TRADE"));
		transform.Find("Panel/LeftNameText").GetComponent<Text>().text = fromPlayer.username;
		transform.Find("Panel/RightNameText").GetComponent<Text>().text = toPlayer.username;
		transform.Find("Panel/LeftMoneyInputField").GetComponent<InputField>().text = fromPlayer.tradeMoney.ToString();
		transform.Find("Panel/RightMoneyInputField").GetComponent<InputField>().text = toPlayer.tradeMoney.ToString();
		fillHolder(transform.Find("Panel/LeftHolder"), leftCards, true);
		fillHolder(transform.Find("Panel/RightHolder"), rightCards, false);

		bool mustAnswer = isOffer && !isOver && _model.player != null && _model.player.playerID == toPlayer.playerID;
		transform.Find("Panel/OfferButton").gameObject.SetActive(!isOffer && !isOver);
		transform.Find("Panel/AcceptButton").gameObject.SetActive(mustAnswer);
		transform.Find("Panel/DeclineButton").gameObject.SetActive(mustAnswer);
		transform.Find("Panel/CloseImage").gameObject.SetActive(!mustAnswer);
		setControls(!isOffer && !isOver);
	}

	/// <summary>
	/// The offer was declined: the offerer may change it and send it again.
	/// </summary>
	public void enableControls()
	{
		panelEnabled = true;
		setControls(true);
	}

	private void setControls(bool enabled)
	{
		transform.Find("Panel/OfferButton").GetComponent<Button>().interactable = enabled;
		transform.Find("Panel/LeftMoneyInputField").GetComponent<InputField>().interactable = enabled;
		transform.Find("Panel/RightMoneyInputField").GetComponent<InputField>().interactable = enabled;
	}

	private void fillHolder(Transform holder, List<CardVO> cards, bool isLeft)
	{
		for (int i = holder.childCount - 1; i >= 0; i--)
		{
			Destroy(holder.GetChild(i).gameObject);
		}
		foreach (CardVO card in cards)
		{
			_model.view.addPropertyItem(holder, card, isLeft);
		}
	}

	/// <summary>
	/// Seen from the offerer: the money it pays and receives, its marked lands it gives and the other's
	/// marked lands it gets.
	/// </summary>
	private void onOfferClick()
	{
		int pay = Utils.parseInt(transform.Find("Panel/LeftMoneyInputField").GetComponent<InputField>().text);
		int receive = Utils.parseInt(transform.Find("Panel/RightMoneyInputField").GetComponent<InputField>().text);
		List<int> give = new List<int>();
		List<int> get = new List<int>();
		foreach (CardVO card in leftCards)
		{
			if (card.tradeSelected) give.Add(card.getLandID());
		}
		foreach (CardVO card in rightCards)
		{
			if (card.tradeSelected) get.Add(card.getLandID());
		}

		// Waits for the answer: offer_response closes the panel or, declined, calls enableControls.
		panelEnabled = false;
		setControls(false);
		_model.view.sendGame("offer_trade", new TradeOfferRequestCmd(rightPlayer.playerID, pay, receive, give.ToArray(), get.ToArray()));
	}

	private void onAnswer(bool accept)
	{
		panelEnabled = false;
		gameObject.SetActive(false);
		_model.view.sendGame("trade_response", new TradeAnswerRequestCmd(accept));
	}

	void onClose(Image img)
	{
		panelEnabled = false;
		gameObject.SetActive(false);
		_model.view.updateButtons();
	}
}
