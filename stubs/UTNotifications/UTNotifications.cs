// Stand-in for the UTNotifications push plugin (Manager, ReceivedNotification): there is no push
// service on this machine. Initialize registers at once, handing OnSendRegistrationId the provider and
// a registration id taken from the UT_NOTIFICATIONS_REGISTRATION_ID environment variable, or a new
// Guid when it is unset; no notification is ever received.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public ReceivedNotification(string title, string text, int id)
        {
            this.title = title;
            this.text = text;
            this.id = id;
        }

        public readonly string title;
        public readonly string text;
        public readonly int id;
    }

    public class Manager
    {
        public const string ProviderName = "local";

        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        public delegate void OnNotificationClickHandler(ReceivedNotification notification);

        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public event OnNotificationClickHandler OnNotificationClicked;

        public event OnNotificationsReceivedHandler OnNotificationsReceived;

        private static Manager instance;

        private bool initialized;

        private int badge;

        public static Manager Instance
        {
            get
            {
                if (instance == null) instance = new Manager();
                return instance;
            }
        }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            initialized = true;
            string registrationId = Environment.GetEnvironmentVariable("UT_NOTIFICATIONS_REGISTRATION_ID");
            if (string.IsNullOrEmpty(registrationId)) registrationId = Guid.NewGuid().ToString("N");
            if (OnSendRegistrationId != null) OnSendRegistrationId(ProviderName, registrationId);
            return true;
        }

        public bool NotificationsEnabled()
        {
            return initialized;
        }

        public void SetBadge(int badgeNumber)
        {
            badge = badgeNumber;
        }
    }
}
