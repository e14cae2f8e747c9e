// Stand-in for the Xamarin.Forms Android platform: Forms.Init, FormsAppCompatActivity and the services a platform installs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Activity = Android.App.Activity;
using Bundle = Android.OS.Bundle;
using Context = Android.Content.Context;
using Looper = Android.OS.Looper;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        /// <summary>Installs the platform: services, the phone's screen and idiom, system resources, dialogs.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Android.App.Application.Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            var metrics = activity.Resources.DisplayMetrics;
            Device.Info = new Platform.Android.AndroidDeviceInfo(metrics);
            // Android's rule: a smallest width of 600 dp or more is a tablet.
            Device.SetIdiom(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Ticker.SetDefault(new Platform.Android.LooperTicker());
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Platform.Android.Deserializer>();
            // No attribute types are given, so no renderers are registered. Forms.Init on Android
            // scans the app's assemblies for ExportRenderer and similar attributes.
            Registrar.RegisterAll(Array.Empty<Type>());
            Platform.Android.AndroidPlatform.SubscribeDialogs();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            Application.SetCurrentApplication(application);
            AndroidPlatform.Load(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (started)
                AndroidPlatform.Application?.SendResume();
            else
                AndroidPlatform.Application?.SendStart();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            AndroidPlatform.Application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (AndroidPlatform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    /// <summary>What the platform shows: the page chain on screen and the dialogs waiting for the user.</summary>
    public static class AndroidPlatform
    {
        static readonly object subscriber = new object();
        static readonly List<Page> appeared = new List<Page>();
        static bool idleHooked;

        public static Application Application { get; private set; }

        public static Activity Activity { get; private set; }

        /// <summary>Alerts, action sheets and prompts on screen, oldest first: AlertArguments, ActionSheetArguments or PromptArguments.</summary>
        public static List<object> Dialogs { get; } = new List<object>();

        /// <summary>A URI handed to the phone to open (Device.OpenUri).</summary>
        public static event Action<Uri> UriOpened;

        internal static void OpenUri(Uri uri) => UriOpened?.Invoke(uri);

        internal static void Load(Activity activity, Application application)
        {
            Activity = activity;
            Application = application;
            application.NavigationProxy.Inner = new PlatformNavigation();
            appeared.Clear();
            Dialogs.Clear();
            if (!idleHooked)
                Looper.MainLooper.AddIdleHandler(Render);
            idleHooked = true;
        }

        internal static void SubscribeDialogs()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) => Dialogs.Add(args));
        }

        /// <summary>The pages on screen, from the window's root to the innermost one shown.</summary>
        public static IReadOnlyList<Page> VisiblePages
        {
            get
            {
                var pages = new List<Page>();
                Page page = Application?.MainPage;
                if (page != null && page.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                while (page != null)
                {
                    pages.Add(page);
                    page = page is IPageContainer<Page> container ? container.CurrentPage
                        : page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail)
                        : null;
                }
                return pages;
            }
        }

        /// <summary>The page the user sees.</summary>
        public static Page CurrentPage => VisiblePages.LastOrDefault();

        /// <summary>Back goes to the topmost page; a navigation page pops. False when nothing handled it.</summary>
        internal static bool SendBackButtonPressed()
        {
            Page root = VisiblePages.FirstOrDefault();
            if (root == null)
                return false;
            if (root.SendBackButtonPressed())
                return true;
            if (Application.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return false;
        }

        // Pages with a renderer get their platform: every page of a navigation stack, every tab.
        static void Enable(Page page)
        {
            if (page == null)
                return;
            if (!page.IsPlatformEnabled)
                page.IsPlatformEnabled = true;
            switch (page)
            {
                case NavigationPage navigation:
                    foreach (var child in navigation.Pages)
                        Enable(child);
                    break;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children)
                        Enable(child);
                    break;
                case FlyoutPage flyout:
                    Enable(flyout.Flyout);
                    Enable(flyout.Detail);
                    break;
            }
        }

        // A renderer's pass after the messages: pages that came on screen appear and get their platform,
        // pages that left it disappear.
        static void Render()
        {
            if (Application == null)
                return;
            var visible = VisiblePages;
            foreach (var page in appeared.Where(p => !visible.Contains(p)).Reverse().ToList())
            {
                appeared.Remove(page);
                page.SendDisappearing();
            }
            Enable(Application.MainPage);
            foreach (var modal in Application.MainPage?.Navigation.ModalStack ?? new List<Page>())
                Enable(modal);
            foreach (var page in visible)
            {
                if (appeared.Contains(page))
                    continue;
                appeared.Add(page);
                page.SendAppearing();
            }
            // The views on screen get their platform too, and a page its layout at the screen's size.
            foreach (var page in visible)
            {
                foreach (var view in ((IElementController)page).Descendants().OfType<VisualElement>())
                    if (!view.IsPlatformEnabled)
                        view.IsPlatformEnabled = true;
                if (page.Bounds.Width <= 0)
                    page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
        }
    }

    /// <summary>The window's own navigation: modal pages go over everything; pushes need a NavigationPage.</summary>
    sealed class PlatformNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals;

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            modals.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals.LastOrDefault();
            if (page != null)
                modals.Remove(page);
            return Task.FromResult(page);
        }

        static Exception NotGlobal(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal("InsertPageBefore");
        public Task<Page> PopAsync() => throw NotGlobal("PopAsync");
        public Task<Page> PopAsync(bool animated) => throw NotGlobal("PopAsync");
        public Task PopToRootAsync() => throw NotGlobal("PopToRootAsync");
        public Task PopToRootAsync(bool animated) => throw NotGlobal("PopToRootAsync");
        public Task PushAsync(Page page) => throw NotGlobal("PushAsync");
        public Task PushAsync(Page page, bool animated) => throw NotGlobal("PushAsync");
        public void RemovePage(Page page) => throw NotGlobal("RemovePage");
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static AndroidPlatformServices installed;
        bool stopped;

        public AndroidPlatformServices()
        {
            // A new start ends the previous app's timers, as its process would have ended.
            if (installed != null)
                installed.stopped = true;
            installed = this;
        }

        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light, whereas the Android platform reports Dark when the system's night
        /// mode is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Android's text sizes in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here. The Android platform maps its named platform
        /// colors, such as the accent color, to the theme's colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile();

        public void OpenUriAction(Uri uri) => AndroidPlatform.OpenUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (!stopped && callback())
                    Looper.MainLooper.PostDelayed(Tick, interval);
            }
            Looper.MainLooper.PostDelayed(Tick, interval);
        }

        public void QuitApplication() => AndroidPlatform.Activity?.Finish();

        // No layout engine: native views take no room.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly Size pixels;
        readonly double density;

        public AndroidDeviceInfo(global::Android.Util.DisplayMetrics metrics)
        {
            pixels = new Size(metrics.WidthPixels, metrics.HeightPixels);
            density = metrics.Density;
            // Orientation is fixed at portrait and never changes. The Android platform updates it
            // on configuration changes such as a rotation.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => pixels;

        public override Size ScaledScreenSize => new Size(pixels.Width / density, pixels.Height / density);

        public override double ScalingFactor => density;
    }

    /// <summary>Animation frames, about 60 a second, on the main thread.</summary>
    sealed class LooperTicker : Ticker
    {
        bool enabled;

        // A console draws no frames between screens: animations are off, as on a phone whose animator scale is 0, so they end at once.
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            if (enabled)
                return;
            enabled = true;
            Looper.MainLooper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => enabled = false;

        void Frame()
        {
            if (!enabled)
                return;
            SendSignals(-1);
            if (enabled)
                Looper.MainLooper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
        }
    }

    /// <summary>The system's own resources: the app's styles use none.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so keys such as Device.Styles.BodyStyle or TitleStyle find
        /// nothing. Android's provider fills them from the theme's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties kept in the app's files.</summary>
    sealed class Deserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";

        static string Path => System.IO.Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, PropertyStoreFile);

        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(Path))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(Path))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            using (var stream = File.Create(Path))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's isolated storage: a folder in its files.</summary>
    sealed class IsolatedStorageFile : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, ".isolated", path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }
}
