using UnityEngine;
using System.Collections.Generic;
using Oblalin.Model;
using Oblalin.Server;
using Elnovex;

/// <summary>
/// Guide of the tutorial game (offered by InitScene on the first launch: the player against two
/// robots, dice from RollGenerator's tutorial list, decks unshuffled). Each step of a turn is
/// explained in a popup the first time the game reaches it.
/// </summary>
public class Tutorial
{
	/// <summary>
	/// The player who starts the tutorial game (SinglePlayerController.startGame): the human, so the
	/// first roll is the one being explained; 0 would leave the start to chance.
	/// </summary>
	public static int firstPlayerID = SinglePlayerServer.PLAYER_ID;
	
	private ModelLocator _model = ModelLocator.getInstance();
	private GameObject buildSellPanel;
	private List<string> shownSteps = new List<string>();
	
	public void onCurrentPlayerTurn(PlayerVO currentPlayer, bool stayInJail)
	{
		if (currentPlayer.playerID != _model.player.playerID)
		{
			show("robots", Texts.inst.get("The robots play their turns by themselves. Yours comes next"));
		}
		else if (stayInJail)
		{
			show("jail", Texts.inst.get("You are in jail. Pay $100, use a card or roll a double to get out"));
		}
		else
		{
			show("roll", Texts.inst.get("It is your turn. Click the dice to roll them"));
		}
	}
	
	public void onPlayerRolled(int playerID, int dice1Value, int dice2Value)
	{
		if (playerID != _model.player.playerID)
		{
			return;
		}
		if (dice1Value == dice2Value)
		{
			show("double", Texts.inst.get("A double! You roll once more after this move"));
		}
		else
		{
			show("move", Texts.inst.get("You rolled") + " " + (dice1Value + dice2Value) + ". " + Texts.inst.get("Your pawn moves that many squares. A free land you stop on can be bought"));
		}
	}
	
	public void onLandBoughtResponse()
	{
		show("bought", Texts.inst.get("The land is yours. Whoever stops on it pays you rent. Own all lands of a color to build houses on them"));
	}
	
	public void onBuild(GameObject buildSellPanel)
	{
		this.buildSellPanel = buildSellPanel;
		show("build", Texts.inst.get("Click a flashing land to build a house on it"));
	}
	
	/// <summary>
	/// Points at the build panel's close button; closing the panel hides the pointer again
	/// (MonopolyScene.onBuildSellCloseClick).
	/// </summary>
	public void houseBuilt()
	{
		Utils.FindInactiveGameObject(buildSellPanel.transform.Find("Panel").gameObject, "ClosePointerHelp").SetActive(true);
	}
	
	public void onBuildFinished()
	{
		show("built", Texts.inst.get("Houses raise the rent of the land. Click DONE when your turn is over"));
	}
	
	public void onSellMortRedeemClick()
	{
		show("cash", Texts.inst.get("Selling houses and mortgaging lands bring money when you are short of it. A redeemed land earns rent again. Click a flashing land"));
	}
	
	/// <summary>
	/// The turn is over: a hint still open is closed.
	/// </summary>
	public void onDoneClick()
	{
		PopupManager.instance.HidePopup();
	}
	
	private void show(string step, string text)
	{
		if (shownSteps.Contains(step))
		{
			return;
		}
		shownSteps.Add(step);
		PopupManager.instance.ShowPopup(text);
	}
}
