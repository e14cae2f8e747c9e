/*
 * A day-of-week cell style whose IsDefault override returns true.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class CalendarDefaultDayOfWeekCellStyle : CalendarDayOfWeekCellStyle {
        protected override bool IsDefault => true;
    }
}
