// Stand-in for small DevExpress core helpers (DXColor, FormatStringConverter, ReflectionUtils), written from their callers.
using System.Globalization;
using Xamarin.Forms;

namespace DevExpress.Utils {
    public static class DXColor {
        public static Color Transparent => Color.Transparent;
        /// <summary>
        /// Marks a colour left unset.
        /// </summary>
        public static Color NullColor => Color.Default;
    }
}

namespace DevExpress.Core {
    public static class FormatStringConverter {
        /// <summary>
        /// Takes either a composite format such as "{0:N2} €" or a plain numeric format such as "0.##".
        /// </summary>
        public static object GetFormattedValue(string format, decimal value, CultureInfo culture) {
            return format.Contains("{") ? string.Format(culture, format, value) : value.ToString(format, culture);
        }
    }
}

namespace DevExpress.XamarinForms.Core.Utils.Internal {
    public static class ReflectionUtils {
        /// <summary>
        /// Reads a public property by name; a null item or a missing property gives false and null.
        /// </summary>
        public static bool TryGetPropertyValue(object item, string propertyName, out object value) {
            value = null;
            var property = item?.GetType().GetProperty(propertyName);
            if(property == null)
                return false;
            value = property.GetValue(item);
            return true;
        }
    }
}

namespace DevExpress.XamarinForms.Core {
    public static class Initializer {
        public static void Init() {
        }
    }
}

namespace DevExpress.XamarinForms.Core.Native {
    /// <summary>
    /// The app imports this namespace; nothing from it is used.
    /// </summary>
    internal static class NativeNamespace {
    }
}
