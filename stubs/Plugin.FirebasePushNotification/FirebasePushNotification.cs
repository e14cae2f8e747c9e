// Stand-in for Plugin.FirebasePushNotification, written from the app's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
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

    public interface IFirebasePushNotification
    {
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        Task<string> GetTokenAsync();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();
    }

    /// <summary>
    /// This install's push registration: a token made once and kept on disk, and the pushes the device
    /// receives.
    /// </summary>
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        static string TokenFile => Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, "Plugin.FirebasePushNotification", "token");

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        /// <summary>
        /// The token of this install. The first call makes it, writes it to disk and raises OnTokenRefresh.
        /// </summary>
        public Task<string> GetTokenAsync()
        {
            if (File.Exists(TokenFile))
                return Task.FromResult(File.ReadAllText(TokenFile));
            string token = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
            File.WriteAllText(TokenFile, token);
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
            return Task.FromResult(token);
        }

        /// <summary>Called by the device when a push message arrives: raises OnNotificationReceived with its data.</summary>
        public static void ReceiveMessage(IDictionary<string, object> data)
        {
            var current = (FirebasePushNotificationManager)CrossFirebasePushNotification.Current;
            current.OnNotificationReceived?.Invoke(current, new FirebasePushNotificationDataEventArgs(data));
        }

        /// <summary>
        /// Reads a push out of the intent the activity was started with, when a tapped notification
        /// started it. The launcher's intent carries none, and nothing here shows a notification that
        /// could start it with one, so there is nothing to read.
        /// </summary>
        public static void ProcessIntent(object activity, object intent, bool enableDelayedResponse = true)
        {
        }
    }
}
