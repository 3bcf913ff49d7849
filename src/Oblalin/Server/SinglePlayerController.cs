/*
 * Runs the whole rule set of a 40-square property-trading board game on the local device: a human
 * against robots, several humans sharing one device (isPassToPlayer), or a Bluetooth game
 * (isBluetooth). handleCommand is the single entry for requests named by string; it checks turn,
 * state and money, changes PlrData and ServerProperty objects, and answers through the base class
 * send methods. Robots receive the same outgoing messages in handleCommandToRobot and reply, after
 * a timer, by calling handleCommand with their own id. A turn runs from handleRoll through a timed
 * gotoPlace that resolves the landed square and then sendFinishTurnCmd, and handleComplete or
 * proceedNext moves currentPlayerID along places. Dice, auction fields, the open trade offer and
 * several timer handles are shared across these steps, and save and restoreGame serialize and
 * rebuild them.
 */
using UnityEngine;
using System;
using System.Linq;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using System.Collections;
using System.Collections.Generic;

namespace Oblalin.Server
{
    public class SinglePlayerController : SinglePlayerServer
    {
		/// <summary>
		/// Every purchasable square, in a fixed order. Methods look an entry up by its square name
		/// through getLandByID, and ownerID 0 means the bank holds it. Buildings, mortgage state
		/// and ownership all live on these objects, so every change below is made in place.
		/// </summary>
		public ServerProperty [] properties;
		/// <summary>
		/// Filled in the constructor with 16 outcome names; handleWheel switches on the name found
		/// at the spun index.
		/// </summary>
		public string[] WHEEL_OF_FORTUNE_INDEX_MAP;
		/// <summary>
		/// Read only in the "shoot" branch, as the payout for a survived roulette round.
		/// </summary>
		public int[] ROULETTE_WIN_AMOUNTS;
		/// <summary>
		/// Maps a game type to a 40-entry array of square names indexed by board position.
		/// getPropertyNameByIndex and getPropertyIndexByName convert between index and name through
		/// maps[mapName].
		/// </summary>
		public Dictionary<string, string[]> maps;

        /// <summary>
        /// The master decks. startGame copies them into communityCards and chanceCards, so draws
        /// and shuffles never change these arrays.
        /// </summary>
        private readonly string[] BASE_COMMUNITY_CARDS			= Text.BASE_COMMUNITY_CARDS;
        private readonly string[] BASE_CHANCE_CARDS             = Text.BASE_CHANCE_CARDS;
		/// <summary>
		/// Percent chance per roll that handleRoll steers a level-0 robot's dice onto a land the
		/// human owns; the next field is the chance used for level-1 robots.
		/// </summary>
		private readonly int EASY_ROBOTS_PLAYER_HAPPEN_PERCENT 	= 50;
		private readonly int MEDIUM_ROBOTS_PLAYER_HAPPEN_PERCENT= 50;
		/// <summary>
		/// Also used as the finish-turn delay after most cards, and as the timeout of card
		/// follow-up prompts such as tornado_please and olympics_select.
		/// </summary>
		private readonly int SEE_CARD_TIMEOUT 					= 4700; // delay in ms before card processing
        /// <summary>
        /// Read by prebuyLands with players.Length as the key, so only player counts 2 to 6 have an
        /// entry. The constructor replaces this empty initial dictionary.
        /// </summary>
        public Dictionary<int, int> NUM_RAND_LANDS_FOR_PLAYERS 	= new Dictionary<int, int>();
		
		/// <summary>
		/// getMortgagedProps requires a robot to hold more money than this before it redeems a
		/// land.
		/// </summary>
		private readonly int UNMORTGAGE_MIN_MONEY				= 500;	// min money for auto unmortgage
		/// <summary>
		/// Codes placed in a response's errorCode; a response left at 0 reports success. Of these,
		/// only ERRCODE_NOT_YOUR_TURN is compared again, in the robot's bid_land_response handling.
		/// </summary>
		private int ERRCODE_NOT_YOUR_TURN 						= 1;
		private int ERRCODE_ALREADY_ROLLED 						= 2;
		private int ERRCODE_FINISH_NOT_ALLOWED 					= 3;
		private int ERRCODE_FINISH_SUCCESS_NOT_ALLOWED 			= 4;
		private int ERRCODE_NOT_ENOUGH_MONEY 					= 5;
		private int ERRCODE_LAND_OWNED 							= 6;
		private int ERRCODE_INVALID_BID 						= 7;
		private int ERRCODE_BUILD_IMPOSSIBLE 					= 8;
		private int ERRCODE_SELL_IMPOSSIBLE 					= 9;
		private int ERRCODE_MORTAGE_IMPOSSIBLE 					= 10;
		private int ERRCODE_ALREADY_MORTGAGED 					= 11;
		private int ERRCODE_ALREADY_REDEEMED 					= 12;
		private int ERRCODE_HIT_IMPOSSIBLE						= 14;
		private int ERRCODE_HIT_MISSING							= 13;

		/// <summary>
		/// A separate range of codes for the immunity and olympics requests.
		/// </summary>
		private int ERRCODE_MISSING_IMMUNITY					= 41;
		private int ERRCODE_ROLLED								= 42;
		private int ERRCODE_OLYMPICS_IMPOSSIBLE					= 43;
		private int ERRCODE_OLYMPICS_MISSING					= 44;

		/// <summary>
		/// Milliseconds per square of pawn movement; getDelayByNumMoves multiplies it by the number
		/// of squares moved.
		/// </summary>
		private int PIECE_MOVE_TIME_MS						= 700;
		/// <summary>
		/// Extra milliseconds per square, added only for moves of SPEED_MOVE_AFTER_X squares or
		/// fewer.
		/// </summary>
		private int	PIECE_MOVE_OFFSET_MS						= 100;
		/// <summary>
		/// Length of the dice animation. It is added before moves and used as the timeout of turn
		/// changes that happen straight after a roll.
		/// </summary>
		private int DICES_ROLL_MS_DELAY							= 2000;
		/// <summary>
		/// Threshold for the slower short-move timing in getDelayByNumMoves. restoreGame also
		/// passes it in StartCmd.
		/// </summary>
		private int SPEED_MOVE_AFTER_X							= 3;

        /// <summary>
        /// Ids of players still in the game, stored in reverse seat order. getNextPlayer and
        /// getNextBidder step through it backwards. handleComplete and handleSuicide replace it
        /// with a copy that lacks the departing player, and the game ends when one id is left.
        /// </summary>
        private List<int> places;

        // CUSTOM RULES:
        private bool receiveRentInJail;
        /// <summary>
        /// When set, tax2 payments go into freeParkingMoney, and a player who ends on parking, or
        /// reaches it through the wheel, collects the pot.
        /// </summary>
        private bool profitFreeParking;
		/// <summary>
		/// When set, startGame hands out random properties through prebuyLands before the first
		/// turn.
		/// </summary>
		private bool preboughtLands;
		/// <summary>
		/// When set, humans who can pay complete their turn automatically in sendFinishTurnCmd, and
		/// getPlayOptions allows travel before rolling.
		/// </summary>
		private bool fastMode;
		/// <summary>
		/// Enables the third die, dice3Value, whose special values handleRoll and sendFinishTurnCmd
		/// act on.
		/// </summary>
		private bool speedDice;
        /// <summary>
        /// Key into maps for the current board. It is set from ModelLocator in startGame and from
        /// the save in restoreGame.
        /// </summary>
        private string mapName;
        /// <summary>
        /// The free-parking pot. It is broadcast with every money update.
        /// </summary>
        private int freeParkingMoney;

        /// <summary>
        /// Id whose turn it is. Most requests from any other id are refused with
        /// ERRCODE_NOT_YOUR_TURN. Robots have negative ids.
        /// </summary>
        private int currentPlayerID;
        /// <summary>
        /// Only carried into save and back out in restoreGame.
        /// </summary>
        private int currentTurnSecs;
		/// <summary>
		/// Set while a robot waits for a human's answer to its trade offer. trade_response,
		/// HandleCompleteAfter and the 15 s fallback in handleCommandToRobot use it to complete the
		/// robot's turn once.
		/// </summary>
		private RobotFinishTurn robotFinishTurnPending;
		/// <summary>
		/// Working decks. A draw takes entry 0 and replaces the array with Utils.shift of it.
		/// </summary>
		private string[]communityCards;
		private string[]chanceCards;
		/// <summary>
		/// Dice of the current roll. They stay set until the turn moves on, so later steps read
		/// them: company rent in getLandRent, the double check in sendFinishTurnCmd, and the sell
		/// and mortgage branches. proceedNext and the early turn hand-offs set them back to 0.
		/// </summary>
		private int dice1Value;
		private int dice2Value;
		private int dice3Value;
		/// <summary>
		/// 0 means no choice is pending; 1 moves by die 1, 2 by die 2, and 3 by their sum.
		/// handleRoll resets it to 0 once it has been applied.
		/// </summary>
		private int chosenDiceIndex;
		/// <summary>
		/// The single open trade. A new offer_trade replaces it, and trade_response clears it after
		/// an answer.
		/// </summary>
		private CurrentPlayerOffer currentPlayerOffer;

        /// <summary>
        /// Ids in the order they left the game, with the winner appended last. sendGameOver reports
        /// every statistic in this order.
        /// </summary>
        private List<int> gameOverOrder;
        /// <summary>
        /// Starting money, sent in StartCmd and kept for saves.
        /// </summary>
        private int startMoney;
        /// <summary>
        /// Game start time in the round-trip "o" format. sendGameOver reads it back with
        /// DateTime.Parse to compute the game length.
        /// </summary>
        private string startTime;

        /// <summary>
        /// Id expected to bid or pass next; 0 means no auction is running.
        /// </summary>
        private int currentBidderID;
        /// <summary>
        /// Id of the last accepted bid. Only restoreGame reads it, to resend an open auction.
        /// </summary>
        private int highestBidderID;
        /// <summary>
        /// Board index of the land under auction; 0 when none.
        /// </summary>
        private int biddingForLandID;
        /// <summary>
        /// Ids still in the auction. It is rebuilt on each first bid, and players who pass are
        /// removed until one is left.
        /// </summary>
        private List<int> bidOrder;

		/// <summary>
		/// When set, dice come from RollGenerator.getNextTutorialDices, the decks stay unshuffled,
		/// and Tutorial.firstPlayerID may choose who starts.
		/// </summary>
		public bool tutorialMode = false;
		/// <summary>
		/// Board index whose rent getLandRent multiplies by 1.5. It is cleared to 0 the first time
		/// a non-owner lands there. 0 means none, since index 0 is the start square.
		/// </summary>
		public int olympicsLandID;

        /// <summary>
        /// Highest bid per land, keyed "land" plus the board index; 0 means nobody has bid.
        /// bankruptPlayer resets the entry of every land it releases.
        /// </summary>
        public Dictionary<string, int> bids;

		/// <summary>
		/// Handles returned by EasyTimer.SetTimeout for delayed actions. leave disposes every one,
		/// and disposeOldGOTOTimer also disposes gotoPlaceTimer before a new move is scheduled.
		/// </summary>
		private IDisposable gotoPlaceTimer;
		private IDisposable robotTimeout;
		private IDisposable finishTurnTimeout;
		private IDisposable wheelTimeout;
		private IDisposable shootTimeout;
		private IDisposable fastCompleteTimeout;
		private IDisposable speedDiceMoveTimeout;
		private IDisposable chooseDiceTimeout;

		/// <summary>
		/// Stores the rule flags and builds the board shared by all game types, the property table,
		/// a zero bid for each property, and the wheel, roulette and prebuy tables. The base class
		/// gets a PlrData built from startMoney with its flags cleared.
		/// </summary>
		public SinglePlayerController(bool isPassToPlayer, bool isBluetooth, Oblalin.Client.CommandHandler sendManager, int numPlayers, int numRobots, int startMoney, bool rentInJail, bool parkingPays, bool preboughtLands, bool fastMode, bool speedDice)
			: base(isPassToPlayer, isBluetooth, numPlayers, numRobots, new PlrData(startMoney, null, false, 0, false, false, false, 0, 0, false, false, new List<string>(), false))
		{
			this.sendManager = sendManager;
			this.startMoney = startMoney;
			this.receiveRentInJail = rentInJail;
			this.profitFreeParking = parkingPays;
			this.preboughtLands = preboughtLands;
			this.fastMode = fastMode;
			this.speedDice = speedDice;

			places = new List<int>();
			gameOverOrder = new List<int>();
			// Stored as text so save can include it in GameState.
			startTime = DateTime.Now.ToString("o");

			// Every board type has the same squares: 0 start, 10 jail, 20 parking, 30 go to jail.
			string[] board = new string[] {
				"start", "brown1", "chest", "brown2", "tax1", "train1", "brown3", "chance", "blue1", "blue2",
				"none", "blue3", "company1", "pink1", "pink2", "train2", "pink3", "wheel", "orange1", "orange2",
				"parking", "orange3", "red1", "roulette", "red2", "train3", "yellow1", "yellow2", "company2", "yellow3",
				"prison", "green1", "green2", "chest", "green3", "train4", "grey1", "darkblue1", "tax2", "darkblue2"
			};
			// Each game type maps to this same array instance, so every board type resolves
			// indexes the same way.
			maps = new Dictionary<string, string[]>();
			foreach (string gameType in ModelLocator.getInstance().gameTypes) {
				maps[gameType] = board;
			}

			// Shared by the four stations. getLandRent uses entry count - 1 for the owner's
			// unmortgaged stations, so owning all four charges 200.
			int[] trainRents = new int[] {25, 50, 100, 200};
			// Each land carries six rents, which getLandRent reads as 0 to 4 houses and then the
			// hotel. Companies carry no rents and are charged from the dice. prebuyLands uses the
			// order of this array and never picks its last entry.
			properties = new ServerProperty[] {
				new ServerProperty("land", "brown1", "brown", new int[] {2, 10, 30, 90, 160, 250}, 30, 50, 50, 0, false, false, 0),
				new ServerProperty("land", "brown2", "brown", new int[] {4, 20, 60, 180, 320, 450}, 30, 50, 50, 0, false, false, 0),
				new ServerProperty("station", "train1", null, trainRents, 100, 0, 0, 0, false, false, 0),
				new ServerProperty("land", "brown3", "brown", new int[] {6, 30, 90, 270, 400, 550}, 40, 50, 50, 0, false, false, 0),
				new ServerProperty("land", "blue1", "blue", new int[] {6, 30, 90, 270, 400, 550}, 50, 50, 50, 0, false, false, 0),
				new ServerProperty("land", "blue2", "blue", new int[] {6, 30, 90, 270, 400, 550}, 50, 50, 50, 0, false, false, 0),
				new ServerProperty("land", "blue3", "blue", new int[] {8, 40, 100, 300, 450, 600}, 60, 50, 50, 0, false, false, 0),
				new ServerProperty("company", "company1", null, null, 75, 0, 0, 0, false, false, 0, true),
				new ServerProperty("land", "pink1", "pink", new int[] {10, 50, 150, 450, 625, 750}, 70, 100, 100, 0, false, false, 0),
				new ServerProperty("land", "pink2", "pink", new int[] {10, 50, 150, 450, 625, 750}, 70, 100, 100, 0, false, false, 0),
				new ServerProperty("station", "train2", null, trainRents, 100, 0, 0, 0, false, false, 0),
				new ServerProperty("land", "pink3", "pink", new int[] {12, 60, 180, 500, 700, 900}, 80, 100, 100, 0, false, false, 0),
				new ServerProperty("land", "orange1", "orange", new int[] {14, 70, 200, 550, 750, 950}, 90, 100, 100, 0, false, false, 0),
				new ServerProperty("land", "orange2", "orange", new int[] {14, 70, 200, 550, 750, 950}, 90, 100, 100, 0, false, false, 0),
				new ServerProperty("land", "orange3", "orange", new int[] {16, 80, 220, 600, 800, 1000}, 100, 100, 100, 0, false, false, 0),
				new ServerProperty("land", "red1", "red", new int[] {18, 90, 250, 700, 875, 1050}, 110, 150, 150, 0, false, false, 0),
				new ServerProperty("land", "red2", "red", new int[] {20, 100, 300, 750, 925, 1100}, 120, 150, 150, 0, false, false, 0),
				new ServerProperty("station", "train3", null, trainRents, 100, 0, 0, 0, false, false, 0),
				new ServerProperty("land", "yellow1", "yellow", new int[] {22, 110, 330, 800, 975, 1150}, 130, 150, 150, 0, false, false, 0),
				new ServerProperty("land", "yellow2", "yellow", new int[] {22, 110, 330, 800, 975, 1150}, 130, 150, 150, 0, false, false, 0),
				new ServerProperty("company", "company2", null, null, 75, 0, 0, 0, false, false, 0, false),
				new ServerProperty("land", "yellow3", "yellow", new int[] {24, 120, 360, 850, 1025, 1200}, 140, 150, 150, 0, false, false, 0),
				new ServerProperty("land", "green1", "green", new int[] {26, 130, 390, 900, 1100, 1275}, 150, 200, 200, 0, false, false, 0),
				new ServerProperty("land", "green2", "green", new int[] {26, 130, 390, 900, 1100, 1275}, 150, 200, 200, 0, false, false, 0),
				new ServerProperty("land", "green3", "green", new int[] {28, 150, 450, 1000, 1200, 1400}, 160, 200, 200, 0, false, false, 0),
				new ServerProperty("station", "train4", null, trainRents, 100, 0, 0, 0, false, false, 0),
				new ServerProperty("land", "grey1", "grey", new int[] {30, 150, 450, 1000, 1200, 1400}, 150, 200, 200, 0, false, false, 0),
				new ServerProperty("land", "darkblue1", "darkblue", new int[] {35, 175, 500, 1100, 1300, 1500}, 175, 200, 200, 0, false, false, 0),
				new ServerProperty("land", "darkblue2", "darkblue", new int[] {50, 200, 600, 1400, 1700, 2000}, 200, 200, 200, 0, false, false, 0)
			};

			// Every property gets a bid entry at 0 before any auction, keyed by its position in
			// board. Example: brown1 sits at index 1, so its key is "land1", and train1 gets
			// "land5".
			bids = new Dictionary<string, int>();
			for (int i = 0; i < properties.Length; i++) {
				bids["land" + Array.IndexOf(board, properties[i].id)] = 0;
			}

			// One entry per handleWheel case, indexed by the wheel result 0 to 15.
			WHEEL_OF_FORTUNE_INDEX_MAP = new string[] {"bankruptcy", "+200", "redeem_land", "-100", "jail", "+100", "-2houses", "+500", "mortgage", "give100", "get100", "=1000", "+2houses", "+land", "gotoP", "-200"};
			// Indexed by the number of loaded chambers minus one.
			ROULETTE_WIN_AMOUNTS = new int[] {100, 200, 400, 800, 1600};
			// Prebought lands per player, keyed by the number of players.
			NUM_RAND_LANDS_FOR_PLAYERS = new Dictionary<int, int>() { {2, 4}, {3, 3}, {4, 3}, {5, 2}, {6, 2} };
		}

		/// <summary>
		/// Must run once before play. It seats and colors the players, optionally prebuys lands,
		/// picks who starts and prepares the decks, then sends start, properties, the current
		/// player and that player's options, in that order.
		/// </summary>
		public override void startGame()
		{
			// The base setup runs first, so players exist before they are shuffled and colored
			// below.
			base.startGame();
            // Six colors indexed by seat, so at most six players can be colored.
            string[] COLORS = new string[]{"blue", "pink", "green", "yellow", "orange", "grey"};
            mapName = ModelLocator.getInstance().gameType;

            // A friendly game is a solo game whose first robot level is 0. Two-player friendly
            // games keep their seat order, and the human starts.
            bool isFriendlyGame = !isPassToPlayer && SinglePlayerServer.robotLevels[0] == 0;
            // TREFE - SUFLIRANE
            if (players.Length > 2 || !isFriendlyGame) {
                Utils.Shuffle<ServerPlayer>(new System.Random(), players);
            }
			
			var startCmds = new PlayerColorCmd[players.Length];
            for (int i = 0; i < players.Length; i++) {
				// Inserting at the front stores places in reverse of players. getNextPlayer and
				// getNextBidder both walk places backwards, so turn order still follows the
				// shuffled players array.
				places.Insert(0, players[i].id);
                // The color is stored on PlrData so restoreGame can resend it.
                getPlrData(players[i].id).colorID = COLORS[i];
				startCmds[i] = new PlayerColorCmd(players[i].id, COLORS[i]);
            }

			if (preboughtLands) {
				// Runs before the first player is chosen, so prebought lands are in place on the
				// first turn.
				prebuyLands ();
			}
			// A friendly two-player game starts with the human. Any other game starts with a
			// random seat from 0 to Length - 1.
			currentPlayerID = (players.Length != 2 || !isFriendlyGame) ? players [Utils.randRange (0, players.Length - 1)].id : SinglePlayerServer.PLAYER_ID;

			// In a tutorial, a non-zero Tutorial.firstPlayerID overrides that choice.
			if (tutorialMode && Tutorial.firstPlayerID != 0) {
				currentPlayerID = Tutorial.firstPlayerID;
			}

			if (isPassToPlayer) {
				// In pass-to-player games the device goes to the starting player.
				passToPlayer (currentPlayerID);
			}

			// The copies keep the master decks untouched, so later draws and shuffles change only
			// these arrays.
			communityCards = new string[BASE_COMMUNITY_CARDS.Length];
			chanceCards = new string[BASE_CHANCE_CARDS.Length];
			BASE_COMMUNITY_CARDS.CopyTo (communityCards, 0);
			BASE_CHANCE_CARDS.CopyTo (chanceCards, 0);

			// The tutorial keeps the card decks in order.
			if (!tutorialMode) {
				// Each deck gets its own Random seeded from a new Guid's hash, so the two shuffles
				// do not share a seed.
				Utils.Shuffle (new System.Random (System.Guid.NewGuid ().GetHashCode ()), communityCards);
				Utils.Shuffle (new System.Random (System.Guid.NewGuid ().GetHashCode ()), chanceCards);
			}

			// The pawn list is empty here; restoreGame sends saved positions in the same slot.
			// places goes out in its reversed stored order.
			sendToParticipants ("start", new StartCmd (0, new PawnCmd[0], startCmds, places.ToArray (), startMoney, 0, fastMode, speedDice).clone());
			sendPlayersProperties ();

            // This also clears the starting player's turn flags.
            sendCurrentPlayer (0);
			// Only the starting player receives its options.
			sendPlayOptions (currentPlayerID, getPlayOptions (currentPlayerID));
		}

