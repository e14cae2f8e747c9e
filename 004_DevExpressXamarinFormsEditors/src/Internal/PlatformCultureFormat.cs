/*
 * Asks the platform culture service from DependencyService whether the culture uses 24-hour time;
 * a lookup that throws, or finds no service, yields null.
 */
using Xamarin.Forms;
using System.Resources;


namespace DevExpress.XamarinForms.Editors.Internal {
    internal static class PlatformCultureFormat {
        public static bool? Is24HourFormatCulture {
            get {
                IPlatformCultureService instance;
                try {
                    instance = DependencyService.Get<IPlatformCultureService>();
                } catch {
                    return default(bool?);
                }
                if(instance != null)
                    return instance.Is24HourFormatCulture;
                return default(bool?);
            }
        }
    }
}
