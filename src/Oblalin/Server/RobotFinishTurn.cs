/*
 * Groups a player id, a success flag and a land id string. The three-argument constructor runs the
 * empty one first, then sets all three.
 */
using FireSocket.Packets;
using FullSerializer;
using System;

namespace Oblalin.Server {
  public class RobotFinishTurn {
    public int id;
    public bool success;
    public String landID;

    public RobotFinishTurn() { }

    public RobotFinishTurn(int id, bool success, string landID) : this() {
      this.id = id;
      this.success = success;
      this.landID = landID;
    }  
  }
}
