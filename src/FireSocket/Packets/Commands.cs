/*
 * Holds the command strings exchanged with the server and turns incoming command payloads into
 * Message objects. Two dictionaries map command names to packet types, one for incoming commands
 * and one for request commands. DeserializeCustom reads neither of them. It keeps its own
 * name-to-case table, built on its first call with a non-null name, and calls the matching type's
 * static Deserialize on the JSON node. Any name it does not know gets a trace and an empty
 * Message. The keys in that table are string literals, so they must stay equal to the constants
 * above by hand.
 */
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using System;
using System.Collections.Generic;
using SimpleLongJSON;

namespace FireSocket.Packets
{
    /// <summary>
    /// Every field here is static and none is readonly, so code elsewhere could reassign a command
    /// string or a whole table at runtime. DeserializeCustom would not follow such a change,
    /// because it matches on its own literals.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The tables and the switch match on these string values, not on the field names. A field
        /// whose name differs from its text, such as FINISH_TURN_PLEASE holding
        /// "finish_round_please", is looked up by its text.
        /// </summary>
        public static string PONG = "pong";
        /// <summary>
        /// Some command names contain spaces, as here and in CHAT_ROOM_MESSAGE. Dictionary lookups
        /// use the default string comparer, which is exact and case-sensitive, so the spacing must
        /// match to the character.
        /// </summary>
        public static string JOIN_TABLE_RESPONSE = "join table response";
        public static string NEW_TABLE_RESPONSE = "new table response";
        public static string SEARCHING_RESPONSE = "searching";
        /// <summary>
        /// This holds the same text as PLAYER_PROCESSED. Only PLAYER_PROCESSED is used as a table
        /// key, because a dictionary initializer given both would throw on the duplicate key.
        /// </summary>
        public static string PLAYER_PROCESSED_RESPONSE = "player_processed";
        public static string SEAT_OUT_RESPONSE = "seat_out";
        public static string TABLES_RESPONSE = "tables";
        /// <summary>
        /// OpCodeToPacketType maps this name to plain Message, and DeserializeCustom case 63
        /// returns a new Message without reading the node.
        /// </summary>
        public static string FB_NO_ONLINE_RESPONSE = "facebook_no_online";
        public static string FB_ONLINE_FRIENDS_RESPONSE = "facebook_online_friends";
        public static string FB_GAME_ABORTED_RESPONSE = "fb_game_aborted";
        public static string ACCEPT_FB_GAME_RESPONSE = "accept_new_fb_game";
        public static string ADMIN_MESSAGE = "message";
        public static string ROOM_LOG_MESSAGE = "room_log";
        public static string WATCH_RESPONSE = "watch_response";
        /// <summary>
        /// OpCodeToPacketType maps this name to Packet rather than a Message type. It has no entry
        /// in caseByCommand, so DeserializeCustom sends it to the fallback.
        /// </summary>
        public static string GAME = "game";
        public static string GAME_STARTING = "game starting";
        public static string CONNECTION_OVERRIDEN = "overriden";
        public static string PLAYER_PROCESSED = "player_processed";
        public static string CHAT_ROOM_MESSAGE = "chat room msg";
        /// <summary>
        /// The three Bluetooth names are keys only in OpRequestCodeToPacketType, and
        /// DeserializeCustom has no case for them.
        /// </summary>
        public static string BLUETOOTH_GAME_JOIN = "join_bt_game";
        public static string BLUETOOTH_GAME_STARTING = "bt_game_starting";
        public static string BLUETOOTH_GAME_READY = "bt_game_ready";
        public static string PLAYERS_INFO_RESPONSE = "players_info";
        public static string USER_JOINED_RESPONSE = "user_joined";
        public static string USER_LEFT_RESPONSE = "user_left";
        /// <summary>
        /// "joke_sound" is a key in both OpCodeToPacketType (JokeCmd) and OpRequestCodeToPacketType
        /// (JokeRequestCmd). This is allowed because the two are separate dictionaries.
        /// </summary>
        public static string JOKE_SOUND = "joke_sound";
        public static string START_RESPONSE = "start";
        public static string TRADE_OVER_RESPONSE = "trade_over";
        public static string PLAYER_BANKRUPCY_RESPONSE = "player_bankrupcy";
        public static string PLAYER_OWNED_LAND_RESPONSE = "player_owned_land";
        public static string GAME_OVER_RESPONSE = "game_over";
        public static string CHOOSE_DICE_PLEASE = "choose_dice_please";
        public static string PLAYER_ROLLED_RESPONSE = "player_rolled";
        /// <summary>
        /// GOTOLAND_RESPONSE and GOTOPRISON_RESPONSE both resolve to GoToLandCmd, in the type table
        /// and in DeserializeCustom cases 16 and 17.
        /// </summary>
        public static string GOTOLAND_RESPONSE = "goto_land";
        public static string GOTOPRISON_RESPONSE = "goto_prison";
        public static string MORTAGE_RESPONSE = "mortage_response";
        public static string PLAYER_MORTAGED_RESPONSE = "player_mortaged";
        public static string PLAYER_SOLD_RESPONSE = "player_sold";
        public static string PLAY_OPTIONS_RESPONSE = "play_options";
        public static string OFFER_RESPONSE = "offer_response";
        public static string OFFER_OTHERS_RESPONSE = "offer_response_others";
        public static string OFFER = "offer";
        public static string PLAYER_BID_RESPONSE = "player_bid";
        public static string PAY_RENT_RESPONSE = "pay_rent";
        public static string FINISH_TURN_PLEASE = "finish_round_please";
        public static string BUY_AUCTION_RESPONSE = "buy_auction_please";
        public static string GOBACK_RESPONSE = "go_back";
        public static string CHANCE_RESPONSE = "player_chance_card";
        public static string CHEST_RESPONSE = "player_chest_card";
        public static string UPDATE_PROPERTIES_RESPONSE = "update_properties";
        public static string UPDATE_MONEY_RESPONSE = "update_money";
        public static string RESTORE_PLAYER_RESPONSE = "restore_player";
        public static string CURRENT_PLR_TURN_RESPONSE = "current_player_turn";
        public static string PLAYER_WHEELED = "player_wheeled";
        public static string PLAYER_SHOOTED = "player_shooted";
        public static string SHOOT_PLEASE = "shoot_please";
        public static string WHEEL_PLEASE = "wheel_please";
        public static string TORNADO_PLEASE = "tornado_please";
        public static string TORNADO = "tornado";
        public static string IMMUNITY = "immunity";
        public static string OLYMPICS_SELECT = "olympics_select";
        public static string OLYMPICS = "olympics";
        //Responses
        public static string BID_LAND_RESPONSE = "bid_land_response";
        public static string PLAYER_BUILT = "player_built";
        public static string OFFER_TRADE_RESPONSE = "offer_trade_response";
        public static string GIVE_LAND_RESPONSE = "give_land_response";
        public static string BUY_LAND_RESPONSE = "buy_land_response";
        public static string COMPLETE_ROUND_RESPONSE = "complete_round_response";
        public static string ROLL_DICES_RESPONSE = "roll_dices_response";
        public static string BUILD_RESPONSE = "build_response";
        public static string SELL_RESPONSE = "sell_response";
        public static string WHEEL_RESPONSE = "wheel_response";
        public static string SHOOT_RESPONSE = "shoot_response";
        public static string HIT_RESPONSE = "hit_response";
        public static string IMMUNE_RESPONSE = "immune_response";
        public static string OLYMPICS_RESPONSE = "olympics_response";



