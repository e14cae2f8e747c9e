/*
 * Style for month cells; CreateDefaultStyle supplies the month theme's defaults as fallback
 * values.
 */
namespace DevExpress.XamarinForms.Editors
{
    public class CalendarMonthCellStyle : CalendarSelectableCellStyle
    {
        protected override CalendarCellStyle CreateDefaultStyle()
        {
            return new Themes.CalendarDefaultMonthCellStyle();
        }
    }
}
