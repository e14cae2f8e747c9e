/*
 * A calendar year cell style whose IsDefault override returns true.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class CalendarDefaultYearCellStyle : CalendarYearCellStyle {
        protected override bool IsDefault => true;
    }
}
