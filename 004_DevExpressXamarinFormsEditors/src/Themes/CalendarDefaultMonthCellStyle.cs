/*
 * A calendar month cell style whose IsDefault override returns true.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class CalendarDefaultMonthCellStyle : CalendarMonthCellStyle {
        protected override bool IsDefault => true;
    }
}
