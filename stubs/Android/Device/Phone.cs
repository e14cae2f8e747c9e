// Stand-in for the phone's screen and touch: launches an Android head's MainLauncher activity and takes the user's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.CommunityToolkit.Effects;
using Plugin.Calendars.Abstractions;
using Calendar = Plugin.Calendars.Abstractions.Calendar;
using Plugin.LocalNotification;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace AndroidDevice
{
    /// <summary>
    /// The phone: starts the app as Android does, shows its screen as text and takes the lines a user
    /// types (tap, type, pick, check, date, time, hold, drag, tab, back, answer, photo, push, show, quit).
    /// </summary>
    public sealed class Phone : IPopupHost, IDeviceHost, INotificationHost, ICalendarHost
    {
        static Phone current;

        readonly List<Popup> popups = new List<Popup>();
        readonly List<VisualElement> openPickers = new List<VisualElement>();
        readonly List<string> events = new List<string>();
        readonly List<Exception> crashes = new List<Exception>();
        /// <summary>
        /// The phone has only this one calendar, and GetCalendars hands out this same list. A real
        /// device lists the calendars of its accounts.
        /// </summary>
        readonly List<Calendar> calendars = new List<Calendar> { new Calendar { ExternalID = "1", Name = "Calendar", AccountName = "phone.owner@gmail.com" } };
        Activity activity;
        Screen screen;
        Gallery gallery;

        Phone() { }

        /// <summary>How long the app must stay still (no work on its main thread, no request on the network) to count as settled.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(150);

        /// <summary>The longest a command waits for the app to settle.</summary>
        public TimeSpan Patience { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>The app's private files folder on this phone.</summary>
        public string DataDirectory { get; private set; }

        /// <summary>False once the app has been left (quit, or back from its first page).</summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Installs the app found in the head assembly and starts it: creates the activity marked
        /// MainLauncher = true, calls OnCreate and OnStart, and waits until the first screen settles.
        /// The app's files live in dataDirectory (a fresh folder when none is given); locale is the
        /// phone's language and region (e.g. "it-IT"; the machine's when none is given).
        /// </summary>
        public static Phone Start(Assembly head, string dataDirectory = null, string locale = null)
        {
            var type = head.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + head.GetName().Name);
            current?.Leave();
            var phone = current = new Phone();
            phone.DataDirectory = Path.GetFullPath(dataDirectory ?? Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(phone.DataDirectory);
            Android.OS.Environment.DataDirectory = phone.DataDirectory;
            Network.Watch();
            if (locale != null)
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(locale);
            Looper.MainLooper.Send(() =>
            {
                if (locale != null)
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(locale);
                AndroidPlatform.Dialogs.Clear();
                DependencyService.RegisterSingleton<IPopupHost>(phone);
                DependencyService.RegisterSingleton<IDeviceHost>(phone);
                DependencyService.RegisterSingleton<INotificationHost>(phone);
                DependencyService.RegisterSingleton<ICalendarHost>(phone);
                phone.Hook();
                return 0;
            });
            phone.Running = true;
            phone.Do(() =>
            {
                phone.activity = (Activity)Activator.CreateInstance(type);
                phone.activity.Finished += (s, e) => phone.Running = false;
                phone.activity.PerformCreate(null);
                phone.activity.PerformStart();
                return null;
            });
            return phone;
        }

        // Reports that reach the phone from the platform and the main thread.
        void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Looper.MainLooper.Crashed += e => current?.Crash(e);
            AndroidPlatform.UriOpened += uri => Report("open " + uri);
            Looper.MainLooper.AddIdleHandler(() => current?.WatchPickers());
        }

        static bool hooked;

        // An exception the app let escape: a phone would close the app; this one shows it and goes on.
        void Crash(Exception e)
        {
            lock (crashes)
                crashes.Add(e);
        }

        /// <summary>A line the phone shows outside the app's pages (a browser opening, a notification...).</summary>
        public static void Report(string line)
        {
            if (current == null)
                return;
            lock (current.events)
                current.events.Add(line);
        }

        /// <summary>The current screen, as "show" prints it.</summary>
        public string Screen => Run("show");

        /// <summary>Runs one command line and returns what the phone shows after it.</summary>
        public string Run(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (!Running && command != "show")
                return "(the app is closed)";
            switch (command)
            {
                case "":
                case "show": return Do(() => null);
                case "tap": return Do(() => Tap(argument));
                case "type": return Do(() => Type(argument));
                case "pick": return Do(() => Pick(argument));
                case "check": return Do(() => Check(argument));
                case "date": return Do(() => Date(argument));
                case "time": return Do(() => Time(argument));
                case "hold": return Do(() => Hold(argument));
                case "drag": return Do(() => Drag(argument));
                case "tab": return Do(() => SelectTab(argument));
                case "back": return Do(Back);
                case "answer": return Do(() => Answer(argument));
                case "photo": return Do(() => Photo(argument));
                case "push": return Do(() => Push(argument));
                case "quit":
                    Leave();
                    return "(the app is closed)";
                default:
                    return "?? unknown command '" + command + "': tap, type, pick, check, date, time, hold, drag, tab, back, answer, photo, push, show, quit";
            }
        }

        /// <summary>Waits until the screen shows the text (the app may be waiting on a timer); returns the screen.</summary>
        public string WaitFor(string text, TimeSpan? timeout = null)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                string shown = Run("show");
                if (shown.Contains(text))
                    return shown;
                if (watch.Elapsed > (timeout ?? Patience))
                    throw new TimeoutException("The screen never showed '" + text + "':\n" + shown);
                Thread.Sleep(100);
            }
        }

        /// <summary>Leaves the app as the user does: the activity stops and the app goes to sleep.</summary>
        public void Leave()
        {
            if (!Running)
                return;
            Running = false;
            Looper.MainLooper.Send(() =>
            {
                activity.PerformStop();
                return 0;
            });
            Settle();
        }

        // Runs the action on the main thread as a touch does, waits for the app to settle and reads the screen.
        string Do(Func<string> action)
        {
            string message = Looper.MainLooper.Send(() =>
            {
                try
                {
                    screen = global::AndroidDevice.Screen.Read(popups, openPickers);
                    return action();
                }
                catch (Exception e)
                {
                    Crash(e);
                    return null;
                }
            });
            Settle();
            var output = new StringBuilder();
            lock (events)
            {
                foreach (var e in events)
                    output.AppendLine("» " + e);
                events.Clear();
            }
            if (message != null)
                output.AppendLine("?? " + message);
            lock (crashes)
            {
                foreach (var crash in crashes)
                    output.AppendLine("!! crash: " + crash.GetType().Name + ": " + crash.Message + System.Environment.NewLine + crash.StackTrace);
                crashes.Clear();
            }
            if (!Running)
                return output.Append("(the app is closed)").ToString();
            screen = Looper.MainLooper.Send(() => global::AndroidDevice.Screen.Read(popups, openPickers));
            output.Append(screen.Text);
            if (gallery != null)
                output.AppendLine("!! gallery: " + gallery.Title + "   (photo PATH, or back)");
            return output.ToString().TrimEnd();
        }

        // The app has settled when its main thread and the network have been still for Quiet.
        void Settle()
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < Patience)
            {
                if (Network.InFlight == 0 && Looper.MainLooper.IdleFor >= Quiet)
                    return;
                Thread.Sleep(10);
            }
        }

        // ---- touch ----

        string Tap(string target)
        {
            if (Modal(out string busy))
                return busy;
            var found = Find(target, out string error);
            if (found == null)
                return error;
            if (found.Tap != null)
            {
                found.Tap();
                return null;
            }
            switch (found.Element)
            {
                case ToolbarItem item:
                    if (!item.IsEnabled)
                        return "'" + target + "' is disabled";
                    ((IMenuItemController)item).Activate();
                    return null;
                case VisualElement visual when !visual.IsEnabled:
                    return "'" + target + "' is disabled";
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return null;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                // On Android a touch on a picker opens its dialog. Here a tap opens nothing and
                // only points to pick, date or time, which set the value directly.
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return "use pick, date or time to choose";
            }
            // A tapped span, then the view with a tap gesture that a finger there reaches, then the row it sits in.
            if (found.Element is Label label && label.FormattedText != null)
            {
                var span = label.FormattedText.Spans.FirstOrDefault(s => Matches(s.Text, Last(target)) && s.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    ?? label.FormattedText.Spans.FirstOrDefault(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                if (span != null)
                {
                    foreach (var gesture in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        gesture.SendTapped(label);
                    return null;
                }
            }
            if (found.Element is View touched && AndroidDevice.Screen.Hit(touched) is View hit)
            {
                if (!hit.IsEnabled)
                    return "'" + target + "' is disabled";
                foreach (var gesture in hit.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    gesture.SendTapped(hit);
                return null;
            }
            var row = found.RowIndex >= 0 ? found : found.Row;
            switch (row?.RowOwner)
            {
                case ListView list:
                    list.NotifyRowTapped(row.RowIndex, (Cell)row.Element);
                    return null;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Single:
                    items.SelectedItem = row.RowItem;
                    return null;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Multiple:
                    if (!items.SelectedItems.Remove(row.RowItem))
                        items.SelectedItems.Add(row.RowItem);
                    return null;
            }
            return "nothing happens on a tap of '" + target + "'";
        }

        string Type(string argument)
        {
            if (Modal(out string busy))
                return busy;
            Split(argument, out string target, out string value);
            var found = Find(target, out string error, null, s => s.Element is InputView);
            if (found == null)
                return error;
            if (!(found.Element is InputView input))
                return "can't type into '" + target + "'";
            if (!input.IsEnabled || input.IsReadOnly)
                return "'" + target + "' is read-only";
            if (input.MaxLength >= 0 && value.Length > input.MaxLength)
                value = value.Substring(0, input.MaxLength);
            Focus(input, true);
            // The whole value goes in with one assignment, so the app sees a single text change. A
            // keyboard on a device changes the text once per key.
            input.Text = value;
            Focus(input, false);
            return null;
        }

        string Pick(string argument)
        {
            Picker picker;
            string value;
            if (openPickers.LastOrDefault() is Picker open)
            {
                picker = open;
                value = argument;
            }
            else
            {
                if (Modal(out string busy))
                    return busy;
                Split(argument, out string target, out value);
                var found = Find(target, out string error, null, s => s.Element is Picker);
                if (found == null)
                    return error;
                picker = found.Element as Picker;
                if (picker == null)
                    return "'" + target + "' is not a picker";
                if (!picker.IsEnabled)
                    return "'" + target + "' is disabled";
            }
            int index = picker.Items.ToList().FindIndex(i => Matches(i, value));
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => i != null && i.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0)
                return "no item '" + value + "' in the picker: " + string.Join(" | ", picker.Items);
            picker.SelectedIndex = index;
            Close(picker);
            return null;
        }

        string Check(string argument)
        {
            if (Modal(out string busy))
                return busy;
            Split(argument, out string target, out string value);
            var found = Find(target, out string error, null, s => s.Element is CheckBox || s.Element is Switch);
            if (found == null)
                return error;
            bool? on = value == "" ? (bool?)null : value.Equals("on", StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "x";
            switch (found.Element)
            {
                case VisualElement visual when !visual.IsEnabled:
                    return "'" + target + "' is disabled";
                case CheckBox check:
                    check.IsChecked = on ?? !check.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = on ?? !toggle.IsToggled;
                    return null;
            }
            return "'" + target + "' is not a check box or a switch";
        }

        // The picker a date or time goes to: the one the app has open, else the one the argument names.
        string PickerFor<T>(string argument, string kind, out T picker, out string value) where T : View
        {
            picker = openPickers.LastOrDefault() as T;
            value = argument;
            if (picker != null)
                return null;
            if (Modal(out string busy))
                return busy;
            Split(argument, out string target, out value);
            var found = Find(target, out string error, null, s => s.Element is T);
            if (found == null)
                return error;
            picker = found.Element as T;
            return picker == null ? "'" + target + "' is not a " + kind + " picker" : null;
        }

        string Date(string argument)
        {
            string error = PickerFor(argument, "date", out DatePicker picker, out string value);
            if (error != null)
                return error;
            if (!DateTime.TryParseExact(value, new[] { "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return "a date is YYYY-MM-DD";
            if (date < picker.MinimumDate.Date || date > picker.MaximumDate.Date)
                return "the picker takes dates from " + AndroidDevice.Screen.DateText(picker.MinimumDate) + " to " + AndroidDevice.Screen.DateText(picker.MaximumDate);
            // Touched and chosen: the picker takes the focus and gives it up, as its dialog opens and closes.
            Focus(picker, true);
            picker.Date = date;
            Close(picker);
            return null;
        }

        string Time(string argument)
        {
            string error = PickerFor(argument, "time", out TimePicker picker, out string value);
            if (error != null)
                return error;
            if (!TimeSpan.TryParseExact(value, new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture, out var time))
                return "a time is HH:MM";
            picker.Time = time;
            Close(picker);
            return null;
        }

        string Hold(string target)
        {
            if (Modal(out string busy))
                return busy;
            var found = Find(target, out string error);
            if (found == null)
                return error;
            for (Element e = found.Element as Element ?? (found.Element as Cell)?.Parent; e != null && !(e is Page); e = e.Parent)
                if (TouchEffect.LongPress(e))
                    return null;
            return "nothing happens on a long press of '" + target + "'";
        }

        // drag ROW = TO: moves a row of a list that takes drags to the place of another row (or to position N).
        string Drag(string argument)
        {
            if (Modal(out string busy))
                return busy;
            Split(argument, out string target, out string to);
            var found = Find(target, out string error);
            if (found == null)
                return error;
            var row = found.RowIndex >= 0 ? found : found.Row;
            var move = row?.RowOwner?.GetType().GetMethod("MoveItem", new[] { typeof(int), typeof(int) });
            if (move == null)
                return "'" + target + "' is not in a list that can be reordered";
            int targetIndex;
            if (int.TryParse(to, out int position))
            {
                int rows = screen.Touchable.Count(s => s.RowOwner == row.RowOwner);
                if (position < 1 || position > rows)
                    return "no position " + position + " in the list: 1 to " + rows;
                targetIndex = position - 1;
            }
            else
            {
                var other = Find(to, out error, s => s.RowOwner == row.RowOwner || s.Row?.RowOwner == row.RowOwner);
                if (other == null)
                    return error;
                targetIndex = other.RowIndex >= 0 ? other.RowIndex : other.Row.RowIndex;
            }
            move.Invoke(row.RowOwner, new object[] { row.RowIndex, targetIndex });
            return null;
        }

        string SelectTab(string name)
        {
            if (Modal(out string busy))
                return busy;
            var tabs = AndroidPlatform.VisiblePages.OfType<TabbedPage>().LastOrDefault();
            if (tabs == null)
                return "no tabs on screen";
            var page = tabs.Children.FirstOrDefault(p => Matches(p.Title, name)) ?? tabs.Children.FirstOrDefault(p => Contains(p.Title, name));
            if (page == null)
                return "no tab '" + name + "': " + string.Join(" | ", tabs.Children.Select(p => p.Title));
            tabs.CurrentPage = page;
            return null;
        }

        string Back()
        {
            if (gallery != null)
            {
                var open = gallery;
                gallery = null;
                open.Picked.SetResult(null);
                return null;
            }
            if (AndroidPlatform.Dialogs.Count > 0)
                return Answer(null);
            if (openPickers.Count > 0)
            {
                Close(openPickers.Last());
                return null;
            }
            if (popups.Count > 0)
            {
                popups.Last().Dismiss(null);
                return null;
            }
            activity.OnBackPressed();
            return null;
        }

        // answer BUTTON for alerts and action sheets; answer TEXT for a prompt (its cancel button cancels).
        // With no answer (back), the dialog is cancelled.
        string Answer(string answer)
        {
            var dialog = AndroidPlatform.Dialogs.FirstOrDefault();
            if (dialog == null)
                return "no alert on screen";
            switch (dialog)
            {
                case AlertArguments alert:
                    if (answer != null && alert.Accept != null && Matches(alert.Accept, answer))
                        alert.SetResult(true);
                    else if (answer == null || Matches(alert.Cancel, answer))
                        alert.SetResult(false);
                    else
                        return "the alert's buttons are " + string.Join(", ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null));
                    break;
                case ActionSheetArguments sheet:
                    var buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).ToList();
                    string chosen = answer == null ? sheet.Cancel : buttons.FirstOrDefault(b => Matches(b, answer));
                    if (answer != null && chosen == null)
                        return "the choices are " + string.Join(", ", buttons);
                    sheet.SetResult(chosen);
                    break;
                case PromptArguments prompt:
                    if (answer == null || Matches(prompt.Cancel, answer))
                        prompt.SetResult(null);
                    else
                        prompt.SetResult(prompt.MaxLength >= 0 && answer.Length > prompt.MaxLength ? answer.Substring(0, prompt.MaxLength) : answer);
                    break;
            }
            AndroidPlatform.Dialogs.Remove(dialog);
            return null;
        }

        string Photo(string path)
        {
            if (gallery == null)
                return "the gallery is not open";
            // Any existing file is accepted, whatever its type. A real gallery offers only images.
            if (!File.Exists(path))
                return "no file " + path;
            var open = gallery;
            gallery = null;
            open.Picked.SetResult(Path.GetFullPath(path));
            return null;
        }

        // push TITLE|BODY, or push KEY=VALUE|KEY=VALUE: a push message with that data reaches the app
        // (TITLE and BODY under the keys the app's back-end sends them in: "titolo" and "corpo").
        string Push(string argument)
        {
            var data = new Dictionary<string, object> { ["titolo"] = "", ["corpo"] = "" };
            var parts = argument.Split('|');
            for (int i = 0; i < parts.Length; i++)
            {
                int equals = parts[i].IndexOf('=');
                if (equals > 0)
                    data[parts[i].Substring(0, equals).Trim()] = parts[i].Substring(equals + 1).Trim();
                else
                    data[i == 0 ? "titolo" : "corpo"] = parts[i].Trim();
            }
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.ReceiveMessage(data);
            return null;
        }

        // ---- popups and pickers: what the platform puts over the page ----

        void IPopupHost.Show(Popup popup) => popups.Add(popup);

        void IPopupHost.Dismissed(Popup popup) => popups.Remove(popup);

        // ---- the phone's own apps: browser, dialer and maps, gallery, notifications, calendar ----

        sealed class Gallery
        {
            public string Title;
            public TaskCompletionSource<string> Picked = new TaskCompletionSource<string>();
        }

        void IDeviceHost.Open(string uri) => Report("open " + uri);

        Task<string> IDeviceHost.PickPhoto(string title)
        {
            gallery?.Picked.TrySetResult(null);
            gallery = new Gallery { Title = title };
            return gallery.Picked.Task;
        }

        void INotificationHost.Show(NotificationRequest request) =>
            Report("notification: " + request.Title + " — " + request.Description);

        void INotificationHost.Cancel(int notificationId) => Report("notification " + notificationId + " removed");

        IList<Calendar> ICalendarHost.GetCalendars() => calendars;

        void ICalendarHost.SaveEvent(Calendar calendar, CalendarEvent calendarEvent)
        {
            // The event is not stored anywhere. It only appears as a "»" line on the next screen,
            // so nothing the app reads back will contain it.
            Report("calendar " + calendar.Name + ": " + calendarEvent.Name + ", " + calendarEvent.Start.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)
                + "–" + calendarEvent.End.ToString("HH:mm", CultureInfo.InvariantCulture) + (string.IsNullOrWhiteSpace(calendarEvent.Location) ? "" : ", " + calendarEvent.Location)
                + string.Concat((calendarEvent.Reminders ?? new List<CalendarEventReminder>()).Select(r => ", reminder " + r.TimeBefore.TotalMinutes + " min before")));
        }

        // A picker the app focuses from code opens its dialog, as on Android.
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, object> watched = new System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, object>();

        void WatchPickers()
        {
            foreach (var root in AndroidPlatform.VisiblePages.Cast<Element>().Concat(popups.Select(p => p.Content)).Where(e => e != null))
                foreach (var element in ((IElementController)root).Descendants().OfType<VisualElement>())
                    if ((element is Picker || element is DatePicker || element is TimePicker) && !watched.TryGetValue(element, out _))
                    {
                        watched.Add(element, null);
                        element.FocusChangeRequested += (s, e) =>
                        {
                            var picker = (VisualElement)s;
                            if (!e.Focus || current == null || current.openPickers.Contains(picker))
                                return;
                            e.Result = true;
                            Focus(picker, true);
                            current.openPickers.Add(picker);
                        };
                    }
        }

        void Close(VisualElement picker)
        {
            if (openPickers.Remove(picker) || picker.IsFocused)
                Focus(picker, false);
        }

        static void Focus(VisualElement element, bool focused) =>
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        // ---- finding what a command names ----

        // Alerts and pickers cover the screen: nothing else takes a touch until they are answered.
        bool Modal(out string message)
        {
            message = gallery != null ? "the gallery is open: pick a photo (photo PATH) or go back"
                : AndroidPlatform.Dialogs.Count > 0 ? "an alert is open: answer it (answer BUTTON)"
                : openPickers.Count > 0 ? "a picker is open: choose (pick, date, time) or go back"
                : null;
            return message != null;
        }

        /// <summary>
        /// Finds what TARGET names: an x:Name, a text, a placeholder, a title; "ROW > TARGET" looks inside
        /// the row whose text holds ROW; "TARGET#N" takes the N-th match. Exact matches come first, then
        /// beginnings, then any part of the text. A command that sets a control looks only at controls of its kind.
        /// </summary>
        Shown Find(string target, out string error, Func<Shown, bool> filter = null, Func<Shown, bool> kind = null)
        {
            error = null;
            IEnumerable<Shown> candidates = screen.Touchable.Where(s => s.Keys.Length > 0);
            if (filter != null)
                candidates = candidates.Where(filter);
            int gt = target.LastIndexOf(" > ", StringComparison.Ordinal);
            if (gt > 0)
            {
                string rowText = target.Substring(0, gt).Trim();
                var rows = candidates.Where(s => s.RowIndex >= 0 && Contains(s.Keys[0], rowText)).ToList();
                if (rows.Count == 0)
                {
                    error = "no row with '" + rowText + "' on screen";
                    return null;
                }
                candidates = rows.SelectMany(r => new[] { r }.Concat(r.Parts));
                target = target.Substring(gt + 3).Trim();
            }
            int nth = 1;
            int hash = target.LastIndexOf('#');
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out int n) && n > 0)
            {
                nth = n;
                target = target.Substring(0, hash).Trim();
            }
            var list = candidates.Where(kind ?? (s => true)).ToList();
            foreach (var test in new Func<string, bool>[] { k => Matches(k, target), k => k.StartsWith(target, StringComparison.OrdinalIgnoreCase), k => Contains(k, target) })
            {
                // Views before whole rows: a touch lands on a view, and reaches its row from there.
                var matches = list.Where(s => s.RowIndex < 0 && s.Keys.Any(test)).Concat(list.Where(s => s.RowIndex >= 0 && s.Keys.Any(test))).ToList();
                if (matches.Count >= nth)
                    return matches[nth - 1];
            }
            error = "nothing called '" + target + "' on screen";
            return null;
        }

        static string Last(string target)
        {
            int gt = target.LastIndexOf(" > ", StringComparison.Ordinal);
            return gt > 0 ? target.Substring(gt + 3).Trim() : target;
        }

        static bool Matches(string text, string target) =>
            text != null && string.Equals(Normal(text), Normal(target), StringComparison.OrdinalIgnoreCase);

        static bool Contains(string text, string target) =>
            text != null && Normal(text).IndexOf(Normal(target), StringComparison.OrdinalIgnoreCase) >= 0;

        static string Normal(string text) => string.Join(" ", (text ?? "").Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));

        // "TARGET = VALUE", or "TARGET VALUE" when the target is one word.
        static void Split(string argument, out string target, out string value)
        {
            int equals = argument.IndexOf(" = ", StringComparison.Ordinal);
            if (equals < 0 && argument.EndsWith(" =", StringComparison.Ordinal))
                equals = argument.Length - 2;   // "TARGET =": an empty value (the line's end is trimmed)
            if (equals >= 0)
            {
                target = argument.Substring(0, equals).Trim();
                value = equals + 3 <= argument.Length ? argument.Substring(equals + 3) : "";
                return;
            }
            int space = argument.IndexOf(' ');
            target = space < 0 ? argument : argument.Substring(0, space);
            value = space < 0 ? "" : argument.Substring(space + 1);
        }
    }
}
