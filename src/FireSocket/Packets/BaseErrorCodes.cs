/*
 * Defines the numeric error codes as public static ints. They run from 0 to 28, with 20 left out.
 * None of the fields is const or readonly, so any code can change a value at runtime, and every
 * reader sees the change.
 */
namespace FireSocket.Packets
{
    public class BaseErrorCodes
    {
        /// <summary>
        /// Has no initializer, so it takes the int default of 0.
        /// </summary>
        public static int ERRCODE_NO_ERROR;

        public static int ERRCODE_USER_ALREADY_LOGGED_IN = 1;

        public static int ERRCODE_USER_KICKED = 2;

        public static int ERRCODE_RESTORE_FROM_BROKEN_GAME = 3;

        public static int ERRCODE_CAN_NOT_UNJOIN = 4;

        public static int ERRCODE_WRONG_USERNAME_PASSWORD = 5;

        public static int ERRCODE_USER_ALREADY_JOINED = 6;

        public static int ERRCODE_CAN_NOT_UNJOIN_WHILE_PLAYING = 7;

        public static int ERRCODE_ROOM_FULL = 8;

        public static int ERRCODE_WRONG_ROOM_PASSWORD = 9;

        public static int ERRCODE_CAN_NOT_UNJOIN_NOT_JOINED = 10;

        public static int ERRCODE_ROOM_DOES_NO_EXIST = 11;

        public static int ERRCODE_ROOM_IS_PLAYING = 12;

        public static int ERRCODE_NOT_LOGGED_IN = 13;

        public static int ERRCODE_NO_GAME = 14;

        public static int ERRCODE_GAME_ALREADY_STARTED = 15;

        public static int ERRCODE_INVALID_COMMAND_PARAMETERS = 16;

        /// <summary>
        /// The WATCH_FAIL prefix differs from the rest, but the value still continues the same
        /// sequence.
        /// </summary>
        public static int WATCH_FAIL_NO_ROOM = 17;

        public static int WATCH_FAIL_ROOM_NOT_PLAYING = 18;

        public static int ERRCODE_ALREADY_WATCHING_THIS_ROOM = 19;


        /// <summary>
        /// The value jumps from 19 straight to 21, so no code here uses 20.
        /// </summary>
        public static int ERRCODE_TABLE_CREATION_LOCKED = 21;

        public static int ERRCODE_CONNECT_SERVER_ERROR = 22;

        public static int ERRCODE_UNIMPLEMENTED_COMMAND = 23;

        public static int ERRCODE_ROOM_CREATOR_BLOCKED_YOU = 24;

        public static int ERRCODE_MAX_USERS_EXCEEDED = 25;

        public static int ERRCODE_NOT_ENOUGH_CREDITS = 26;

        public static int ERRCODE_JOINED_TO_LOBBY_TABLE = 27;

        public static int ERRCODE_IP_EXIST = 28;
    }
}
