using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.Server;
using UnityEngine;
using Xunit;

// The local rules server joined to the view as the program joins it (example/Program.cs): the
// game's CommandHandler, whose view is a disabled MonopolyScene component, so the view's queue
// keeps every packet the server sends. The tests act as the human through handleCommand. Tutorial
// games give fixed dice (RollGenerator: player 9 rolls 5+3, 1+6, ...; robot -1 rolls 6+3) and
// unshuffled decks; the server's animation delays (its private delay fields) are cut to a few
// milliseconds, while its fixed waits (robots' 500 ms, 2.6 s after a purchase) stay.
[Collection("Engine")]
public class ServerTests : IDisposable
{
	private static readonly int HUMAN = SinglePlayerServer.PLAYER_ID;
	private readonly ModelLocator model = ModelLocator.getInstance();
	private readonly GameObject scripts;
	private readonly MonopolyScene view;
	private SinglePlayerController server;

	public ServerTests()
	{
		scripts = new GameObject("Scripts");
		view = scripts.AddComponent<MonopolyScene>();
		view.enabled = false;
		MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();
		CommandHandler.getInstance().view = view;
		model.view = view;
		model.mode = ModelLocator.SINGLE_PLAYER;
		model.gameType = "regular";
		EasyTimer.CurrentViewIndex++;
		RollGenerator.resetTutorial();
	}

	public void Dispose()
	{
		if (server != null)
		{
			server.leave();
		}
		// drops every timer still pending from this game
		EasyTimer.CurrentViewIndex++;
		Tutorial.firstPlayerID = HUMAN;
		UnityEngine.Object.Destroy(scripts);
	}

	// A solo game against numRobots robots of the given level, made as MonopolyScene.Start makes it.
	private SinglePlayerController start(int numRobots, bool tutorial = true, bool speedDice = false, int robotLevel = 2)
	{
		SinglePlayerServer.robotLevels = Enumerable.Repeat(robotLevel, numRobots).ToArray();
		server = new SinglePlayerController(false, false, CommandHandler.getInstance(), numRobots + 1, numRobots, 1500, false, false, false, false, speedDice);
		server.tutorialMode = tutorial;
		view._singlePlayerController = server;
		foreach (string delay in new[] { "DICES_ROLL_MS_DELAY", "PIECE_MOVE_TIME_MS", "SEE_CARD_TIMEOUT" })
		{
			setField(delay, 10);
		}
		setField("PIECE_MOVE_OFFSET_MS", 0);
		server.startGame();
		return server;
	}

