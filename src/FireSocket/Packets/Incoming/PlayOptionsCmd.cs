/*
 * Tells the client which land actions are open: five booleans for selling, building, mortgaging,
 * unmortgaging and travelling, and five string arrays listing the lands each action may target.
 * Deserialize reads the booleans first. It then rebuilds each array from its own JSON key in the
 * same three steps, reusing one JSONArray variable and one count variable across all five passes.
 * Land entries are kept as the strings taken from each element's Value and are not parsed as
 * integers.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayOptionsCmd : Message
    {
        /// <summary>
        /// The five arrays are stored by reference, so later changes the caller makes to them are
        /// seen through this object.
        /// </summary>
        public PlayOptionsCmd (bool canSell, bool canBuild, bool canMortage, bool canUnmortage, string[] buildOnLands, string[] sellOnLands,
                            string[] mortageAvailableLands, string[] unmortageAvailableLands, bool canTravel, string[] travelAvailableLands )
        {
            this.canSell = canSell;
            this.canBuild = canBuild;
            this.canMortage = canMortage;
            this.canUnmortage = canUnmortage;
            this.buildOnLands = buildOnLands;
            this.sellOnLands = sellOnLands;
            this.mortageAvailableLands = mortageAvailableLands;
            this.unmortageAvailableLands = unmortageAvailableLands;
            this.canTravel = canTravel;
            this.travelAvailableLands = travelAvailableLands;
        }

        public PlayOptionsCmd ()
        {
            
        }

        public bool canSell {
            get;
            set;
        }

        public bool canBuild {
            get;
            set;
        }

        public bool canMortage {
            get;
            set;
        }

        public bool canUnmortage {
            get;
            set;
        }

        public string[] buildOnLands {
            get;
            set;
        }

        public string[] sellOnLands {
            get;
            set;
        }

        public string[] mortageAvailableLands {
            get;
            set;
        }

        public string[] unmortageAvailableLands {
            get;
            set;
        }

        public bool canTravel {
            get;
            set;
        }

        public string[] travelAvailableLands {
            get;
            set;
        }

        /// <summary>
        /// Every key is read unconditionally; each array key is converted with AsArray and walked
        /// by index.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayOptionsCmd obj = new PlayOptionsCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.canSell = N["canSell"].AsBool; 
            obj.canBuild = N["canBuild"].AsBool;
            obj.canMortage = N["canMortage"].AsBool;
            obj.canUnmortage = N["canUnmortage"].AsBool;
            obj.canTravel = N["canTravel"].AsBool;

            // tmp and tmpValue are reassigned before each array is built, so each pass depends
            // only on its own key. Adding another list means repeating the same fetch, size and
            // copy steps.
            int tmpValue = 0;

            // The result's length equals the JSON array's Count, so an empty list gives a
            // zero-length array. Each element's Value string is stored unchanged.
            JSONArray tmp = N["buildOnLands"].AsArray;
            tmpValue = tmp.Count;
            string[] buildOnLands = new string[tmpValue];
            for (int i=0; i<tmpValue; i++) {
                buildOnLands [i] = tmp [i].Value;
            }
            obj.buildOnLands = buildOnLands;

            tmp = N["sellOnLands"].AsArray;
            tmpValue = tmp.Count;
            string[] sellOnLands = new string[tmpValue];
            for (int i=0; i<tmpValue; i++) {
                sellOnLands [i] = tmp [i].Value;
            }
            obj.sellOnLands = sellOnLands;

            // Key lookups are by exact name, so these two keys must be spelled the same way the
            // sender writes them.
            tmp = N["mortageAvailableLands"].AsArray;
            tmpValue = tmp.Count;
            string[] mortageAvailableLands = new string[tmpValue];
            for (int i=0; i<tmpValue; i++) {
                mortageAvailableLands [i] = tmp [i].Value;
            }
            obj.mortageAvailableLands = mortageAvailableLands;

            tmp = N["unmortageAvailableLands"].AsArray;
            tmpValue = tmp.Count;
            string[] unmortageAvailableLands = new string[tmpValue];
            for (int i=0; i<tmpValue; i++) {
                unmortageAvailableLands [i] = tmp [i].Value;
            }
            obj.unmortageAvailableLands = unmortageAvailableLands;

            // travelAvailableLands is read last, after canTravel. The order of the passes does not
            // matter, because each one writes a separate property.
            tmp = N["travelAvailableLands"].AsArray;
            tmpValue = tmp.Count;
            string[] travelAvailableLands = new string[tmpValue];
            for (int i=0; i<tmpValue; i++) {
                travelAvailableLands [i] = tmp [i].Value;
            }
            obj.travelAvailableLands = travelAvailableLands;

            return obj;
        }
    }
}
