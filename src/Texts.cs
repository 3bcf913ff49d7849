/*
 * Holds one language's key/value text table and returns translated strings. Load parses key=value
 * lines into the map and sets lang and isEngABC. get looks up a key, falls back to the key itself
 * when it is missing, fills [token] placeholders through replaceMap, and shapes Arabic output.
 */
using System;
using System.Collections.Generic;

public class Texts {

    public string lang = "EN";
    public bool isEngABC = true;
    private Dictionary<string, string> map = new Dictionary<string, string> ();
    private string[] englishAlphabetLangs = { "EN", "FR", "ID", "IT" };

    private static Texts _instance;
    public static Texts inst {
        get {
            if (_instance == null) {
                _instance = new Texts();
            }
            return _instance;
        }
    }

    public String get (String key, Dictionary<string, string> replaceHashMap = null) {
        if (!map.ContainsKey (key)) {
            if (lang != "EN") {
                UnityEngine.Debug.LogWarning("No " + lang + " translation for key: " + key);
            }
            return key;
        }

        string ret = replaceMap (map [key], replaceHashMap);
        if (ret == null) {
            return key;
        }

        // Arabic shaping runs after substitution, so inserted values are shaped too.
        if (lang == "AR") {
            ret = ArabicSupport.ArabicFixer.Fix (ret);
        }
        return ret;
    }

    public void reset () {
        map = new Dictionary<string, string> ();
    }

    public void Load (string rawText, string langCode, bool resetMap) {
        if (resetMap) {
            reset ();
        }
        String[] rtArr = rawText.Split (new[]{ "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (String line in rtArr) {
            // Only the text between the first and second '=' becomes the value, so a=b=c stores b
            // under a.
            String[] pair = line.Split ('=');
            String key = pair [0];
            String value = pair [1];

            // Existing keys are kept, so without resetMap the earlier load wins for a repeated
            // key.
            if (!map.ContainsKey (key)) {
                // Literal backslash-n sequences in the file become real line breaks.
                value = value.Replace("\\n", Environment.NewLine);
                map.Add (key, value);
            }
        }
        
        lang = langCode;
        isEngABC = (Array.IndexOf(englishAlphabetLangs, langCode) > -1);
    }

    /// <summary>
    /// Each repMap key K replaces every [K]. For example, "Hi [name]" with name=Ann gives "Hi Ann".
    /// A null map returns the text unchanged.
    /// </summary>
    public static string replaceMap (string text, Dictionary<string, string> repMap = null, string repBegin = "[", string repEnd = "]") {
        if (repMap == null) {
            return text;
        }
        foreach (KeyValuePair<string, string> pair in repMap) {
            text = text.Replace (repBegin + pair.Key + repEnd, pair.Value);
        }
        return text;
    }

}
