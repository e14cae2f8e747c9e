/*
 * Paints the current activity's status bar with the given colour and switches its icons to dark
 * when light is true.
 */
using Android.App;
using Android.Views;
using barberbooking.Data;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(barberbooking.Droid.StatusBarChangeColorAndroid))]
namespace barberbooking.Droid
{
    /// <summary>
    /// Paints the activity's status bar; a light bar gets dark icons.
    /// </summary>
    public class StatusBarChangeColorAndroid : IStatusBarChangeColor
    {
        public void SetStatusBarColor(Color color, bool light)
        {
            Window window = ((Activity)Forms.Context).Window;
            window.SetStatusBarColor(color.ToAndroid());
            // The whole flag value is assigned, so other UI flags on the decor view are replaced;
            // false sets Visible, which is 0 and clears LightStatusBar.
            window.DecorView.SystemUiVisibility = light ? (StatusBarVisibility)SystemUiFlags.LightStatusBar : StatusBarVisibility.Visible;
        }
    }
}
