/*
 * Plays sound effects and looping background music from Resources/Sounds, caching clips per
 * instance by id. The lazily created single instance builds a music emitter GameObject on first
 * access, and playMusic replaces that emitter on every call. Effects are played one-shot through
 * AudioSource.PlayClipAtPoint at the main camera. isMute and isDeactivated block only effects.
 * Music level is handled by muteMusic, deactivate and activate, with the music-off choice kept in
 * PlayerPrefs under disabledMusic.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundUtils {
    /// <summary>
    /// These ids are file names under Resources/Sounds, passed to playSound or playMusic.
    /// </summary>
    public static readonly string MOVE = "move";
    public static readonly string SIRENE = "sirene";
    public static readonly string ROLLING_DICES = "rolling_dices";
    public static readonly string FLIP_CARD = "flip_card";
    public static readonly string CASH_IN = "cashin";
    public static readonly string MY_TURN = "my_turn";
    public static readonly string GAME_OVER = "game_over";
    public static readonly string MORTGAGE = "mortgage";
    public static readonly string UNMORTGAGE = "unmortgage";
    public static readonly string OPEN_GAME = "open_game";
    public static readonly string BUILD = "build";
    public static readonly string SELL = "sell";
    public static readonly string JAIL_DOWN = "jail_down";
    public static readonly string JAIL_UP = "jail_up";
    public static readonly string COIN_DROP = "coin_drop";
    public static readonly string ACHIEVEMENT = "achievement";
    public static readonly string TRAC_WHEEL = "trac_wheel";
    public static readonly string WHEEL_RESULT = "wheel_result";
    public static readonly string SHOOT_FIRE = "shot_part2_fail";
    public static readonly string SHOOT_LUCK = "shot_part2_success";
    public static readonly string SHOT_IN = "shot_in";
    public static readonly string SUBWAY = "subway";
    public static readonly string TORNADO = "tornado";
    public static readonly string IMMUNITY = "immunity";
    public static readonly string OLYMPICS = "olympics";

    public static readonly string MUSIC = "music";

    private static SoundUtils _instance;
    private AudioSource audioSourceMusic;
    public GameObject audioSourceEmitterMusic;
    public bool isMute, hasMusic, isDeactivated;

    private Dictionary<String, AudioClip> loadedSounds = new Dictionary<string, AudioClip>();

    /// <summary>
    /// volume is the default effect level. MUSIC_VOL is the level music returns to when unmuted.
    /// </summary>
    private float volume = 0.8f, MUSIC_VOL = 0.3f;

    public static SoundUtils instance {
        get {
            if (_instance == null) {
                _instance = new SoundUtils ();
                _instance.init ();
            }
            return _instance;
        }
    }

    public void init () {
        audioSourceEmitterMusic = new GameObject ("Sound Emitter Music");
        audioSourceEmitterMusic.AddComponent (typeof(AudioSource));
        audioSourceMusic = audioSourceEmitterMusic.GetComponent<AudioSource> ();

    }
        
    public void playSound (string id, float delaySecs = 0.0f, float volumeOverride = -1f) {
        if (isMute || isDeactivated) {
            Utils.trace("[WARNING] Sound not starting - deactivated:" + isDeactivated + " mute:" + isMute);
            return;
        }
        try {

            // Resources.Load runs on every call, even for a cached id. Only a non-null clip is
            // added to the cache.
            AudioClip clip = UnityEngine.Resources.Load<AudioClip>("Sounds/" + id);

            if (!loadedSounds.ContainsKey(id) && clip != null) {
                loadedSounds.Add(id, clip);
            }
        
            if (loadedSounds != null && loadedSounds.ContainsKey (id) && loadedSounds [id] != null) {
                // A volumeOverride above -1 replaces the stored volume, so 0 plays silently and
                // the default -1 uses volume. An exception such as a missing Camera.main is caught
                // below and only logged.
                AudioSource.PlayClipAtPoint (loadedSounds [id], Camera.main.transform.position, (volumeOverride > -1f ? volumeOverride : volume));
            }
        } catch (Exception e) {
            Debug.LogWarning ("FUCK!!! " + e.Message);
        }
    }

    public void playMusic (string id) {
        if (audioSourceMusic != null) {
            audioSourceMusic.Stop ();
        }
        // The old emitter is destroyed and a new one is built, so music state lives only in the
        // fresh audioSourceMusic.
        if (audioSourceEmitterMusic != null) {
            UnityEngine.Object.Destroy (audioSourceEmitterMusic);
        }
        audioSourceEmitterMusic = new GameObject ("Sound Emitter Music");
        audioSourceEmitterMusic.AddComponent (typeof(AudioSource));
        audioSourceMusic = audioSourceEmitterMusic.GetComponent<AudioSource> ();
        // Unlike playSound, this caches the Resources.Load result even when it is null.
        if (!loadedSounds.ContainsKey (id)) {
            loadedSounds.Add (id, UnityEngine.Resources.Load<AudioClip> ("Sounds/" + id));
        }
        audioSourceMusic.clip = loadedSounds [id];
        audioSourceMusic.volume = MUSIC_VOL;
        audioSourceMusic.loop = true;
        // hasMusic turns true here even if the saved preference is music off. activate reapplies
        // that preference right after through muteMusic.
        hasMusic = true;
        audioSourceMusic.Play ();
    }

    public void setVolume (float newVol) {
        volume = newVol;
    }

    public void mute (bool mute = false) {
        isMute = mute;
    }

    public void muteMusic (bool isMute) {
        if (audioSourceMusic != null) {
            audioSourceMusic.volume = (isMute ? 0f : MUSIC_VOL);
            hasMusic = !isMute;
        }
        // The preference is saved even when no music source exists yet.
        PlayerPrefs.SetInt ("disabledMusic", isMute ? 1 : 0);
    }

    public void deactivate () {
        if (audioSourceMusic != null) {
            audioSourceMusic.volume = 0f;
            // The flag is set only when a music source exists.
            isDeactivated = true;
        }
    }

    public void activate () {
        isDeactivated = false;
        // This restarts the main track from the beginning, then applies the stored music preference.
        playMusic (MUSIC);
        muteMusic (PlayerPrefs.GetInt ("disabledMusic") == 1);
    }

    public void stopMusic () {
        if (audioSourceMusic != null) {
            audioSourceMusic.Stop ();
        }
    }
}
