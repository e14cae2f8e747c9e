/*
 * Declares a static helper class whose static constructor has an empty body.
 */
namespace DevExpress.XamarinForms.Editors.Internal {
    public static class CalendarsHelper {
        static CalendarsHelper() {
        }
    }
}