        /// <summary>
        /// Maps each incoming command name to the type that represents it. Keys must be unique: a
        /// repeated key makes this initializer throw when the class initializes, which surfaces as
        /// a TypeInitializationException on any later use of Commands. DeserializeCustom does not
        /// consult this table. A name added here still needs a caseByCommand entry and a case to be
        /// deserialized.
        /// </summary>
        public static IDictionary<string, Type> OpCodeToPacketType = new Dictionary<string, Type> {
            {"welcome", typeof(WelcomeMessage)},
            {GAME_STARTING, typeof(GameStartingCmd)},
            {PLAYER_PROCESSED, typeof(PlayerProcessedCmd)},
            {PONG, typeof (PongCmd)},
            {CONNECTION_OVERRIDEN, typeof(OverridenCmd) },
            {ADMIN_MESSAGE, typeof(AdminMessage)},
            {ROOM_LOG_MESSAGE, typeof(RoomLogMessage)},
            {SEAT_OUT_RESPONSE, typeof(SeatOutResponseCmd)},
            {SEARCHING_RESPONSE, typeof(SearchingCmd)},
            {ACCEPT_FB_GAME_RESPONSE, typeof(FBGameResponseCmd)},
            {WATCH_RESPONSE, typeof(WatchResponseCmd)},
            {FB_GAME_ABORTED_RESPONSE, typeof (FBGameAbortedCmd)},
            {NEW_TABLE_RESPONSE, typeof (NewTableResponseCmd)},
            {TABLES_RESPONSE, typeof (TablesCmd)},
            {JOIN_TABLE_RESPONSE, typeof(JoinTableResponseCmd)},
            {FB_ONLINE_FRIENDS_RESPONSE, typeof (FBOnlineFriendsCmd)},
            {FB_NO_ONLINE_RESPONSE, typeof (Message)},
            {GAME, typeof(Packet)}, 
            {"testgame", typeof(TestGameCmd)}, 
            {PLAYERS_INFO_RESPONSE, typeof(PlayersInfoCmd)}, 
            {START_RESPONSE, typeof(StartCmd)},
            {CURRENT_PLR_TURN_RESPONSE, typeof(CurrentPlayerCmd)},
            {PLAYER_ROLLED_RESPONSE, typeof(PlayerRolledCmd)},
            {GOTOLAND_RESPONSE, typeof(GoToLandCmd)},
            {GOTOPRISON_RESPONSE, typeof(GoToLandCmd)},
            {BUY_AUCTION_RESPONSE, typeof(BuyAuctionCmd)},
            {PLAY_OPTIONS_RESPONSE, typeof(PlayOptionsCmd)},
            {FINISH_TURN_PLEASE, typeof(FinishTurnCmd)},
            {UPDATE_MONEY_RESPONSE, typeof(UpdateMoneyCmd)},
            {PAY_RENT_RESPONSE, typeof(PayRentCmd)},
            {CHANCE_RESPONSE, typeof(PlayerChanceCardCmd)},
            {CHEST_RESPONSE, typeof(PlayerChestCardCmd)},
            {UPDATE_PROPERTIES_RESPONSE, typeof(UpdatePropertiesCmd)},
            {PLAYER_OWNED_LAND_RESPONSE, typeof(PlayerOwnedLandCmd)},
            {GOBACK_RESPONSE, typeof(GoBackCmd)},
            {PLAYER_BID_RESPONSE, typeof(PlayerBidCmd)},
            {OFFER, typeof(OfferCmd)},
            {OFFER_OTHERS_RESPONSE, typeof(OfferOthersCmd)},
            {OFFER_RESPONSE, typeof(OfferResponseCmd)},
            {PLAYER_SOLD_RESPONSE, typeof(PlayerSoldCmd)},
            {PLAYER_MORTAGED_RESPONSE, typeof(PlayerMortagedCmd)},
            {MORTAGE_RESPONSE, typeof(MortageResponseCmd)},
            {GAME_OVER_RESPONSE, typeof(GameOverCmd)},
            {CHOOSE_DICE_PLEASE, typeof (ChooseDicePleaseCmd)},
            {PLAYER_BANKRUPCY_RESPONSE, typeof(PlayerBankrupcyCmd)},
            {TRADE_OVER_RESPONSE, typeof(TradeOverCmd)},
            {RESTORE_PLAYER_RESPONSE, typeof(RestorePlayerCmd)},
            {USER_JOINED_RESPONSE, typeof(UserJoinedCmd)},
            {USER_LEFT_RESPONSE, typeof(UserLeftCmd)},
            {JOKE_SOUND, typeof(JokeCmd)},
            {CHAT_ROOM_MESSAGE, typeof(ChatRoomCmd)},
            {PLAYER_BUILT, typeof(PlayerBuiltCmd)},
            {BID_LAND_RESPONSE, typeof(BidLandResponseCmd)},
            {PLAYER_WHEELED, typeof(PlayerWheeled)},
            {PLAYER_SHOOTED, typeof(PlayerShooted)},
            {WHEEL_PLEASE, typeof(WheelPleaseCmd)},
            {SHOOT_PLEASE, typeof(ShootPleaseCmd)},
            {TORNADO_PLEASE, typeof(TornadoPlease)},
            {OLYMPICS_SELECT, typeof(OlympicSelectCmd)},
            {TORNADO, typeof(Tornado)},
            {IMMUNITY, typeof(ImmunityCmd)},
            {OLYMPICS, typeof(OlympicsCmd)},



            {OFFER_TRADE_RESPONSE, typeof (OfferTradeRespMessageCmd) }, 
            {GIVE_LAND_RESPONSE, typeof (GiveLandResponseCmd) }, 
            {BUY_LAND_RESPONSE, typeof (BuyLandResponseCmd)}, 
            {COMPLETE_ROUND_RESPONSE, typeof (CompleteRoundResponseCmd) }, 
            {ROLL_DICES_RESPONSE, typeof (RollDicesResponseCmd) }, 
            {BUILD_RESPONSE, typeof (BuildResponseCmd) }, 
            {SELL_RESPONSE, typeof (SellResponseCmd)}, 
            {WHEEL_RESPONSE, typeof (WheelResponseCmd) }, 
            {SHOOT_RESPONSE, typeof (ShootResponseCmd)}, 
            {HIT_RESPONSE, typeof (HitResponseCmd)},
            {IMMUNE_RESPONSE, typeof(ImmuneResponseCmd) },
            {OLYMPICS_RESPONSE, typeof(OlympicsResponseCmd) },
            {"chunk_cmd", typeof(ChunkCmd) }
        };

