// Stand-in for Plugin.FirebasePushNotification (not served; Firebase is a push server): the token and message events, raised by the host.
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        // The host sets a new one for each start of the app.
        public static FirebasePushNotificationManager Current { get; set; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        // The push server gave the device a token.
        public void RefreshToken(string token) => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));

        // The push server delivered a message with these data fields.
        public void Receive(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}
