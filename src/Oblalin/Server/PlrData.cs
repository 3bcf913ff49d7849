/*
 * Stores one player's per-game state: money, board position, jail and doubles counters, turn
 * flags, robot options and running stats. SinglePlayerServer gives every player its own copy by
 * calling clone() on one template, so players start with equal values but separate
 * robotNotOfferAgain lists.
 */
using FullSerializer;
using System.Collections.Generic;

namespace Oblalin.Server {
  /// <summary>
  /// Player data.
  /// </summary>
  public class PlrData {

    public PlrData() {

    }

    /// <summary>
    /// Sets thirteen values; robotLevel, isFirstRoll, jailEntrances, the stats and the flags after
    /// robotNotOfferAgain keep their defaults.
    /// </summary>
    public PlrData(int money, string colorID, bool hasJailCard, int placeIndex,
      bool rolled, bool canFinish, bool finishSuccess,
      int numSequencedDoubles, int jailNumTurnsSkip, bool timedOut, bool bancrpted,
      List<string> robotNotOfferAgain, bool traveled) {

      this.money = money;
      this.colorID = colorID;
      this.hasJailCard = hasJailCard;
      this.placeIndex = placeIndex;
      this.rolled = rolled;
      this.canFinish = canFinish;
      this.finishSuccess = finishSuccess;
      this.numSequencedDoubles = numSequencedDoubles;
      this.jailNumTurnsSkip = jailNumTurnsSkip;
      this.timedOut = timedOut;
      this.bancrpted = bancrpted;
      this.robotNotOfferAgain = robotNotOfferAgain;
      this.traveled = traveled;
    }

    /// <summary>
    /// Not a constructor parameter; SinglePlayerServer sets it on robot players after cloning the
    /// template, falling back to 2.
    /// </summary>
    public int robotLevel { get; set; }
    public int money { get; set; }
    public string colorID { get; set; }
    public bool hasJailCard { get; set; }
    public int placeIndex { get; set; }
    public bool rolled { get; set; }
    /// <summary>
    /// Neither constructor nor clone() sets this, so each instance, a clone included, starts with
    /// true.
    /// </summary>
    public bool isFirstRoll = true;
    public bool canFinish { get; set; }
    public bool traveled { get; set; }
    public bool finishSuccess { get; set; }
    public int numSequencedDoubles { get; set; }
    public int jailNumTurnsSkip { get; set; }
    public bool timedOut { get; set; }
    public bool bancrpted { get; set; }
    /// <summary>
    /// Starts at 0 in every new or cloned instance, because no constructor and not clone() assigns
    /// it.
    /// </summary>
    public int jailEntrances;

    // in-game stats
    public int numDoublesRolledStats;
    public int numJailVisitsStats;
    public int rentsPaidStats;
    public int rentsReceivedStats;
    public int netWorthStats;

    /// <summary>
    /// FullSerializer leaves this list out when it writes or reads a PlrData.
    /// </summary>
    [fsIgnore]
    public List<string> robotNotOfferAgain { get; set; }

    public bool hitEnabled;
    public bool hasImmunity;
    public bool immunityActive;

    public bool olympicSelection = false;

    /// <summary>
    /// robotNotOfferAgain is copied into a new list, so players never share it. robotLevel,
    /// isFirstRoll, jailEntrances, the hit and immunity flags and olympicSelection are not copied,
    /// so a clone starts them at their defaults.
    /// </summary>
    public PlrData clone() {
      PlrData clone = new PlrData();
      clone.money = this.money;
      clone.colorID = this.colorID;
      clone.hasJailCard = this.hasJailCard;
      clone.placeIndex = this.placeIndex;
      clone.rolled = this.rolled;
      clone.canFinish = this.canFinish;
      clone.finishSuccess = this.finishSuccess;
      clone.numSequencedDoubles = this.numSequencedDoubles;
      clone.jailNumTurnsSkip = this.jailNumTurnsSkip;
      clone.timedOut = this.timedOut;
      clone.bancrpted = this.bancrpted;
      clone.robotNotOfferAgain = new List<string>(this.robotNotOfferAgain);
      clone.traveled = this.traveled;
      // The stat totals are carried over as well, so a clone continues the counts collected so
      // far.
      clone.numDoublesRolledStats = numDoublesRolledStats;
      clone.numJailVisitsStats = numJailVisitsStats;
      clone.rentsPaidStats = rentsPaidStats;
      clone.rentsReceivedStats = rentsReceivedStats;
      clone.netWorthStats = netWorthStats;
      return clone;
    }
  }
}
