// Stand-in for Xamarin.CommunityToolkit's popup extensions, written from the app's callers.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>Hands the popup to the device and returns without waiting for it.</summary>
        public static void ShowPopup(this INavigation navigation, Popup popup) => Show(popup);

        /// <summary>Hands the popup to the device and completes with the value it is dismissed with.</summary>
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            Show(popup);
            return popup.Result;
        }

        static void Show(Popup popup)
        {
            var host = DependencyService.Get<IPopupHost>();
            if (host != null)
                host.Show(popup);
            else
                Console.WriteLine("[popup] " + popup.GetType().Name);
        }
    }
}