        /// <summary>
        /// Maps request command names to request types. Most keys are literals; only the three
        /// Bluetooth names come from the constants above. The same uniqueness rule applies here,
        /// since a duplicate key throws during class initialization.
        /// </summary>
        public static IDictionary<string, Type> OpRequestCodeToPacketType = new Dictionary<string, Type>{
              {BLUETOOTH_GAME_READY, typeof(BluetoothGameReady)},
              {BLUETOOTH_GAME_JOIN, typeof(JoinBluetoothGame)},
              {BLUETOOTH_GAME_STARTING, typeof(BluetoothGameStarting)},
     
              {"complete_round", typeof (CompleteRoundRequestCmd)}, 
              {"room_message", typeof(ChatRoomRequestCmd)},
              {"buy_land", typeof(BuyLandRequestCmd)}, 
              {"bid_land", typeof(BidLandRequestCmd)}, 
              {"give_land", typeof(GiveLandRequestCmd)},
              {"escape_jail", typeof(JailEscapeRequestCmd)},
              {"roll_dices_request", typeof(RollDicesRequestCmd)},
              {"build", typeof (BuildRequestCmd)},
              {"sell", typeof (SellRequestCmd)}, 
              {"mortage_unmortage", typeof (MortageRequestCmd)},
              {"travel", typeof(TravelRequestCmd)},
              {"joke_sound", typeof (JokeRequestCmd)},
              {"offer_trade", typeof (TradeOfferRequestCmd)},
              {"trade_response", typeof (TradeAnswerRequestCmd)},
              {"choose_dice", typeof(ChooseDiceRequestCmd)},
              {"wheel", typeof(WheelRequest)},
              {"shoot", typeof(ShootRequest)},
              {"hit", typeof(HitRequestCmd)},
              {"immune_request",typeof(ImmuneRequestCmd) },
              {"olympics_request",typeof(OlympicsRequestCmd) }
        };
        

