/*
 * Event data for styling a day-of-week header cell, exposing the weekday stored in its
 * DayOfWeekCellData.
 */
using System;

namespace DevExpress.XamarinForms.Editors {
    public class CustomDayOfWeekCellStyleEventArgs : CustomCellStyleEventArgs<DayOfWeekCellData> {
        public DayOfWeek DayOfWeek {
            get { return Data.DayOfWeek; }
        }

        internal CustomDayOfWeekCellStyleEventArgs(CellViewInfo viewInfo, DayOfWeekCellData data)
            : base(viewInfo, data) {
        }
    }
}
