/*
 * Bundles a byte array with a BTDevice so both move as one queued item.
 */
using UnityEngine;

namespace Oblalin
{
	namespace Server{

		public class SendQueueItem{


			public SendQueueItem(BTDevice device,byte[] data)
			{
				this.device = device;
				this.data = data;
			}

			public byte[] data;

			public BTDevice device { get; set; }
		}

	}
}
