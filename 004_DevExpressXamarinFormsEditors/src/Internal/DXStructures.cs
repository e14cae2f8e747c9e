/*
 * Holds shared Thickness and CornerRadius values with -1 on every side, which the names mark as
 * null values.
 */
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Internal {
    internal static class DXThickness {
        public static Thickness NullThickness = new Thickness(-1);
    }
    internal static class DXCornerRadius {
        public static CornerRadius NullCornerRadius = new CornerRadius(-1);
    }
}
