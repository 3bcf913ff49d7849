/*
 * Wraps one player's identity and profile values together with a PlrData for game state.
 * toPlayerInfo turns it into the PlayerInfo packet sent in players_info, and CompareTo lets
 * players be sorted by money.
 */
using FireSocket.Packets;
using System;

namespace Oblalin.Server {
  public class ServerPlayer : IComparable { // game player object with info.
    public ServerPlayer() {

    }

    public ServerPlayer(int id, string nickname, string avatar, string gender,
                        bool vip, string externalID, string client,
                        Extras extras, int rank, PlrData customData) {
      this.id = id;
      this.nickname = nickname;
      this.avatar = avatar;
      this.gender = gender;
      this.vip = vip;
      this.externalID = externalID;
      this.client = client;
      this.extras = extras;
      this.rank = rank;
      this.customData = customData;
    }

    public int id { get; set; }
    public String nickname { get; set; }
    public String avatar { get; set; }
    public String gender { get; set; }
    public bool vip { get; set; }
    public String externalID { get; set; }
    public String client { get; set; }
    public Extras extras { get; set; }
    public int rank { get; set; }

    public PlrData customData { get; set; }

    /// <summary>
    /// Only identity and profile values go into the packet; customData is not included.
    /// </summary>
    public PlayerInfo toPlayerInfo() {
      return new PlayerInfo(this.id, this.nickname, this.avatar,
        this.gender, this.vip, this.externalID,
        this.client, this.extras, this.rank);
    }

    /// <summary>
    /// Orders by customData.money ascending, so 1500 against 1200 returns 300 and this player sorts
    /// after the other. If either player has no customData, 0 is returned and the two count as
    /// equal. A non-ServerPlayer argument makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) {
      ServerPlayer sp = (ServerPlayer)obj;
      if (this.customData == null || sp.customData == null) {
        return 0;
      }
      return this.customData.money - sp.customData.money;
    }
  }
}
