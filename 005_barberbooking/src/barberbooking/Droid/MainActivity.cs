/*
 * Starts the app on Android and hosts its Xamarin.Forms UI. OnCreate initializes the
 * local-notification channel, the DevExpress editors, Xamarin.Essentials and Xamarin.Forms, in
 * that order, before loading App and passing the launch intent to the Firebase push plugin. The
 * Resources override applies a default configuration, so resources are resolved without the
 * device's own configuration values. Each time the activity starts, OnStart collects the calendar,
 * exact-alarm and notification permissions that are still missing, and OnRequestPermissionsResult
 * passes the answers to Essentials.
 */
using System;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Android.Content.PM;
using Android.Content.Res;
using Plugin.LocalNotification;
using barberbooking;

namespace barberbooking.Droid
{
    /// <summary>
    /// The activity is declared portrait-only, but OnCreate switches tablets to landscape at
    /// runtime.
    /// </summary>
    [Android.App.Activity(Label = "Marco Ferrante", Icon = "@drawable/iconbarbershop", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Custom resource 
        /// </summary>
        public override Resources Resources
        {
            get
            {
                try
                {
                    var resources = base.Resources;
                    // SetToDefaults resets values such as font scale to 1.0, so the user's system
                    // font size setting does not scale the app.
                    var configuration = new Android.Content.Res.Configuration();
                    configuration.SetToDefaults();

                    // From API 25 a configuration context is created and its resources are
                    // returned; older versions overwrite the shared resources in place.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 25)
                        return CreateConfigurationContext(configuration).Resources;
                    else
                    {
                        resources.UpdateConfiguration(configuration, resources.DisplayMetrics);
                        return resources;
                    }
                }
                catch (System.Exception e)
                {
                    // If building the default configuration throws, the unmodified base resources
                    // are returned.
                    return base.Resources;
                }
                
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both layouts must be assigned before base.OnCreate, because the Forms activity
            // inflates them during creation.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(savedInstanceState);

            Plugin.LocalNotification.NotificationCenter.CreateNotificationChannel();
            
            DevExpress.XamarinForms.Editors.Initializer.Init();

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Forms must be initialized before LoadApplication creates App.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            LoadApplication(new App());
            // Passing the launch intent lets a notification tap that started the activity be
            // handled.
            FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
            if (Device.Idiom == TargetIdiom.Tablet)
                RequestedOrientation = ScreenOrientation.Landscape;
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials completes its pending permission requests from these results.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            var pending = new List<string>();
            try
            {
                // Calendar
                if (this.CheckSelfPermission("android.permission.WRITE_CALENDAR") != Permission.Granted)
                {
                    // Read access is requested along with write access, even if read access is
                    // already granted.
                    string[] permissions = new string[] { "android.permission.WRITE_CALENDAR" , "android.permission.READ_CALENDAR" };
                    pending.AddRange(permissions);
                }

            }

            catch(Exception e)
            {
                 
            }
            
            
            // If Android 12L
            if (Build.VERSION.SdkInt >= BuildVersionCodes.SV2)
            {
                // This check runs only on API 32 and later.
                if (this.CheckSelfPermission("android.permission.SCHEDULE_EXACT_ALARM") != Permission.Granted)
                {
                    string[] permissions = new string[] { "android.permission.SCHEDULE_EXACT_ALARM" };
                    pending.AddRange(permissions);
                }
      

                // The notification permission is requested only from API 33.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu && this.CheckSelfPermission("android.permission.POST_NOTIFICATIONS") != Permission.Granted)
                {
                    string[] permissions = new string[] {"android.permission.POST_NOTIFICATIONS"};
                    pending.AddRange(permissions);
                }
            }

            // Everything still missing is asked for in one request, with code 0.
            if (pending.Count > 0)
                this.RequestPermissions(pending.ToArray(), 0);
        }
    }
}
