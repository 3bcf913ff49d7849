/*
 * Registers this device with the game's notification server once two things are known: the
 * provider registration ID from the notifications Manager and the player ID from register. init
 * subscribes to the Manager's events and then initializes it. The Manager event and register can
 * arrive in either order, and each stores its part and sets a flag; whichever arrives second calls
 * registerToJavaServer. That method skips the request when the last successful registration saved
 * in PlayerPrefs matches the current values; otherwise it posts a form from a coroutine and saves
 * what was sent once the post succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

namespace UTNotifications
{
    public class PushNotifications : MonoBehaviour
    {
        protected int playerID = 0;
        protected bool isGuest = false;

        /// <summary>
        /// Set when the Manager delivers a registration ID. Together with playerIDReceived it
        /// decides when the server call can happen.
        /// </summary>
        protected bool initialized = false;
        protected bool playerIDReceived = false;

        protected String userId;
        protected String providerName;
        protected String registrationId;

        // Notification types:
        const int NOTIFICATION_GUEST_PLEASE_REGISTER = 1;
        /// <summary>
        /// The click and receive handlers match each notification's id against these constants.
        /// </summary>
        const int NOTIFICATION_2_DAYS_INACTIVITY = 2;
        const int NOTIFICATION_7_DAYS_INACTIVITY = 7;
        const int NOTIFICATION_14_DAYS_INACTIVITY = 14;
        const int NOTIFICATION_30_DAYS_INACTIVITY = 30;

        public void init()
        {
            Manager notificationsManager = Manager.Instance;
            notificationsManager.OnSendRegistrationId += SendRegistrationId;
            notificationsManager.OnNotificationClicked += OnNotificationClicked;
            notificationsManager.OnNotificationsReceived += OnNotificationsReceived;

            Initialize();
        }

        public void register(int playerID, bool isGuest)
        {
            this.playerID = playerID;
            this.isGuest = isGuest;
            // If the Manager has not reported yet, the server call waits until SendRegistrationId
            // runs and sees this flag.
            this.playerIDReceived = true;

            if (initialized)
            {
                this.registerToJavaServer();
            }
        }

        protected void Initialize()
        {
            Manager notificationsManager = Manager.Instance;
            bool successfullyInitialized =
                notificationsManager.Initialize(true, 0, false);
            bool notificationsEnabled = notificationsManager.NotificationsEnabled();
            // The app badge count is reset to 0 every time this runs.
            notificationsManager.SetBadge(0);
        }

        /// <summary>
        /// Handles the Manager's registration event. userId is the MD5 hex digest from
        /// GenerateDeviceUniqueIdentifier, so it is recomputed on every event.
        /// </summary>
        protected void SendRegistrationId(string providerName, string registrationId)
        {
            this.initialized = true;
            this.userId = GenerateDeviceUniqueIdentifier();
            this.providerName = providerName;
            this.registrationId = registrationId;

            if (this.playerIDReceived)
            {
                this.registerToJavaServer();
            }
        }

        protected void registerToJavaServer()
        {
            // For guests, a stored "true" flag stops all further registration. Only a successful
            // non-guest registration writes that flag, so once a registered player has been sent
            // from this device, no guest is sent afterwards.
            if (isGuest)
            {
                var lastSetTo = PlayerPrefs.GetString("last_ut_registeredid_set", "false");
                if (lastSetTo == "true")
                {
                    return;
                }
            }

            var lastUserID = PlayerPrefs.GetString("last_ut_userid", string.Empty);
            var lastRegistrationId = PlayerPrefs.GetString("last_ut_registrationId", string.Empty);
            var lastPlayerID = PlayerPrefs.GetInt("last_ut_playerid", -99);
            var lastClientVersion = PlayerPrefs.GetString("last_ut_clientversion", string.Empty);
            // All four values must match the last successful send; a change in device ID,
            // registration ID, player ID or app version triggers a new request. On a first run the
            // empty and -99 defaults normally differ from the current values, so a request goes
            // out.
            if (lastUserID == this.userId && lastRegistrationId == this.registrationId
                && lastPlayerID == this.playerID && lastClientVersion == Application.version)
            {
                return;
            }

            StartCoroutine(SendRegistrationId(userId, providerName, registrationId));
        }

        /// <summary>
        /// This overload is the coroutine that posts the form; the two-argument overload is the
        /// Manager event handler.
        /// </summary>
        protected IEnumerator SendRegistrationId(String userId, String providerName, String registrationId)
        {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("uid", userId);
            wwwForm.AddField("provider", providerName);
            wwwForm.AddField("id", registrationId);
            wwwForm.AddField("lang", Texts.inst.lang);
            wwwForm.AddField("player_id", playerID);
            wwwForm.AddField("game_id", Config.GAME_ID);
            // The bool is sent in its C# string form, "True" or "False".
            wwwForm.AddField("is_guest", isGuest + string.Empty);
            wwwForm.AddField("client_version", Application.version);

            WWW www = new WWW(Config.NOTIFICATION_SERVER + "/register", wwwForm);
            yield return www;
            // On any error nothing is written to PlayerPrefs, so the next registerToJavaServer
            // call sends the request again.
            if (www.error != null)
            {
                yield break;
            }

            if (!isGuest)
            {
                PlayerPrefs.SetString("last_ut_registeredid_set", "true");
            }

            // These saved values are what registerToJavaServer compares against to skip identical
            // repeats.
            PlayerPrefs.SetString("last_ut_userid", userId);
            PlayerPrefs.SetString("last_ut_registrationId", registrationId);
            PlayerPrefs.SetInt("last_ut_playerid", playerID);
            PlayerPrefs.SetString("last_ut_clientversion", Application.version);
            yield break;
        }

        protected void OnNotificationClicked(ReceivedNotification n)
        {
            String text = String.Empty;
            switch (n.id)
            {
                case NOTIFICATION_30_DAYS_INACTIVITY:
                    break;
                case NOTIFICATION_GUEST_PLEASE_REGISTER:
                    {
                        // Each click on a guest-registration notification adds 5 to the stored
                        // coins_to_give count; starting from 0, two clicks leave 10.
                        int currentCoinsToAdd = PlayerPrefs.GetInt("coins_to_give", 0);
                        PlayerPrefs.SetInt("coins_to_give", currentCoinsToAdd + 5);
                        text = "Coins to give " + PlayerPrefs.GetInt("coins_to_give", 0);
                    }
                    break;
            }
        }

        protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
        {
            foreach (ReceivedNotification n in receivedNotifications)
            {
                switch (n.id)
                {
                    case NOTIFICATION_30_DAYS_INACTIVITY:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the MD5 of the input's bytes in the platform default encoding as lowercase hex,
        /// two digits per byte, so 32 characters. An empty input returns an empty string instead of
        /// a hash.
        /// </summary>
        private static string GetMd5Hash(string input) {
            if (input == String.Empty) {
                return string.Empty;
            }
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(input));
            var sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Tries the sources in order: telephony getDeviceId; then Settings.Secure ANDROID_ID, but
        /// only if that call throws; then the first line of the wlan0 address file. The chosen
        /// string is hashed before it is returned.
        /// </summary>
        private static string GenerateDeviceUniqueIdentifier()
        {
            try
            {
                String deviceId = String.Empty;
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass context = new AndroidJavaClass("android.content.Context");
                String TELEPHONY_SERVICE = context.GetStatic<string>("TELEPHONY_SERVICE");
                AndroidJavaObject telephonySrv = currentActivity.Call<AndroidJavaObject>("getSystemService", TELEPHONY_SERVICE);
                bool useFallback = false;
                try
                {
                    // Only an exception switches to ANDROID_ID. A null result becomes empty below
                    // and goes straight to the file step.
                    deviceId = telephonySrv.Call<string>("getDeviceId");
                }
                catch
                {
                    useFallback = true;
                }

                if (deviceId == null) {
                    deviceId = String.Empty;
                }

                if (useFallback)
                {
                    AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

                    String ANDROID_ID = secure.GetStatic<String>("ANDROID_ID");
                    AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                    deviceId = secure.CallStatic<String>("getString", contentResolver, ANDROID_ID);
                    if (deviceId == null) {
                        deviceId = String.Empty;
                    }
                }

                // If the file read fails, the preset default string is hashed instead. If ReadLine
                // returns null, Replace throws and the outer catch returns the hash of the same
                // default.
                if (deviceId == String.Empty) {
                    String mac = "00000000000000000000000000000000";
                    try
                    {
                        StreamReader sr = new StreamReader("/sys/class/net/wlan0/address");
                        mac = sr.ReadLine();
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }

                    // Removing the colons turns an address read as aa:bb:cc:dd:ee:ff into
                    // aabbccddeeff before hashing.
                    deviceId = mac.Replace(":", string.Empty);
                }

                return PushNotifications.GetMd5Hash(deviceId);
            }
            catch (Exception ex)
            {
                // Any failing Android Java call ends here, so the method still returns a hash
                // rather than throwing.
                Debug.LogException(ex);
                return GetMd5Hash("00000000000000000000000000000000");
            }
        }
    }
}