        /// <summary>
        /// Stays null until the first DeserializeCustom call with a non-null name, then is reused
        /// by every later call. Each number only selects a switch case in DeserializeCustom and has
        /// no meaning elsewhere.
        /// </summary>
        private static Dictionary<string, int> caseByCommand;
        /// <summary>
        /// Builds the Message for a command name from its JSON node. A null name goes straight to
        /// the fallback. Otherwise the table is built if needed, the name is looked up, and its
        /// case returns the result of that type's static Deserialize. Those methods are static, and
        /// BidLandResponseCmd's hides Message.Deserialize with new, so the call cannot dispatch
        /// through a base reference. That is why each type is named in its own case instead of
        /// being taken from OpCodeToPacketType.
        /// </summary>
        public static Message DeserializeCustom(string cmdName, JSONNode node)
        {
            int key;
            // Dictionary.TryGetValue throws ArgumentNullException for a null key, so a null name
            // is kept away from the lookup and sent to the fallback.
            if (cmdName != null)
            {
                if (caseByCommand == null)
                {
                    // The capacity of 72 equals the entry count (keys 0 through 71), so the
                    // dictionary does not resize while it fills. Adding a command means adding a
                    // key here and a case below with the same number. A repeated key would make
                    // this initializer throw on the first call.
                    caseByCommand = new Dictionary<string, int>(72)
                    {
                        { "players_info", 0 },
                        { "start", 1 },
                        { "update_properties", 2 },
                        { "current_player_turn", 3 },
                        { "player_rolled", 4 },
                        { "play_options", 5 },
                        { "roll_dices_response", 6 },
                        { "complete_round_response", 7 },
                        { "buy_land_response", 8 },
                        { "buy_auction_please", 9 },
                        { "pay_rent", 10 },
                        { "update_money", 11 },
                        { "player_owned_land", 12 },
                        { "player_chest_card", 13 },
                        { "player_chance_card", 14 },
                        { "finish_round_please", 15 },
                        { "goto_land", 16 },
                        { "goto_prison", 17 },
                        { "go_back", 18 },
                        { "player_bid", 19 },
                        { "bid_land_response", 20 },
                        { "give_land_response", 21 },
                        { "offer", 22 },
                        { "trade_over", 23 },
                        { "offer_response", 24 },
                        { "offer_response_others", 25 },
                        { "offer_trade_response", 26 },
                        { "build_response", 27 },
                        { "sell_response", 28 },
                        { "mortage_response", 29 },
                        { "player_built", 30 },
                        { "player_sold", 31 },
                        { "player_mortaged", 32 },
                        { "player_bankrupcy", 33 },
                        { "chat room msg", 34 },
                        { "game_over", 35 },
                        { "choose_dice_please", 36 },
                        { "restore_player", 37 },
                        { "user_left", 38 },
                        { "user_joined", 39 },
                        { "joke_sound", 40 },
                        { "player_wheeled", 41 },
                        { "player_shooted", 42 },
                        { "wheel_response", 43 },
                        { "shoot_response", 44 },
                        { "wheel_please", 45 },
                        { "shoot_please", 46 },
                        { "tornado_please", 47 },
                        { "tornado", 48 },
                        { "hit_response", 49 },
                        { "immune_response", 50 },
                        { "olympics_select", 51 },
                        { "olympics", 52 },
                        { "olympics_response", 53 },
                        { "immunity", 54 },
                        { "chunk_cmd", 55 },
                        { "pong", 56 },
                        { "join table response", 57 },
                        { "new table response", 58 },
                        { "searching", 59 },
                        { "player_processed", 60 },
                        { "seat_out", 61 },
                        { "tables", 62 },
                        { "facebook_no_online", 63 },
                        { "facebook_online_friends", 64 },
                        { "fb_game_aborted", 65 },
                        { "accept_new_fb_game", 66 },
                        { "message", 67 },
                        { "room_log", 68 },
                        { "game starting", 69 },
                        { "watch_response", 70 },
                        { "overriden", 71 }
                    };
                }
                // Names missing from this table, such as "welcome", "testgame" and "game", fall
                // through to the fallback even though OpCodeToPacketType lists them.
                if (caseByCommand.TryGetValue(cmdName, out key))
                {
                    // Example: cmdName "bid_land_response" gives key 20, so case 20 calls
                    // BidLandResponseCmd.Deserialize, which reads timeout, errorCode and landID
                    // from the node. Every case returns, so control never passes from one case
                    // into the next.
                    switch (key)
                    {
                        case 0:
                            {
                                return PlayersInfoCmd.Deserialize(node);
                            }
                        case 1:
                            {
                                return StartCmd.Deserialize(node);
                            }
                        case 2:
                            {
                                return UpdatePropertiesCmd.Deserialize(node);
                            }
                        case 3:
                            {
                                return CurrentPlayerCmd.Deserialize(node);
                            }
                        case 4:
                            {
                                return PlayerRolledCmd.Deserialize(node);
                            }
                        case 5:
                            {
                                return PlayOptionsCmd.Deserialize(node);
                            }
                        case 6:
                            {
                                return RollDicesResponseCmd.Deserialize(node);
                            }
                        case 7:
                            {
                                return CompleteRoundResponseCmd.Deserialize(node);
                            }
                        case 8:
                            {
                                return BuyLandResponseCmd.Deserialize(node);
                            }
                        case 9:
                            {
                                return BuyAuctionCmd.Deserialize(node);
                            }
                        case 10:
                            {
                                return PayRentCmd.Deserialize(node);
                            }
                        case 11:
                            {
                                return UpdateMoneyCmd.Deserialize(node);
                            }
                        case 12:
                            {
                                return PlayerOwnedLandCmd.Deserialize(node);
                            }
                        case 13:
                            {
                                return PlayerChestCardCmd.Deserialize(node);
                            }
                        case 14:
                            {
                                return PlayerChanceCardCmd.Deserialize(node);
                            }
                        case 15:
                            {
                                return FinishTurnCmd.Deserialize(node);
                            }
                        case 16:
                            {
                                // Cases 16 and 17 ("goto_land" and "goto_prison") both produce a
                                // GoToLandCmd, so the returned type alone does not show which
                                // command arrived.
                                return GoToLandCmd.Deserialize(node);
                            }
                        case 17:
                            {
                                return GoToLandCmd.Deserialize(node);
                            }
                        case 18:
                            {
                                return GoBackCmd.Deserialize(node);
                            }
                        case 19:
                            {
                                return PlayerBidCmd.Deserialize(node);
                            }
                        case 20:
                            {
                                return BidLandResponseCmd.Deserialize(node);
                            }
                        case 21:
                            {
                                return GiveLandResponseCmd.Deserialize(node);
                            }
                        case 22:
                            {
                                return OfferCmd.Deserialize(node);
                            }
                        case 23:
                            {
                                return TradeOverCmd.Deserialize(node);
                            }
                        case 24:
                            {
                                return OfferResponseCmd.Deserialize(node);
                            }
                        case 25:
                            {
                                return OfferOthersCmd.Deserialize(node);
                            }
                        case 26:
                            {
                                return OfferTradeRespMessageCmd.Deserialize(node);
                            }
                        case 27:
                            {
                                return BuildResponseCmd.Deserialize(node);
                            }
                        case 28:
                            {
                                return SellResponseCmd.Deserialize(node);
                            }
                        case 29:
                            {
                                return MortageResponseCmd.Deserialize(node);
                            }
                        case 30:
                            {
                                return PlayerBuiltCmd.Deserialize(node);
                            }
                        case 31:
                            {
                                return PlayerSoldCmd.Deserialize(node);
                            }
                        case 32:
                            {
                                return PlayerMortagedCmd.Deserialize(node);
                            }
                        case 33:
                            {
                                return PlayerBankrupcyCmd.Deserialize(node);
                            }
                        case 34:
                            {
                                return ChatRoomCmd.Deserialize(node);
                            }
                        case 35:
                            {
                                return GameOverCmd.Deserialize(node);
                            }
                        case 36:
                            {
                                return ChooseDicePleaseCmd.Deserialize(node);
                            }
                        case 37:
                            {
                                return RestorePlayerCmd.Deserialize(node);
                            }
                        case 38:
                            {
                                return UserLeftCmd.Deserialize(node);
                            }
                        case 39:
                            {
                                return UserJoinedCmd.Deserialize(node);
                            }
                        case 40:
                            {
                                return JokeCmd.Deserialize(node);
                            }
                        case 41:
                            {
                                return PlayerWheeled.Deserialize(node);
                            }
                        case 42:
                            {
                                return PlayerShooted.Deserialize(node);
                            }
                        case 43:
                            {
                                return WheelResponseCmd.Deserialize(node);
                            }
                        case 44:
                            {
                                return ShootResponseCmd.Deserialize(node);
                            }
                        case 45:
                            {
                                return WheelPleaseCmd.Deserialize(node);
                            }
                        case 46:
                            {
                                return ShootPleaseCmd.Deserialize(node);
                            }
                        case 47:
                            {
                                return TornadoPlease.Deserialize(node);
                            }
                        case 48:
                            {
                                return Tornado.Deserialize(node);
                            }
                        case 49:
                            {
                                return HitResponseCmd.Deserialize(node);
                            }
                        case 50:
                            {
                                return ImmuneResponseCmd.Deserialize(node);
                            }
                        case 51:
                            {
                                return OlympicSelectCmd.Deserialize(node);
                            }
                        case 52:
                            {
                                return OlympicsCmd.Deserialize(node);
                            }
                        case 53:
                            {
                                return OlympicsResponseCmd.Deserialize(node);
                            }
                        case 54:
                            {
                                return ImmunityCmd.Deserialize(node);
                            }
                        case 55:
                            {
                                // Case 55 handles "chunk_cmd", which is a literal key in
                                // OpCodeToPacketType rather than one of the constants above.
                                return ChunkCmd.Deserialize(node);
                            }
                        case 56:
                            {
                                // From case 56 on, the keys are the remaining names from the
                                // constants. Only the pairing of each key with its case number
                                // matters, not the order of the numbers.
                                return PongCmd.Deserialize(node);
                            }
                        case 57:
                            {
                                return JoinTableResponseCmd.Deserialize(node);
                            }
                        case 58:
                            {
                                return NewTableResponseCmd.Deserialize(node);
                            }
                        case 59:
                            {
                                return SearchingCmd.Deserialize(node);
                            }
                        case 60:
                            {
                                return PlayerProcessedCmd.Deserialize(node);
                            }
                        case 61:
                            {
                                return SeatOutResponseCmd.Deserialize(node);
                            }
                        case 62:
                            {
                                return TablesCmd.Deserialize(node);
                            }
                        case 63:
                            {
                                // The node is ignored here, so any fields sent with
                                // "facebook_no_online" are dropped.
                                return new Message();
                            }
                        case 64:
                            {
                                return FBOnlineFriendsCmd.Deserialize(node);
                            }
                        case 65:
                            {
                                return FBGameAbortedCmd.Deserialize(node);
                            }
                        case 66:
                            {
                                return FBGameResponseCmd.Deserialize(node);
                            }
                        case 67:
                            {
                                return AdminMessage.Deserialize(node);
                            }
                        case 68:
                            {
                                return RoomLogMessage.Deserialize(node);
                            }
                        case 69:
                            {
                                return GameStartingCmd.Deserialize(node);
                            }
                        case 70:
                            {
                                return WatchResponseCmd.Deserialize(node);
                            }
                        case 71:
                            {
                                return OverridenCmd.Deserialize(node);
                            }
                    }
                }
            }
            // Fallback for a null or unknown name: it returns an empty Message instead of
            // throwing, so a caller cannot tell a failed parse from a real empty message by the
            // returned value alone.
            Message message = new Message();
            // String concatenation treats a null cmdName as empty, so in that case the trace ends
            // right after "for ".
            Utils.trace("[ERROR]Unhandled custom parsing for " + cmdName);
            return message;
        }
    }
}
