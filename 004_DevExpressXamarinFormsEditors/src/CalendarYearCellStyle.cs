namespace DevExpress.XamarinForms.Editors
{
    /// <summary>
    /// Has only the base Selected and Disabled values, with their defaults taken from the year
    /// theme style.
    /// </summary>
    public class CalendarYearCellStyle : CalendarSelectableCellStyle
    {
        protected override CalendarCellStyle CreateDefaultStyle()
        {
            return new Themes.CalendarDefaultYearCellStyle();
        }
    }
}
