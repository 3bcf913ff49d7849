/*
 * Routes packet JSON through Newtonsoft. Serialize ignores its type argument. DeserializeCommand
 * turns a received JSONNode into a command object, and DeserializeObject converts a string to a
 * given type.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using SimpleLongJSON;
using FireSocket.Packets;
using FullSerializer;



public class WrapSerializer
{

    private static readonly fsSerializer _serializer = new fsSerializer();


    public WrapSerializer()
    {
    }

    public static string Serialize (Type type, object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Empty node text gives a bare Message. update_properties goes to Commands.DeserializeCustom
    /// with the raw node.
    /// </summary>
    public static object DeserializeCommand (string cmdName, bool isGameCmd, Type type, JSONNode node)
    {
        String serialized = node.ToString();
        if (serialized == string.Empty || serialized == null) {
            return new Message ();
        }
        if (cmdName == "update_properties") {
            return Commands.DeserializeCustom (cmdName, node);
        }
        return JsonConvert.DeserializeObject(serialized, type);
    }

    public static object DeserializeObject (string jsonString, Type type, bool isCloning = false) 
    {

        // Replace makes JSON values overwrite constructor-created collections instead of appending
        // to them. CloneServerMessage depends on this for a faithful copy.
        if (isCloning)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
            return JsonConvert.DeserializeObject(jsonString, type, settings);
        }
        return JsonConvert.DeserializeObject(jsonString, type);
    }
}
