// Stand-in for Android: the OS types an Android head uses (activity, bundle, intent, resources, build, permissions).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    /// <summary>The application's context: its files folder is the phone's data folder for this app.</summary>
    public static class Application
    {
        public static Context Context { get; internal set; } = new Context();
    }

    public class Activity : Context
    {
        // Permissions the user granted to this app; they stay granted for the app's life.
        static readonly HashSet<string> granted = new HashSet<string>();

        public Intent Intent { get; set; } = new Intent();
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsFinishing { get; private set; }

        /// <summary>Raised when the activity finishes (back at the root): the device leaves the app.</summary>
        public event EventHandler Finished;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void OnBackPressed() => Finish();

        /// <summary>The activity closes: it stops, and the user is back on the launcher.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            OnStop();
            Finished?.Invoke(this, EventArgs.Empty);
        }

        public override Permission CheckSelfPermission(string permission) =>
            granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>The phone's user grants what the app asks; the answer comes back on the main thread.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                granted.Add(permissions[i]);
                results[i] = Permission.Granted;
            }
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        // The lifecycle calls Android makes on the activity.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformStop() => OnStop();
    }
}

namespace Android.Content
{
    public class Context
    {
        Resources resources;
        readonly Configuration configuration;

        public Context() : this(new Configuration()) { }

        Context(Configuration configuration) => this.configuration = configuration;

        /// <summary>The app's private files folder (set by the device).</summary>
        /// <summary>The app's package: here the namespace of the launched activity.</summary>
        public string PackageName => GetType().Namespace?.ToLowerInvariant();
        public Java.IO.File FilesDir => new Java.IO.File(Android.OS.Environment.DataDirectory);

        public virtual Resources Resources => resources ??= new Resources(configuration);

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => new Context(overrideConfiguration);

        public virtual Permission CheckSelfPermission(string permission) => Permission.Denied;
    }

    public class Intent
    {
        public string Action { get; set; }
        public IDictionary<string, string> Extras { get; } = new Dictionary<string, string>();
    }
}

namespace Android.Content.Res
{
    public class Configuration
    {
        public float FontScale { get; set; } = 1f;

        public void SetToDefaults() => FontScale = 1f;
    }

    public class Resources
    {
        public Resources(Configuration configuration) => Configuration = configuration;

        public Configuration Configuration { get; private set; }

        /// <summary>A 6.4" phone: 1080x2340 pixels at 440 dpi.</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.75f };

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) => Configuration = config;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { SV2 = 32, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 13.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        /// <summary>Where this app's private files live on the phone; the device sets it at start.</summary>
        public static string DataDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Library resource ids are merged into the app's at build time here: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Views
{
    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public View DecorView { get; } = new View();

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }

    public enum StatusBarVisibility { Visible = 0 }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LightStatusBar = 0x2000 }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View { }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) => AbsolutePath = path;

        public string AbsolutePath { get; }
    }
}
