// Stand-in for the Com.OneSignal push-notification package (not served by any registry): it keeps
// the tags the app sends and the notification-opened handler, so a test or driver can deliver a
// tapped notification with DeliverOpened.
using System;
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { Notification }

    public class OSNotificationPayload
    {
        public Dictionary<string, object> additionalData { get; set; } = new Dictionary<string, object>();
    }

    public class OSNotification
    {
        public OSNotificationPayload payload { get; set; } = new OSNotificationPayload();
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification { get; set; } = new OSNotification();
    }

    public class OSBuilder
    {
        readonly OneSignal _owner;
        internal OSBuilder(OneSignal owner) { _owner = owner; }

        public OSBuilder InFocusDisplaying(OSInFocusDisplayOption option) => this;
        public OSBuilder Settings(IDictionary<string, bool> settings) => this;
        public OSBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            _owner.NotificationOpened = handler;
            return this;
        }
        public void EndInit() { }
    }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        /// <summary>The tags the app has sent, by key.</summary>
        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        internal Action<OSNotificationOpenedResult> NotificationOpened;

        public OSBuilder StartInit(string appId) => new OSBuilder(this);

        public void SendTag(string key, string value) => Tags[key] = value;

        public void SendTags(IDictionary<string, string> tags)
        {
            foreach (var t in tags)
                Tags[t.Key] = t.Value;
        }

        /// <summary>Delivers a tapped notification with this additional data to the app's handler.</summary>
        public void DeliverOpened(Dictionary<string, object> additionalData)
        {
            var result = new OSNotificationOpenedResult();
            result.notification.payload.additionalData = additionalData;
            NotificationOpened?.Invoke(result);
        }
    }
}
