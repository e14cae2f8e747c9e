/*
 * Event data for styling a selectable calendar cell. The date and the selection and trailing flags
 * are read-only values from the cell data. The ellipse color is read and written through the
 * cell's view info.
 */
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public class CustomSelectableCellStyleEventArgs : CustomCellStyleEventArgs<CalendarCellData> {
        public DateTime Date {
            get { return Data.Date; }
        }

        /// <summary>
        /// Writes go straight into the SelectableCellViewInfo passed to the constructor, so a
        /// handler's change lands in that view info object.
        /// </summary>
        public Color EllipseBackgroundColor {
            get { return ViewInfo.EllipseBackgroundColor; }
            set { ViewInfo.EllipseBackgroundColor = value; }
        }

        public bool IsSelected {
            get { return Data.IsSelected; }
        }

        public bool IsTrailing {
            get { return Data.IsTrailing; }
        }

        SelectableCellViewInfo ViewInfo { get; }

        internal CustomSelectableCellStyleEventArgs(SelectableCellViewInfo viewInfo, CalendarCellData data)
            : base(viewInfo, data) {
            ViewInfo = viewInfo;
        }
    }
}
