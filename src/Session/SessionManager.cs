/*
 * Keeps the session as strings in Application.Properties: the Firebase token, the user as JSON,
 * the user token and a device token. A Guid that is missing or can't be parsed reads as
 * Guid.Empty, except the device token, which is created on its first read. Logout clears only the
 * user and the user token, so the device and Firebase tokens outlive it.
 */
using System;
using System.Collections.Generic;
using BasicApp.Login.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BasicApp.Session
{
    public interface ISessionManager
    {
        string FirebaseToken { get; set; }

        User GetUser();

        Guid GetUserToken();

        Guid GetDeviceToken();

        void Logout();
    }

    /// <summary>
    /// Keeps the session in the application's Properties and saves it on each change.
    /// </summary>
    public class SessionManager : ISessionManager
    {
        private static IDictionary<string, object> Properties => Application.Current.Properties;

        /// <summary>
        /// A stored value that isn't a string reads as null.
        /// </summary>
        private static string Get(string key) => Properties.TryGetValue(key, out var value) ? value as string : null;

        private static void Set(string key, string value)
        {
            // Setting null removes the key, so a later Get returns null as if the key had never
            // been set.
            if (value == null)
                Properties.Remove(key);
            else
                Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }

        public string FirebaseToken
        {
            get => Get("firebaseToken");
            set => Set("firebaseToken", value);
        }

        public User GetUser() => Get("user") is string json ? JsonConvert.DeserializeObject<User>(json) : null;

        public Guid GetUserToken() => Guid.TryParse(Get("userToken"), out var token) ? token : Guid.Empty;

        // Made once per install.
        public Guid GetDeviceToken()
        {
            // A missing or unparsable value is replaced by a new Guid, which is saved so that
            // later calls return the same one.
            if (!Guid.TryParse(Get("deviceToken"), out var token))
                Set("deviceToken", (token = Guid.NewGuid()).ToString());
            return token;
        }

        public void Logout()
        {
            Set("user", null);
            Set("userToken", null);
        }
    }
}
