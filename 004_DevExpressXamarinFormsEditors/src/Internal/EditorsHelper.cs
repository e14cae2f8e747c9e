/*
 * Gives static entry points that set the show-dialog flags of date and time edits, set a time
 * edit's format and finish an edit. It also decides whether a time format mode means 24-hour
 * display, reading the platform setting once and falling back to the culture pattern.
 */
using Xamarin.Forms;
using System.Resources;
using System.Globalization;
using System;

namespace DevExpress.XamarinForms.Editors.Internal {
    public static class EditorsHelper {
        static bool? is24CultureFormat;

        static EditorsHelper() {
            // Read once and cached; a null here means the platform gave no answer, which sends
            // Auto to the culture pattern.
            is24CultureFormat = PlatformCultureFormat.Is24HourFormatCulture;
        }
        public static void UpdateValueOnFocus(DateEdit edit, bool value) {
            edit.SetDateOnShowDialog = value;
        }
        public static void UpdateValueOnFocus(TimeEdit edit, bool value) {
            edit.SetTimeOnShowDialog = value;
        }
        public static void FinishEdit(EditBase editor) {
            editor.FinishEdit();
        }
        public static void SetFormat(TimeEdit edit, string value) {
            edit.Format = value;
        }
        public static bool GetIs24HourFormat(TimeFormatMode timeFormatMode) {
            bool is24HourFormat = timeFormatMode==TimeFormatMode.HourFormat24;
            if(timeFormatMode == TimeFormatMode.Auto) {
                // Auto uses the platform answer when there is one; otherwise a short-time pattern
                // containing an uppercase H counts as 24-hour, so "HH:mm" gives true and "h:mm tt"
                // gives false.
                is24HourFormat = (is24CultureFormat == null ? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H") : is24CultureFormat).Value;
            }
            return is24HourFormat;
        }
    }
}