	private void setField(string name, object value)
	{
		typeof(SinglePlayerController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(server, value);
	}

	private PlrData plr(int id)
	{
		return server.getPlrData(id);
	}

	private ServerProperty land(int boardIndex)
	{
		string id = server.maps[model.gameType][boardIndex];
		return server.properties.First(p => p.id == id);
	}

	private void send(int id, string name, OutPacketMessage request = null)
	{
		server.handleCommand(id, name, request);
	}

	private List<T> queued<T>(string name) where T : Message
	{
		List<T> found = new List<T>();
		foreach (GamePacket p in MonopolyScene._commandsQueue)
		{
			if (p.gamename == name)
			{
				found.Add((T)p.message);
			}
		}
		return found;
	}

	private int lastError(string name)
	{
		return queued<Message>(name).Last().errorCode;
	}

	private static void waitUntil(Func<bool> done, int frames = 500)
	{
		Assert.True(StandIns.framesUntil(done, frames));
	}

	[Fact]
	public void RollMovesThePlayerOnceAndOnlyOnHisTurn()
	{
		start(1);
		land(8).ownerID = HUMAN;

		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		PlayerRolledCmd roll = queued<PlayerRolledCmd>("player_rolled").Single();
		Assert.Equal(new[] { HUMAN, 5, 3, 8 }, new[] { roll.playerID, roll.dice1Value, roll.dice2Value, roll.moveTo });
		Assert.Equal(8, plr(HUMAN).placeIndex);

		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		Assert.Equal(2, lastError("roll_dices_response"));

		// on his own land the turn may end at once
		waitUntil(() => plr(HUMAN).canFinish);
		send(HUMAN, "complete_round", new CompleteRoundRequestCmd(true));
		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		Assert.Equal(1, lastError("roll_dices_response"));
		Assert.Single(queued<PlayerRolledCmd>("player_rolled"));
		Assert.Equal(8, plr(HUMAN).placeIndex);
	}

	[Fact]
	public void BuyingALandChargesTwiceItsMortgageAndNeedsTheMoney()
	{
		start(1);
		plr(HUMAN).placeIndex = 3;
		send(HUMAN, "buy_land", new BuyLandRequestCmd());
		Assert.Equal(0, lastError("buy_land_response"));
		Assert.Equal(HUMAN, land(3).ownerID);
		Assert.Equal(1500 - 2 * land(3).mortage, plr(HUMAN).money);

		plr(HUMAN).placeIndex = 39;
		plr(HUMAN).money = 2 * land(39).mortage - 1;
		send(HUMAN, "buy_land", new BuyLandRequestCmd());
		Assert.Equal(5, lastError("buy_land_response"));
		Assert.Equal(0, land(39).ownerID);
		Assert.Equal(2 * land(39).mortage - 1, plr(HUMAN).money);
	}

	[Fact]
	public void AuctionEndsWithTheLandOwnedByTheHighestBidder()
	{
		start(1);
		send(HUMAN, "bid_land", new BidLandRequestCmd(1, 1));

		// the robot outbids him, and the bid comes back to him
		waitUntil(() => queued<PlayerBidCmd>("player_bid").Any(b => b.playerID == -1));
		PlayerBidCmd robotBid = queued<PlayerBidCmd>("player_bid").Last();
		Assert.True(robotBid.bid > 1);
		Assert.Equal(HUMAN, robotBid.currentBidderID);

		send(HUMAN, "give_land", new GiveLandRequestCmd(1));
		Assert.Equal(-1, land(1).ownerID);
		Assert.Equal(1500 - robotBid.bid, plr(-1).money);
		Assert.Equal(1500, plr(HUMAN).money);
	}

	[Fact]
	public void RentIsPaidToTheOwnerDoubledForAWholeUndevelopedGroup()
	{
		start(1);
		land(8).ownerID = land(9).ownerID = land(11).ownerID = -1;
		land(13).ownerID = land(16).ownerID = HUMAN;
		plr(-1).placeIndex = 4;

		// 5+3 to blue1, of the robot's whole blue group: twice rents[0]
		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		waitUntil(() => plr(HUMAN).canFinish);
		PayRentCmd rent = queued<PayRentCmd>("pay_rent").Single();
		Assert.Equal(new[] { 8, -1, HUMAN, 2 * land(8).rents[0] }, new[] { rent.landID, rent.winnerID, rent.loserID, rent.rent });
		Assert.Equal(1500 - 12, plr(HUMAN).money);
		Assert.Equal(1500 + 12, plr(-1).money);

		// the robot's 6+3 from 4 to pink1, whose group the human lacks pink2 of: rents[0]
		send(HUMAN, "complete_round", new CompleteRoundRequestCmd(true));
		waitUntil(() => queued<PayRentCmd>("pay_rent").Count == 2);
		Assert.Equal(1500 + 12 - land(13).rents[0], plr(-1).money);
		Assert.Equal(1500 - 12 + land(13).rents[0], plr(HUMAN).money);
	}

	[Fact]
	public void ChanceCardIsApplied()
	{
		start(1);
		RollGenerator.tutorialDiceIndexes[HUMAN] = 1;

		// 1+6 to chance; the unshuffled deck's top card is the way out of jail
		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		waitUntil(() => queued<PlayerChanceCardCmd>("player_chance_card").Count > 0);
		PlayerChanceCardCmd card = queued<PlayerChanceCardCmd>("player_chance_card").Single();
		Assert.Equal(HUMAN, card.playerID);
		Assert.Equal("chance_jailbreak", card.cardID);
		waitUntil(() => plr(HUMAN).hasJailCard);
	}

	[Fact]
	public void BuildingSellingAndMortgagingFollowTheirChecks()
	{
		start(1);
		land(1).ownerID = land(3).ownerID = land(6).ownerID = HUMAN;
		land(8).ownerID = -1;
		int houseCost = land(1).houseCost;

		send(HUMAN, "build", new BuildRequestCmd(8));
		Assert.Equal(6, lastError("build_response"));
		send(HUMAN, "build", new BuildRequestCmd(1));
		Assert.Equal(0, lastError("build_response"));
		Assert.Equal(1, land(1).numHouses);
		Assert.Equal(1500 - houseCost, plr(HUMAN).money);
		// a second house before the rest of the group has one
		send(HUMAN, "build", new BuildRequestCmd(1));
		Assert.Equal(8, lastError("build_response"));
		Assert.Equal(1, land(1).numHouses);

		send(HUMAN, "mortage_unmortage", new MortageRequestCmd(1, true));
		Assert.Equal(10, lastError("mortage_response"));
		Assert.False(land(1).isMortaged);

		send(HUMAN, "sell", new SellRequestCmd(3));
		Assert.Equal(9, lastError("sell_response"));
		send(HUMAN, "sell", new SellRequestCmd(1));
		Assert.Equal(0, lastError("sell_response"));
		Assert.Equal(0, land(1).numHouses);
		Assert.Equal(1500 - houseCost / 2, plr(HUMAN).money);

		send(HUMAN, "mortage_unmortage", new MortageRequestCmd(1, true));
		Assert.Equal(0, lastError("mortage_response"));
		Assert.True(land(1).isMortaged);
		Assert.Equal(1500 - houseCost / 2 + land(1).mortage, plr(HUMAN).money);

		// a mortgaged land is not mortgaged again, nor an unmortgaged one redeemed
		send(HUMAN, "mortage_unmortage", new MortageRequestCmd(1, true));
		Assert.Equal(11, lastError("mortage_response"));
		send(HUMAN, "mortage_unmortage", new MortageRequestCmd(3, false));
		Assert.Equal(12, lastError("mortage_response"));
		Assert.Equal(1500 - houseCost / 2 + land(1).mortage, plr(HUMAN).money);
	}

	[Fact]
	public void AcceptedTradeMovesLandsAndMoney()
	{
		start(1);
		land(8).ownerID = HUMAN;
		land(1).ownerID = -1;

		// he gives blue1 and 50 for the robot's brown1
		send(HUMAN, "offer_trade", new TradeOfferRequestCmd(-1, 50, 0, new[] { 8 }, new[] { 1 }));
		waitUntil(() => queued<TradeOverCmd>("trade_over").Count > 0);
		Assert.Equal(HUMAN, land(1).ownerID);
		Assert.Equal(-1, land(8).ownerID);
		Assert.Equal(1450, plr(HUMAN).money);
		Assert.Equal(1550, plr(-1).money);
	}

	[Fact]
	public void RobotPlaysItsTurnOnItsOwn()
	{
		Tutorial.firstPlayerID = -1;
		start(1);

		// 6+3 to blue2, bought, then the turn handed over
		waitUntil(() => queued<CurrentPlayerCmd>("current_player_turn").Any(c => c.currentPlayerID == HUMAN), 1000);
		Assert.Equal(9, plr(-1).placeIndex);
		Assert.Equal(-1, land(9).ownerID);
		Assert.Equal(1500 - 2 * land(9).mortage, plr(-1).money);
		Assert.Equal(-1, queued<PlayerOwnedLandCmd>("player_owned_land").Single().playerID);
	}

	[Fact]
	public void PlayerWhoCannotPayGoesBankruptAndTheLastOneLeftGetsGameOver()
	{
		start(1);
		land(1).ownerID = HUMAN;
		plr(HUMAN).placeIndex = 31;
		plr(HUMAN).money = 50;
		RollGenerator.tutorialDiceIndexes[HUMAN] = 1;

		// 1+6 to tax2
		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		waitUntil(() => plr(HUMAN).canFinish);
		Assert.Equal(-50, plr(HUMAN).money);

		send(HUMAN, "complete_round", new CompleteRoundRequestCmd(true));
		Assert.Equal(4, lastError("complete_round_response"));
		Assert.Empty(queued<GameOverCmd>("game_over"));

		send(HUMAN, "complete_round", new CompleteRoundRequestCmd(false));
		Assert.True(plr(HUMAN).bancrpted);
		Assert.Equal(0, land(1).ownerID);
		Assert.Equal(new[] { HUMAN, -1 }, queued<GameOverCmd>("game_over").Single().gameOverOrder);
	}

	// a rejected trade is broadcast as rejected, and each robot keeps its own do-not-offer list
	[Fact]
	public void RobotsRejectedOfferIsBroadcastAsRejectedAndKeptByThatRobotOnly()
	{
		Tutorial.firstPlayerID = -1;
		start(2);
		land(8).ownerID = land(9).ownerID = -1;
		land(11).ownerID = HUMAN;

		// the robot lands on its own blue2, then asks him for blue3 and holds its turn for the answer
		waitUntil(() => queued<OfferCmd>("offer").Count > 0, 1000);
		OfferCmd offer = queued<OfferCmd>("offer").Single();
		Assert.Equal(new[] { -1, HUMAN, 11 }, new[] { offer.fromPlayer, offer.toPlayer, offer.give.Single() });
		FieldInfo pending = typeof(SinglePlayerController).GetField("robotFinishTurnPending", BindingFlags.Instance | BindingFlags.NonPublic);
		waitUntil(() => pending.GetValue(server) != null);

		send(HUMAN, "trade_response", new TradeAnswerRequestCmd(false));
		OfferOthersCmd others = queued<OfferOthersCmd>("offer_response_others").Single();
		Assert.False(others.accept);
		Assert.Equal(new[] { -1, HUMAN }, new[] { others.offererID, others.offeredID });
		Assert.Equal(HUMAN, land(11).ownerID);
		Assert.Equal("blue3", Assert.Single(plr(-1).robotNotOfferAgain));
		Assert.Empty(plr(-2).robotNotOfferAgain);
		Assert.Empty(plr(HUMAN).robotNotOfferAgain);

		// the robot ends its turn 2.5 s (engine time) after the answer
		waitUntil(() => queued<CurrentPlayerCmd>("current_player_turn").Any(c => c.currentPlayerID != -1));
	}

	// the roll that asks for choose_dice counts as the turn's roll, so a second roll is refused
	[Fact]
	public void RollWithChosenDiceIsTheTurnsOnlyRoll()
	{
		// Speed dice are random (RollGenerator has no fixed third die): new games until the third die
		// is 5, which asks for the choice and leaves the turn unrolled.
		for (int game = 0; game < 300; game++)
		{
			start(1, false, true, 0);
			send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
			if (!plr(HUMAN).rolled)
			{
				break;
			}
			server.leave();
			EasyTimer.CurrentViewIndex++;
			MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();
		}
		PlayerRolledCmd roll = queued<PlayerRolledCmd>("player_rolled").Single();
		Assert.Equal(5, roll.dice3Value);

		send(HUMAN, "choose_dice", new ChooseDiceRequestCmd(3));
		Assert.Equal((roll.dice1Value + roll.dice2Value) % 40, plr(HUMAN).placeIndex);
		send(HUMAN, "roll_dices_request", new RollDicesRequestCmd());
		Assert.Equal(2, lastError("roll_dices_response"));
	}
}
