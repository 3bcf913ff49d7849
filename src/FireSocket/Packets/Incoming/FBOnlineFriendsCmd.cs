/*
 * Incoming list of friends' online states; Deserialize turns the JSON friends array into
 * FriendObjectCmd entries, one for each element and in the same order.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class FBOnlineFriendsCmd : Message
    {
        public FBOnlineFriendsCmd ()
        {

        }

        public FriendObjectCmd[] friends { get; set; }

        new public static Message Deserialize (JSONNode N) {
            FBOnlineFriendsCmd obj = new FBOnlineFriendsCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;

            JSONArray tmpFriends = N ["friends"].AsArray;
            int countFriends = tmpFriends.Count;
            FriendObjectCmd[] arrFriends = new FriendObjectCmd[countFriends];
            for (int i = 0; i < countFriends; i++) {
                // Each element gives an id read as a long and online read as an int; an empty JSON
                // array leaves friends empty rather than null.
                arrFriends [i] = new FriendObjectCmd (tmpFriends [i] ["id"].AsLong, tmpFriends [i] ["online"].AsInt);
            }
            obj.friends = arrFriends;

            return obj;
        }
    }
}
