// Stand-in for Xamarin.CommunityToolkit's XCT helper, written from the app's callers.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>
        /// Nothing to set up on this device: calling it loads the toolkit assembly, so that XAML finds
        /// the toolkit's namespace.
        /// </summary>
        public static void Init()
        {
        }
    }
}
