/*
 * Works out the final look of a calendar cell from its style. The base class copies the style's
 * actual colors and font and sets a padding of 2. The selectable subclass then overrides these by
 * state in a fixed order: selected first, otherwise disabled or trailing. For day cells the today
 * look is applied last unless the cell is selected. Month and year cells widen the padding to 8.
 */
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    internal class CellViewInfo {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        internal Thickness Padding { get; set; }
        internal string DisplayText { get; set; }

        internal CellViewInfo(CalendarCellStyle style) {
            BackgroundColor = style.ActualBackgroundColor;
            TextColor = style.ActualTextColor;
            FontAttributes = style.ActualFontAttributes;
            FontFamily = style.ActualFontFamily;
            FontSize = style.ActualFontSize;
            Padding = new Thickness(2);
        }

        /// <summary>
        /// Header cells take the base styling from the header style and add the header's display
        /// text.
        /// </summary>
        internal CellViewInfo(HeaderData cellData, CalendarHeaderStyle style) : this(style) {
            DisplayText = cellData.DisplayText;
        }
    }

    internal class SelectableCellViewInfo : CellViewInfo {
        public Color EllipseBackgroundColor { get; set; }

        /// <summary>
        /// Selected wins and returns early. Only the selected and today paths set
        /// EllipseBackgroundColor; otherwise it keeps its default.
        /// </summary>
        internal SelectableCellViewInfo(CalendarCellData cellData, CalendarSelectableCellStyle style) : base(style) {
            if(cellData.IsSelected) {
                BackgroundColor = style.ActualSelectedBackgroundColor;
                TextColor = style.ActualSelectedTextColor;
                FontSize = style.ActualSelectedFontSize;
                FontAttributes = style.ActualSelectedFontAttributes;
                FontFamily = style.ActualSelectedFontFamily;
                EllipseBackgroundColor = style.ActualSelectedEllipseBackgroundColor;
                return;
            }
            // Trailing cells get the disabled look even when they are enabled.
            if(cellData.IsDisabled || cellData.IsTrailing) {
                BackgroundColor = style.ActualDisabledBackgroundColor;
                TextColor = style.ActualDisabledTextColor;
                FontSize = style.ActualDisabledFontSize;
                FontAttributes = style.ActualDisabledFontAttributes;
                FontFamily = style.ActualDisabledFontFamily;
            }
        }

        /// <summary>
        /// The cast picks the general constructor instead of recursing into this overload. Today
        /// styling runs after it, so it also replaces a disabled or trailing look. The comparison
        /// is exact, so a Date that carries a time of day never counts as today.
        /// </summary>
        internal SelectableCellViewInfo(CalendarCellData cellData, CalendarDayCellStyle style) : this(cellData, (CalendarSelectableCellStyle)style) {
            if(cellData.Date == DateTime.Today && !cellData.IsSelected) {
                BackgroundColor = style.ActualTodayBackgroundColor;
                TextColor = style.ActualTodayTextColor;
                FontSize = style.ActualTodayFontSize;
                FontAttributes = style.ActualTodayFontAttributes;
                FontFamily = style.ActualTodayFontFamily;
                EllipseBackgroundColor = style.ActualTodayEllipseBackgroundColor;
            }
        }

        /// <summary>
        /// Set after the chained constructor, replacing the padding of 2 from the base class.
        /// </summary>
        internal SelectableCellViewInfo(CalendarCellData cellData, CalendarMonthCellStyle style) : this(cellData, (CalendarSelectableCellStyle)style) {
            Padding = new Thickness(8);
        }

        /// <summary>
        /// Same as the month overload: the shared state styling first, then a padding of 8.
        /// </summary>
        internal SelectableCellViewInfo(CalendarCellData cellData, CalendarYearCellStyle style) : this(cellData, (CalendarSelectableCellStyle)style) {
            Padding = new Thickness(8);
        }
    }
}
