/*
 * Carries a time value and an immunity flag, set by the constructor or read from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
	public class RestorePlayerCmd : Message
	{
		/// <summary>
		/// time arrives as an int and is widened to the double property. Deserialize reads it with
		/// AsDouble instead, so fractions are kept there.
		/// </summary>
		public RestorePlayerCmd ( int time, bool hasImmunity ) 
		{
			this.time = time;
			this.hasImmunity = hasImmunity;
		}

		public RestorePlayerCmd ()
		{
			
		}

		public double time {
			get;
			set;
		}

		public bool hasImmunity {
			get;
			set;
		}

		new public static Message Deserialize(JSONNode N){
			RestorePlayerCmd obj = new RestorePlayerCmd();
			obj.timeout = N["timeout"].AsInt;
			obj.errorCode = N["errorCode"].AsInt;
			obj.time = N["time"].AsDouble;
			obj.hasImmunity = N["hasImmunity"].AsBool;


			return obj;
		}
	}
}
