/*
 * Static helpers for the client: logging into an in-memory trace buffer, forgiving integer
 * parsing, random picks and shuffles, text and time formatting, platform checks, and extensions
 * that attach EventTrigger callbacks to UI elements. CloneServerMessage round-trips an object
 * through WrapSerializer into the packet type registered for a command name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public static class Utils {

    public static string traceTexts = string.Empty;

    /// <summary>
    /// Serializes source to JSON, looks up the packet type for cmdName, and deserializes with
    /// cloning settings, giving a separate object. An unknown command logs an error and returns the
    /// original object. A null source yields default(T).
    /// </summary>
    public static object CloneServerMessage<T> (this T source, String cmdName) {
        if (object.ReferenceEquals(source, null)) {
            return default(T);
        }
        String serializedMessage = WrapSerializer.Serialize (typeof(T), source);
        if (!FireSocket.Packets.Commands.OpCodeToPacketType.ContainsKey (cmdName)) {
            Utils.trace ("[ERROR] CMD NOT FOUND #2: " + cmdName);
            return source;
        }
        Type newType = FireSocket.Packets.Commands.OpCodeToPacketType [cmdName];
        return WrapSerializer.DeserializeObject (serializedMessage, newType, true);
    }

    public static void setButtonAlpha(Button btn, float alpha) {
        Color c = btn.GetComponent<Image> ().color;
        btn.GetComponent<Image> ().color = new Color(c.r, c.g, c.b, alpha);
    }

    /// <summary>
    /// Shuffles in place with Fisher-Yates. n-- post-decrements, so k comes from 0..n-1 before slot
    /// n swaps with k. For three items, slot 2 swaps with a pick from 0..2, then slot 1 with a pick
    /// from 0..1.
    /// </summary>
    public static void Shuffle<T>(this System.Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

    /// <summary>
    /// Empty, null, non-numeric or out-of-range text all return 0.
    /// </summary>
    public static int parseInt (string text) {
        if (text == string.Empty) {
            return 0;
        }
        try {
            return Convert.ToInt32 (text);
        }catch (Exception) {
            return 0;
        }
    }

    public static int parseInt (int text) {
        try {
            return Convert.ToInt32 (text);
        }catch (Exception) {
            return 0;
        }
    }

    public static int parseInt (bool text) {
        try {
            return Convert.ToInt32 (text);
        }catch (Exception) {
            return 0;
        }
    }

    /// <summary>
    /// Both bounds are inclusive because Random.Next excludes its upper bound, so randRange(1, 6)
    /// returns 1 to 6. Each call seeds a new Random from a new Guid's hash.
    /// </summary>
    public static int randRange (int min, int max) {
        System.Random rnd = new System.Random(System.Guid.NewGuid().GetHashCode());
        return rnd.Next (min, max + 1);
    }

    /// <summary>
    /// Sorts by random keys and takes the first len items. The query is deferred, so the order is
    /// drawn on enumeration. A shorter source returns fewer items.
    /// </summary>
    public static IEnumerable<T> getNRandomObjectsFromArray<T>(IEnumerable<T> list, int len){
        System.Random rnd = new System.Random(System.Guid.NewGuid().GetHashCode());
        return list.OrderBy(x => rnd.Next()).Take(len);
    }

    /// <summary>
    /// Returns a new array rotated left by one, so {a,b,c} becomes {b,c,a}. The input is not
    /// changed.
    /// </summary>
    public static T[] shift<T>(T[] arr) {
        T[] newArray = new T[arr.Length];
        for (int i = 0; i < arr.Length - 1; i++) {
            newArray [i] = arr [i + 1];
        }
        newArray [newArray.Length - 1] = arr [0];
        return newArray;
    }

  	/// <summary>
  	/// When the EventTrigger component is missing, only an error is logged and nothing is attached.
  	/// Each call adds another entry, so registering twice fires the listener twice.
  	/// </summary>
  	public static void addEventListener(this UnityEngine.UI.Button btn, System.Action<UnityEngine.UI.Button> listener, EventTriggerType eventType = EventTriggerType.PointerDown) {
        EventTrigger btnTrigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry ();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent ();
        UnityEngine.Events.UnityAction<BaseEventData> d = (e) => listener(btn);
        entry.callback.AddListener (d);
        if (btnTrigger == null) {
            Debug.LogError ("Please add EventTrigger to the Button component");
            return;
        }
        btnTrigger.triggers.Add (entry);
    }

    public static void addEventListener(this UnityEngine.UI.Text btn, System.Action<UnityEngine.UI.Text> listener, EventTriggerType eventType = EventTriggerType.PointerDown) {
        EventTrigger btnTrigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry ();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent ();
        UnityEngine.Events.UnityAction<BaseEventData> d = (e) => listener(btn);
        entry.callback.AddListener (d);
        if (btnTrigger == null) {
            Debug.LogError ("Please add EventTrigger to the Button component");
            return;
        }
        btnTrigger.triggers.Add (entry);
    }

    public static void addEventListener(this UnityEngine.UI.Image btn, System.Action<UnityEngine.UI.Image> listener, EventTriggerType eventType = EventTriggerType.PointerDown) {
        EventTrigger btnTrigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry ();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent ();
        UnityEngine.Events.UnityAction<BaseEventData> d = (e) => listener(btn);
        entry.callback.AddListener (d);
        if (btnTrigger == null) {
            Debug.LogError ("Please add EventTrigger to the Image component");
            return;
        }
        btnTrigger.triggers.Add (entry);
    }

    /// <summary>
    /// data is captured at registration and passed to the listener on every event.
    /// </summary>
    public static void addEventListener(this UnityEngine.UI.Image btn, System.Action<UnityEngine.UI.Image, String> listener, String data, EventTriggerType eventType = EventTriggerType.PointerDown) {
        EventTrigger btnTrigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry ();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent ();
        UnityEngine.Events.UnityAction<BaseEventData> d = (e) => listener(btn, data);
        entry.callback.AddListener (d);
        if (btnTrigger == null) {
            Debug.LogError ("Please add EventTrigger to the Image component");
            return;
        }
        btnTrigger.triggers.Add (entry);
    }

    public static void addEventListener(this UnityEngine.Canvas btn, System.Action<UnityEngine.Canvas > listener, EventTriggerType eventType = EventTriggerType.PointerDown) {
        EventTrigger btnTrigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry ();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent ();
        UnityEngine.Events.UnityAction<BaseEventData> d = (e) => listener(btn);
        entry.callback.AddListener (d);
        if (btnTrigger == null) {
            Debug.LogError ("Please add EventTrigger to the Canvas component");
            return;
        }
        btnTrigger.triggers.Add (entry);
    }

    /// <summary>
    /// Longer input keeps maxLength-1 characters plus "...", so truncateText("abcdefgh", 5) gives
    /// "abcd...".
    /// </summary>
    public static string truncateText (string input, int maxLength) {
        if (input.Length <= maxLength) {
            return input;
        }
        return input.Substring(0, maxLength -1) + "...";
    }
        
    /// <summary>
    /// [ERROR] and [WARNING] messages are logged as warnings, not errors. Every message is also
    /// appended to traceTexts with an HH:mm:ss local-time prefix.
    /// </summary>
    public static void trace (string text) {
        if (text.IndexOf ("[ERROR]") > -1 || text.IndexOf ("[WARNING]") > -1) {
            Debug.LogWarning (text);
        } else {
            Debug.Log (text);
        }

        string timestamp = "[NOW " + System.DateTime.Now.ToString ("HH:mm:ss") + "] ";
        traceTexts = traceTexts + timestamp + text + "\n";
    }

    /// <summary>
    /// Searches parent and all descendants, inactive ones included. Returns the first exact name
    /// match, or null.
    /// </summary>
    public static GameObject FindInactiveGameObject(this GameObject parent, string name)
    {
        Transform[] trs= parent.GetComponentsInChildren<Transform>(true);
        foreach(Transform t in trs){
            if(t.name == name){
                return t.gameObject;
            }
        }
        return null;
    }

    public static string getTimeStampString () {
        return DateTime.Now.ToString ("HH:mm");
    }

    /// <summary>
    /// Seconds are always two digits, so 125 gives "2:05" and 3725 gives "62:05".
    /// </summary>
    public static string secondsToMinutes (int remainingSecs) {
        int minutes = (int)Math.Floor ((Double)remainingSecs / 60);
        int seconds = (remainingSecs - minutes * 60);
        string secondsString = ((seconds.ToString ().Length > 1) ? seconds.ToString () : "0" + seconds);
        return minutes + ":" + secondsString;
    }

    /// <summary>
    /// TimeSpan.Hours wraps at 24, so 3725 gives "01:02" and 90000 (25 hours) gives "01:00".
    /// </summary>
    public static string secondsToHoursAndMinutes (int remainingSecs) {
        TimeSpan interval = TimeSpan.FromSeconds(remainingSecs);
        return String.Format("{0:D2}:{1:D2}", interval.Hours, interval.Minutes);
    }


    /// <summary>
    /// Any other Config.OS value, steam included, returns an empty string.
    /// </summary>
    public static string getStoreURL () {
        if (Config.OS == "android") {
            return Config.GOOGLE_PLAY_URL_WEB;
        } else if (Config.OS == "apple") {
            return Config.APPLE_STORE_URL_WEB;
        } else if (Config.OS == "windows") {
            return Config.WINDOWS_STORE_URL_WEB;
        }

        return string.Empty;
    }

    /// <summary>
    /// A steam build counts as desktop on any platform. Otherwise the Windows, macOS and WebGL
    /// players, UWP x64 and x86, and the Windows editor do.
    /// </summary>
    public static bool isDesktop () {
        RuntimePlatform p = Application.platform;
        if (Config.OS == "steam") {
            return true;
        }
        return p == RuntimePlatform.WindowsPlayer || 
            Application.platform == RuntimePlatform.OSXPlayer || 
            Application.platform == RuntimePlatform.WebGLPlayer || 
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || 
            Application.platform == RuntimePlatform.WindowsEditor;
    }

    public static int[] toIntArray (string[] input) {
        int[] result = new int[input.Length];
        for (int i = 0; i < input.Length; i++) {
            result[i] = Utils.parseInt(input[i]);
        }
        return result;
    }

    /// <summary>
    /// Lazily yields maxLength-character chunks with a shorter or equal last one, so "abcdefg" with
    /// 3 gives "abc", "def", "g". An empty string yields one empty chunk.
    /// </summary>
    public static IEnumerable<string> SplitByLength(this string str, int maxLength) {
        int index = 0;
        while (true) {
            if (index + maxLength >= str.Length) {
                yield return str.Substring(index);
                yield break;
            }
            yield return str.Substring(index, maxLength);
            index += maxLength;
        }
    }

    public static string Reverse( string s ){
        char[] charArray = s.ToCharArray();
        System.Array.Reverse( charArray );
        return new string( charArray );
    }
}
