/*
 * A calendar day cell style whose IsDefault override returns true.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class CalendarDefaultDayCellStyle : CalendarDayCellStyle {
        protected override bool IsDefault => true;
    }
}
