using barberbooking.Data;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(barberbooking.Droid.AppRatingAndroid))]
namespace barberbooking.Droid
{
    /// <summary>
    /// Opens the app's page in the store, where the user rates it.
    /// </summary>
    public class AppRatingAndroid : IAppRating
    {
        public void RateApp()
        {
            Launcher.OpenAsync("market://details?id=" + Android.App.Application.Context.PackageName);
        }
    }
}
