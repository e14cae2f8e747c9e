// Stand-in for Plugin.LocalNotification's NotificationCenter, written from the app's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.LocalNotification
{
    /// <summary>
    /// What the device registers with DependencyService to show notifications: Show puts one in the
    /// notification bar (replacing one with the same id), Cancel removes the one with that id.
    /// </summary>
    public interface INotificationHost
    {
        void Show(NotificationRequest request);
        void Cancel(int notificationId);
    }

    public interface INotificationService
    {
        /// <summary>Notifications scheduled and not yet shown.</summary>
        IReadOnlyList<NotificationRequest> PendingNotifications { get; }

        void Show(NotificationRequest request);
        void Cancel(int notificationId);
        void CancelAll();
    }

    /// <summary>
    /// Shows notifications on the device at their NotifyTime, keeping the scheduled ones by id until
    /// then; a new one with the same id replaces the old.
    /// </summary>
    public class NotificationCenter : INotificationService
    {
        public static INotificationService Current { get; } = new NotificationCenter();

        readonly Dictionary<int, (NotificationRequest Request, CancellationTokenSource Timer)> pending = new Dictionary<int, (NotificationRequest, CancellationTokenSource)>();
        readonly HashSet<int> shown = new HashSet<int>();

        /// <summary>This device has one channel for every notification, so there is nothing to create.</summary>
        public static void CreateNotificationChannel()
        {
        }

        public IReadOnlyList<NotificationRequest> PendingNotifications
        {
            get { lock (pending) return pending.Values.Select(p => p.Request).ToList(); }
        }

        public void Show(NotificationRequest request)
        {
            var timer = new CancellationTokenSource();
            lock (pending)
            {
                Unschedule(request.NotificationId);
                pending[request.NotificationId] = (request, timer);
            }
            WaitAndShow(request, timer.Token);
        }

        public void Cancel(int notificationId)
        {
            bool wasShown;
            lock (pending)
            {
                Unschedule(notificationId);
                wasShown = shown.Remove(notificationId);
            }
            if (wasShown)
                Host(h => h.Cancel(notificationId), "cancel " + notificationId);
        }

        public void CancelAll()
        {
            List<int> ids;
            lock (pending)
            {
                ids = shown.ToList();
                shown.Clear();
                foreach (int id in pending.Keys.ToList())
                    Unschedule(id);
            }
            foreach (int id in ids)
                Host(h => h.Cancel(id), "cancel " + id);
        }

        void Unschedule(int notificationId)
        {
            if (pending.Remove(notificationId, out var old))
                old.Timer.Cancel();
        }

        async void WaitAndShow(NotificationRequest request, CancellationToken cancelled)
        {
            try
            {
                // Waits in steps of at most a day, as a single wait can't span months.
                TimeSpan left;
                while ((left = (request.Schedule.NotifyTime ?? DateTime.Now) - DateTime.Now) > TimeSpan.Zero)
                    await Task.Delay(left < TimeSpan.FromDays(1) ? left : TimeSpan.FromDays(1), cancelled);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            lock (pending)
            {
                if (cancelled.IsCancellationRequested)
                    return;
                pending.Remove(request.NotificationId);
                shown.Add(request.NotificationId);
            }
            Host(h => h.Show(request), request.Title + ": " + request.Description);
        }

        static void Host(Action<INotificationHost> toDevice, string text)
        {
            var host = DependencyService.Get<INotificationHost>();
            if (host != null)
                toDevice(host);
            else
                Console.WriteLine("[notification] " + text);
        }
    }
}
