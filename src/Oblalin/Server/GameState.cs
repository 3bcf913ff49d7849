/*
 * Holds one snapshot of a game's server-side state: players, properties, turn and dice values,
 * card decks, bidding progress and rule options. It is a plain container of public get/set
 * properties with no logic. One constructor fills every property from its arguments. The
 * parameterless one leaves each property at its default, so callers can also build the object
 * first and assign properties later.
 */
using System.Collections.Generic;

namespace Oblalin.Server {
    public class GameState {
        /// <summary>
        /// Leaves reference properties such as players, places and bids null, and numbers and flags
        /// at zero and false, so readers must allow for unset values.
        /// </summary>
        public GameState() {
        }

        /// <summary>
        /// Stores each argument in the property of the same name. Arrays, lists and the dictionary
        /// are kept by reference, so later changes by the caller show here. The parameter order
        /// differs from the property order, with numRobots coming before fastMode and speedDice, so
        /// positional callers must follow this list.
        /// </summary>
        public GameState(ServerPlayer[] players, int selfID, string mapName, ServerProperty[] properties,
                         RobotFinishTurn robotFinishTurnPending, List<int> places,
                         int currentPlayerID, int currentTurnSecs, string[] communityCards, string[] chanceCards,
                         int dice1Value, int dice2Value, int dice3Value, CurrentPlayerOffer currentPlayerOffer,
                         List<int> gameOverOrder, int startMoney, int currentBidderID, int highestBidderID,
                         int biddingForLandID, List<int> bidOrder, Dictionary<string, int> bids, bool isPassToPlayer,
                         bool receiveRentInJail, bool profitFreeParking, int freeParkingMoney, int numRobots,
                         bool fastMode, bool speedDice, string startTime) {
            this.players = players;
            this.selfID = selfID;
            this.mapName = mapName;
            this.properties = properties;
            this.robotFinishTurnPending = robotFinishTurnPending;
            this.places = places;
            this.currentPlayerID = currentPlayerID;
            this.currentTurnSecs = currentTurnSecs;
            this.communityCards = communityCards;
            this.chanceCards = chanceCards;
            this.dice1Value = dice1Value;
            this.dice2Value = dice2Value;
            this.dice3Value = dice3Value;
            this.currentPlayerOffer = currentPlayerOffer;
            this.gameOverOrder = gameOverOrder;
            this.startMoney = startMoney;
            this.currentBidderID = currentBidderID;
            this.highestBidderID = highestBidderID;
            this.biddingForLandID = biddingForLandID;
            this.bidOrder = bidOrder;
            this.bids = bids;
            this.isPassToPlayer = isPassToPlayer;
            this.receiveRentInJail = receiveRentInJail;
            this.profitFreeParking = profitFreeParking;
            this.freeParkingMoney = freeParkingMoney;
            this.numRobots = numRobots;
            this.fastMode = fastMode;
            this.speedDice = speedDice;
            this.startTime = startTime;
        }

        public ServerPlayer[] players { get; set; }
        public int selfID { get; set; }
        public string mapName { get; set; }
        public ServerProperty[] properties { get; set; }
        public RobotFinishTurn robotFinishTurnPending { get; set; }
        public List<int> places { get; set; }
        public int currentPlayerID { get; set; }
        public int currentTurnSecs { get; set; }
        public string[] communityCards { get; set; }
        public string[] chanceCards { get; set; }
        public int dice1Value { get; set; }
        public int dice2Value { get; set; }
        public int dice3Value { get; set; }
        public CurrentPlayerOffer currentPlayerOffer { get; set; }
        public List<int> gameOverOrder { get; set; }
        public int startMoney { get; set; }
        /// <summary>
        /// The bidding fields are set independently, and nothing here checks that highestBidderID
        /// or biddingForLandID matches bidOrder or bids.
        /// </summary>
        public int currentBidderID { get; set; }
        public int highestBidderID { get; set; }
        public int biddingForLandID { get; set; }
        public List<int> bidOrder { get; set; }
        /// <summary>
        /// Bids are keyed by string while bidder IDs in this class are int, so readers must use the
        /// same key form that writers use.
        /// </summary>
        public Dictionary<string, int> bids { get; set; }
        public bool isPassToPlayer { get; set; }
        public bool receiveRentInJail { get; set; }
        public bool profitFreeParking { get; set; }
        public int freeParkingMoney { get; set; }
        public bool fastMode { get; set; }
        public bool speedDice { get; set; }
        public int numRobots { get; set; }
        /// <summary>
        /// Kept as a raw string with no parsing here, so its format is whatever the writer
        /// supplies.
        /// </summary>
        public string startTime { get; set; }

    }
}
