/*
 * A calendar header style whose IsDefault override returns true.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class CalendarDefaultHeaderStyle : CalendarHeaderStyle {
        protected override bool IsDefault => true;
    }
}