		/// <summary>
		/// Dispatches one request by name. Most branches check in a similar order: the sender is
		/// currentPlayerID, the state allows the action, and the player can pay. A failure replies
		/// under the matching response name with an errorCode. Success replies first, then changes
		/// state and broadcasts. Robots call this method with their own id, so they pass through
		/// the same checks. escape_jail, travel and several malformed cases return with no reply.
		/// </summary>
		public void handleCommand(int clientID, string name, OutPacketMessage cmdData)
		{
			if (name == "room_message") {

				// Chat needs no turn check and is relayed to everyone with the sender's id.
				string msg = ((ChatRoomRequestCmd)cmdData).message;
                sendToParticipants("chat room msg", new ChatRoomCmd(clientID, msg));

            } else if (name == "roll_dices_request") {
                // An untouched Message carries errorCode 0, which is the success reply.
                Message rollresult = new Message();

                if (this.currentPlayerID != clientID)
                {
                    rollresult.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "roll_dices_response", rollresult);

                } else if (getPlrData(clientID).rolled)
                {
                    // rolled is set at the start of handleRoll and cleared by sendCurrentPlayer,
                    // so a second request in the same turn ends up here.
                    rollresult.errorCode = ERRCODE_ALREADY_ROLLED;
                    log("[WARNING] SECOND ROLL DICE REQUEST RECEIVED");
                    sendTo(clientID, "roll_dices_response", rollresult);

                } else {
                    // The reply goes out before the roll, so the client sees success before
                    // player_rolled.
                    sendTo(clientID, "roll_dices_response", rollresult);
                    handleRoll(clientID, false);
                }

            }  else if (name == "complete_round") {
                // success false declares bankruptcy, and handleComplete then removes the player.
                CompleteRoundRequestCmd cmd = (CompleteRoundRequestCmd)cmdData;
                Message response = new Message();

                bool success = cmd.success;

                if (this.currentPlayerID != clientID)
                {
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    log("Complete turn err: " + response.errorCode);
                    sendTo(clientID, "complete_round_response", response);
                
                } else if (!getPlrData(clientID).canFinish){
                    // canFinish is set only when sendFinishTurnCmd sends finish_round_please, and
                    // sendCurrentPlayer clears it, so a turn cannot be completed before its action
                    // has resolved.
                    response.errorCode = ERRCODE_FINISH_NOT_ALLOWED;
                    log("Complete turn err: " + response.errorCode);
                    sendTo(clientID, "complete_round_response", response);

                } else if (success && getPlrData(clientID).money < 0){
                    // A player in debt cannot finish successfully. They must raise money or send
                    // success false.
                    response.errorCode = ERRCODE_FINISH_SUCCESS_NOT_ALLOWED;
                    log("Complete turn err: " + response.errorCode);
                    sendTo(clientID, "complete_round_response", response);

                } else {
                    sendTo(clientID, "complete_round_response", response);
					handleComplete (clientID, success);
                }


            } else if (name == "buy_land") {

                // The land is always the current player's square, never a square named in the
                // request.
                Message buyresult = new Message();
                // The current player's data is read before the sender is checked, because the
                // price below depends on that player's square.
                PlrData plr = getPlrData(currentPlayerID);
                if (plr == null)
                {
                    log("[ERROR] buy_land fails - no plr data for:" + currentPlayerID);
                    return;
                }
                string landOnID = getPropertyNameByIndex(plr.placeIndex);
                ServerProperty landOn = getLandByID(landOnID);
                // The purchase price is always twice the mortgage value.
                int buyPrice = landOn.mortage * 2;

                if (this.currentPlayerID != clientID) {

                    buyresult.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "buy_land_response", buyresult);

                } else if (plr.money < buyPrice){
                    buyresult.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
                    sendTo(clientID, "buy_land_response", buyresult);

                } else if (landOn.ownerID != 0){
                    // An owned land is refused even when the player could pay.
                    buyresult.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "buy_land_response", buyresult);

                } else {
                    sendTo(clientID, "buy_land_response", buyresult);
                    // handleBuyLand charges the price and sends the finish prompt.
                    handleBuyLand(clientID);
                }

            } else if (name == "bid_land") {
                // BID_LAND
                BidLandRequestCmd request = (BidLandRequestCmd)cmdData;
                // request.landID here is a board index, the same value that forms the bids key.
                BidLandResponseCmd response = new BidLandResponseCmd();
                PlrData plr = getPlrData(clientID);
                string landID = getPropertyNameByIndex(request.landID);
                ServerProperty land = getLandByID(landID);
                int bidPrice = request.bidPrice;
                string bidsID = "land" + request.landID;
                // 0 means no bid has been placed on this land yet.
                int highestBid = bids.ContainsKey(bidsID) ? bids[bidsID] : 0;
                if (!bids.ContainsKey(bidsID)) {
                    Utils.trace("[ERROR] bid not found " + bidsID);
                }

                if (land.ownerID != 0){
                    response.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "bid_land_response", response);

                } else if (bidPrice > 0 && plr.money < bidPrice) {
                    // A bid of 0 skips the money check.
                    response.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
                    sendTo(clientID, "bid_land_response", response);

                } else if (highestBid > 0 && bidPrice < highestBid) {
                    // A bid equal to the current highest is accepted; only a lower one is refused.
                    log("[INVALID BID]:highestBid:" + highestBid + " price:" + bidPrice);
                    response.errorCode = ERRCODE_INVALID_BID;
                    response.landID = request.landID;
                    sendTo(clientID, "bid_land_response", response);

                } else if (currentBidderID != 0 && currentBidderID != clientID) {
                    // While currentBidderID is 0, anyone may open the auction. After that only the
                    // expected bidder may bid.
                    log("[INVALID BID]:NOT_YOUR_TURN: CURR: " + currentBidderID + " YOU:" + clientID);
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "bid_land_response", response);

                } else {
                    // An accepted bid moves no money. Payment happens only when the auction ends
                    // in give_land.
                    sendTo(clientID, "bid_land_response", response);

                    log("[INFO]Accepting bid:" + bidPrice + " from " + clientID + " for land:" + request.landID + " highest bid:" + highestBid);
                    if (highestBid == 0) {

                        // first bidder
                        log("[INFO]first bidder for: land" + request.landID + " price:" + bidPrice + " highestBid:" + highestBid + " prevBidder: " + currentBidderID);

                        // On the first bid the order is rebuilt: the opener first, then the others
                        // in places order. getNextBidder walks this list backwards.
                        biddingForLandID = request.landID;
                        // Example: with places [C, B, A] and B opening, bidOrder is [B, C, A].
                        // currentBidderID is still 0, so getNextBidder returns the last entry, A;
                        // later turns go to C and then B.
                        bidOrder = new List<int>();
                        bidOrder.Add(clientID);
                        for (int i = 0; i < places.Count; i++) {
                            if (places[i] != clientID) {
                                bidOrder.Add(places[i]);
                            }
                        }
                    }

                    // The next bidder is chosen from the current bidder before highestBidderID is
                    // updated.
                    currentBidderID = getNextBidder();
					if(isPassToPlayer)
						passToPlayer (currentBidderID);
                    
					// Recorded after the next bidder is chosen.
					highestBidderID = clientID;
                    log("[INFO]next bidder is:" + currentBidderID);

                    if (bids.ContainsKey("land" + request.landID)) {
                        // The new price becomes the minimum for later bids.
                        bids["land" + request.landID] = bidPrice;

                    } else {
                        Utils.trace("[ERROR] bid not found #1 :: " + request.landID);
                    }
					// Robots read currentBidderID in this broadcast to decide whether they must
					// bid next.
					sendToParticipants("player_bid", new PlayerBidCmd (request.landID, bidPrice, clientID, currentBidderID));

                }

            } else if (name == "give_land") {
                // A pass. With no bid yet, the auction ends without a sale and the current
                // player's turn finishes. Otherwise the passer leaves bidOrder, and the last one
                // left wins at the highest bid.
                GiveLandRequestCmd request = (GiveLandRequestCmd)cmdData;
                BidLandResponseCmd response = new BidLandResponseCmd();
                string landID = getPropertyNameByIndex(request.landID);
                ServerProperty land = getLandByID(landID);
                string bidsID = "land" + request.landID;
                int highestBid = bids.ContainsKey(bidsID) ? bids[bidsID] : 0;
                if (!bids.ContainsKey(bidsID)) {
                    Utils.trace("[ERROR] bid not found #2 " + bidsID);
                    // Without a bid entry, the pass is dropped with no reply.
                    return;
                }

                // The same turn rule as bidding: once an auction runs, only the expected bidder
                // may pass.
                if (currentBidderID != 0 && currentBidderID != clientID) {
                    log("[INVALID GIVE]:NOT_YOUR_TURN: CURR: " + currentBidderID + " YOU:" + clientID);
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "give_land_response", response);

                } else if (highestBid == 0) {
                    
					// first bidder
                    log("[WARNING]first GIVE bidder for: land" + request.landID);

                    // All three auction fields are cleared, so the land stays with the bank.
                    currentBidderID = 0;
                    highestBidderID = 0;
					biddingForLandID = 0;
					if (currentPlayerID == 0) {
						log ("[ERROR] currentPlayerID is 0 !!!!!!!!!!!!");
						return;
					}
					// The finish prompt goes to the player who landed on the square, not to the
					// passer. Success is allowed only if that player's money is not negative.
					sendFinishTurnCmd(currentPlayerID, (getPlrData(currentPlayerID).money >= 0));

                } else if (land.ownerID != 0) {
					log("AUCTION: GIVE PROBLEM - ERRCODE_LAND_OWNED");
                    response.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "give_land_response", response);

                } else {
                    sendTo(clientID, "give_land_response", response);
                    log("[INFO] player give land:" + land.id + " plr:" + clientID);

                    // The giver's index and the next bidder are found before removal. After
                    // removal the current bidder may no longer be in bidOrder, and getNextBidder
                    // would fall back to the last entry.
                    int giverIndex = bidOrder.IndexOf(clientID);
					int nextBidderID = getNextBidder();

                    if (giverIndex > -1) {
                        // The giver is removed only if they are in the list.
                        bidOrder.RemoveAt(giverIndex);
                    }

                    // When one bidder is left, they pay the highest bid and win the land, even if
                    // they never bid themselves.
                    if (bidOrder.Count == 1) {
                        //when only one bidder left, select him as land owner

                        int winnerID = bidOrder[0];
                        log("[INFO]AUCTION IS DONE. WINNER IS:" + winnerID);
                        PlrData plr = getPlrData(winnerID);
                        plr.money -= highestBid;
                        land.ownerID = winnerID;
						currentBidderID = 0;
						highestBidderID = 0;
						biddingForLandID = 0;
						// The sale is broadcast with its price before money and properties are
						// resent.
						sendToParticipants ("player_owned_land", new PlayerOwnedLandCmd (winnerID, request.landID, highestBid));
						sendPlayersMoney ();
						sendPlayersProperties ();

						if(isPassToPlayer)
							passToPlayer (currentPlayerID);

                        // 2600 ms, the same wait handleBuyLand uses after a purchase.
                        sendFinishTurnCmd(currentPlayerID, (getPlrData(currentPlayerID).money >= 0), 2600);

                    } else if (bidOrder.Count > 1) {
                        // if there are more than 1 bidders, make the next player current
                        
						currentBidderID = nextBidderID;

						if(isPassToPlayer)
							passToPlayer (currentBidderID);
                        //make next player to bid
                        log("[INFO] auction continues for:" + request.landID + " next bidder is:" + currentBidderID);
						// A price of -1 marks this broadcast as a pass rather than a new bid.
						sendToParticipants ("player_bid", new PlayerBidCmd(request.landID, -1, clientID, currentBidderID));


                    } else {
                        log("[ERROR] give_land : BIDS ARE EMPTY. PLR:" + clientID);
                        // Clearing currentBidderID ends the auction. biddingForLandID and
                        // highestBidderID keep their values.
                        currentBidderID = 0;
                        sendFinishTurnCmd(currentPlayerID, (getPlrData(currentPlayerID).money >= 0));
                    }
                }

			} else if (name == "escape_jail") {

				// Leaves jail early, by paying or with the card. Setting jailNumTurnsSkip to 0
				// lets the next roll in handleRoll move normally.
				JailEscapeRequestCmd request = (JailEscapeRequestCmd)cmdData;

                PlrData plrData = getPlrData(clientID);
                
				if(this.currentPlayerID != clientID){
					// ignore
					return;
                }

				// Leaving jail costs 100, or uses the jail card. Invalid requests are ignored
				// without a response.
				if (plrData.money < 100 && request.type == "pay"){
                    return;
                } else if (!plrData.hasJailCard && request.type == "card") {
                    return;                   
                }

                if (request.type == "pay") {

                    // The fee goes to the bank and does not feed freeParkingMoney.
                    plrData.money -= 100;
                    sendPlayersMoney();

                } else if (request.type == "card") {

                    // The card is used up.
                    plrData.hasJailCard = false;
                }

                plrData.jailNumTurnsSkip = 0;

            } else if (name == "offer_trade") {

                // Proposes a trade from the current player to cmd.playerID. pay is checked against
                // the offerer's money and receive against the other player's. Lands are not looked
                // at here.
                Message response = new Message();
                TradeOfferRequestCmd cmd = (TradeOfferRequestCmd)cmdData;
                PlrData plr = getPlrData(clientID);
                PlrData otherPlr = getPlrData(cmd.playerID);
                if (plr == null || otherPlr == null){
                    log("[ERROR] TRADE FAILED - plr is missing: plr:" + plr + " other: " + otherPlr);
                    return;
                }
                int pay = cmd.pay;
                int receive = cmd.receive;
                int[] give = cmd.give;
                int[] get = cmd.get;

                if (currentPlayerID != clientID){
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "offer_trade_response", response);

                } else if (plr.money < pay && pay > 0) {
                    response.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
                    sendTo(clientID, "offer_trade_response", response);

                } else if (otherPlr.money < receive && receive > 0) {
                    response.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
                    sendTo(clientID, "offer_trade_response", response);

                } else {
                    // Stored so trade_response can apply it. Any earlier unanswered offer is
                    // replaced.
                    currentPlayerOffer = new CurrentPlayerOffer(clientID, cmd.playerID, receive, pay, give, get);
                    OfferCmd offer = new OfferCmd(clientID, cmd.playerID, receive, pay, give, get);
                    
					if (isPassToPlayer) {
						// In pass-to-player games the device goes to the receiver, and only they
						// see the offer. Otherwise every other participant gets it, and the robot
						// handler ignores offers not addressed to it.
						passToPlayer (cmd.playerID);
						sendTo (cmd.playerID, "offer", offer);
					} else {
						sendToOtherParticipants("offer", clientID, offer.clone());
					}

                }

			} else if (name == "trade_response") {

                // Applies or rejects the stored offer. Only the player it was made to may answer,
                // and the current player keeps the turn either way.
                TradeAnswerRequestCmd tradeAnswerRequest = (TradeAnswerRequestCmd)cmdData;

                if (currentPlayerOffer == null) {
                    log("[ERROR] unable to reply to offer - no offer. Plr:" + clientID);
                    return;
                }

                if (tradeAnswerRequest == null) {
                    log("[ERROR] no trade data:" + clientID);
                    return;
                }

                // A reply from anyone else is dropped with no response.
                if (currentPlayerOffer.toPlayer != clientID) {
                    log("[ERROR] unable to reply to offer - this player is not offeret one:" + clientID + " offered:" + currentPlayerOffer.toPlayer);
                    return;
                }

                bool accept = tradeAnswerRequest.accept;

                int fromPlayer = currentPlayerOffer.fromPlayer;
                int toPlayer = currentPlayerOffer.toPlayer;
                // Aliases for the offerer and the receiver.
                int plrA = fromPlayer;
                int plrB = toPlayer;

                PlrData plrData1 = getPlrData(fromPlayer);
                PlrData plrData2 = getPlrData(toPlayer);

                if (!accept) {
                    log("Rejecting offer..");
                    // The offerer gets the direct answer, and everyone gets the outcome.
                    sendTo(plrA, "offer_response", new OfferResponseCmd(false, clientID));
                    sendToParticipants("offer_response_others", new OfferOthersCmd(false, fromPlayer, toPlayer));
                    currentPlayerOffer = null;

					if (isPassToPlayer) {
						// The device goes back to the player whose turn it is.
						passToPlayer (currentPlayerID);
					}

                } else {
                    log("Accepting offer..");

                    sendTo(plrA, "offer_response", new OfferResponseCmd(true, clientID));
                    sendToParticipants("offer_response_others", new OfferOthersCmd(true, fromPlayer, toPlayer));

                    // money transfer
                    if (currentPlayerOffer.pay > 0) {
                        // pay moves money from the receiver of the offer to the offerer, and
                        // receive moves money the other way. Lands in "give" go to fromPlayer, and
                        // lands in "get" go to toPlayer.
                        plrData2.money -= currentPlayerOffer.pay;
                        plrData1.money += currentPlayerOffer.pay;
                    }
                    
					if (currentPlayerOffer.receive > 0) {
                        plrData1.money -= currentPlayerOffer.receive;
                        plrData2.money += currentPlayerOffer.receive;
                    }

                    log("Transfer lands..");
                    for (int i = 0; i < currentPlayerOffer.give.Length; i++) {
                        ServerProperty prop = getLandByID(getPropertyNameByIndex(currentPlayerOffer.give[i]));
                        prop.ownerID = fromPlayer;
                    }

                    for (int i = 0; i < currentPlayerOffer.get.Length; i++) {
                        ServerProperty prop = getLandByID(getPropertyNameByIndex(currentPlayerOffer.get[i]));
                        prop.ownerID = toPlayer;
                    }

                    // Money and properties are broadcast once, after both cash and lands have
                    // moved.
                    sendPlayersMoney();
                    sendPlayersProperties();

                    sendToParticipants("trade_over", new TradeOverCmd(fromPlayer, toPlayer, currentPlayerOffer.receive, currentPlayerOffer.pay, currentPlayerOffer.get, currentPlayerOffer.give).clone());


                    // Cleared so a later answer finds no offer.
                    currentPlayerOffer = null;

                    if (isPassToPlayer) {
                        passToPlayer(currentPlayerID);
                    }

				    // The traded lands change the offerer's options, so they are resent.
				    sendTo(plrA, "play_options", getPlayOptions (plrA));
                }

                // A robot that made a trade offer waits for this answer before finishing its turn.
                // A rejected land is added to the robot's do-not-offer list so the same request is
                // not repeated.
                if (robotFinishTurnPending != null) {
                    // Whether the offer was accepted or not, the coroutine completes the robot's
                    // turn 2.5 s later. It runs on the view's MonoBehaviour.
                    ModelLocator.getInstance().view.StartCoroutine (HandleCompleteAfter(2.5f));
                    if (!accept && robotFinishTurnPending != null) {
                        PlrData plrData = getPlrData(robotFinishTurnPending.id);
                        if (plrData == null) {
                            Utils.trace("[ERROR] no plr data for: " + robotFinishTurnPending.id);
                            return;
                        }
                        if (plrData.robotNotOfferAgain == null) {
                            Utils.trace("[ERROR] no robotNotOfferAgain for: " + robotFinishTurnPending.id + " for " + robotFinishTurnPending.landID);
                            return;
                        }
                        // The land id is stored so the robot's finish_round_please logic skips
                        // asking for it again.
                        plrData.robotNotOfferAgain.Add(robotFinishTurnPending.landID);
                    }
                }

            } else if (name == "build") {
                // Adds one house, or a hotel on a land with 4 houses. Checks run in this order:
                // turn, money, ownership, hotel or house limit, property type, then the
                // even-building rule across the color group. The first failure sends its error
                // code and stops.
                BuildRequestCmd request = (BuildRequestCmd) cmdData;
                Message response = new Message();
                PlrData plr = getPlrData(clientID);
                string landID = getPropertyNameByIndex(request.landID);
                ServerProperty land = getLandByID(landID);
                // The fifth build on a land is the hotel and costs hotelCost. Houses 1 to 4 cost
                // houseCost.
                int buildCost = land.numHouses >= 4 ? land.hotelCost : land.houseCost;

                if (this.currentPlayerID != clientID)
                {
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "build_response", response);

                } else if (plr.money < buildCost) {
                    response.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
                    sendTo(clientID, "build_response", response);

                } else if (land.ownerID != clientID) {
                    response.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "build_response", response);

                } else if (land.type == "land" && land.hasHotel) {
                    response.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
                    sendTo(clientID, "build_response", response);

                } else if (land.type == "land" && land.numHouses > 4) {
                    response.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
                    sendTo(clientID, "build_response", response);

                } else if (land.type != "land") {
                    // Stations and companies cannot be built on.
                    response.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
                    sendTo(clientID, "build_response", response);

                } else {

                    // All the player's properties are scanned, but only siblings of the same color
                    // matter below.
                    ServerProperty[] playerProps = getPlayerProperties(clientID).ToArray();
                    bool canSend = true;

                    for (int i = 0; i < playerProps.Length; i++)
                    {
                        int propIndexOnBoard = getPropertyIndexByName(playerProps[i].id);

                        // The land being built on is skipped by comparing board indexes.
                        if (playerProps[i].colorID == land.colorID && propIndexOnBoard != request.landID)
                        {
                            int numBuildsLandIt = playerProps[i].hasHotel ? 5 : playerProps[i].numHouses;

                            // Builds must stay even within a color group. Building is refused when
                            // this land already has more buildings than another land of the same
                            // color, with a hotel counted as 5. Example: 2 houses here and 1 on a
                            // sibling is refused, while 1 and 1 is allowed.
                            if ((land.numHouses + 1) > (numBuildsLandIt + 1)) // build house or hostel difference between lands must be only one unit
                            {

                                response.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
                                sendTo(clientID, "build_response", response);

                                canSend = false;
                                break;

                            }
                        }

                    }

                    // A refusal already sent its error reply inside the loop.
                    if (!canSend)
                    {
                        return;
                    }

                    // The reply and player_built go out before money and houses change. The new
                    // state follows in update_money and update_properties.
                    sendTo(clientID, "build_response", response);
					sendToParticipants("player_built", new PlayerBuiltCmd(clientID));

                    log("[INFO] player BUILD house/hotel at:" + land.id + " plr:" + clientID);
                    plr.money -= buildCost;

                    // After 4 houses, the next build turns the land into a hotel. numHouses is
                    // reset to 0, and hasHotel carries the state from then on.
                    if (land.numHouses < 4) {
                        land.numHouses += 1;

                    } else {
                        land.numHouses = 0;
                        land.hasHotel = true;
                    }

                    sendPlayersMoney();
                    sendPlayersProperties();

                    // A build can change which lands allow building or selling, so options are
                    // resent.
                    sendPlayOptions(clientID, getPlayOptions(clientID));


                }
            
        } else if (name == "sell") {
                // Removes one building from an owned land. Checks: turn, ownership, the land has a
                // building, it is a land, and the even-selling rule across the color group.
                Message response = new Message();
                SellRequestCmd request = (SellRequestCmd)cmdData;
                PlrData plr = getPlrData(clientID);
                string landID = getPropertyNameByIndex(request.landID);
                ServerProperty land = getLandByID(landID);

                // Selling refunds half the cost of the top building: half of hotelCost if there is
                // a hotel, otherwise half of houseCost.
                int sellPrice = !land.hasHotel ? land.houseCost / 2 : land.hotelCost / 2;

                if (this.currentPlayerID != clientID){
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "sell_response", response);

                } else if (land.ownerID != clientID) {
                    response.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "sell_response", response);

                } else if (land.type == "land" && !land.hasHotel && land.numHouses == 0) {
                    response.errorCode = ERRCODE_SELL_IMPOSSIBLE;
                    sendTo(clientID, "sell_response", response);

                } else if (land.type != "land") {
                    response.errorCode = ERRCODE_SELL_IMPOSSIBLE;
                    sendTo(clientID, "sell_response", response);

                } else {

                    ServerProperty[] playerProps = getPlayerProperties(clientID).ToArray();
                    bool canSend = true;

                    for (int i = 0; i < playerProps.Length; i++){
                        int propIndexOnBoard = getPropertyIndexByName(playerProps[i].id);

                        if (playerProps[i].colorID == land.colorID && propIndexOnBoard != request.landID) {
                            
                            int numBuildsLandIt = !playerProps[i].hasHotel ? playerProps[i].numHouses : 5;
                            int numBuildsLand = !land.hasHotel ? land.numHouses : 5;

                            // Selling must also stay even. It is refused when this land already
                            // has fewer buildings than a sibling, so buildings come off the
                            // fullest land first.
                            if (numBuildsLand < numBuildsLandIt) // Hostel check
                            {
                                response.errorCode = ERRCODE_SELL_IMPOSSIBLE;
                                sendTo(clientID, "sell_response", response);

                                canSend = false;
                                break;

                            }

                        }


                    }


                    if (!canSend)
                    {
                        return;
                    }

					// player_sold is broadcast before the refund and the building change. The
					// reply comes last, after the new options.
					sendToParticipants("player_sold", new PlayerSoldCmd(clientID));

                    log("[INFO] player SELL house/hotel at:" + land.id + " plr:" + clientID);
                    // Example: a house with houseCost 50 refunds 25, and a hotel with hotelCost
                    // 200 refunds 100.
                    plr.money += sellPrice;

                    // Selling a hotel leaves 4 houses, which mirrors how a hotel is built.
                    if (land.hasHotel) {
                        land.hasHotel = false;
                        land.numHouses = 4;

                    } else {
                        land.numHouses -= 1;
                    }

                    sendPlayersMoney();
                    sendPlayersProperties();

                    sendPlayOptions(clientID, getPlayOptions(clientID));
                    sendTo(clientID, "sell_response", response);

                    // After a double, selling clears rolled so the player may roll again.
                    if (dice1Value == dice2Value)
                    {
                        plr.rolled = false;
                    }

                }
        } else if (name == "mortage_unmortage") {
                // Toggles a property's mortgage. Mortgaging credits the mortgage value, and
                // redeeming charges it plus 10%. A land with buildings is refused, and stations
                // and companies never have buildings to block it.
                MortageResponseCmd response = new MortageResponseCmd();
                MortageRequestCmd request = (MortageRequestCmd)cmdData;
                PlrData plr = getPlrData(clientID);
                string landID = getPropertyNameByIndex(request.landID);
                ServerProperty land = getLandByID(landID);
                // Unmortgaging costs the mortgage value plus 10%, rounded with Math.Round's
                // default to-even rule. Example: 55 becomes 60.5 and rounds to 60, while 45
                // becomes 49.5 and rounds to 50.
                int mortagePrice = (int)Math.Round(!land.isMortaged ? land.mortage : land.mortage + (land.mortage*0.1));

                if (this.currentPlayerID != clientID)
                {
                    response.errorCode = ERRCODE_NOT_YOUR_TURN;
                    sendTo(clientID, "mortage_response", response);

                } else if (land.ownerID != clientID) {
                    response.errorCode = ERRCODE_LAND_OWNED;
                    sendTo(clientID, "mortage_response", response);

                } else if (land.type == "land" && (land.hasHotel || land.numHouses > 0)) {
                    response.errorCode = ERRCODE_MORTAGE_IMPOSSIBLE;
                    sendTo(clientID, "mortage_response", response);

                } else if (request.mortaging == land.isMortaged) {
                    // A request for the state the property is already in is refused with the code
                    // that names that state.
                    response.errorCode = land.isMortaged ? ERRCODE_ALREADY_MORTGAGED : ERRCODE_ALREADY_REDEEMED;
                    sendTo(clientID, "mortage_response", response);

                } else {
                    response.mortaging = request.mortaging; 

                    // Money goes up by the mortgage value.
                    if (request.mortaging) {
                        plr.money += mortagePrice;
                        land.isMortaged = true;

                    } else {
                        plr.money -= mortagePrice;
                        land.isMortaged = false;
                    }

                    // Others get the change at once. The requester gets options and the reply
                    // after money and properties.
                    sendToOtherParticipants("player_mortaged", clientID, new PlayerMortagedCmd (clientID, request.landID, request.mortaging));
                    sendPlayersMoney();
                    sendPlayersProperties();

                    sendPlayOptions(clientID, getPlayOptions(clientID));
                    sendTo(clientID, "mortage_response", response);

                    if (dice1Value == dice2Value)
                    {
                        plr.rolled = false;
                    }

                }
			} else if (name == "choose_dice") {

				// Second half of the speed-dice choice. handleRoll cleared rolled when it asked,
				// so this request passes the rolled check, and handleRoll runs again with the
				// chosen index and the same dice.
				ChooseDiceResponseCmd response = new ChooseDiceResponseCmd();
				ChooseDiceRequestCmd request = (ChooseDiceRequestCmd)cmdData;
				PlrData plr = getPlrData (clientID);
				// An index of 0 leaves chosenDiceIndex at 0, so handleRoll rolls fresh dice
				// instead of reusing them.
				int diceIndex = request.diceIndex;

				if (this.currentPlayerID != clientID) {
					
					response.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo (clientID, "choose_dice_response", response);

				} else if (plr.rolled) {

					response.errorCode = ERRCODE_ALREADY_ROLLED;
					sendTo (clientID, "choose_dice_response", response);

				} else {

					if (chooseDiceTimeout != null) {
						// The Bluetooth auto-choice timer is disposed, so the choice is not
						// applied twice.
						chooseDiceTimeout.Dispose ();
					}

					chosenDiceIndex = diceIndex;
					handleRoll (clientID, false);
				}

			} else if (name == "wheel") {
				// Spins the wheel. The reply and player_wheeled go out at once, and handleWheel
				// applies the result later.
				int randWheelIndex;
				Message wheelresult = new Message();
				WheelRequest request = (WheelRequest)cmdData;
				PlrData plr = getPlrData(clientID);

				if (this.currentPlayerID != clientID) {

					wheelresult.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "wheel_response", wheelresult);

				} else {
					wheelresult.errorCode = 0;//just succeeded
					sendTo(clientID, "wheel_response", wheelresult);

					// Wheel results run from 0 to 15, so WHEEL_OF_FORTUNE_INDEX_MAP needs 16
					// entries. The result is applied after 11 s so the wheel animation can finish.
					randWheelIndex = Utils.randRange (0, 15);
					wheelTimeout = EasyTimer.SetTimeout (() => {
						handleWheel (clientID, randWheelIndex);
					}, 11000);

					// request.percents is passed through unchanged to the broadcast.
					sendToParticipants("player_wheeled", new PlayerWheeled(randWheelIndex, request.percents));
				}

			} else if (name == "shoot") {

				// Roulette. Declining finishes the turn at once. Playing either eliminates the
				// player or pays out.
				Message shootresult = new Message ();
				ShootRequest request = (ShootRequest)cmdData;
				PlrData plr = getPlrData(clientID);

				if (this.currentPlayerID != clientID) {

					shootresult.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "shoot_response", shootresult);

				} else {

					shootresult.errorCode = 0;//just succeeded
					sendTo(clientID, "shoot_response", shootresult);

					if (!request.isShoot) {
						sendFinishTurnCmd(currentPlayerID, (getPlrData(currentPlayerID).money >= 0));
						return;
					}
						

					int numBulletsNum = 0;
					// numBullets is a string of chambers in which each '1' is loaded, so counting
					// '1' characters gives the number of bullets.
					foreach (char ch in request.numBullets.ToCharArray())
					{
						if(ch == '1') numBulletsNum++;
					}

					int randNum = Utils.randRange (1, 6);//1-6

					// A roll of 1 to 6 at or below the number of loaded chambers eliminates the
					// player after 7 s. A higher roll pays ROULETTE_WIN_AMOUNTS[count - 1].
					// Example: "111000" has 3 loaded chambers, so a roll of 4, 5 or 6 wins entry
					// 2.
					bool isAlive = randNum > (numBulletsNum);

					// Every participant learns the outcome before its effects arrive 7 s later.
					sendToParticipants("player_shooted", new PlayerShooted(isAlive,request.numBullets));

					if(!isAlive){

						wheelTimeout = EasyTimer.SetTimeout (() => {
							// handleSuicide removes the player, then passes the turn or ends the
							// game.
							handleSuicide (clientID);
						}, 7000);

					}else{//no suicide

						int winAmount = ROULETTE_WIN_AMOUNTS [numBulletsNum - 1];

						// Money changes at once, but the update and the turn change carry a 7000
						// ms timeout.
						plr.money += winAmount;
						sendPlayersMoney (7000);
						// proceedNext moves to the next player without a finish prompt and resets
						// the dice.
						proceedNext(7000);//zarejdame sled 7000 da vidim kak sa izravneni parite
					}

				}

			} else if (name == "travel") {

				// Moves the player from their own station to another station they own. Nothing is
				// charged and no square effect runs. traveled limits this to once per turn until
				// sendCurrentPlayer clears it.
				TravelRequestCmd request = (TravelRequestCmd)cmdData;

				PlrData plr = getPlrData (clientID);
				string landTo = getPropertyNameByIndex (request.landID);
				var pr = getLandByID (landTo);

				if (pr == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO TRAVEL " + request.landID + " | " + landTo);
					return;
				}
				
				if (this.currentPlayerID != clientID) {
					return;
				} else if (pr.ownerID != clientID) {
					return;
				} else if (pr.type != "station") {
					return;
				} else if (plr.traveled) {
					return;
				} else {

					plr.traveled = true;
					var toCmd = new GoToLandCmd (clientID, request.landID, false, 0);
					// A timeout of 0 makes the move immediate on clients.
					toCmd.timeout = 0;
					sendToParticipants("goto_land", toCmd);
					// Only placeIndex changes, so later actions in this turn use the new square.
					plr.placeIndex = request.landID;
					sendPlayOptions (clientID, getPlayOptions (clientID));
				}

			} else if (name == "hit") {

				// Removes one building from a land chosen from getHitLands. hitEnabled is set only
				// by the tornado chance card, so this works once per card. Any owner's land may be
				// hit, including the hitter's own.
				HitRequestCmd request = (HitRequestCmd)cmdData;
				PlrData plr = getPlrData(clientID);

				Message response = new Message ();

				string landTo = getPropertyNameByIndex (request.landID);
				var pr = getLandByID (landTo);
				if (pr == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO HIT " + request.landID + " | " + landTo);
					return;
				}

				if (this.currentPlayerID != clientID) {
					response.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "hit_response", response);
					return;
				} else if (pr.type != "land") {
					response.errorCode = ERRCODE_HIT_IMPOSSIBLE;
					sendTo(clientID, "hit_response", response);
					return;
				} else if (!plr.hitEnabled) {
					response.errorCode = ERRCODE_HIT_IMPOSSIBLE;
					sendTo(clientID, "hit_response", response);
					return;
				}

				int[] hitLands = getHitLands ();
				if (Array.IndexOf (hitLands, request.landID) == -1) {
					response.errorCode = ERRCODE_HIT_MISSING;
					sendTo(clientID, "hit_response", response);
					return;
				}

				// Cleared before the building changes, so a second request is refused.
				plr.hitEnabled = false;

				// A hotel drops to 4 houses, the same step a sell takes.
				if (pr.hasHotel == true) {
					pr.hasHotel = false;
					pr.numHouses = 4;
				} else {
					pr.numHouses -= 1;
				}

				// The property update carries a 1000 ms timeout, while the tornado broadcast goes
				// out at once.
				sendPlayersProperties (1000);
				sendPlayOptions (clientID, getPlayOptions (clientID));
				sendTo(clientID, "hit_response", response);
				sendToParticipants("tornado", new Tornado (request.landID));

			} else if (name == "immune_request") {
				
				// Activates immunity before rolling. hasImmunity is used up now, and
				// immunityActive cancels the next non-zero rent in gotoPlace or proceedToLand.
				ImmuneRequestCmd request = (ImmuneRequestCmd)cmdData;
				PlrData plr = getPlrData(clientID);
				Message response = new Message ();

				if (this.currentPlayerID != clientID) {
					
					response.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "immune_response", response);

				} else if (plr.hasImmunity != true) {
					response.errorCode = ERRCODE_MISSING_IMMUNITY;
					sendTo(clientID, "immune_response", response);

				} else if (plr.rolled == true) {
					response.errorCode = ERRCODE_ROLLED;
					sendTo(clientID, "immune_response", response);

				} else {
					plr.immunityActive = true;
					plr.hasImmunity = false;

					// Success sends no reply; this broadcast tells everyone.
					sendToParticipants ("immunity", new ImmunityCmd (clientID));
				}

			} else if (name == "olympics_request") {
				
				// Marks a land or station for 1.5x rent. olympicSelection is set only by the
				// chance_olympic card and is cleared here, so each card allows one choice, and a
				// new choice replaces any earlier olympicsLandID.
				OlympicsRequestCmd request = (OlympicsRequestCmd)cmdData;

				PlrData plr = getPlrData(clientID);
				string landTo = getPropertyNameByIndex (request.landID);
				var pr = getLandByID (landTo);

				Message response = new Message ();

				if (pr == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO OLYMPICS " + request.landID + " | " + landTo);
					return;
				}

				if (this.currentPlayerID != clientID) {
					response.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "olympics_response", response);
				} else if (pr.type != "land" && pr.type != "station") {
					response.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "olympics_response", response);
				} else if (plr.olympicSelection == false) {
					response.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "olympics_response", response);
				} else {

					int[] olympicLands = getOlympicLands ();
					if (Array.IndexOf (olympicLands, request.landID) == -1) {
						response.errorCode = ERRCODE_OLYMPICS_MISSING;
						sendTo(clientID, "olympics_response", response);
					} else {

						plr.olympicSelection = false;
						olympicsLandID = request.landID;

						// Success sends no reply; the broadcast tells everyone.
						sendToParticipants("olympics", new OlympicsCmd (request.landID));

					}
				}
			}

		}

		/// <summary>
		/// Returns the board indexes a tornado may hit. Built, unmortgaged lands of all players
		/// still in places are collected. A land is kept only if no other candidate of its color
		/// has more buildings, with a hotel counted as 5. Example: a group with 3, 3 and 2 houses
		/// keeps both lands that have 3.
		/// </summary>
		int[] getHitLands() {

			var candidates = new List<ServerProperty>();

			for (int i = 0; i < places.Count; i++) {
				int playerID = places [i];
				var plr = getPlrData (playerID);

				if (plr != null) {
					var props = getPlayerProperties (playerID);
					for (int j = 0; j < props.Count; j++) {
						var prop = props [j];
						int index = getPropertyIndexByName (prop.id);
						// A property missing from the current map is skipped.
						if (index == -1)
							continue;
						
						if (prop.type == "land" && prop.isMortaged == false)
						{
							if (prop.numHouses > 0 || prop.hasHotel == true) {
								candidates.Add (prop);
							}
						}
					}
				}
			}


			var output = new List<int>();

			for (int i = 0; i < candidates.Count; i++) {
				var x = candidates [i];
				// Lands of different owners in the same color are compared with each other too,
				// since only colorID is checked.
				bool isCandidateCorrect = true;
				for (int j = 0; j < candidates.Count; j++) {
					var y = candidates [j];
					int numBuildsOwnedByX = x.hasHotel ? 5 : x.numHouses;
					int numBuildsOwnedByY = y.hasHotel ? 5 : y.numHouses;
					if (i != j && numBuildsOwnedByX < numBuildsOwnedByY && x.colorID == y.colorID) {
						isCandidateCorrect = false;
						break;
					}
				}
				if (isCandidateCorrect)
					output.Add(getPropertyIndexByName(x.id));
			}

			return output.ToArray();
		}

		/// <summary>
		/// Returns the board indexes of every unmortgaged land or station owned by a player still
		/// in places. Companies and mortgaged properties never qualify.
		/// </summary>
		int[] getOlympicLands() {
			var candidates = new List<int>();

			for (int i = 0; i < places.Count; i++) {
				int playerID = places [i];
				var plr = getPlrData (playerID);

				if (plr != null) {
					var props = getPlayerProperties (playerID);
					for (int j = 0; j < props.Count; j++) {
						var prop = props [j];
						int index = getPropertyIndexByName (prop.id);
						if (index == -1)
							continue;
						
						if (prop.type == "land" || prop.type == "station")
						{
							if (prop.isMortaged == false) {
								candidates.Add (index);
							}
						}
					}
				}
			}

			return candidates.ToArray ();
		}

		/// <summary>
		/// Eliminates a player who lost at roulette. Money becomes 0, the id joins gameOverOrder,
		/// properties are released, and then the game ends or the turn moves on.
		/// </summary>
		private void handleSuicide(int clientID)
		{
			PlrData plrData = getPlrData (clientID);
			// Money is zeroed before bankruptPlayer, which records net worth from properties only.
			plrData.money = 0;
			gameOverOrder.Add (clientID);
			sendPlayersMoney ();
			bankruptPlayer (clientID);
			// Computed while the player is still in places, because getNextPlayer locates the
			// current player there.
			var nextPlayerID = getNextPlayer ();

			var newPlaces = new List<int> ();
			for (int i = 0; i < places.Count; i++) {
				if (clientID == places [i])
					continue;
				
				newPlaces.Add(places[i]);
			}
			// A new list replaces places instead of removing the entry in place.
			places = newPlaces;

			// With one player left, that player is added last to gameOverOrder and the game ends.
			if (places.Count == 1) {
				if (!gameOverOrder.Contains (places [0]))
					gameOverOrder.Add (places [0]);
				sendGameOver ();
			} else {

				// If the solo human is eliminated, the remaining players are ranked at once by
				// money, poorest first. The comparator never returns 0, so players with equal
				// money have no fixed order.
				if (clientID == SinglePlayerServer.PLAYER_ID && !isPassToPlayer) {//if human exits - create game over order RIGHT NOW from his POV
					try {
						Array.Sort(players, delegate(ServerPlayer user1, ServerPlayer user2) {
							return getPlrData(user1.id).money <= getPlrData(user2.id).money ? -1 : 1;
						});
					} catch (Exception ex) {
						Utils.trace ("[ERROR] Sort problem: " + ex.Message);
					}

					// After the ascending sort, the poorest remaining players are appended first,
					// so the richest ends last in gameOverOrder.
					for (int i = 0; i < players.Length; i++) {
						if (!getPlrData (players [i].id).bancrpted && !gameOverOrder.Contains (players [i].id) ) {
							gameOverOrder.Add (players [i].id);
						}
					}
					sendGameOver();

				} else {
					// The precomputed next player gets the turn with no delay.
					proceedNext (0, nextPlayerID);
				}
			}
		}

		/// <summary>
		/// Sends the final ranking. Six parallel arrays follow gameOverOrder, so entry i of each
		/// belongs to gameOverOrder[i]. timeout goes to clients with the message.
		/// </summary>
		private void sendGameOver(int timeout = 0)
		{
			int[] gameMoneys = new int[gameOverOrder.Count];
			int[] netWorths = new int[gameOverOrder.Count];
			int[] doublesRolled = new int[gameOverOrder.Count];
			int[] jailVisits = new int[gameOverOrder.Count];
			int[] rentsPaid = new int[gameOverOrder.Count];
			int[] rentsReceived = new int[gameOverOrder.Count];

			int numPlayers = gameOverOrder.ToArray ().Length;
			for (int i = 0; i < numPlayers; i++) {
				int plrID = gameOverOrder [i];
				PlrData plrData = getPlrData (plrID);
				// Players removed by handleComplete report their money as it stood when they left.
				// Roulette eliminations report 0.
				gameMoneys [i] = plrData.money;
				doublesRolled [i] = plrData.numDoublesRolledStats;
				jailVisits [i] = plrData.numJailVisitsStats;
				rentsPaid [i] = plrData.rentsPaidStats;
				rentsReceived [i] = plrData.rentsReceivedStats;

				int netWorth = 0;
				var props = getPlayerProperties (plrID);

				// Only players who still own properties add anything here, because eliminated
				// players' lands were already released.
				for (int j = 0; j < props.Count; j++) {
					// Net worth counts mortgaged land at the mortgage value and other land at
					// twice that, plus houses at houseCost. A hotel adds 5 house costs.
					netWorth += props[j].isMortaged ? props[j].mortage : (props[j].mortage * 2);

					if (props [j].type == "land") {
						netWorth += props [j].numHouses * props [j].houseCost;
						if (props [j].hasHotel)
							netWorth += 5 * props [j].houseCost;
					}
				}
				// netWorthStats holds the value recorded at bankruptcy, because the bankrupt
				// player's properties have already been released.
				netWorths [i] = netWorth + plrData.netWorthStats;

			}

			DateTime now = DateTime.Now;
			// startTime must be a string that DateTime.Parse accepts.
			DateTime since = DateTime.Parse (startTime);
			var timeSpan = now - since;
			// Whole seconds of wall-clock time since startGame, truncated.
			int totalSeconds = (int)timeSpan.TotalSeconds;

			// The timeout is set on the cloned command, which is the one sent.
			var cmd = new GameOverCmd (gameOverOrder.ToArray (), gameMoneys, netWorths, doublesRolled, jailVisits, rentsPaid, rentsReceived, totalSeconds).clone();
			cmd.timeout = timeout;
			sendToParticipants("game_over", cmd);

		}

		/// <summary>
		/// Applies a wheel result after the spin. Every case ends the turn, either through
		/// sendFinishTurnCmd or through cardMoneyTransfer, which calls it. Cases that pick lands
		/// read them from the player's play options and take the highest board indexes first.
		/// </summary>
		private void handleWheel(int clientID, int randWheelIndex)
		{
					
			PlrData plr = getPlrData(clientID);
					
			string prop = WHEEL_OF_FORTUNE_INDEX_MAP [randWheelIndex];
			// With 16 names in the table, any index from 0 to 15 finds an entry.
			if (prop != null) {

				switch (prop) {
				case "bankruptcy":{
						//Bankrupcy
						plr.money -= (int)(plr.money * 0.2f);
						sendPlayersMoney ();//money descrease for 20% of players money

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);

						break;
					}
				case "+200":{
						//Give 200$
						cardMoneyTransfer (200, clientID, 0);
						break;
					}
				case "redeem_land":{
						//Redeem land
						string[]opts = getPlayOptions (clientID).unmortageAvailableLands;

						// Board indexes parsed from the "landN" option strings.
						var lands = new List<int> ();
						for (int y = 0; y < opts.Length; y++) {
							// Option ids look like "landN". Substring(4) drops the prefix and
							// leaves the board index.
							int prID = Utils.parseInt (opts [y].Substring (4));//cut land text
							lands.Add (prID);
						}

						// Sorting descending means the highest board index is affected first.
						lands.Sort (delegate(int a, int b) {
							return -1 * a.CompareTo(b);
						});
						if (lands.Count > 0) {
							string landOnID = getPropertyNameByIndex (lands [0]);
							ServerProperty pr = getLandByID (landOnID);
							// Redeemed for free; no money is taken.
							pr.isMortaged = false;

							sendToParticipants("player_mortaged", new PlayerMortagedCmd (clientID, lands [0], false));
							sendPlayersProperties ();
							sendPlayOptions (clientID, getPlayOptions (clientID));
						}

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "-100":{
						//Give 100$
						cardMoneyTransfer (-100, clientID, 0);
						break;
					}
				case "jail":{
						//Jailed
						int landsDiff = getLandsDifference (plr.placeIndex, 10, true);
						int moveToPrisonDelay = getDelayByNumMoves (landsDiff);

						plr.placeIndex = 10;
						// Three skipped turns, as on the other ways into jail.
						plr.jailNumTurnsSkip = 3;
						plr.jailEntrances++;

						var toCmd = new GoToLandCmd (clientID, 10, true, 0);
						toCmd.timeout = 0;
						sendToParticipants("goto_land", toCmd);

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0,toCmd.timeout + moveToPrisonDelay );
						break;
					}
				case "+100":{
						//Take 100$ from all
						cardMoneyTransfer (100, clientID, 0);
						break;
					}
				case "-2houses":{
						//Sell items
						string[]sellOnOpts = getPlayOptions (clientID).sellOnLands;

						var lands = new List<int> ();
						for (int y = 0; y < sellOnOpts.Length; y++) {
							int prID = Utils.parseInt (sellOnOpts [y].Substring (4));//cut land text
							lands.Add (prID);
						}

						lands.Sort (delegate(int a, int b) {
							return -1 * a.CompareTo(b);
						});

						for (int rc = 0; rc < 2; rc++) {
							if (lands.Count > rc) {
								string landOnID = getPropertyNameByIndex (lands [rc]);
								ServerProperty pr = getLandByID (landOnID);

								sendToParticipants("player_sold", new PlayerSoldCmd(clientID));

								if (pr.hasHotel) {
									pr.hasHotel = false;
									pr.numHouses = 4;
								} else {
									pr.numHouses -= 1;
								}
							}
						}

						sendPlayersProperties ();
						sendPlayOptions (clientID, getPlayOptions (clientID));

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "+500":{
						//Collect house & hotel tax 500$
						cardMoneyTransfer (500, clientID, 0);
						break;
					}
				case "mortgage":{
						//Mortaged a land

						string[]mortOpts = getPlayOptions (clientID).mortageAvailableLands;
						var lands = new List<int> ();
						for (int y = 0; y < mortOpts.Length; y++) {
							int prID = Utils.parseInt (mortOpts [y].Substring (4));
							lands.Add (prID);
						}
						lands.Sort (delegate(int a, int b) {
							return -1 * a.CompareTo(b);
						});

						if (lands.Count > 0) {
							string landOnID = getPropertyNameByIndex (lands [0]);
							ServerProperty pr = getLandByID (landOnID);
							pr.isMortaged = true;

							sendToParticipants("player_mortaged", new PlayerMortagedCmd (clientID, lands [0], true));
							sendPlayersProperties ();
							sendPlayOptions (clientID, getPlayOptions (clientID));
						}

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "give100":{
						//Give 100$

						int poorestID = 0; int poorestValue = 999999;

						// The poorest is chosen among the other players still in the game.
						for (int i = 0; i < players.Length; i++) {
							int value = getPlrData (players [i].id).money;
							if (players [i].id != clientID && !getPlrData (players [i].id).bancrpted && value < poorestValue) {
								poorestID = players [i].id;
								poorestValue = value;
							}
						}

						// Pays the poorest other player still in the game; the 999999 sentinel is
						// replaced by any lower balance. The payment is made even if it leaves the
						// spinner in debt, and the finish prompt then marks the turn as unable to
						// end successfully.
						plr.money -= 100;
						PlrData poorestPlr = getPlrData (poorestID);
						poorestPlr.money += 100;

						sendPlayersMoney ();

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "get100":{
						//Take 100$
						int richestID = 0; int richestValue = -999999;
						// The richest other player pays 100. The -999999 sentinel lets any real
						// balance replace it.
						for (int i = 0; i < players.Length; i++) {
							int value = getPlrData (players [i].id).money;
							if (players [i].id != clientID && value > richestValue) {
								richestID = players [i].id;
								richestValue = value;
							}
						}

						plr.money += 100;
						PlrData richestPlr = getPlrData (richestID);
						richestPlr.money -= 100;

						sendPlayersMoney ();

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "=1000":{//[VYZROVNYAVANE]

						// Money is set rather than added, so a player holding more than 1000 loses
						// the difference.
						plr.money = 1000;
						sendPlayersMoney ();

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "+2houses":
					{
						//Build items
						string[]buildOnOpts = getPlayOptions (clientID).buildOnLands;
						var lands = new List<int> ();
						for (int y = 0; y < buildOnOpts.Length; y++) {
							int prID = Utils.parseInt (buildOnOpts [y].Substring (4));//cut land text
							lands.Add (prID);
						}

						lands.Sort (delegate(int a, int b) {
							return -1 * a.CompareTo(b);
						});
						for (int af = 0; af < 2; af++) {
							if (lands.Count > af) {
								string landOnID = getPropertyNameByIndex (lands [af]);
								ServerProperty pr = getLandByID (landOnID);
								sendToParticipants("player_built", new PlayerBuiltCmd(clientID));

								if (pr.numHouses < 4) {
									pr.numHouses += 1;
								} else {
									pr.numHouses = 0;
									pr.hasHotel = true;
								}
							}
						}

						sendPlayersProperties ();
						sendPlayOptions (clientID, getPlayOptions (clientID));

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0);
						break;
					}
				case "+land": {
						//Get a land
						var availables = getBankPropertiesForClient ();

						// Gives a random bank property for free. Nothing happens when the bank
						// owns none, but the turn still ends.
						if (availables.Length > 0) {
							var bankProp = availables [Utils.randRange (0, availables.Length - 1)];
							// Bank entries carry ids "landN", so Substring(4) leaves the board
							// index.
							int landID = Utils.parseInt (bankProp.id.Substring (4));
							string landOnID = getPropertyNameByIndex (landID);
							ServerProperty pr = getLandByID (landOnID);

							if (pr != null) {
								pr.ownerID = clientID;
								sendToParticipants("player_owned_land", new PlayerOwnedLandCmd (clientID, landID, 0));
								sendPlayersProperties ();
							}
						}

						//Finish player's turn
						sendFinishTurnCmd (clientID, plr.money >= 0, 2600);

						break;
					}
				case "gotoP":{
						//Go to parking
						var fromCmd = new GoToLandCmd (clientID, 20, false, 0);
						fromCmd.timeout = 0;

						// An index of 20 or more means reaching parking crosses the start, which
						// pays 200 only when the free-parking payout is taken.
						bool passedStart = plr.placeIndex >= 20;
						sendToParticipants("goto_land", fromCmd);

						// The distance from the old square to parking, used for the move and money
						// delays.
						int oldLandsDiff = getLandsDifference (plr.placeIndex, 20, true);
						int moveToParkingDelay = getDelayByNumMoves (oldLandsDiff);

						int oldPlaceIndex = plr.placeIndex;
						plr.placeIndex = 20;

						if (profitFreeParking && freeParkingMoney > 0) {
							if (passedStart) {
								plr.money += 200;
								int startLandsDiff = getLandsDifference (oldPlaceIndex, 0, true);
								int moveToStartDelay = getDelayByNumMoves (startLandsDiff);
								sendPlayersMoney (moveToStartDelay);
							}
							plr.money += freeParkingMoney;
							freeParkingMoney = 0;

							sendPlayersMoney (fromCmd.timeout + moveToParkingDelay);
						}
						// The finish prompt waits 1000 ms past the walk.
						sendFinishTurnCmd (clientID, plr.money >= 0, fromCmd.timeout + 1000 + moveToParkingDelay);
						break;
					}
				case "-200":{
						//Give 200$
						cardMoneyTransfer (-200, clientID, 0);
						break;
					}
				}

			}
		}

		/// <summary>
		/// Coroutine started by trade_response while a robot waits on its offer. After the delay it
		/// completes the robot's turn with the stored success flag and disposes the 15 s fallback
		/// timer. If the fallback already ran, robotFinishTurnPending is null, and only the trace
		/// is written.
		/// </summary>
		public IEnumerator HandleCompleteAfter(float delaySeconds)
		{
			yield return new WaitForSeconds (delaySeconds);

			if (robotFinishTurnPending == null) {
				Utils.trace ("[ERROR] robotFinishTurnPending is null. Cleared from before ?");
			}else {
				// complete_round passes the canFinish check because the robot already received
				// finish_round_please.
				handleCommand(robotFinishTurnPending.id, "complete_round", new CompleteRoundRequestCmd(robotFinishTurnPending.success));
				robotFinishTurnPending = null;
					
				if (finishTurnTimeout != null) {
					Utils.trace ("[RO]finishTurnTimeout CLEARED");
					finishTurnTimeout.Dispose ();
				}
				Utils.trace ("[ERROR] Clearing robotFinishTurnPending");

			}
		}

		/// <summary>
		/// Reacts to a message addressed to the robot with this id. The reaction runs on a timer
		/// and calls handleCommand with the robot's id, so robots face the same checks as humans.
		/// robotTimeout keeps only the latest handle. Names with no case here are ignored.
		/// </summary>
		protected override void handleCommandToRobot(int id, string name, Message dataRaw)
		{
			// Robots act 500 ms after the message's own timeout, so their moves follow the
			// animations.
			int dataTimeout = (dataRaw == null || dataRaw.timeout <= 0) ? 0 : dataRaw.timeout;
			int delay = dataTimeout + 500;
			robotTimeout = EasyTimer.SetTimeout (() => {

				// Read when the timer fires, so it reflects the state at that moment rather than
				// when the message was sent.
				PlrData plrData_init = getPlrData (id);
				switch (name) {
				    case "current_player_turn":{
					    CurrentPlayerCmd curCmd = (CurrentPlayerCmd)dataRaw;
					    int plrID = curCmd.currentPlayerID;
					    bool enableRoll = curCmd.enableRoll;
					    UnityEngine.Debug.Log("Robot " + id + " received current_player_turn. enableRoll:" + enableRoll + " plrID==id " + (plrID==id) + " plrID: " + plrID);

					    // Turn messages for other players are ignored.
					    if (plrID == id) {

						    if (enableRoll) {

							    // A jailed robot without a card just rolls, relying on doubles or
							    // on using up the skipped turns.
							    if (curCmd.inJail) {
								    if (curCmd.hasJailCard) {
									    handleCommand (id, "escape_jail", new JailEscapeRequestCmd ("card"));
								    }
							    }
						    }

					        // Only a robot that holds immunity looks ahead.
					        if (plrData_init.hasImmunity)
					        {

					            bool haveRent100OnNext4 = false;
					            int[] to4L = new int[4] { 6, 7, 8, 9 };

					            for (int o = 0; o < to4L.Length; o++)
					            {
					                // The robot looks 6 to 9 squares ahead for land owned by
					                // another player with rent of at least 100, and activates
					                // immunity if it finds one.
					                int plIndex = (plrData_init.placeIndex + to4L[o])%40;

					                string landp = getPropertyNameByIndex(plIndex);
					                ServerProperty prop = getLandByID(landp);

					                if (prop != null)
					                    {
					                        // The rent as getLandRent computes it now, including
					                        // any olympics bonus.
					                        int rent = getLandRent(landp);

					                        if (rent >= 100 && prop.ownerID != id && prop.ownerID != 0)
					                            {
					                                haveRent100OnNext4 = true;
					                                break;
					                            }
					                    }

					            }

					            if (haveRent100OnNext4)
					            {
					                handleCommand(id, "immune_request", new ImmuneRequestCmd());
					            }
					        }

						    // Rolls after the jail card and immunity steps, so both take effect
						    // for this roll.
						    if (enableRoll) {
							    handleCommand (id, "roll_dices_request", new RollDicesRequestCmd ());
						    }
					    }

					    break;
				    }

				    // Decides whether to buy, open an auction or pass on the unowned land the
				    // robot stands on.
				    case "buy_auction_please": {
					    BuyAuctionCmd auctionCmd = (BuyAuctionCmd)dataRaw;
					    string landOnID = getPropertyNameByIndex(auctionCmd.landID);
					    ServerProperty landOn = getLandByID(landOnID);
					    // The same price rule as buy_land: twice the mortgage value.
					    int buyPrice = landOn.mortage * 2;

					    
                        if (plrData_init == null) {
                            log("[ERROR] ROBOT FAILED: NO PLR DATA");
                            return;
                        }
					    // The robot buys outright only with more money than the price, and never
					    // grey lands. Otherwise it opens the auction with 1, or passes if it has
					    // no money.
					    if (plrData_init.money > buyPrice && landOn.colorID != "grey" ) {
						    handleCommand (id, "buy_land", new BuyLandRequestCmd ());
					    } else {
						    int bidPrice = (plrData_init.money <= 0) ? 0 : 1;
                            if (bidPrice > 0) {
						        handleCommand(id, "bid_land", new BidLandRequestCmd(bidPrice, auctionCmd.landID));
						    }else {
                                handleCommand(id, "give_land", new GiveLandRequestCmd(auctionCmd.landID));
                            }
					    }

					    break;

				    }
				    // Answers an auction step only when the broadcast names this robot as the next
				    // bidder.
				    case "player_bid":{
					    log("ROBOT: receives bid");
					    PlayerBidCmd bidCmd = (PlayerBidCmd)dataRaw;
					    int plrID = bidCmd.currentBidderID;
					    if (id == plrID) {
						    int landID = bidCmd.landID;
						    string landOnID = getPropertyNameByIndex(landID);
						    string bidsID = "land" + landID;
						    int highestBid = bids.ContainsKey(bidsID) ? bids[bidsID] : 0;
						    if (!bids.ContainsKey(bidsID)) {
							    Utils.trace("[ERROR] bid not found #3 " + bidsID);
						    }

                            if (plrData_init == null) {
                                log("[ERROR] ROBOT BID FAILED: NO PLR DATA");
                                return;
                            }
						    // Robot level 2 counts as medium here.
						    bool isMedium = plrData_init.robotLevel == 2;
						    bool isCritical = isLandCritical(landOnID, id);
						    ServerProperty land = getLandByID(landOnID);
						    int mortage = land.mortage;
						    // A medium robot always keeps bidding while the highest bid is below
						    // the land's mortgage value.
						    bool noPriceDifference = isMedium && (highestBid < mortage);
						    // randRange(0, 2) < 2 gives a two-in-three chance. Critical lands, and
						    // cheap auctions for medium robots, always bid.
						    bool isOk =  isCritical || noPriceDifference || Utils.randRange(0, 2) < 2;//66% to bid
						    ServerProperty[] props = getPlayerProperties(id).ToArray ();
						    int numNH = getNumNeighbourhoods (props);

						    int priceSimple = Utils.randRange (250, 400);
						    // The robot's ceiling is 250 to 400 for grey lands. Otherwise it is 2x
						    // the mortgage if it owns a full set, and 3x if it owns none, doubled
						    // for lands that would complete a set and capped by its money.
						    int price = land.colorID == "grey" ? priceSimple : mortage * (numNH != 0 ? 2 : 3);
						    // Example: mortgage 50 with no complete set gives 150, or 300 if
						    // critical; with 120 money the ceiling is 120.
						    int willPay = Math.Min(plrData_init.money, (isCritical ? price * 2 : price));

						    // The robot bids a random amount between highest + 1 and its ceiling,
						    // or passes.
						    int willBid = ((isOk && plrData_init.money > highestBid && highestBid < willPay)) ? Utils.randRange (highestBid + 1, willPay) : 0;

						    // Example: with a highest bid of 80 and a ceiling of 150, the bid is
						    // random from 81 to 150. A ceiling at or below 80 means a pass.
						    log("ROBOT RECEIVED:player_bid: will bid: " + (willBid > 0) + " price:" + willBid);
						    if (willBid > 0) {
							    handleCommand (id, "bid_land", new BidLandRequestCmd (willBid, landID));
						    } else {
							    handleCommand (id, "give_land", new GiveLandRequestCmd (landID));
						    }
					    }
					    break;
				    }
				    case "build_response":{

					    if (dataRaw.errorCode == 0) {
						    // A successful build is announced in chat with the localized text.
						    handleCommand(id, "room_message", new ChatRoomRequestCmd("***" + Texts.inst.get("just build house") + "***"));
					    }

					    break;
				    }
				    case "bid_land_response":{

					    BidLandResponseCmd bidLandResponseCmd = (BidLandResponseCmd)dataRaw;
					    log("bid_land_response:" + bidLandResponseCmd.errorCode);
					    if (bidLandResponseCmd.errorCode == ERRCODE_NOT_YOUR_TURN) {
						    // fix the problem
						    log("##PREVENTING FREEZE. INVESTIGATE!!!");
						    // The robot passes on the same land so the auction can move on.
						    handleCommand(id, "give_land", new GiveLandRequestCmd(bidLandResponseCmd.landID));
					    }
					    break;
				    }
				    case "give_land_response": {
					    log("give_land_response:" + dataRaw.errorCode);
					    break;
				    }
				    case "roll_dices_response": {
					    if (dataRaw.errorCode != 0) {//errors are numbers int 

						    Utils.trace(" robot roll_dices_response:" + dataRaw.errorCode);
					    }

					    break;
				    }
				    case "wheel_please": {
					    // The robot sends a random value from 1 to 100 with its spin request.
					    handleCommand (id, "wheel", new WheelRequest (Utils.randRange (1, 100)));
					    break;
				    }
				    case "wheel_response": {
					    if (dataRaw.errorCode != 0) {//errors are numbers int 

						    Utils.trace(" robot wheel_response:" + dataRaw.errorCode);
					    }
					    break;
				    }
				    case "shoot_please": {
					    // The robot shoots with a 40% chance, only below 500 money, and loads 1 to
					    // 3 chambers.
					    bool isShoot = Utils.randRange (1, 10) <= 4 && plrData_init.money < 500;
					    string[] bullets = new string[]{"100000", "110000", "111000", "111100", "111110"};
					    int bNum = Utils.randRange (0, 2);
					    handleCommand (id, "shoot", new ShootRequest (isShoot, bullets[bNum]));
					    break;
				    }
				    // Picks the tornado target from the offered lands.
				    case "tornado_please": {
					    var have = (TornadoPlease)dataRaw;

					    int[] haveLands = have.lands;
					    // The array inside the message is sorted in place.
					    Array.Sort (haveLands, delegate(int a, int b) {
						    // Sorting descending means the robot hits the highest board index it
						    // does not own.
						    return b - a;
					    });

					    for (int i = 0; i < haveLands.Length; i++) {
						    int val = haveLands [i];
						    string landID = getPropertyNameByIndex (val);
						    ServerProperty land = getLandByID (landID);
						    // The first land, in descending order, that the robot does not own is
						    // hit. If every candidate is its own, nothing is sent and hitEnabled
						    // stays set.
						    if (land.ownerID != id) {//bot will not damage itelf
							    handleCommand (id, "hit", new HitRequestCmd (val));

							    break;
						    }
					    }
						
					    break;
				    }
						
				    // Chooses the olympics land: the robot's own land with the highest current
				    // rent. With none of its own among the candidates, it sends nothing.
				    case "olympics_select": {
					    OlympicSelectCmd olyCmd = (OlympicSelectCmd)dataRaw;
					    int[] oLands = olyCmd.lands;
					    if (oLands.Length == 0) {
						    return;
					    }

					    int biggestRent = 0;
					    int biggestRentLand = 0;
					    for (int i = 0; i < oLands.Length; i++) {
						    int val = oLands [i];
						    string landID = getPropertyNameByIndex (val);
						    ServerProperty land = getLandByID (landID);
						    int rent = getLandRent (landID);
						    if (land.ownerID == id && rent > biggestRent) {
							    biggestRent = rent;
							    biggestRentLand = val;
						    }
					    }

					    if (biggestRent > 0) {
						    handleCommand (id, "olympics_request", new OlympicsRequestCmd (biggestRentLand));
					    }

					    break;
				    }
				    case "shoot_response": {
					    if (dataRaw.errorCode != 0) {//errors are numbers int 

						    Utils.trace(" robot shoot_response:" + dataRaw.errorCode);
					    }
					    break;
				    }
				    // Decides on a trade offered to this robot. Four rules are tried in order, and
				    // each accepts and returns on a match. An offer that matches none is rejected.
				    case "offer": {
					    
					    OfferCmd offer = (OfferCmd)dataRaw;
					    int fromPlayer = offer.fromPlayer;
					    int toPlayer = offer.toPlayer;
					    int receive = offer.receive;
					    int pay = offer.pay;
					    int[] give = offer.give;
					    int[] get = offer.get;
                        
                        if (toPlayer != id)
                            return;

					    // get lands come to this robot and give lands leave it, as trade_response
					    // applies them. rec_pr is the land value received and giv_pr the land
					    // value handed over.
					    int rec_pr = getLandsCost (get);
					    int giv_pr = getLandsCost (give);
					    // Each side's value is land cost (mortgaged counted once, otherwise twice
					    // the mortgage) plus cash. r_nn_* is the change in completed sets for each
					    // side.
					    int r_nb_op = rec_pr + receive;
					    int r_nb_gp = giv_pr + pay;

					    int r_nn_op = getNeighbDifference (id, get, give);
					    int r_nn_gp = getNeighbDifference (fromPlayer, give, get);
					    //------------- me for me and you for you

					    ServerProperty[] myprops = getPlayerProperties (id).ToArray ();
					    var myStations = getPlayerStations (myprops);

					    //1. Won neighbourhood, no lost
					    if (r_nn_op > 0 && r_nn_gp <= 0) {
						    // Rule 1: the robot completes a set and the offerer does not. It
						    // accepts if it receives at least as much as it gives, or if what it
						    // gives is at most twice the land value received. Example: land worth
						    // 200 received against 350 given is accepted, since 350 <= 400.
						    if (r_nb_op >= r_nb_gp || r_nb_gp  <= rec_pr * 2) {
							    handleCommand (id, "trade_response", new TradeAnswerRequestCmd (true));
							    return;
						    }
					    }

					    // The gap a robot will accept when both sides complete a set: 0 for level
					    // 0, 200 for level 1, 300 otherwise.
					    double acceptDiff = plrData_init.robotLevel == 0 ? 0 : (plrData_init.robotLevel == 1 ? 200 : 300);

					    //2. Won neighbourhood
					    if (r_nn_op > 0 && r_nn_gp > 0) {
						    // Rule 2: both sides complete a set. Example: a level-1 robot
						    // receiving 300 and giving 450 accepts, since the gap of 150 is below
						    // 200.
						    if (r_nb_op >= r_nb_gp || r_nb_gp - r_nb_op < acceptDiff) {
							    handleCommand (id, "trade_response", new TradeAnswerRequestCmd (true));
							    return;
						    }
					    }

						foreach(int land in give) {
							string landt = getPropertyNameByIndex(land);
							int maxNum = plrData_init.robotLevel == 0 ? 3 : (plrData_init.robotLevel == 1 ? 2 : 1);
							if (myStations.Count > maxNum && landt.IndexOf ("train") != -1) {
								handleCommand (id, "trade_response", new TradeAnswerRequestCmd (false));
								break;
							}
						}

					    // The factor by which value received must exceed value given in rule 3, by
					    // robot level.
					    double divider = plrData_init.robotLevel == 0 ? 1 : plrData_init.robotLevel == 1 ? 1.5 : 2.2;

					    int maxPrice = plrData_init.robotLevel == 0 ? 450 : (plrData_init.robotLevel == 1 ? 500 : 600);
					    if (give.Length > 1) {
						    // With several lands asked, the cap is 70% per land. Example: 500
						    // becomes 350 per land, so 700 for two lands.
						    maxPrice = (int)(maxPrice * 0.7) * give.Length;
					    }
					    //3. won neighbourhood, not expensive
					    if (r_nn_op == 0 && r_nn_gp > 0 && r_nb_op >= Math.Min (r_nb_gp * divider, maxPrice)) {
						    // Rule 3: only the offerer completes a set. Example: a level-1 robot
						    // giving 200 needs at least min(300, 500) = 300 in return.
						    handleCommand (id, "trade_response", new TradeAnswerRequestCmd (true));
						    return;
					    }

					    bool imNeed = false;
					    // Land ids, not colors, of the robot's lands in almost-complete groups.
					    string[] almosts = getAlmostNeighbourhoodProps(myprops, false);
						double undivider = plrData_init.robotLevel == 0 ? 1 : plrData_init.robotLevel == 1 ? 1.3 : 1.6;
					    //4. i will fail nn eith this, priceis higher
					    foreach(int land in give) {
						    string landt2 = getPropertyNameByIndex(land);
						    if (System.Array.IndexOf (almosts, landt2) >= 0) {
							    imNeed = true;
						    }
					    }

					    // Rule 4: no set is completed. The robot accepts if it receives more than
					    // given value times undivider and gives away none of its almost-complete
					    // lands. Example: a level-2 robot giving 250 needs more than 400.
					    if (r_nn_op == 0 && r_nn_gp <= 0 && r_nb_op > r_nb_gp * undivider && !imNeed) {
						    handleCommand (id, "trade_response", new TradeAnswerRequestCmd (true));
						    return;
					    }

					    // No rule matched.
					    handleCommand(id, "trade_response", new TradeAnswerRequestCmd(false));
					    break;
				    }
				    case "choose_dice_please": {// only in stardanrt mode, only real robots play it

					    // Index 3 moves by the sum of both dice, which is also the choice for
					    // robots below level 2.
					    int diceIndex = 3;

					    if (plrData_init.robotLevel == 2 && plrData_init.jailNumTurnsSkip == 0) {// very medium level

						    int placeI = plrData_init.placeIndex;
						    // The three possible targets wrap at 40.
						    int move1 = (placeI + dice1Value) % 40;
						    int move2 = (placeI + dice2Value) % 40;
						    int move3 = (placeI + dice1Value + dice2Value) % 40;

						    string land1 = maps [mapName] [move1];
						    string land2 = maps [mapName] [move2];
						    string land3 = maps [mapName] [move3];

						    int land1id = getPropertyIndexByName (land1);
						    int land2id = getPropertyIndexByName (land2);
						    int land3id = getPropertyIndexByName (land3);

						    bool landIsLand1 = (land1.IndexOf ("blue") != -1) || (land1.IndexOf ("brown") != -1) || (land1.IndexOf ("green") != -1) || (land1.IndexOf ("yellow") != -1) || (land1.IndexOf ("pink") != -1) || (land1.IndexOf ("orange") != -1) || (land1.IndexOf ("red") != -1) || (land1.IndexOf ("grey") != -1);
						    bool landIsLand2 = (land2.IndexOf ("blue") != -1) || (land2.IndexOf ("brown") != -1) || (land2.IndexOf ("green") != -1) || (land2.IndexOf ("yellow") != -1) || (land2.IndexOf ("pink") != -1) || (land2.IndexOf ("orange") != -1) || (land2.IndexOf ("red") != -1) || (land2.IndexOf ("grey") != -1);
						    bool landIsLand3 = (land3.IndexOf ("blue") != -1) || (land3.IndexOf ("brown") != -1) || (land3.IndexOf ("green") != -1) || (land3.IndexOf ("yellow") != -1) || (land3.IndexOf ("pink") != -1) || (land3.IndexOf ("orange") != -1) || (land3.IndexOf ("red") != -1) || (land3.IndexOf ("grey") != -1);

						    int land1OwnerID = getLandOwnerID (land1);
						    int land2OwnerID = getLandOwnerID (land2);
						    int land3OwnerID = getLandOwnerID (land3);

						    // Unowned squares and the robot's own squares count as free.
						    int land1Rent = land1OwnerID == 0 || land1OwnerID == id ? 0 : getLandRent (land1);
						    int land2Rent = land2OwnerID == 0 || land2OwnerID == id ? 0 : getLandRent (land2);
						    int land3Rent = land3OwnerID == 0 || land3OwnerID == id ? 0 : getLandRent (land3);

						    if (land1 == "tax1")
							    land1Rent = 200;
						    if (land2 == "tax1")
							    land2Rent = 200;
						    if (land3 == "tax1")
							    land3Rent = 200;

						    if (land1 == "wheel")
							    land1Rent = 0;
						    if (land2 == "wheel")
							    land2Rent = 0;
						    if (land3 == "wheel")
							    land3Rent = 0;

						    if (land1 == "tax2")
							    land1Rent = 100;
						    if (land2 == "tax2")
							    land2Rent = 100;
						    if (land3 == "tax2")
							    land3Rent = 100;

						    // The robot picks the move with the lowest expected payment. Ties
						    // favour the sum, then die 2. Tax squares count as 100 or 200.
						    if (land3Rent <= land2Rent && land3Rent <= land1Rent) {
							    diceIndex = 3;
						    } else if (land2Rent <= land1Rent && land2Rent <= land3Rent) {
							    diceIndex = 2;
						    } else if (land1Rent <= land2Rent && land1Rent <= land3Rent) {
							    diceIndex = 1;
						    }

						    // numMoves is only logged.
						    int numMoves = diceIndex == 1 ? dice1Value : (diceIndex == 2 ? dice2Value : dice1Value + dice2Value);
						    UnityEngine.Debug.Log(numMoves);
						
					    }

					    // A robot below level 2, or one still in jail, always sends index 3.
					    handleCommand (id, "choose_dice", new ChooseDiceRequestCmd (diceIndex));
					    break;
				    }
				    // End-of-turn logic for a robot. In debt, it mortgages lands outside complete
				    // sets and then sells buildings until its estimated money is not negative.
				    // Otherwise it tries, in order, to build, to trade, to redeem a mortgage and
				    // to travel. It then completes the turn at once, after extraWait, or once a
				    // pending trade offer is answered.
				    case "finish_round_please": {
					    Utils.trace("Robot receives finish_round_please. Robot " + id);
					    FinishTurnCmd data = (FinishTurnCmd)dataRaw;

					    int extraWait = 0;
					    if (!data.canEnd) {//lose
						    Utils.trace ("Robot can't end");
						    // A local estimate. Each request changes the real balance through
						    // handleCommand, and the estimate adds the amount the request should
						    // bring in.
						    int playerMoney = plrData_init.money;
						    ServerProperty[] props = getPlayerProperties (id).ToArray ();
						    var others = getNonNeighbourhoodProps (props);
						    for (int i = 0; i < others.Length; i++) {
							    var prop = others [i];
							    // Built or already mortgaged lands are skipped, since mortgaging
							    // them would be refused.
							    if (prop.isMortaged || prop.numHouses > 0 || prop.hasHotel)
								    continue;
							    handleCommand (id, "mortage_unmortage", new MortageRequestCmd (getPropertyIndexByName (prop.id), true));
							    playerMoney += prop.mortage;
							    if (playerMoney >= 0)
								    break;
						    }
						    Utils.trace("Robot needed " + playerMoney);

						    if (playerMoney < 0) {
							    var sellOpts = getSellOptions (props.ToList());

							    bool hasBuilds = true;
							    int verSafe = 0;
							    // verSafe caps the sell loop at 200 passes.
							    while (sellOpts.Count > 0 && playerMoney < 0 && hasBuilds && verSafe < 200) {
								    // Recomputed on each pass. props holds the same objects, so
								    // sold buildings show up here.
								    sellOpts = getSellOptions (props.ToList());
								    verSafe++;
								    hasBuilds = false;
								    for (int i = 0; i < sellOpts.Count; i++) {
									    if (sellOpts [i].hasHotel || sellOpts [i].numHouses > 0) {
										    hasBuilds = true;
										    break;
									    }
								    }
								    if (!hasBuilds)
									    break;

								    for (int i = 0; i < sellOpts.Count; i++) {
									    var prop = sellOpts [i];
									    if (prop.numHouses == 0 && !prop.hasHotel) {
										    continue;
									    }
									    // Adds the same half-cost refund the sell branch pays.
									    playerMoney += !prop.hasHotel ? prop.houseCost / 2 : prop.hotelCost / 2;

									    Utils.trace ("Robot sell " + prop.id);

									    int idd = getPropertyIndexByName (prop.id);
									    if (idd == -1)
										    continue;

									    Utils.trace ("Robot sell (int) " + idd);
									    handleCommand (id, "sell", new SellRequestCmd (idd));

									    if (playerMoney >= 0)
										    break;
								    }
							    }
						    }

                        } else {//WIN
                            Utils.trace("Robot CAN end");

                            bool haveBuild = false;
						    //1.Build
						    string[] opts = getPlayOptions (id).buildOnLands;
						    var optProps = new List<ServerProperty> ();
						    for (int i = 0; i < opts.Length; i++) {
							    // Option strings are "landN"; Substring(4) leaves the board index.
							    int propID = Utils.parseInt (opts [i].Substring (4));//cut land text
							    var prop = getLandByID (getPropertyNameByIndex (propID));
							    optProps.Add (prop);
						    }
						    optProps = optProps.OrderBy (o => o.numHouses).ToList();
						    int playerMoney2 = plrData_init.money;

						    for (int i = 0; i < optProps.Count; i++) {
							    var prop = optProps[i];
							    var propID = getPropertyIndexByName(prop.id);
							    // Example: with houseCost 50, the robot builds only while at least
							    // 250 remains in the estimate.
							    var buildCost = prop.numHouses != 4 ? prop.houseCost : prop.hotelCost;

							    // The robot keeps at least 200 after each build, and builds on the
							    // least developed lands first.
							    if (playerMoney2 >= buildCost + 200) {//keep going - do not destroy all money

								    Utils.trace ("Robot build " + propID);
								    handleCommand (id, "build", new BuildRequestCmd (propID));

								    playerMoney2 -= buildCost;

								    haveBuild = true;
							    }
						    }

						    //2.Trade
						    bool didSomeDeal = false;
						    // Trading is tried only when nothing was built this turn.
						    if (!haveBuild) {
							    var plrs = players;
							    Utils.trace ("[RO]Robot not built. May trade");
							    var myprops = getPlayerProperties (id);
							    //a. Neighbourhoods
							    int cnn = getNumNeighbourhoods (myprops.ToArray ());
							    // Only robots with fewer than two complete sets look for trades.
							    if (cnn < 2) {
								    var willNeed = getAlmostNeighbourhoodProps (myprops.ToArray(), true);
								    if (willNeed.Length > 0) {
									    for (int pc = 0; pc < plrs.Length; pc++) {
										    int plrID = plrs[pc].id;
										    if (plrID == id)
											    continue;
									    
										    var otherProps = getPlayerProperties (plrID);
									    
										    for (int q = 0; q < willNeed.Length; q++) {
											    var will = willNeed [q];
											    if (didSomeDeal)
												    continue;
											    for (int p = 0; p < otherProps.Count; p++) {
												    if (otherProps [p].colorID == will) {
													    var thatLand = otherProps [p];
													    // Example: a land with mortgage value 60 is bought
													    // for 240.
													    int price = thatLand.mortage * 4;
													    // Robot ids are negative. Deals with other robots
													    // are done at once at 4x the mortgage, without an
													    // offer.
													    if (plrData_init.money > price && plrID !=  SinglePlayerServer.PLAYER_ID && plrID < 0) {
														    Utils.trace ("[RO]Deal with robot done");
														    didSomeDeal = true;
														    plrData_init.money -= price;
														    getPlrData (plrID).money += price;
														    thatLand.ownerID = id;
														    sendPlayersMoney ();
														    sendPlayersProperties ();


														    sendToParticipants("trade_over", new TradeOverCmd(id, plrID, price, 0, new int[]{}, new int[]{getPropertyIndexByName(thatLand.id)}).clone());

														    currentPlayerOffer = null;
														    extraWait = 3000;

													    } else if (plrData_init.money > price && plrID >=  SinglePlayerServer.PLAYER_ID && plrID <= SinglePlayerServer.PLAYER_ID + 3) {

														    // Ids from PLAYER_ID to PLAYER_ID + 3 are treated as
														    // humans and get a real offer instead of an
														    // immediate deal.
														    Utils.trace ("[RO]DEAL WITH HUMAN FOUND");

														    didSomeDeal = true;
														    var hisProps = getPlayerProperties (plrID);
														    // The robot looks for one of its own lands, in a
														    // color the human is close to completing other than
														    // the wanted one, to offer in exchange.
														    var hisNeeds = getAlmostNeighbourhoodProps (hisProps.ToArray(), true);
														    ServerProperty payLand = null;
														    for (int h = 0; h < hisNeeds.Length; h++) {
															    string myNeedI = hisNeeds [h];
															    Utils.trace ("[RO]HUMAN NEEDS " + myNeedI);
															    if (myNeedI != thatLand.colorID && payLand == null) {
																    for (int hh = 0; hh < myprops.Count; hh++) {
																	    var myLand = myprops [hh];
																	    if (myNeedI == myLand.colorID) {
																		    payLand = myLand;
																		    Utils.trace ("[RO]I can give him");
																		    break;
																	    }
																    }
															    }
															    if (payLand != null)
																    break;
														    }

														    int pay = thatLand.mortage * 4;
														    // Without a land to swap, the robot offers cash of
														    // 4x the mortgage, clamped to 200 to 500.
														    int payMoney = payLand != null ? 0 : Math.Min(Math.Max(pay, 200), 500);
														    // A swap gets a cash top-up when the offered land is
														    // worth more. Example: an offered mortgage of 100
														    // against a wanted 75 gives numNNL 50 and payNN 100.
														    int numNNL = payLand == null || payLand.mortage < thatLand.mortage ? 0 : (payLand.mortage * 2 - thatLand.mortage * 2);
														    int payNN = payLand != null ? numNNL * 2 : 0;
														    var giveThem = new List<int>();
														    if (payLand != null) {
															    giveThem.Add (getPropertyIndexByName(payLand.id));
														    }

														    var wantLands = new List<int>();
														    wantLands.Add (getPropertyIndexByName(thatLand.id));

														    try{
															    Utils.trace("[RO]Offer to human sent: " + payMoney + "|" +  giveThem.ToArray ().ToString () + "|" + payNN + "|" + wantLands.ToArray ().ToString ());
														    }catch(Exception ex){
															    Utils.trace("[WARNING] cant log data: " + ex.Message);
														    }

														    var singleProps = getSinglePropsOrCompany (myprops);
														    Utils.trace ("[RO]iRobotSingles: " + singleProps.ToArray () + "| len: " + singleProps.Count);

														    //AKO NYAMA LAND ZA OFVARQNE I IMA POBALO PARI OFER EDIN OT TIQ LANDOVE 
														   
														    if (giveThem.Count == 0 && plrData_init.money < 800 && singleProps.Count > 0) {
															    // giveThem is empty only when no swap land was
															    // found. In that case a robot with under 800 offers
															    // a random single land instead of cash.
															    payMoney = 0;
															    Utils.trace ("[RO]Lets get rand land");
															    var randSing = singleProps[Utils.randRange(0, singleProps.Count-1)];

															    Utils.trace ("[RO]Robot is paying with land " + randSing.id);

															    int idd = getPropertyIndexByName(randSing.id);
															    Utils.trace ("Robot propose (int) " + idd);
															    if (idd != -1)
																    giveThem.Add (idd);
														    }

														    //SINGLES END

														    if(plrData_init.robotNotOfferAgain != null && plrData_init.robotNotOfferAgain.IndexOf(thatLand.id) == -1){
															    //can offer if you have nou offered before
															    Utils.trace("[RO]First time ask");
															    // Each land is requested from a human only once,
															    // because a rejection adds it to robotNotOfferAgain.
															    handleCommand (id, "offer_trade", new TradeOfferRequestCmd (plrID/*HUMAN*/, payMoney, payNN, giveThem.ToArray (), wantLands.ToArray ()));
															    Utils.trace("[RO]Robot sent the offer to human and will finish turn later");
															    // Setting the pending finish holds the robot's turn
															    // until the trade response, or until the 15 s
															    // fallback.
															    robotFinishTurnPending =  new RobotFinishTurn(id, (data.canEnd || !(plrData_init.money < 0)), thatLand.id);
														    }else{
															    // Marked as no deal so the later steps of this turn
															    // can still run.
															    didSomeDeal = false;//offer is in 3 mins...
														    }
														    Utils.trace("[RO] About to End turn");

													    }
												    }
											    }

										    }
									    }
								    }
							    }

							    var myStations = getPlayerStations (myprops.ToArray());
							    // A robot with one to three stations tries to buy another player's
							    // only station.
							    if (!didSomeDeal && myStations.Count >= 1 && myStations.Count < 4) {
								    for (int pc = 0; pc < plrs.Length; pc++) {
									    int plrID = plrs[pc].id;
									    if (plrID == id)
										    continue;
								    
									    var hisProps = getPlayerProperties (plrID);
									    var hisStations = getPlayerStations (hisProps.ToArray());

									    if (hisStations.Count == 1) {
										    var thatLand = hisStations [0];
										    // The station price rises with the robot's own station
										    // count: 250, 300, then 400.
										    int willPayRobot = myStations.Count == 1 ? 250 : (myStations.Count == 2 ? 300 : 400);

										    // Example: with 2 stations the price is 300, and the
										    // robot needs more than 450.
										    if (plrData_init.money > willPayRobot * 1.5 && plrID !=  SinglePlayerServer.PLAYER_ID && plrID < 0) {
											    Utils.trace ("[RO]Station Deal with robot done");
											    didSomeDeal = true;
											    plrData_init.money -= willPayRobot;
											    getPlrData (plrID).money += willPayRobot;
											    thatLand.ownerID = id;
											    sendPlayersMoney ();
											    sendPlayersProperties ();

											    sendToParticipants("trade_over", new TradeOverCmd(id, plrID, willPayRobot, 0, new int[]{}, new int[]{getPropertyIndexByName(thatLand.id)}).clone());

											    currentPlayerOffer = null;
											    extraWait = 3000;
											    break;

										    } else if (plrData_init.money > willPayRobot * 1.5 && plrID >=  SinglePlayerServer.PLAYER_ID && plrID <= SinglePlayerServer.PLAYER_ID + 3) {

											    Utils.trace ("[RO]Station DEAL WITH HUMAN FOUND");
											    didSomeDeal = true;
											    var stationOwnerProps = hisProps;
											    int minPriceBuyStation = myStations.Count == 1 ? 200 : (myStations.Count == 2 ? 250 : 300);
											    int maxPriceBuyStation = myStations.Count == 1 ? 400 : (myStations.Count == 2 ? 400 : 600);
											    // The human is offered a random price between the
											    // two bounds.
											    int pay = Utils.randRange (minPriceBuyStation, maxPriceBuyStation);
											    int payNN = 0;

											    var giveThem = new List<int>();

											    var wantLands = new List<int>();
											    wantLands.Add (getPropertyIndexByName(thatLand.id));

											    var singleProps = getSinglePropsOrCompany (myprops);
											    Utils.trace ("[RO]iRobotSingles: " + singleProps.ToArray () + "| len: " + singleProps.Count);

											    //AKO NYAMA LAND ZA OFVARQNE I IMA POBALO PARI OFER EDIN OT TIQ LANDOVE 

											    if (giveThem.Count == 0 && plrData_init.money < 800 && singleProps.Count > 0) {
												    // giveThem is still empty here, so a land replaces
												    // the cash whenever money is under 800 and a single
												    // land exists.
												    pay = 0;
												    Utils.trace ("[RO]Lets get rand land to offer for the station");
												    var randSing = singleProps[Utils.randRange(0, singleProps.Count-1)];

												    Utils.trace ("[RO]Robot is paying Station with land " + randSing.id);

												    int idd = getPropertyIndexByName(randSing.id);
												    Utils.trace ("Robot propose (int) " + idd);
												    if (idd != -1)
													    giveThem.Add (idd);
											    }

											    //SINGLES END

											    if(plrData_init.robotNotOfferAgain != null && plrData_init.robotNotOfferAgain.IndexOf(thatLand.id) == -1){
												    //can offer if you have nou offered before
												    Utils.trace("[RO]First time ask");
												    handleCommand (id, "offer_trade", new TradeOfferRequestCmd (plrID/*HUMAN*/, pay, payNN, giveThem.ToArray (), wantLands.ToArray ()));
												    Utils.trace("[RO]Robot sent the offer to human and will finish turn later");
												    robotFinishTurnPending =  new RobotFinishTurn(id, (data.canEnd || !(plrData_init.money < 0)), thatLand.id);
											    }
											    Utils.trace("[RO] About to End turn");
										    }

									    
									    }
								    }
							    }
						    }

						    Utils.trace ("[RO] Deal done ? " + didSomeDeal + " haveBuildSomething: " + haveBuild);

						    // Redeems at most one property, the first from getMortgagedProps,
						    // which puts stations first.
						    if (!haveBuild && !didSomeDeal) {
							    //b. Undo mortage
							    var mortgageProps = getMortgagedProps (id);

							    if (mortgageProps.Count > 0) {
								    var mortLand = mortgageProps [0];
								    handleCommand (id, "mortage_unmortage", new MortageRequestCmd (getPropertyIndexByName (mortLand.id), false));
							    }
						    }
						    Utils.trace("[RO] almost done");
                        
						    //3.Travel to station (part II of I)
						    if (!haveBuild && !didSomeDeal) {
							    // Travel is tried last, and only when nothing else happened.
							    var playOps = getPlayOptions(id);
							    if (playOps.canTravel) {
								    var opts2 = playOps.travelAvailableLands;
								    // 0 stands for none, since the start square is not a station.
								    int mostExpensiveST = 0;
								    for (int q = 0; q < opts2.Length; q++) {
									    int propID = Utils.parseInt (opts2 [q].Substring (4));//cut land text
									    if (propID > mostExpensiveST) {
										    mostExpensiveST = propID;
									    }
								    }
								    if (mostExpensiveST > 0) {
									    var st = getPropertyNameByIndex (mostExpensiveST);
									    // The robot travels to the highest-indexed station it can
									    // reach.
									    handleCommand (id, "travel", new TravelRequestCmd (mostExpensiveST));//Because of FIFO it may be after finish. handeled!
								    }
							    }
						    }
						    Utils.trace("[RO] almost done");
					    }

					    Utils.trace("[RO]Robot finishing turn:" + (robotFinishTurnPending == null) + " delay:" + extraWait);
					    // A pending human offer keeps the turn open; otherwise the robot completes
					    // now or after extraWait.
					    if (robotFinishTurnPending == null) {
						    if (extraWait > 0) {

							    finishTurnTimeout = EasyTimer.SetTimeout (() => {
								    // Success is claimed if the turn allowed it or the robot's
								    // money is not negative at that moment.
								    handleCommand(id, "complete_round", new CompleteRoundRequestCmd((data.canEnd || !(plrData_init.money < 0))));
							    }, extraWait);

						    } else {
							    handleCommand(id, "complete_round", new CompleteRoundRequestCmd((data.canEnd || !(plrData_init.money < 0))));
						    }
					    }else {
						    Utils.trace("[RO]Robot will finish turn in 15 secs");
						    // If the human never answers, the robot finishes its turn after 15 s.
						    finishTurnTimeout = EasyTimer.SetTimeout (() => {
							    robotFinishTurnPending = null;
							    Utils.trace("[RO] Clearing robotFinishTurnPending-0 after 15 secs past plr:" + id + " plrceIndex: " + plrData_init.placeIndex);
							    handleCommand(id, "complete_round", new CompleteRoundRequestCmd((data.canEnd || !(plrData_init.money < 0))));
						    }, 15000);
					    }
					    break;
				    }
			    }
			}, delay);
    }

		/// <summary>
		/// Called when the solo game is left. It disposes every stored timer handle; robotTimeout
		/// holds only the latest robot reaction.
		/// </summary>
		public void leave()
		{
			if (gotoPlaceTimer != null) {
				gotoPlaceTimer.Dispose ();
			}
			if (robotTimeout != null) {
				robotTimeout.Dispose ();
			}
			if (finishTurnTimeout != null) {
				finishTurnTimeout.Dispose ();
			} 
			if (fastCompleteTimeout != null) {
				fastCompleteTimeout.Dispose ();
			} 
			if (speedDiceMoveTimeout != null) {
				speedDiceMoveTimeout.Dispose ();
			} 
			if (chooseDiceTimeout != null) {
				chooseDiceTimeout.Dispose ();
			} 
			if (wheelTimeout != null) {
				wheelTimeout.Dispose ();
			} 
			if (shootTimeout != null) {
				shootTimeout.Dispose ();
			} 
			Utils.trace ("[INFO]LEAVE SOLO GAME");

        }

		/// <summary>
		/// Disposes the pending move timer before a new one is stored in gotoPlaceTimer.
		/// </summary>
		private void disposeOldGOTOTimer()
		{
			if (gotoPlaceTimer != null) {
				gotoPlaceTimer.Dispose ();
			}
		}

		/// <summary>
		/// Without places there is no game to save, so an empty string is returned.
		/// </summary>
		public string save() {
			if (places == null || places.Count == 0) {
				Utils.trace ("[ERROR] Unable to save game. No places");
				return string.Empty;
			}
			// Captures the state restoreGame reads back, including any open auction, trade offer
			// or pending robot finish.
			GameState gameState = new GameState(players, self.id, mapName, properties, robotFinishTurnPending, places, currentPlayerID, currentTurnSecs, communityCards, chanceCards, dice1Value, dice2Value, dice3Value, currentPlayerOffer, gameOverOrder, startMoney, currentBidderID, highestBidderID, biddingForLandID, bidOrder, bids, isPassToPlayer, receiveRentInJail, profitFreeParking, freeParkingMoney, numRobots, fastMode, speedDice, startTime);

            // Serialized as GameState through WrapSerializer.
            return WrapSerializer.Serialize (typeof(GameState), gameState);
			
		}

		/// <summary>
		/// Rebuilds the game from a save and runs base.startGame. It then resends board state and
		/// replays the one pending prompt, checked in this order: auction, unowned land after a
		/// roll, open trade offer, finish prompt.
		/// </summary>
		public void restoreGame(GameState game)
		{
			// players is replaced first, because getPlrData searches it.
			players = game.players;
			self = _getPlayerByID (game.selfID);
			mapName = game.mapName;
			// Restoring writes back gameType so later map lookups use the saved map.
			ModelLocator.getInstance ().gameType = game.mapName;//is used later
			properties = game.properties;
			robotFinishTurnPending = game.robotFinishTurnPending;//may be null
			places = game.places;
			currentPlayerID = game.currentPlayerID;
			currentTurnSecs = game.currentTurnSecs;
			communityCards = game.communityCards;
			chanceCards = game.chanceCards;
			dice1Value = game.dice1Value;
			dice2Value = game.dice2Value;
			dice3Value = game.dice3Value;
			currentPlayerOffer = game.currentPlayerOffer;//may be null
			gameOverOrder = game.gameOverOrder;
			startMoney = game.startMoney;
			currentBidderID = game.currentBidderID;
			highestBidderID = game.highestBidderID;
			biddingForLandID = game.biddingForLandID;
			bidOrder = game.bidOrder;
			bids = game.bids;

			isPassToPlayer = game.isPassToPlayer;
			receiveRentInJail = game.receiveRentInJail;
			profitFreeParking = game.profitFreeParking;
			freeParkingMoney = game.freeParkingMoney;
			numRobots = game.numRobots;
			fastMode = game.fastMode;
			speedDice = game.speedDice;
			startTime = game.startTime;

			base.startGame();

			if (isPassToPlayer) {
				// A robot (negative id) cannot hold the device, so the human gets it instead.
				passToPlayer (currentPlayerID >= 0 ? currentPlayerID : SinglePlayerServer.PLAYER_ID);
			}

			PlayerColorCmd[] playersColor = new PlayerColorCmd[players.Length];
			PawnCmd[] targets = new PawnCmd[players.Length];
			for (int i = 0; i < players.Length; i++) {
				int id = players [i].id;
				// Each pawn is sent at its saved square.
				targets[i] = new PawnCmd (id, getPlrData (id).placeIndex);
				playersColor [i] = new PlayerColorCmd (id, getPlrData (id).colorID);
			}

			// Bluetooth games send the state to all participants. Otherwise only the local player
			// is sent the state, and the pending auction, buy, offer or finish prompt is replayed.
			if (isBluetooth) {

				// The start-money slot is 0 here; the saved balances follow in update_money.
				sendToParticipants ("start", new StartCmd (0, targets, playersColor, places.ToArray (), 0, SPEED_MOVE_AFTER_X, fastMode, speedDice ).clone());
				sendPlayersMoney ();
				sendPlayersProperties ();
				sendTo(currentPlayerID, "play_options", getPlayOptions (currentPlayerID));
				sendToParticipants("current_player_turn", new CurrentPlayerCmd(currentPlayerID, !getPlrData (currentPlayerID).rolled, (getPlrData (currentPlayerID).jailNumTurnsSkip > 0), getPlrData (currentPlayerID).hasJailCard));
				int landID = getPlrData (currentPlayerID).placeIndex;
				var land = getLandByID(getPropertyNameByIndex (landID));
				log("[INFO]====RESTORING player from land:" + (land == null ? "''" : land.id) + " currentBidderID: " + currentBidderID);
                if (currentBidderID != 0)
                {
                    string bidsID = "land" + biddingForLandID;
				    int highestBid = bids.ContainsKey(bidsID) ? bids[bidsID] : 0;
				    if (!bids.ContainsKey(bidsID)) {
					    Utils.trace("[ERROR] bid not found #4 " + bidsID);
				    }
				    sendTo (currentBidderID, "player_bid", new PlayerBidCmd(biddingForLandID, highestBid, highestBidderID, currentBidderID));

                } else if (currentPlayerID != 0 && getPlrData(currentPlayerID).rolled && land != null && land.ownerID == 0) {
                    // The current player rolled and stands on an unowned property, so the
                    // buy-or-auction prompt is sent again.
                    sendTo(currentPlayerID, "buy_auction_please", new BuyAuctionCmd(landID));

                } else if (currentPlayerOffer != null) {
                    OfferCmd offer = new OfferCmd(currentPlayerOffer.fromPlayer, currentPlayerOffer.toPlayer, currentPlayerOffer.pay, currentPlayerOffer.receive, currentPlayerOffer.get, currentPlayerOffer.give);
                    sendTo(currentPlayerOffer.toPlayer, "offer", offer);

                } else if (currentPlayerID != 0 && getPlrData(currentPlayerID).rolled) {
                    // The player had rolled with nothing else pending, so they get the finish
                    // prompt again.
                    sendFinishTurnCmd(currentPlayerID, getPlrData(currentPlayerID).money >= 0);
                }
				return;
			}
			
			// Without Bluetooth, only the local player is sent the board.
			sendTo(self.id, "start", new StartCmd (0, targets, playersColor, places.ToArray (), 0, SPEED_MOVE_AFTER_X, fastMode, speedDice ).clone());
			sendPlayersMoneyTo (self.id);
			sendPlayersPropertiesTo(self.id);
			sendTo(self.id, "play_options", getPlayOptions(self.id));

			// Stops before the turn messages when currentPlayerID has no data.
			if (getPlrData (currentPlayerID) == null) {
				log ("[WARNING] restore problem. plr data is undefined:" + currentPlayerID);
				return;
			}

			sendTo(self.id, "current_player_turn", new CurrentPlayerCmd(currentPlayerID, !getPlrData (currentPlayerID).rolled, (getPlrData (currentPlayerID).jailNumTurnsSkip > 0), getPlrData (currentPlayerID).hasJailCard));
			int landID1 = getPlrData (currentPlayerID).placeIndex;
			var land1 = getLandByID (getPropertyNameByIndex (landID1));
			log("[INFO]====RESTORING player from land:" + (land1 == null ? "''" : land1.id) + " currentBidderID: " + currentBidderID);
		
            if (currentBidderID != 0)
            {
                string bidsID = "land" + biddingForLandID;
                int highestBid = bids.ContainsKey(bidsID) ? bids[bidsID] : 0;
			    if (!bids.ContainsKey(bidsID)) {
				    Utils.trace("[ERROR] bid not found #4 " + bidsID);
			    }
                sendTo (currentBidderID, "player_bid", new PlayerBidCmd(biddingForLandID, highestBid, highestBidderID, currentBidderID));

            } else if (currentPlayerID != 0 && getPlrData(currentPlayerID).rolled && land1 != null && land1.ownerID == 0) {
                sendTo(currentPlayerID, "buy_auction_please", new BuyAuctionCmd(landID1));

            } else if (currentPlayerOffer != null) {
                OfferCmd offer = new OfferCmd(currentPlayerOffer.fromPlayer, currentPlayerOffer.toPlayer, currentPlayerOffer.pay, currentPlayerOffer.receive, currentPlayerOffer.get, currentPlayerOffer.give);
                sendTo(currentPlayerOffer.toPlayer, "offer", offer);

            } else if (currentPlayerID != 0 && getPlrData(currentPlayerID).rolled) {
                sendFinishTurnCmd(currentPlayerID, getPlrData(currentPlayerID).money >= 0);
            }

			// A robot's turn is resent so that it continues after the restore.
			if (currentPlayerID < 0) {//cheat curr source plr so that he can move on restore
				sendTo(currentPlayerID, "current_player_turn", new CurrentPlayerCmd(currentPlayerID, !getPlrData (currentPlayerID).rolled, (getPlrData (currentPlayerID).jailNumTurnsSkip > 0), getPlrData (currentPlayerID).hasJailCard).clone());
			}

			// Sent last, telling the local player whether they still hold immunity.
			sendTo (self.id, "restore_player", new RestorePlayerCmd (0, getPlrData (self.id).hasImmunity));
		}

		/// <summary>
		/// True if any player still in places has jail turns to skip. The value goes out with every
		/// player_rolled broadcast.
		/// </summary>
		private bool getIsSomebodyInJail()
		{
			foreach (var playerID in places) {
				var plr = getPlrData (playerID);

				if (plr != null && plr.jailNumTurnsSkip > 0) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The same content as sendPlayersMoney, sent to one client without a timeout.
		/// </summary>
		private void sendPlayersMoneyTo(int to)
		{
			ServerPlayer[] plrs = players;
			var moneyCmds = new List<PlayerMoneyCmd>();
			for (int i = 0; i < plrs.Length; i++) {
				var plrData = getPlrData (plrs [i].id);
				moneyCmds.Add(new PlayerMoneyCmd(plrs [i].id, plrData.money,  plrData.bancrpted));
			}
			sendTo (to, "update_money", new UpdateMoneyCmd(moneyCmds.ToArray(), freeParkingMoney));
		}


        /// <summary>
        /// Returns the robot's mortgaged properties that it can afford to redeem, sorted into
        /// redemption order.
        /// </summary>
        private List<ServerProperty> getMortgagedProps(int clientID) {
            
            var plr = getPlrData(clientID);
            int playerMoney = plr.money;
            List<ServerProperty> candidates = new List<ServerProperty>();

            var props = getPlayerProperties(clientID);

            foreach(var prop in props) {
                // The robot only unmortgages with more than 6x the mortgage value and over
                // UNMORTGAGE_MIN_MONEY. Example: a mortgage of 50 needs more than 500.
                if (prop.isMortaged && playerMoney > prop.mortage*2*3 && playerMoney > UNMORTGAGE_MIN_MONEY) {
                    candidates.Add(prop);
                }
            }

            candidates.Sort(delegate(ServerProperty a, ServerProperty b) { 
				// Stations come first, then lands in ascending mortgage value, then other types.
				return (a.type == "station" ? (b.type == "station" ? 0 : -1) : (b.type == "station" ? 1 : ((a.type == "land" && b.type != "land") ? -1 :  ((b.type == "land" && a.type != "land") ? 1 : ((b.type == "land" && a.type == "land") ? (a.mortage - b.mortage) : 0)))));
            });
 
            return candidates;
        }

        /// <summary>
        /// Returns properties a robot may give away in trades: lands that are alone in their color
        /// among props, grey excluded, plus companies when mapName is "MonopolyBoard". Companies
        /// come first in the list.
        /// </summary>
        private List<ServerProperty> getSinglePropsOrCompany(List<ServerProperty> props) {

            var dict = new Dictionary<string, int>() {
                { "blue", 0 },
                { "brown", 0 },
                { "darkblue", 0 },
                { "orange", 0 },
                { "red", 0 },
                { "green", 0 },
                { "yellow", 0 },
                { "pink", 0 },
                { "grey", 0 },

			};

            var companies = new List<ServerProperty>();




            for (int i = 0; i < props.Count; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID) && props[i].colorID != "grey") {
                dict[props[i].colorID] = dict[props[i].colorID] + 1;
				} else if (props[i].type == "company" && mapName == "MonopolyBoard") {
                    companies.Add(props[i]);
                }
		    }

            for (int i = 0; i < props.Count; i++) {
                // Single lands of a color are offered as trade payment. On "MonopolyBoard",
                // companies are offered too.
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID) && dict[props[i].colorID] == 1 && props[i].colorID != "grey") {
                    companies.Add(props[i]);
                }
            }

          
            return companies;
        }
 
        /// <summary>
        /// Returns the lands in props that are not part of a complete set, which the robot
        /// mortgages first.
        /// </summary>
        private ServerProperty[] getNonNeighbourhoodProps(ServerProperty[] props) {

            var dict = new Dictionary<string, int>() {
                { "blue", 0 },
                { "brown", 0 },
                { "darkblue", 0 },
                { "orange", 0 },
                { "red", 0 },
                { "green", 0 },
                { "yellow", 0 },
                { "pink", 0 },
                { "grey", 0 },
            };
            var candidates = new List<ServerProperty>();


            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID)) {
                    dict[props[i].colorID] = dict[props[i].colorID] + 1;
                }
            }

            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID)) {
                    // A set is complete with 3 lands, with 2 for darkblue and red, or with 1 for
                    // grey. Lands in complete sets are skipped.
                    if (dict[props[i].colorID] == 3 || (dict[props[i].colorID] == 1 && props[i].colorID == "grey") || (dict[props[i].colorID] == 2 && (props[i].colorID == "darkblue" || props[i].colorID == "red"))) {
                        continue;
                    }
                    candidates.Add(props[i]);
                }
            }
          
            return candidates.ToArray();
        }

        private List<ServerProperty> getSellOptions(List<ServerProperty> props) {

            var candidates = new List<ServerProperty>();

            for (int i = 0; i < props.Count; i++) {
                if (props[i].type == "land") {
                    if (props[i].numHouses > 0 || props[i].hasHotel == true) {
                        candidates.Add(props[i]);
                    } 
                }
            }

            // Lands without a hotel are sold from before hotels, most houses first.
            candidates.Sort(delegate(ServerProperty a, ServerProperty b) { return (a.hasHotel && !b.hasHotel) ? 1 : ((!a.hasHotel && b.hasHotel) ? -1 : (b.numHouses - a.numHouses)); });
          
            return candidates;
        }

		/// <summary>
		/// For each owned land in a group one land short of complete, returns its color, or its id
		/// when returnColor is false. A color appears once per owned land. Example: owning blue1
		/// and blue2 gives "blue" twice.
		/// </summary>
		private string[] getAlmostNeighbourhoodProps(ServerProperty[] props, bool returnColor = true) {

            var dict = new Dictionary<string, int>() {
                { "blue", 0 },
                { "brown", 0 },
                { "darkblue", 0 },
                { "orange", 0 },
                { "red", 0 },
                { "green", 0 },
                { "yellow", 0 },
                { "pink", 0 },
                { "grey", 0 },
            };
			var candidates = new List<string> ();


            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID)) {
                    dict[props[i].colorID] = dict[props[i].colorID] + 1;
                }
            }

            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID)) {
                    // A set is "almost" complete one land short of the complete count. Grey always
                    // qualifies.
                    if ((dict[props[i].colorID] == 2 && props[i].colorID != "darkblue" && props[i].colorID != "red") || props[i].colorID == "grey" || (dict[props[i].colorID] == 1 && (props[i].colorID == "darkblue" || props[i].colorID == "red"))) {
						candidates.Add(!returnColor ? props[i].id : props[i].colorID);
                    }
                }
            }
         
            return candidates.ToArray();
        }

		/// <summary>
		/// Simulates a trade for one player: receive lands are added, give lands removed, and the
		/// change in complete sets is returned. Example: owning two pinks and receiving the third
		/// while giving nothing returns 1.
		/// </summary>
		private int getNeighbDifference(int playerID, int[] receive, int[] give) {

			var props = getPlayerProperties (playerID);
			int before = getNumNeighbourhoods (props.ToArray());

			var newS = new List<ServerProperty> ();
			for (int i = 0; i < receive.Length; i++) {
				newS.Add (getLandByID (getPropertyNameByIndex (receive [i])));
			}

			for (int i = 0; i < props.Count; i++) {
				var landID = getPropertyIndexByName (props [i].id);

				if (Array.IndexOf (give, landID) == -1) {//not found
					newS.Add (props[i]);
				}
			}

			int after = getNumNeighbourhoods (newS.ToArray());
		
			return after - before;
		}

        /// <summary>
        /// Counts complete sets in props: three lands of a color, two for darkblue or red, one for
        /// grey. Mortgaged lands count here, unlike in the build rule in getPlayOptions.
        /// </summary>
        private int getNumNeighbourhoods(ServerProperty[] props) {
            var dict = new Dictionary<string, int>() {
                { "blue", 0 },
                { "brown", 0 },
                { "darkblue", 0 },
                { "orange", 0 },
                { "red", 0 },
                { "green", 0 },
                { "yellow", 0 },
                { "pink", 0 },
                { "grey", 0 },
            };

            int c = 0;
            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "land" && dict.ContainsKey(props[i].colorID)) {
                    dict[props[i].colorID] = dict[props[i].colorID] + 1;
                }
            }

            foreach (var cell in dict) {
                if (cell.Value == 3 || (cell.Value == 1 && cell.Key == "grey") || (cell.Value == 2 && (cell.Key == "darkblue" || cell.Key == "red"))) {
                    c++;
                }
            }

            return c;
        }

        /// <summary>
        /// The stations among props, in the given order.
        /// </summary>
        private List<ServerProperty> getPlayerStations(ServerProperty[] props) {
            var candidates = new List<ServerProperty>();
            for (int i = 0; i < props.Length; i++) {
                if (props[i].type == "station") {
                    candidates.Add(props[i]);
                }
            }

            return candidates;
        }

        /// <summary>
        /// Values lands as net worth does: the mortgage value when mortgaged, twice it otherwise.
        /// Buildings are ignored.
        /// </summary>
        private int getLandsCost(int[] lands){
            int landsCost = 0;
            for (int i = 0; i < lands.Length; i++) {
                var land = getLandByID(getPropertyNameByIndex(lands[i]));
                landsCost += land.isMortaged ? land.mortage : land.mortage*2;
            }

            return landsCost;
        }

        /// <summary>
        /// True when winning this land would complete playerID's set: grey always, two owned of a
        /// three-land color, or one owned of red or darkblue.
        /// </summary>
        private bool isLandCritical(string propID, int playerID) {

			ServerProperty landByID = getLandByID(propID);

            if (landByID.colorID == "grey")
                return true;

            ServerProperty[] playerLands = getLandsByTypeAndOwner("land", playerID);

            int c = 0;
            for (int i = 0; i < playerLands.Length; i++) {
                if (playerLands[i].colorID == landByID.colorID) {
                    c++;
                }
            }

            return c == 2 || (c == 1 && (landByID.colorID == "red" || landByID.colorID == "darkblue"));
        }

		/// <summary>
		/// Reads currentBidderID, so callers must call it before they change that field.
		/// </summary>
		private int getNextBidder() {
			int bidIndex = 0;
			for (int i = 0; i < bidOrder.Count; i++) {
				if (currentBidderID == bidOrder[i]) {
						bidIndex = i;
						break;
				}
			}

			// Walks bidOrder backwards and wraps: with bidOrder [A, B, C] and B bidding, the next
			// bidder is A; after A it wraps to C. If currentBidderID is 0 or not in the list,
			// bidIndex stays 0, so the last entry is returned.
			return (bidIndex - 1 >= 0) ? bidOrder[bidIndex - 1] : bidOrder[bidOrder.Count - 1];
		}

		/// <summary>
		/// Completes a purchase. It charges twice the mortgage value for the current player's
		/// square, assigns the square, broadcasts, and sends the finish prompt after 2600 ms.
		/// </summary>
		private void handleBuyLand(int client)
		{
			PlrData plrData = getPlrData(currentPlayerID);
			string landOnID = getPropertyNameByIndex(plrData.placeIndex);
			var landOn = getLandByID(landOnID);
			int buyPrice = landOn.mortage * 2;

			log("[INFO] player bought:" + landOn.id + " plr:" + client);
			plrData.money -= buyPrice;
			landOn.ownerID = client;
			sendToParticipants("player_owned_land", new PlayerOwnedLandCmd(client, plrData.placeIndex, buyPrice));
			sendPlayersMoney();
			sendPlayersProperties();

			sendFinishTurnCmd(client, plrData.money >= 0, 2600);
		}


        /// <summary>
        /// Rolls or reuses the dice, applies speed-dice effects, the robot bias, doubles and jail,
        /// and schedules gotoPlace once the animations are over. Early returns cover the
        /// choose-dice prompt, a die-3 value of 4, a third double and a jailed non-double. All but
        /// the prompt hand the turn on themselves. timedOut is passed through to gotoPlace.
        /// </summary>
        private void handleRoll (int client,bool timedOut) {

            PlrData plrData = getPlrData (client);

			// A non-zero chosenDiceIndex means this call is the second pass after "choose_dice".
			// The dice already rolled are reused rather than rolled again, and the roll broadcast
			// is replaced by a plain goto_land.
			bool isChosenDice = chosenDiceIndex > 0;

			// Set first, so a repeated roll request is refused while this one runs.
			plrData.rolled = true;
			if (!isChosenDice) {


				int jailRollTo = 0;

				//If I just was realeased from jail
				if (plrData.jailEntrances >= 1 && plrData.jailNumTurnsSkip == 0) {
					// Only right after leaving jail (entered at least once, no turns left to skip)
					// is a target offset passed to the roll generator. That offset is 30 minus the
					// current index.
					jailRollTo = (30 - plrData.placeIndex);
				}

				if (plrData.isFirstRoll) {
					plrData.isFirstRoll = false;
				}

				// RollGenerator supplies all three dice, given the jail offset; tutorials use
				// scripted dice.
				DicePair dp = !tutorialMode ? RollGenerator.rollDices (jailRollTo, speedDice) : RollGenerator.getNextTutorialDices (client, jailRollTo);

				dice1Value = dp.dice1;
				dice2Value = dp.dice2;
				dice3Value = dp.dice3;
			}

			// In speed-dice mode the third die drives special cases. 5 lets the player choose
			// which dice to move by. 4 ends the turn at once. 1 multiplies the two dice. 6 adds 6.
			// 2 counts as a double. 3 jumps to an unowned land after the turn, handled in
			// sendFinishTurnCmd. This branch is skipped while in jail or when a choice was already
			// made.
			if (speedDice && dice3Value == 5 && chosenDiceIndex == 0 && plrData.jailNumTurnsSkip == 0) {//choose dice!

				var selectDiceCmd = new Message ();
				selectDiceCmd.timeout = DICES_ROLL_MS_DELAY;
				// rolled is cleared so the follow-up "choose_dice" request passes the
				// already-rolled check. dice3Value is zeroed so the second pass through handleRoll
				// does not reach this branch again.
				plrData.rolled = false;
				sendToParticipants("player_rolled", new PlayerRolledCmd(client, dice1Value, dice2Value, dice3Value, -1, false, getIsSomebodyInJail ()));
				sendTo (client, "choose_dice_please", selectDiceCmd);
				dice3Value = 0;
				if (chooseDiceTimeout != null) {
					chooseDiceTimeout.Dispose ();
				}

				// Only in Bluetooth games does a timer force the choice. After 7 s plus the roll
				// animation, index 3 (the sum of both dice) is picked automatically.
				if (isBluetooth) {
					chooseDiceTimeout = EasyTimer.SetTimeout (() => {

						plrData.rolled = true;
						chosenDiceIndex = 3;
						dice3Value = 0;

						handleRoll(client, true);

					}, 7000 + DICES_ROLL_MS_DELAY);
				}

				return;
			} else if (speedDice && dice3Value == 4) {

				sendToParticipants("player_rolled", new PlayerRolledCmd(client, dice1Value, dice2Value, dice3Value, -1, false, getIsSomebodyInJail ()));
				// A die-3 value of 4 passes the turn without moving.
				currentPlayerID = getNextPlayer();

				if(isPassToPlayer)
					passToPlayer(currentPlayerID);//do it NOW so that if next plr exits - not our problem

				sendCurrentPlayer(DICES_ROLL_MS_DELAY);

				var playOptsMsg = getPlayOptions (currentPlayerID);
				playOptsMsg.timeout = DICES_ROLL_MS_DELAY;
				sendPlayOptions(currentPlayerID, playOptsMsg);
				dice1Value = 0;
				dice2Value = 0;
				dice3Value = 0;
				return;
			}
            var neighs = new List<int>();
			// Level 0 uses the easy percent, and any other level the medium one.
			float prob = plrData.robotLevel != 0 ? MEDIUM_ROBOTS_PLAYER_HAPPEN_PERCENT : EASY_ROBOTS_PLAYER_HAPPEN_PERCENT;

            // This branch biases easy and medium robots in solo games. Robot ids are negative
            // here. Within PERCENT of rolls, the dice are set to a sum from 2 to 12 that lands on
            // a colored land owned by the human. Tutorial and speed-dice games are excluded.
            if (plrData.robotLevel < 2 && !isPassToPlayer && client < 0 && Utils.randRange(1, 100) <= prob && !tutorialMode && !speedDice)
            {//cheat 2/3 robots for 50% of times

                for (int i = 2; i <= 12; i++)
                {
                    // The search wraps at 40 and reads square names straight from the map.
                    int plIndex = (getPlrData(client).placeIndex+i)%40;

                    string landp = maps[mapName][plIndex];
                    if (landp.IndexOf("blue") != -1 ||
                          landp.IndexOf("red") != -1 ||
                        landp.IndexOf("brown") != -1 ||
                        landp.IndexOf("green") != -1 ||
                           landp.IndexOf("pink") != -1 ||
                        landp.IndexOf("yellow") != -1 ||
                        landp.IndexOf("orange") != -1 ||
                          landp.IndexOf("grey") != -1)
                    {
                        int landOwner = getLandOwnerID(landp);
                        if (landOwner == SinglePlayerServer.PLAYER_ID) {
                            neighs.Add(i);
                        }
                    }
                }

                if (neighs.Count > 0) {
                    int nn = neighs[Utils.randRange(0, neighs.Count-1)];
                    // This splits the chosen sum into two dice from 1 to 6. Example: nn = 11 with
                    // h1 = 2 gives h2 = 9, which is corrected to h1 = 5 and h2 = 6. nn = 2 forces
                    // 1 and 1. The split is applied only if both dice end up in range.
                    int h1 = Utils.randRange(1, Math.Min(nn - 1, 6));
                    int h2 = nn - h1;
                    if (h2 > 6) {
                        h1 += h2 - 6;
                        h2 -= h2 - 6;
                    }

                    if (h1 >= 1 && h1 <= 6 && h2 >= 1 && h2 <= 6) {
                        dice1Value = h1;
                        dice2Value = h2;
                    }
                }
            }

			// A zero die would mean no movement, so 2 and 3 are used as a fallback.
			if (dice1Value == 0 || dice2Value == 0) {
				dice1Value = 2;
				dice2Value = 3;
			}

			// Counted for the end-of-game statistics.
			if (dice1Value == dice2Value)
			{
				//++ ROLLED BOTH LAND
				plrData.numDoublesRolledStats++;//++ ROLLED BOTH LAND
			}

			// Example: from 35, a roll of 3 + 4 gives 42 % 40 = 2.
			int moveTo = (getPlrData (client).placeIndex + dice1Value + dice2Value) % 40;

			if (speedDice && dice3Value == 1) {
				// Example: from 10, a roll of 5 x 6 gives 40 % 40 = 0.
				moveTo = (getPlrData (client).placeIndex + dice1Value * dice2Value) % 40;
			} else if (speedDice && dice3Value == 6) {
				moveTo = (getPlrData (client).placeIndex + dice1Value + dice2Value + 6) % 40;
			}

			// A chosen die overrides the targets above, and the index is reset so the next roll
			// starts fresh.
			if (speedDice && chosenDiceIndex > 0) {
				int chosenDice1 = chosenDiceIndex == 1 ? dice1Value : (chosenDiceIndex == 2 ? dice2Value : dice1Value + dice2Value);
				moveTo = (getPlrData (client).placeIndex + chosenDice1) % 40;
				chosenDiceIndex = 0;
			}
			
            bool playerIsInJail = false;

            // A die-3 value of 2 counts as a double. Doubles free a jailed player immediately.
            // Otherwise they increment the streak, and the third one in a row sends the player to
            // jail and passes the turn.
            if (dice1Value == dice2Value || dice3Value == 2) {
                //++ CONSECUTIVE ROLLING DOUBLES - handle jail

                if (plrData.jailNumTurnsSkip > 0) {

                    //leave jail
                    log("[INFO] plr leaves JAIL (doubles) " + client);
                    // A player freed by a double moves with this roll, and the doubles streak is
                    // not counted.
                    plrData.jailNumTurnsSkip = 0;

                } else {

                    plrData.numSequencedDoubles += 1;
                    log("[INFO] plr has doubles. jail count: " + plrData.numSequencedDoubles);

                    if (plrData.numSequencedDoubles >= 3) {//jailed

                        log("[INFO] plr GOES TO JAIL (doubles)");

						// The jail delay is measured from the square the dice would have reached,
						// because the pawn animates there before being moved to jail.
						int oldLandsDiff0 = getLandsDifference (moveTo, 10, true);
						int moveToPrisonDelay0 = getDelayByNumMoves (oldLandsDiff0);
						
                        moveTo = 10;
                        plrData.placeIndex = 10;
                        plrData.jailNumTurnsSkip = 3;
						plrData.jailEntrances++;

						if (!isChosenDice) {
							sendToParticipants ("player_rolled", new PlayerRolledCmd (client, dice1Value, dice2Value, dice3Value, -1, false, getIsSomebodyInJail ()));
						}

						var toCmd = new GoToLandCmd (client, 10, true, 0);
						toCmd.timeout = !isChosenDice ? DICES_ROLL_MS_DELAY : 0;
						sendToParticipants("goto_land", toCmd);

                        plrData.numSequencedDoubles = 0;

                        currentPlayerID = getNextPlayer();

						if (isPassToPlayer)
							passToPlayer (currentPlayerID);//do it NOW so that if next plr exits - not our problem

                        sendCurrentPlayer(moveToPrisonDelay0 + DICES_ROLL_MS_DELAY);

						var playOpts = getPlayOptions (currentPlayerID);
						playOpts.timeout = moveToPrisonDelay0 + DICES_ROLL_MS_DELAY;
						sendPlayOptions(currentPlayerID, playOpts);
						dice1Value = 0;
						dice2Value = 0;
						dice3Value = 0;

						return;
                    }
                }
				
            } else {
                // A non-double breaks the streak. A jailed player uses up one of the three skipped
                // turns without moving, even though the roll is broadcast.
                plrData.numSequencedDoubles = 0;

                if (plrData.jailNumTurnsSkip > 0) {// if some1 is in jail for this

                    log("[INFO] plr skips turn because of jail:" + plrData.jailNumTurnsSkip);
					// Example: after entering jail with 3, three non-doubles bring it to 2, 1 and
					// 0, each turn without moving. The fourth roll moves normally.
					plrData.jailNumTurnsSkip -= 1;
					playerIsInJail = true;
                }
            }
			
				
			if (!isChosenDice) {
				// The roll carries the target square and whether the pawn should move.
				sendToParticipants("player_rolled", new PlayerRolledCmd(client, dice1Value, dice2Value, dice3Value, moveTo, !playerIsInJail, getIsSomebodyInJail ()));
			} else {
				// After a chosen die the dice were already shown, so only the move is sent.
				sendToParticipants("goto_land", new GoToLandCmd(client, moveTo));
			}
			
			
			if (playerIsInJail) {
				log("[INFO] skipping turn (JAIL) for: " + client);
                currentPlayerID = getNextPlayer();

				if(isPassToPlayer)
					passToPlayer(currentPlayerID);//do it NOW so that if next plr exits - not our problem

                sendCurrentPlayer(DICES_ROLL_MS_DELAY);
				var playOptsSimple = getPlayOptions(currentPlayerID);
				playOptsSimple.timeout = DICES_ROLL_MS_DELAY + 100;
				sendPlayOptions(currentPlayerID, playOptsSimple);
				dice1Value = 0;
				dice2Value = 0;
				dice3Value = 0;

				return;
            }
           
			// Kept so gotoPlace can tell whether the move crossed the start.
			int oldPlace = plrData.placeIndex;
			// Board index 30 is sent to 10 here. moveTo itself stays 30 and is passed on to
			// gotoPlace, which resolves the square's name from the map and runs that square's
			// case.
			plrData.placeIndex = moveTo != 30 ? moveTo : 10;//30 - > jail

			// The animation delay follows the actual move length. Multiplied dice use the product
			// (3 x 4 = 12 moves), and the rest use the sum. For a chosen die, the roll animation
			// is not added because it has already played.
			int numMoves = (!speedDice || dice3Value != 1) ? (dice1Value + dice2Value) : (dice1Value*dice2Value);
			// Example: 3 + 4 = 7 moves gives 2000 + 7 x 700 + 300 = 7200 ms.
			int delay = DICES_ROLL_MS_DELAY + getDelayByNumMoves(numMoves) + 300;

			if (isChosenDice) {
				delay -= DICES_ROLL_MS_DELAY;
			}

			// Any earlier pending move timer is dropped first, so only one gotoPlace can be
			// pending at a time.
			disposeOldGOTOTimer();
			gotoPlaceTimer = EasyTimer.SetTimeout (() => {//no wait for roll dice animation before goto place - if somebody leaves while plrrolling we have to counter for it
				// Runs after the animations. timedOut is passed on unchanged.
				gotoPlace(client, oldPlace, moveTo, true, timedOut);//does not move on buy_auction
			}, delay);
		}


		/// <summary>
		/// Resolves the square name at moveTo. Special squares are handled in the switch and
		/// return. Any other name is a property and leads to a buy-or-auction prompt or a rent
		/// payment. Each path ends in sendFinishTurnCmd or a prompt (wheel, roulette, buy) whose
		/// handler later ends the turn.
		/// </summary>
		private void gotoPlace(int client, int oldPlace, int moveTo, bool goingForward, bool timedOut)
		{
			var plrData = getPlrData (client);

            // Index 30 resolves to "prison", and that case jails the player.
            string landID = maps[mapName][moveTo];

			log("[INFO] GOTO PLACE: old: " + oldPlace + " new: " + moveTo + " isForward: " + goingForward + " propType: " + landID);
            
			// oldPlace > moveTo means the move wrapped past index 0. Only forward moves pay the
			// 200 and reset jailEntrances; a "go back 3" that crosses the start does not.
			if (moveTo >= 0 && oldPlace > moveTo) {
				if (goingForward) {
					plrData.money += 200;
					plrData.jailEntrances = 0;
					sendPlayersMoney();
				}
            }


            switch (landID)
            {
                //special lands
                //1.CommunityChest
                case "chest" :{

                        // The top card is drawn and the deck is shifted.
                        string chestResult = communityCards[0];
                        communityCards = Utils.shift (communityCards);


						sendToParticipants("player_chest_card", new PlayerChestCardCmd(client, chestResult));
                        log("[INFO] player chest card:" + chestResult + " plr:" + client);

                        // A go-to-jail card is also counted in numJailVisitsStats.
                        if (chestResult == "commchest_gotojail")  {
                            int oldLandsDiff = getLandsDifference (moveTo, 10, true);
                            int moveToPrisonDelay = getDelayByNumMoves (oldLandsDiff);
														
                            plrData.placeIndex = 10;
                            plrData.jailNumTurnsSkip = 3;
							plrData.jailEntrances++;
							plrData.numJailVisitsStats++;
							var cmd4 = new GoToLandCmd(client, 10, true, 0);
							cmd4.timeout = 1000;
							sendToParticipants("goto_land", cmd4);
							// The finish waits for the longer of the walk to jail and the card
							// display.
							sendFinishTurnCmd(client, plrData.money >= 0, Math.Max(1000 + moveToPrisonDelay, SEE_CARD_TIMEOUT));
						}else if (chestResult == "commchest_fee25") {
							cardMoneyTransfer(75, client, SEE_CARD_TIMEOUT);
						}else if (chestResult == "commchest_bankerr200") {
							cardMoneyTransfer(200, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_inherit100") {
							cardMoneyTransfer(100, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_payment100") {
							cardMoneyTransfer(100, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_taxreturn20") {
							cardMoneyTransfer(50, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_lifeins100") {
							cardMoneyTransfer(100, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_doctorfee50") {
							cardMoneyTransfer(-50, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_hospital100") {
							cardMoneyTransfer(-100, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_school50") {
							cardMoneyTransfer(-50, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_gotostart200") {

							// Paid directly, because the card itself puts the pawn on start.
							plrData.money += 200;
							plrData.jailEntrances = 0;

							int landsDiff = getLandsDifference (moveTo, 0, true);
							int startDelay = getDelayByNumMoves (landsDiff);
							plrData.placeIndex = 0;
							var cmd3 = new GoToLandCmd(client, 0, false, 0);
							cmd3.timeout = 1000;
							sendToParticipants("goto_land", cmd3);
							sendPlayersMoney(1000 + startDelay);
							sendFinishTurnCmd(client, getPlrData(client).money >= 0, 1100 + startDelay);
						} else if (chestResult == "commchest_bdby10") {
                            
							ServerPlayer[] plrs = players;
							// The player collects 30 from every other player still in the game.
							for (int w = 0; w < plrs.Length; w++) {
								if (plrs[w].id != client && !getPlrData(plrs[w].id).bancrpted) {
									// Each of them pays 30 even if it leaves them in debt.
									getPlrData(plrs[w].id).money -= 30;
									plrData.money += 30;
								}
							}

							sendPlayersMoney(1000);
							sendFinishTurnCmd(client, getPlrData(client).money >= 0, SEE_CARD_TIMEOUT);
							
                        } else if (chestResult == "commchest_stocks50") {
							cardMoneyTransfer(50, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_beautiful10") {
							cardMoneyTransfer(80, client, SEE_CARD_TIMEOUT);
						} else if (chestResult == "commchest_strrep40x115") {
                            
							// Example: 3 houses on one land and a hotel on another cost 3 x 40 +
							// 115 = 235.
							var prps = getPlayerProperties(client);
							int amounts = 0;
							for (int t = 0; t < prps.Count; t++) //return all possible lands
							{
								var prop = prps[t];
								if (prop.type == "land") {
									if (prop.hasHotel) {
										amounts += 115;
									} else {
										amounts += prop.numHouses * 40;
									}
								}
							}
							cardMoneyTransfer(amounts * -1, client, SEE_CARD_TIMEOUT);
						}

                   return;
                    
				}
                    
                //2.Chance
                case "chance" : {

						string chanceResult = chanceCards[0];
                        chanceCards = Utils.shift (chanceCards);

                        sendToParticipants("player_chance_card", new PlayerChanceCardCmd(client, chanceResult));
                        log("[INFO] player chest card:" + chanceResult + " plr:" + client);

						if (chanceResult == "chance_jailbreak")
						{
                            
							plrData.hasJailCard = true;
							sendFinishTurnCmd(client, plrData.money >= 0, SEE_CARD_TIMEOUT);
						}else if (chanceResult == "chance_speedticket15") {
							cardMoneyTransfer(-50, client, SEE_CARD_TIMEOUT);
						}else if (chanceResult == "chance_gotofirstunowned") {
                            //need to get position after move with 
                            int nextSolo = getFirstUnownedLandID(moveTo);
							int nextOwned = getFirstUnownedLandID (moveTo, true);//first owned
							// 0 means no unowned land was found, so the first owned land is used
							// instead.
							nextSolo = (nextSolo != 0) ? nextSolo : nextOwned;
							proceedToLand(moveTo, nextSolo, client);
						}else if (chanceResult == "chance_gotonextstation") {
                            //need to get from position before move with 
                            int nextStationIndex = getNextStationLandID(moveTo);
							// The true flag makes proceedToLand double the rent at the station.
							proceedToLand(moveTo, nextStationIndex, client, true);
						}else if (chanceResult == "chance_mortage50") {
							cardMoneyTransfer(50, client, SEE_CARD_TIMEOUT);
						}else if (chanceResult == "chance_gotored2") {
							proceedToLand(moveTo, getPropertyIndexByName("red2"), client);
						} else if (chanceResult == "chance_gotojail") {

							int oldLandsDiff = getLandsDifference (moveTo, 10, true);
							int moveToPrisonDelay = getDelayByNumMoves (oldLandsDiff);

							plrData.placeIndex = 10;
							plrData.jailNumTurnsSkip = 3;
							plrData.jailEntrances++;
							plrData.numJailVisitsStats++;
							// The four-argument form sets the timeout to 1000 directly.
							sendToParticipants("goto_land", new GoToLandCmd(client, 10, true, 1000));
							sendFinishTurnCmd(client, plrData.money >= 0, Math.Max(1000 + moveToPrisonDelay, SEE_CARD_TIMEOUT));
						}else if (chanceResult == "chance_gotopink3") {
							proceedToLand(moveTo, getPropertyIndexByName("yellow3"), client);
						}else if (chanceResult == "chance_gotostart") {
							proceedToLand(moveTo, 0, client);//START
						}else if (chanceResult == "chance_gototrain1") {
							proceedToLand(moveTo, getPropertyIndexByName("train1"), client);//Train station - Chance
						}else if (chanceResult == "chance_devident50") {
							cardMoneyTransfer(50, client, SEE_CARD_TIMEOUT);
						}else if (chanceResult == "chance_gotoback3") {
							// Moving back 3 wraps below 0: index 1 becomes 38.
							plrData.placeIndex = plrData.placeIndex < 3 ? 40 + (plrData.placeIndex-3) : plrData.placeIndex - 3;

							sendToParticipants("go_back", new GoBackCmd(client, plrData.placeIndex, 3, 1000));
							int backDelay = getDelayByNumMoves (3);
							disposeOldGOTOTimer();
							// goingForward is false, so crossing the start backwards pays nothing.
							// moveTo serves as the old place.
							gotoPlaceTimer = EasyTimer.SetTimeout (() => {
								gotoPlace(client, moveTo, plrData.placeIndex, false, timedOut);
							}, backDelay + 1000);
						}else if (chanceResult == "chance_payeach50") {

							ServerPlayer[] plrs = players;
							// The player first pays 50 to every other player, then gets 50 back
							// for each bankrupt one. Example: 4 players with 1 bankrupt costs 100.
							plrData.money -= (plrs.Length-1) * 50;
							for (int t = 0; t < plrs.Length; t++) {
								if (plrs [t].id != client && !getPlrData (plrs [t].id).bancrpted ) {
									getPlrData (plrs [t].id).money += 50;
								} else if (plrs [t].id != client && getPlrData (plrs [t].id).bancrpted) {
									plrData.money += 50;
								}
							}

							sendPlayersMoney(1000);
							sendFinishTurnCmd(client, getPlrData(client).money >= 0, SEE_CARD_TIMEOUT);
						}else if (chanceResult == "chance_gotogreen3") {
							proceedToLand(moveTo, getPropertyIndexByName("blue1"), client);
						}else if (chanceResult == "chance_propertyrep25x100") {
							// Example: 2 houses and a hotel cost 2 x 25 + 110 = 160.
							var prps = getPlayerProperties(client);
							int amounts = 0;
							for (int t = 0; t < prps.Count; t++) //return all possible lands
							{
								var prop = prps[t];
								if (prop.type == "land") {
									if (prop.hasHotel) {
										amounts += 110;
									} else {
										amounts += prop.numHouses * 25;
									}
								}
							}
							cardMoneyTransfer(amounts * -1, client, SEE_CARD_TIMEOUT);
						} else if (chanceResult == "chance_tornado") {

							int[] haveLands = getHitLands();

							if (haveLands.Length > 0) {

								// Enables one "hit" request for this card.
								plrData.hitEnabled = true;

								var req =  new TornadoPlease(haveLands);
								req.timeout = SEE_CARD_TIMEOUT;
								sendTo (client, "tornado_please", req);

								// hitEnabled was just set, so the wait is always 5000 ms here.
								int hitMs = !plrData.hitEnabled ? 0 : 5000;
								sendFinishTurnCmd(client, plrData.money >= 0, SEE_CARD_TIMEOUT + hitMs);

							} else {
								sendFinishTurnCmd(client, plrData.money >= 0, SEE_CARD_TIMEOUT);
							}

						}

						// A second chain on the same card name. A given card matches at most one
						// branch across both chains.
						if (chanceResult == "chance_immunity"){

							plrData.hasImmunity = true;
							plrData.immunityActive = false;

							sendFinishTurnCmd(client, plrData.money >= 0, SEE_CARD_TIMEOUT);

						} else if (chanceResult == "chance_olympic") {

							int[] haveLands = getOlympicLands();

							// Enables one "olympics_request", even when the candidate list is
							// empty.
							plrData.olympicSelection = true;

							var req =  new OlympicSelectCmd(haveLands);
							req.timeout = SEE_CARD_TIMEOUT;
							sendTo (client, "olympics_select", req);

							// With no olympic candidates, no extra wait is added for a selection.
							int hitMs = (haveLands.Length <= 0) ? 0 : 5000;
							sendFinishTurnCmd(client, plrData.money >= 0, SEE_CARD_TIMEOUT + hitMs);
						}



                    return;
                    
					}
                    
                //3.Start
                case "start" : {
                        //already added money
                        sendFinishTurnCmd(client, getPlrData(client).money >= 0);
					    return;
                }
                  
                //4.Prison
                case "prison" :{
						// The "prison" square, index 30: the pawn goes to 10 and is jailed.
						plrData.placeIndex = 10;
						plrData.jailNumTurnsSkip = 3;
						plrData.jailEntrances++;
						plrData.numJailVisitsStats++;
                        sendToParticipants("goto_prison", new GoToLandCmd(client, 10, true));
						sendFinishTurnCmd(client, plrData.money >= 0, 3000);
				        return;
                }  
                   
                //5.None
                case "none" :{
						sendFinishTurnCmd(client, getPlrData(client).money >= 0);
				        return;
                }   
                    
                //6.Free parking
                case "parking" : {

					// Collects only with the rule on and a non-empty pot, and the pot is then
					// reset to 0.
					if (profitFreeParking && freeParkingMoney > 0)
					{
						PlrData plr = getPlrData(client);
                        plr.money += freeParkingMoney;
                        freeParkingMoney = 0;
                        sendPlayersMoney();
                    }

					    sendFinishTurnCmd(client, getPlrData(client).money >= 0);
				        return;
                }   
                    
                //7.Wheel of fortune
                case "wheel" :{
                        // The turn continues in the "wheel" request and ends in handleWheel.
                        sendTo(client, "wheel_please", new WheelPleaseCmd());
					    return;
                }   
                    
                //8.Tax 200$
                case "tax1" :{
                        // Unlike tax2, this payment never goes into the free-parking pot.
                        plrData.money -= 200;

                        sendPlayersMoney(0);
                        sendFinishTurnCmd(client, getPlrData(client).money >= 0);
				        return;
                }   
                    
                //9.Tax 100$
                case "tax2" :{
                        plrData.money -= 100;


                        if (profitFreeParking) {
                            freeParkingMoney += 100;
                        }

                        sendPlayersMoney(0);
                        sendFinishTurnCmd(client, getPlrData(client).money >= 0);
				        return;

                }   
                    
                //10.Roulette
                case "roulette" :{
						// The turn continues in the "shoot" request.
						sendTo(client, "shoot_please", new ShootPleaseCmd());
				        return;
                } 

            }

            //land! check if there is an owner - can be bought - handel rent

            var propType = landID;
            var moveToLandID = getPropertyIndexByName(propType);

            // Found by scanning the players' properties; 0 means the bank.
            int ownerID = getLandOwnerID(propType);
   
            if (ownerID == 0) {//no owner - show buy dialog
     
                log("[INFO] player arrived at unowed land:" + moveTo + " plr:" + client);
                // The buy-or-auction prompt. Its answer arrives as buy_land, bid_land or
                // give_land.
                sendBuyAuctionCmd(client, moveToLandID);

            } else {

                int rent = getLandRent(propType);
                // Rent is 0 while the owner is in jail, unless receiveRentInJail is set.
                rent = getPlrData(ownerID).jailNumTurnsSkip <= 0 || receiveRentInJail ? rent : 0;

			    if (ownerID != client) {

					// An active immunity absorbs one rent payment and is then used up.
					if (rent > 0 && plrData.immunityActive) {
						rent = 0;
						plrData.immunityActive = false;
						plrData.hasImmunity = false;
					}

					bool isOlympics = false;
					// Landing here as a non-owner clears the olympics mark, even when the rent is
					// 0.
					if (olympicsLandID == moveToLandID) {
						olympicsLandID = 0;
						isOlympics = true;
					}

					// Broadcast even when the rent is 0.
					sendToParticipants("pay_rent", new PayRentCmd(moveToLandID, ownerID, client, rent, isOlympics, 0));

					if (rent > 0) {
						// Example: rent 30 moves 30 from the lander to the owner and adds it to
						// both players' statistics.
						plrData.money -= rent;
						plrData.rentsPaidStats += rent;
						getPlrData (ownerID).money += rent;
						getPlrData (ownerID).rentsReceivedStats += rent;
						sendPlayersMoney (1000);
					}
			    } else {
				    log("[INFO] landing on my land plr:" + client);
			    }

             	// Landing on one's own land gives a shorter wait (1500 ms) than a rent payment
             	// (4500 ms).
             	sendFinishTurnCmd(client, plrData.money >= 0,  (ownerID == client) ? 1500 : 4500);
            }

		}

		/// <summary>
		/// Returns the board index of the next square whose name starts with "train", 1 to 39
		/// squares ahead, or boardIndex if there is none. Example: from 7 it returns 15.
		/// </summary>
		private int getNextStationLandID(int boardIndex)
		{

            for (int i = 1;i < 40;i++) {
                int moveTo = (boardIndex + i) % 40;
                string propType = maps[mapName][moveTo];

                if (propType.IndexOf("train") == 0) {
                    return moveTo;
                }
            }

			return boardIndex;
		}

		/// <summary>
		/// Moves a player straight to toBoardIndex for cards and die-3 jumps, pays 200 when the
		/// start is passed, then prompts a purchase or charges rent. Delays are counted from a walk
		/// of getLandsDifference squares.
		/// </summary>
		private void proceedToLand(int fromLandID, int toBoardIndex, int client, bool doubledRent = false)
		{
			var plrData = getPlrData (client);

			string newLandID = getPropertyNameByIndex(toBoardIndex);

			plrData.placeIndex = toBoardIndex;
			// The start is passed whenever the target index is below the origin. Example: from 36
			// to 5 pays 200, and the pawn moves 9 squares.
			bool willPassStart = fromLandID > toBoardIndex;

			log("[INFO] proceedToLand. fromLandID: " + fromLandID + " doubleRent: " + doubledRent + " willPassStart: " + willPassStart + " client:" + client + " toBoardIndex: " + toBoardIndex);

			int landsDiff = getLandsDifference (fromLandID, toBoardIndex, true);
			int delayMs = getDelayByNumMoves (landsDiff);

			sendToParticipants("goto_land", new GoToLandCmd(client, toBoardIndex, false, 1000));
			if (willPassStart) {
				plrData.money += 200;
				plrData.jailEntrances = 0;
				sendPlayersMoney(1000 + delayMs);
			}

			// On reaching start, the 200 came from willPassStart, since any origin above 0 is
			// larger. Nothing else happens there.
			if (toBoardIndex == 0) {
				sendFinishTurnCmd(client, plrData.money >= 0,  1000 + delayMs);
				return;
			}

			int ownerID = getLandOwnerID(newLandID);

			if (ownerID == 0) {//no owner - show buy dialog
				// The prompt waits for the walk to finish.
				sendBuyAuctionCmd(client, toBoardIndex, 1000 + delayMs);

			} else {
				int rent = getLandRent(newLandID);
				rent = getPlrData(ownerID).jailNumTurnsSkip <= 0 || receiveRentInJail ? rent : 0;

				if (doubledRent) {
					// Doubled after the jail rule, so a rent cancelled by the owner's jail stays
					// 0. Example: station rent 50 becomes 100.
					rent *= 2;
				}


				if (ownerID != client) {

					if (rent > 0 && plrData.immunityActive) {
						rent = 0;
						plrData.immunityActive = false;
						plrData.hasImmunity = false;
					}

					bool isOlympics = false;
					if (olympicsLandID == toBoardIndex) {
						olympicsLandID = 0;
						isOlympics = true;
					}

					sendToParticipants("pay_rent", new PayRentCmd(toBoardIndex, ownerID, client, rent, isOlympics, 1000 + delayMs));

					if (rent > 0) {
						plrData.money -= rent;
						plrData.rentsPaidStats += rent;
						getPlrData (ownerID).money += rent;
						getPlrData (ownerID).rentsReceivedStats += rent;
						sendPlayersMoney (1500 + delayMs);
					}
				}
				// On the player's own land the finish waits only for the walk; after a rent it
				// waits 4500 ms more.
				sendFinishTurnCmd(client, plrData.money >= 0,  ownerID == client ? delayMs : 4500 + delayMs);
			}

		}

		/// <summary>
		/// The delay lets the move animation finish before the buy dialog appears.
		/// </summary>
		private void sendBuyAuctionCmd(int client, int boardIndex, int delay = 0)
		{
			// A timed-out player skips the buy or auction prompt and the turn finishes.
			if (getPlrData (client).timedOut) {
				log ("[INFO] sendBuyAuctionCmd - player is timed out");
				sendFinishTurnCmd (client, getPlrData (client).money >= 0);
				return;
			}
			sendTo(client, "buy_auction_please", new BuyAuctionCmd(boardIndex, delay));
		}

		/// <summary>
		/// propIndex must be from 0 to 39.
		/// </summary>
		private string getPropertyNameByIndex(int propIndex)
		{
            return maps[mapName][propIndex];
		}

		/// <summary>
		/// Lands of one color, in table order. getLandRent relies on this for group[0] to group[2].
		/// </summary>
		private ServerProperty[] getLandsByColor(string colorID)
		{
			var output = new List<ServerProperty>();
			for (int i = 0; i < properties.Length; i++) {
				if (properties [i].type == "land" && properties [i].colorID == colorID) {
					output.Add (properties [i]);
				}
			}

			return output.ToArray ();

		}

		/// <summary>
		/// Rent for the square name propID, which must be a property. Mortgaged properties return
		/// 0. Land, station and company each have their own rule, and the olympics bonus is applied
		/// last.
		/// </summary>
		private int getLandRent(string  propID)
		{
			var land = getLandByID (propID);
			if (land.isMortaged)
				return 0;
			
			int originRent = 0;
			switch (land.type) {
				case "land":
					var group = getLandsByColor (land.colorID);
					// Rent doubles only on an undeveloped land whose whole color group shares one
					// owner. This reads group[0..2] directly, so a group must have 2 or 3 entries.
					// Example: rents[0] = 10 with the full group owned gives 20. A one-land group
					// never doubles.
					bool wholeGroupOwned = group.Length > 1 && land.numHouses == 0 && !land.hasHotel && group [0].ownerID == group [1].ownerID && (group.Length == 2 || group [1].ownerID == group [2].ownerID);
					// rents is indexed by house count 0..4, and index 5 is the hotel rent.
					// handleCommand "build" stores a hotel as hasHotel with numHouses 0, so
					// hasHotel must be checked before numHouses is used.
					int visitRent = land.hasHotel == false ? land.rents [land.numHouses] : land.rents [5];
					originRent = wholeGroupOwned == false ? visitRent : visitRent * 2;
					break;
				case "station":
					
					// The stations held by the same owner.
					var trains = getLandsByTypeAndOwner ("station", land.ownerID);
					int numOwned = 0;
					for (int i = 0; i < trains.Length;i++ ) {
						if(trains[i].isMortaged == false)
							numOwned++;
					}

					if (numOwned == 0) {
						return 0;
					} else {
						// Station rent is taken from rents[count - 1], where count is the owner's
						// unmortgaged stations. Two unmortgaged stations use rents[1]. A mortgaged
						// station returns 0 earlier.
						originRent = land.rents [numOwned - 1];
					}

					break;
				case "company":
					// The companies held by the same owner; more than one gives the 10x rate.
					var lifts = getLandsByTypeAndOwner ("company", land.ownerID);
					var total = dice1Value + dice2Value;
					// Company rent uses the dice values held at the time of the call: 4x the total
					// with one company, 10x with more. Example: a roll of 3 + 4 with both
					// companies gives 70. The dice are reset to 0 when a turn ends, so a later
					// call returns 0.
					originRent = lifts.Length == 1 ? total * 4 : total * 10;
					break;
			}

			if (olympicsLandID == getPropertyIndexByName (propID)) {
				// The olympics land gets 1.5x rent, truncated. Example: 75 becomes 112, and 150
				// becomes 225.
				originRent = (int)(originRent * 1.5f);
			}

			return originRent;
		}

		/// <summary>
		/// Properties of one type and owner; owner 0 gives the bank's.
		/// </summary>
		private ServerProperty[] getLandsByTypeAndOwner(string type, int ownerID)
		{
			var output = new List<ServerProperty>();
			for (int i = 0; i < properties.Length; i++) {
				if (properties [i].type == type && properties [i].ownerID == ownerID) {
					output.Add (properties [i]);
				}
			}
			return output.ToArray ();
		}

		private int getFirstUnownedLandID(int fromLandID, bool returnFirstOwned = false)
		{

            // Scans forward from the square after fromLandID to the end of the map, then wraps
            // from 0. It returns 0 when nothing matches, and callers treat 0 as "none" and fall
            // back to the owned variant. With returnFirstOwned set, the first colored land of
            // either kind is returned.
            int startIndex = (fromLandID + 1) % 40;

            // The board for the current map.
            string [] cache = maps[mapName];

            //geting lands ordered ahead of current one 
            for (int i = startIndex; i < cache.Length; i++) {
                string landID = cache[i];
                if (landID.IndexOf("blue") != -1 ||
                    landID.IndexOf("red") != -1 ||
                    landID.IndexOf("brown") != -1 ||
                    landID.IndexOf("green") != -1 ||
                    landID.IndexOf("pink") != -1 ||
                    landID.IndexOf("yellow") != -1 ||
                    landID.IndexOf("orange") != -1 ||
                    landID.IndexOf("grey") != -1)
                {
                    ServerProperty x = getLandByID(landID);				
					if (x.type == "land" && x.ownerID == 0) {
                        // Returns a board index, not a table index.
                        return i;
                    } else if (x.type == "land") {
						if (returnFirstOwned) {
							return i;
						}
					}
                }
            }

            for (int i = 0; i < startIndex; i++) {
                string landID = cache[i];
                if (landID.IndexOf("blue") != -1 ||
                    landID.IndexOf("red") != -1 ||
                    landID.IndexOf("brown") != -1 ||
                    landID.IndexOf("green") != -1 ||
                    landID.IndexOf("pink") != -1 ||
                    landID.IndexOf("yellow") != -1 ||
                    landID.IndexOf("orange") != -1 ||
                    landID.IndexOf("grey") != -1)
                {
                    ServerProperty x = getLandByID(landID);
					if (x.type == "land" && x.ownerID == 0) {
                        return i;
					} else if (x.type == "land") {
						if (returnFirstOwned) {
							return i;
						}
					}
                }
            }


			return 0;

		}

		/// <summary>
		/// Linear search by square name. Returns null for names that are not properties, such as
		/// "chest".
		/// </summary>
		private ServerProperty getLandByID(string id)
		{
			for (int i = properties.Length, o = 0; o < i; o++ ) {
				if (properties [o].id == id) {
					return properties [o];
				}
			}

			return null;
		}

		/// <summary>
		/// Adds amount to one player, a negative amount being a charge, sends money with a 1000 ms
		/// timeout, and then sends the finish prompt after timeout.
		/// </summary>
		private void cardMoneyTransfer(int amount, int client, int timeout = 1500)
		{
			log("[INFO] cardMoneyTransfer: " + amount + " client: " + client);
			var plr = getPlrData (client);
			plr.money += amount;

			sendPlayersMoney (1000);
			sendFinishTurnCmd(client, plr.money >= 0, timeout);
		}

		/// <summary>
		/// Ends every action. In order it handles a die-3 value of 3 with a jump, a timed-out
		/// player with auto-completion, and a double with a fresh turn for the same player. It then
		/// resends play options and, unless a double lets the player go again, sends
		/// finish_round_please or completes a human's turn in fast mode.
		/// </summary>
		private void sendFinishTurnCmd(int client, bool canFinish, int delay = 0)
		{
			var p = getPlrData (client);
			int currIndex = p.placeIndex;

			// Die-3 value 3 moves the player to the next unowned land after the current action,
			// and to the next owned land if none is unowned. dice3Value is cleared first because
			// proceedToLand calls this method again, and would otherwise repeat the jump.
			if (speedDice && dice3Value == 3 && p.jailNumTurnsSkip == 0) {//random pick unowned land (not current)
				dice3Value = 0;
				int nextUnownedLandID = getFirstUnownedLandID(currIndex);
				int nextOwnedLandID = getFirstUnownedLandID (currIndex, true);
				nextUnownedLandID = (nextUnownedLandID != 0) ? nextUnownedLandID : nextOwnedLandID;

				// The jump runs after delay, and proceedToLand then leads to another finish or buy
				// prompt.
				speedDiceMoveTimeout = EasyTimer.SetTimeout (() => {
					proceedToLand(currIndex, nextUnownedLandID, client);
				}, delay);
				return;
			}

			// A timed-out player's turn is completed at once and the flag is cleared, so this
			// happens only once.
			if (getPlrData (client).timedOut) {
				log ("[INFO] sendFinishTrnCmd - AUTO COMPLETE");
				getPlrData (client).timedOut = false;
				// handleComplete passes the turn on, or bankrupts the player, according to
				// canFinish.
				handleComplete (client, canFinish);
				return;
			}

			// A double or a die-3 value of 2 keeps the same player. If they can pay, the turn
			// restarts with fresh dice. If they are in debt, they still get the finish prompt so
			// they can raise money or go bankrupt.
			bool mustPlayAgain = dice1Value == dice2Value || dice3Value == 2;

			log("[INFO] sendFinishTrnCmd. mustPlayAgain: " + mustPlayAgain + " canFinish: " + canFinish + " plr:" + client + " delay:" + delay );

			if (mustPlayAgain) {

				if (canFinish) {
					// sendCurrentPlayer clears rolled and canFinish, so the same player rolls
					// again without a finish prompt.
					sendCurrentPlayer(delay);//send this with playOpts - then sendFinish
					dice1Value = 0;
					dice2Value = 0;
					dice3Value = 0;
				}
			}

			// Play options go only to positive ids. Robot ids are negative and robots decide their
			// moves in handleCommandToRobot.
			if (currentPlayerID > 0) {

				var playOpts = getPlayOptions (currentPlayerID);
				playOpts.timeout = delay + 100;
				// The extra 100 ms puts the options after the turn messages.
				sendPlayOptions (currentPlayerID, playOpts);
			}

			if (!mustPlayAgain || (mustPlayAgain && !canFinish)) {
				// In fast mode, humans who can pay skip the finish prompt and complete 200 ms
				// after the delay. Everyone else gets finish_round_please, and canFinish is set so
				// complete_round is accepted.
				if (fastMode && canFinish && client > 0) {//speed up process for humans
					fastCompleteTimeout = EasyTimer.SetTimeout (() => {
						handleComplete (client, true);
					}, delay + 200);
				} else {
					log ("SENDING FinishTurnCmd TO " + currentPlayerID + " canFinish:" + canFinish);
					var cmd =  new FinishTurnCmd (canFinish);
					cmd.timeout = delay + 200;
					sendTo(client, "finish_round_please", cmd);
					// Allows the following complete_round; finishSuccess records whether success
					// was possible.
					getPlrData (client).canFinish = true;
					getPlrData (client).finishSuccess = canFinish;
				}
			
			}
		}

        /// <summary>
        /// Ends a turn. completed false bankrupts the player: they leave places, gameOverOrder
        /// records them, and the game may end. Otherwise proceedNext picks the next player in
        /// places.
        /// </summary>
        private void handleComplete(int client, bool completed)
        {
			int playerIDToNext = 0;

			if (!completed)
			{
				
				log("#handleComplete BANKRUPTING" + client);
				// Computed before the player leaves places, since getNextPlayer locates the
				// current player there.
				playerIDToNext = getNextPlayer ();
				var newPlaces = new List<int> ();
				for (int i = 0; i < places.Count; i++) {
					if (client == places [i])
						continue;
					
					newPlaces.Add(places[i]);
				}
				places = newPlaces;

				// Keeps the same player from being bankrupted twice.
				if (!gameOverOrder.Contains (client)) {
					gameOverOrder.Add (client);
					bankruptPlayer (client);
				}

				if (places.Count == 1) {
					if (!gameOverOrder.Contains (places [0]))
						gameOverOrder.Add (places [0]);
					
					sendGameOver ();
					return;
				} else {

					if (client == SinglePlayerServer.PLAYER_ID && !isPassToPlayer) {//if human exits - create game over order RIGHT NOW from his POV
						try {
						Array.Sort(players, delegate(ServerPlayer user1, ServerPlayer user2) {
						return getPlrData(user1.id).money <= getPlrData(user2.id).money ? -1 : 1;
							});
						} catch (Exception ex) {
							Utils.trace ("[ERROR] Sort problem: " + ex.Message);
						}

						for (int i = 0; i < players.Length; i++) {
							if (!getPlrData (players [i].id).bancrpted && !gameOverOrder.Contains (players [i].id) ) {
								gameOverOrder.Add (players [i].id);
							}
						}
						sendGameOver ();
						return;
					}
				}
			}

            log("#handleComplete from plr " + client + " completed:" + completed + " next:" + getNextPlayer());


			// playerIDToNext is 0 on success, so proceedNext finds the next player itself.
			proceedNext (0, playerIDToNext);
        }

		/// <summary>
		/// Hands the turn to nextPlayerID, or to the next id in places when it is 0. It sends the
		/// turn and options with the given timeout and resets the dice.
		/// </summary>
		private void proceedNext(int timeout = 0, int nextPlayerID = 0)
		{
            currentPlayerID = nextPlayerID == 0 ? getNextPlayer() : nextPlayerID;

			if (isPassToPlayer) 
				passToPlayer (currentPlayerID);//do it NOW so that if next plr exits - not our problem

			log ("#sending curr plr + play options");
            sendCurrentPlayer(timeout);
			var playOpts1 = getPlayOptions (currentPlayerID);
			playOpts1.timeout = timeout;
			sendPlayOptions(currentPlayerID, playOpts1);
			dice1Value = 0;
			dice2Value = 0;
			dice3Value = 0;
		}

        /// <summary>
        /// Records net worth, marks the player as bancrpted, and returns every property to the bank
        /// unbuilt and unmortgaged with its bid entry reset. Then it broadcasts properties and
        /// player_bankrupcy.
        /// </summary>
        private void bankruptPlayer(int client) {
			PlrData plrData = getPlrData (client);
			int sum = 0;
			List<ServerProperty> props1 = getPlayerProperties (client);
			for (int i = 0; i < props1.Count; i++) {
				var prop = props1 [i];
				// Example: an unmortgaged land with mortgage 50 and 2 houses of houseCost 50 adds
				// 100 + 100 = 200.
				sum += !props1 [i].isMortaged ? props1 [i].mortage * 2 : props1 [i].mortage;

				if (prop.type == "land") {
					sum += prop.numHouses * prop.houseCost;
					if (prop.hasHotel)
						sum += 5 * prop.houseCost;
				}
			}
			// The recorded net worth uses the same valuation as sendGameOver.
			plrData.netWorthStats = sum;
			plrData.bancrpted = true;
            var props = getPlayerProperties(client);
                
            for (int i = 0; i < props.Count; i++) {
                    
                var prop = props[i];
				prop.ownerID = 0;
				prop.isMortaged = false;
				string bidsID = "land" + getPropertyIndexByName (prop.id);
				// A released land's auction entry is reset to 0 so a new auction starts fresh.
				if (bids.ContainsKey(bidsID)) {
					bids[bidsID] = 0;
				} else {
					Utils.trace ("[ERROR] bid not found #5 " + bidsID);
				}
                if (prop.type == "land") {
                    prop.numHouses = 0;
                    prop.hasHotel = false;
                }
            }
				
			sendPlayersProperties();

            sendToParticipants("player_bankrupcy", new PlayerBankrupcyCmd(client));
        }

        /// <summary>
        /// Broadcasts every player's money and bankrupt flag, plus the free-parking pot. delay
        /// becomes the message timeout.
        /// </summary>
        private void sendPlayersMoney(int delay = 0)
        {
			ServerPlayer[] plrs = players;
			var moneyCmds = new List<PlayerMoneyCmd>();
			for (int i = 0; i < plrs.Length; i++) {
				var plrData = getPlrData (plrs [i].id);
				moneyCmds.Add(new PlayerMoneyCmd(plrs [i].id,plrData.money, plrData.bancrpted));
			}
			var cmd = new UpdateMoneyCmd (moneyCmds.ToArray (), freeParkingMoney);
			cmd.timeout = delay;

            sendToParticipants("update_money", cmd);
        }

        /// <summary>
        /// This is the forward distance around the 40-square board. 35 to 5 gives 10, and 5 to 35
        /// gives 30. The same square gives a full lap of 40 when the flag is set, otherwise 0.
        /// </summary>
        private int getLandsDifference(int landFrom, int landTo, bool areSamePositionsARound) {

            if (landFrom == landTo) {
                return areSamePositionsARound ? 40 : 0;
            } else if (landFrom < landTo) {
                return (landTo - landFrom);
            } else if (landFrom > landTo) {
                return ((40 - landFrom) + landTo);
            }
            return 0;
        }

        /// <summary>
        /// Each step takes PIECE_MOVE_TIME_MS, plus PIECE_MOVE_OFFSET_MS for short moves of
        /// up to SPEED_MOVE_AFTER_X squares. Example: 3 moves take 3 x 800 = 2400 ms, and 4 moves
        /// take 4 x 700 = 2800 ms.
        /// </summary>
        private int getDelayByNumMoves(int numMoves) {

            int offs = (numMoves <= SPEED_MOVE_AFTER_X) ? PIECE_MOVE_OFFSET_MS : 0;
			return numMoves * (PIECE_MOVE_TIME_MS + offs);
        }

        /// <summary>
        /// Returns the id that plays after currentPlayerID.
        /// </summary>
        private int getNextPlayer()
        {
            int i = 0;
			for (int j = 0; j < places.Count; j++) {
				if (currentPlayerID == places [j]) {
					i = j;
					break;
				}
			}

			// Steps backwards through places and wraps. places was filled with Insert(0, ...), so
			// it holds the shuffled players in reverse order. Stepping back therefore follows the
			// players order: players [A, B, C] give places [C, B, A], and after A comes B. If
			// currentPlayerID is not found, the last entry of places is returned.
			return (i - 1 >= 0) ? places [i - 1] : places [places.Count - 1];
        }

        /// <summary>
        /// Owner of the square name landID among players, or 0 if no player holds it.
        /// </summary>
        private int getLandOwnerID(string landID)
        {

			var value = players;
			for (int i = 0; i < value.Length; i++) {
				int clientid = value[i].id;
                var plrProps = getPlayerProperties(clientid);

                for (int j = 0; j < plrProps.Count; j++) {
                    if (plrProps[j].id == landID) {
                        return clientid;
                    }
                }
            }

            return 0;

        }

		private void sendPlayOptions(int clientID, PlayOptionsCmd cmd)
        {
			sendTo(clientID, "play_options", cmd);
        }
			
		/// <summary>
		/// Given 0, this returns the bank's properties, since unowned entries have ownerID 0.
		/// </summary>
		private List<ServerProperty> getPlayerProperties(int playerID)
		{
			var lands = new List<ServerProperty>();

			for (int i = 0; i < properties.Length; i++) {
				if (properties[i].ownerID == playerID) {
					lands.Add(properties[i]);
				}
			}

			return lands;
		}

		/// <summary>
		/// Builds one player's option lists, each entry "land" plus a board index: buildable,
		/// sellable, unbuilt, mortgaged and travel targets, plus the flags derived from them.
		/// </summary>
		private PlayOptionsCmd getPlayOptions (int toPlayerID) {
			log ("Getting play options 0/2");
			var myProps = getPlayerProperties(toPlayerID);
			var plr = getPlrData(toPlayerID);

			bool canSell = false;
			bool haveUnmortageProps = false;

			var numWholeSetColor = new Dictionary<string, int>() {
				{ "blue", 0 },
				{ "brown", 0 },
				{ "darkblue", 0 },
				{ "orange", 0 },
				{ "red", 0 },
				{ "green", 0 },
				{ "yellow", 0 },
				{ "pink", 0 },
				{ "grey", 0 },
			};

			//build on these lands
			var buildProps = new List<string>();
			var noBuildProps = new List<string>();
			//unmortage on these lands
			var unmortageProps = new List<string>();
			//sell on these lands
			var sellOnProps = new List<string>();
			//travel on these lands
			var travelProps = new List<string>();

			// The player's current square name, used for the travel rules.
			string plrPropId = getPropertyNameByIndex(plr.placeIndex);

			for (int i = 0; i < myProps.Count; i++) {
				
				ServerProperty prop = myProps[i];

				int propIndex = getPropertyIndexByName(prop.id);
				if (propIndex == -1)
				{
					Utils.trace("[ERROR] #getPlayOptions prop index is -1: " + prop.id);
					continue;
				}

				// Mortgaged properties can be redeemed.
				if (prop.isMortaged) {
					unmortageProps.Add("land" + propIndex);
					haveUnmortageProps = true;
				}

				// Unmortgaged properties without buildings, of any type.
				if (!prop.isMortaged && !prop.hasHotel && prop.numHouses == 0) {
					noBuildProps.Add("land" + propIndex);
				}

				if (prop.type == "land") {
					if (prop.numHouses > 0 || prop.hasHotel == true) {
						sellOnProps.Add("land" + propIndex);
					}
				}

				if (prop.type == "land") {
					if (prop.numHouses > 0 || prop.hasHotel == true) {
						canSell = true;
					}
				}

				// Only unmortgaged lands count toward complete sets here.
				if (prop.type == "land" && !prop.isMortaged && numWholeSetColor.ContainsKey (prop.colorID)) {
					numWholeSetColor[prop.colorID] = numWholeSetColor[prop.colorID] + 1;
				}

				// Travel is possible only while standing on a station.
				bool isPlayerUsingTrain = plrPropId == "train1" || plrPropId == "train2" || plrPropId == "train3" || plrPropId == "train4";

				string myLandNow = getPropertyNameByIndex(plr.placeIndex);
				var land = getLandByID (myLandNow);
				if (land != null) {
					bool isMyLand = land.ownerID == toPlayerID;

					if (plr.placeIndex != propIndex && prop.type == "station" && prop.ownerID == toPlayerID) {

						if (isPlayerUsingTrain) {
							if (isMyLand && !prop.isMortaged) {
								travelProps.Add("land" + propIndex);
							}
						}

					}
				}



			}

			log ("Getting play options 1/2");

			for (int i = 0; i < myProps.Count; i++) {
				
				ServerProperty prop = myProps[i];

				int land = getPropertyIndexByName(prop.id);
				if (land == -1)
				{
					Utils.trace("[ERROR] #getPlayOptions prop index is -1: " + prop.id);
					continue;
				}

				if (prop.type == "land") {
					if (numWholeSetColor.ContainsKey(prop.colorID)) {
						// Build options use the same complete-set counts as getNumNeighbourhoods,
						// but count only unmortgaged lands. Lands with a hotel are excluded.
						if (numWholeSetColor[prop.colorID] == 3 || (numWholeSetColor[prop.colorID] == 2 && (prop.colorID == "darkblue" || prop.colorID == "red")) || (numWholeSetColor[prop.colorID] == 1 && prop.colorID == "grey")) {

							if (!prop.hasHotel) {
								buildProps.Add("land" + land);
							}
						}
					}
				}
			}

			// canBuildUp is true whenever some property is unbuilt and unmortgaged.
			bool canBuild = buildProps.Count > 0;
            bool canBuildUp = noBuildProps.Count > 0;

			log ("Getting play options 2/2");

			// Travel needs a station other than the current one, the player must stand on their
			// own station, and it is allowed once per turn, after rolling unless in fast mode.
			bool canTravel = travelProps.Count > 0 && !plr.traveled && (plr.rolled || fastMode);
			return new PlayOptionsCmd(canSell, canBuild, canBuildUp, haveUnmortageProps, buildProps.ToArray(), sellOnProps.ToArray(), noBuildProps.ToArray(), unmortageProps.ToArray(), canTravel, travelProps.ToArray());
		}

		/// <summary>
		/// Searches players by id. Returns null when none matches, for example for 0.
		/// </summary>
		public PlrData getPlrData(int pid)
		{
			for (int i = 0; i < players.Length; i++) {
				if (players [i].id == pid) {
					return players [i].customData;
				}
			}
			return null;
		}

		/// <summary>
		/// Broadcasts every player's properties and the bank's. Failures are caught, traced and
		/// reported rather than thrown.
		/// </summary>
		private void sendPlayersProperties(int delay = 0)
        {
            Utils.trace("Sending players props..");
            try
            {
                var data = getPropertiesCommandData();
				data.timeout = delay;
                sendToParticipants("update_properties", data);
                Utils.trace("Players props sent delay: " + delay);
            }

            catch(Exception e)
            {
                string msg = "[ERROR] #sendPlayersPropertiesTo " + e.Message + "|" + e.StackTrace;
                Utils.trace(msg);
                ModelLocator.getInstance().reportProblem(msg);
            }                       
        }

		/// <summary>
		/// Broadcasts whose turn it is after clearing that player's turn flags. delay becomes the
		/// message timeout.
		/// </summary>
		private void sendCurrentPlayer(int delay)
		{
			var plrData = getPlrData (currentPlayerID);

			if (plrData == null) {
				log ("[ERROR] CANT SEND CUR PLR BECAUSE HIS DATA IS NULL");
				return;
			}

			log ("[INFO] sending current player:" + currentPlayerID + " after delay:" + delay);

			// These flags are reset for the new turn.
			plrData.rolled = false;
			plrData.canFinish = false;
			plrData.finishSuccess = false;
			plrData.traveled = false;

			// enableRoll is always true here, since rolled was just cleared.
			var curPlCmd = new CurrentPlayerCmd(currentPlayerID, !plrData.rolled, (plrData.jailNumTurnsSkip > 0), plrData.hasJailCard);
			curPlCmd.timeout = delay;
			sendToParticipants("current_player_turn", curPlCmd);
		}

		private void sendPlayersPropertiesTo(int to)
		{
			try {
				var data = getPropertiesCommandData ();
				sendTo(to, "update_properties", data);
			} catch (Exception e) {
				Utils.trace("[ERROR] #sendPlayersPropertiesTo " + e.Message + "|" + e.StackTrace);
				ModelLocator.getInstance().reportProblem("[ERROR] #sendPlayersPropertiesTo " + e.Message + "|" + e.StackTrace);
			}
        }

        /// <summary>
        /// One entry per player with their properties, plus the bank's list, cloned before sending.
        /// </summary>
        private Message getPropertiesCommandData()
		{
            ServerPlayer[] plrs = players;
			var _playersProps = new PlayerPropertiesCmd[plrs.Length];
			for (int i = 0; i < plrs.Length; i++) {
				_playersProps[i] = new PlayerPropertiesCmd(plrs[i].id, getPlayerPropertiesForClient(plrs[i].id));
			}
			return new UpdatePropertiesCmd(_playersProps, getBankPropertiesForClient()).clone();
		}

		/// <summary>
		/// One player's properties as commands, with id "land" plus the board index and name set to
		/// the square name. Properties missing from the map are left out.
		/// </summary>
		private PropertyCmd[] getPlayerPropertiesForClient(int playerID)
		{
			var output = new List<PropertyCmd>();

			for (int i = 0; i < properties.Length; i++) {
				if (properties[i].ownerID == playerID) {
					ServerProperty original = properties[i];

                    PropertyCmd x = original.toCmd();
                    x.name = original.id;
                    int index = getPropertyIndexByName(original.id);
                    if (index == -1)
                        continue;

                    x.id = "land" + index;
					output.Add(x);
				}
			}
			return output.ToArray ();
		}

		/// <summary>
		/// Deals random entries of the properties table, not board positions. Example: 4 players
		/// take 3 each, 12 of the 28 eligible entries.
		/// </summary>
		private void prebuyLands()
		{
            int i, o;
			List<int> remainingIndexes = new List<int> ();
			// The last property is never pre-bought.
			for (i = 0; i < properties.Length - 1;i++) {
				remainingIndexes.Add (i);
			}

			System.Random random = new System.Random ();

			for (i = 0; i < players.Length; i++) {
				// NUM_RAND_LANDS_FOR_PLAYERS needs an entry for the player count, and the total
				// must not exceed the remaining indexes.
				for (o = 0; o < NUM_RAND_LANDS_FOR_PLAYERS [players.Length]; o++) {
					// Next's upper bound is exclusive, so any remaining entry can be picked, and
					// removal keeps each from being picked twice.
					int randIndex = random.Next (0, remainingIndexes.Count);
					int pIndex = remainingIndexes [randIndex];
					remainingIndexes.RemoveAt (randIndex);
					properties [pIndex].ownerID = players [i].id;
				}
			}
		}

		/// <summary>
		/// Like getPlayerPropertiesForClient for unowned properties, with a warning for entries
		/// missing from the map.
		/// </summary>
		private PropertyCmd[] getBankPropertiesForClient()
		{
			var output = new List<PropertyCmd>();
			for (int i = 0; i < properties.Length; i++) {
				if (properties[i].ownerID == 0) {
                    ServerProperty original = properties[i];

                    PropertyCmd x = original.toCmd();
                    x.name = original.id;
                    int index = getPropertyIndexByName(original.id);
                    if (index == -1) {
						Utils.trace("[WARNING]Unable to find prop " + x.name);
                        continue;
                    }

                    x.id = "land" + index;
                    output.Add(x);
				}
			}
			return output.ToArray ();
		}

		private int getPropertyIndexByName(string propName)
		{
            // -1 means the map or the name is unknown. Callers skip such properties.
            if (!maps.ContainsKey(mapName))
            {
                return -1;
            }
            // -1 also when the name is not on the board.
            string[] map = maps[mapName];

            return Array.IndexOf(map, propName);
		}

		private PropertyCmd[] compressPropData(PropertyCmd[] input)
		{
			return input;
		}
	}
}
