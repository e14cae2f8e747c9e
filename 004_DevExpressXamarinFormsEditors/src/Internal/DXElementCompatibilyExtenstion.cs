/*
 * Adds a PlatformSizeChanged extension on VisualElement that forwards straight to the element's
 * NativeSizeChanged.
 */
using Xamarin.Forms;


namespace DevExpress.XamarinForms.Editors.Internal {
    static class DXElementCompatibilyExtenstion {
        public static void PlatformSizeChanged(this VisualElement element) {
            element.NativeSizeChanged();
        }
        
    }
}
