/*
 * A Message type that carries a single string property, data, and defines no Deserialize of its
 * own.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets
{
	public class TestGameCmd : Message
	{
		public TestGameCmd ()
		{

		}

        public string data {
            get;
            set;
        }

    
    }
}
