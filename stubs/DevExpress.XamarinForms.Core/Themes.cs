// Stand-in for DevExpress's core theme classes (StylesCore, ThemeLoader, ThemeManager), written from 004's callers.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Themes {
    /// <summary>
    /// Shared styles merged into the editor themes; the theme colours live in 004's theme files.
    /// </summary>
    public class StylesCore : ResourceDictionary {
    }

    public class ThemeLoader<T> where T : ResourceDictionary, new() {
        public static ThemeLoader<T> Instance { get; } = new ThemeLoader<T>();
        Application loadedInto;

        /// <summary>
        /// Merges one T into the running application's resources; repeated calls for the same
        /// application do nothing, and with no application yet there is nothing to load into.
        /// </summary>
        public void LoadTheme() {
            Application application = Application.Current;
            if(application == null || application == loadedInto)
                return;
            application.Resources.MergedDictionaries.Add(new T());
            loadedInto = application;
        }
    }

    public static class ThemeManager {
        /// <summary>
        /// Theme switching is not part of this stand-in, so no refresh is ever in progress.
        /// </summary>
        public static bool IsRefreshing => false;
        /// <summary>
        /// Styles keep the values they are given; no theme values are pushed into them.
        /// </summary>
        public static void Initialize(Element element) {
        }
    }
}
