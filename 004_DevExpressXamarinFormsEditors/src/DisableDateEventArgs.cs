/*
 * Event data that lets a handler mark one calendar date as disabled by setting IsDisabled.
 */
using System;

namespace DevExpress.XamarinForms.Editors {

    public class DisableDateEventArgs {
        public DateTime Date { get; }

        public bool IsDisabled { get; set; }

        internal DisableDateEventArgs(DateTime date) {
            Date = date;
        }
    }
}
