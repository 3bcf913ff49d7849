/*
 * Wraps a Message in a Packet with a command name, a game name and a target room id that defaults
 * to 0.
 */
using System;
using SimpleLongJSON;

namespace FireSocket.Packets
{
    public class GamePacket : Packet
    {
        public GamePacket(String name, String gamename, Message msg, int toRoomID = 0)
        {
            this.name = name;
            this.gamename = gamename;
            this.message = msg;
            this.toRoomID = toRoomID;
        }

        public string gamename { get; set; }
    }
}
