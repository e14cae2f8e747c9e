/*
 * Describes how a calendar draws day cells, adding colors and font settings for today's cell to
 * the selected and disabled settings inherited from CalendarSelectableCellStyle. Every setting is
 * a bindable property that is read and written through GetValue and SetValue. Rendering reads the
 * internal Actual getters. Each one returns this instance's value when IsSet reports one, and
 * otherwise reads the same property from DefaultStyle, whose theme default this class names in
 * CreateDefaultStyle.
 */
using Xamarin.Forms;
using DevExpress.XamarinForms.Core.Internal;
using System.Linq.Expressions;

namespace DevExpress.XamarinForms.Editors
{
    public class CalendarDayCellStyle : CalendarSelectableCellStyle
    {
        /// <summary>
        /// Registrar for this type only. Each BindableProperty below is created from a lambda that
        /// selects its matching wrapper property.
        /// </summary>
        static readonly BindableRegistrar<CalendarDayCellStyle> registrar = BindableRegistrar.New<CalendarDayCellStyle>();
        public static readonly BindableProperty TodayBackgroundColorProperty = registrar.Create(it => it.TodayBackgroundColor).AsProperty();
        public static readonly BindableProperty TodayEllipseBackgroundColorProperty = registrar.Create(it => it.TodayEllipseBackgroundColor).AsProperty();
        public static readonly BindableProperty TodayTextColorProperty = registrar.Create(it => it.TodayTextColor).AsProperty();

        public static readonly BindableProperty TodayFontFamilyProperty = registrar.Create(it => it.TodayFontFamily).AsProperty();
        public static readonly BindableProperty TodayFontSizeProperty = registrar.Create(it => it.TodayFontSize).AsProperty();
        public static readonly BindableProperty TodayFontAttributesProperty = registrar.Create(it => it.TodayFontAttributes).AsProperty();

        public CalendarDayCellStyle() { }

        public Color TodayBackgroundColor { get { return (Color)GetValue(TodayBackgroundColorProperty); } set { SetValue(TodayBackgroundColorProperty, value); } }
        public Color TodayEllipseBackgroundColor { get { return (Color)GetValue(TodayEllipseBackgroundColorProperty); } set { SetValue(TodayEllipseBackgroundColorProperty, value); } }
        public Color TodayTextColor { get { return (Color)GetValue(TodayTextColorProperty); } set { SetValue(TodayTextColorProperty, value); } }

        public string TodayFontFamily { get { return (string)GetValue(TodayFontFamilyProperty); } set { SetValue(TodayFontFamilyProperty, value); } }
        /// <summary>
        /// FontSizeConverter lets XAML give this size as a named size as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double TodayFontSize { get { return (double)GetValue(TodayFontSizeProperty); } set { SetValue(TodayFontSizeProperty, value); } }
        public FontAttributes TodayFontAttributes { get { return (FontAttributes)GetValue(TodayFontAttributesProperty); } set { SetValue(TodayFontAttributesProperty, value); } }

        /// <summary>
        /// This uses as, so if DefaultStyle is not a CalendarDayCellStyle the result is null, and
        /// any Actual getter whose property is unset throws.
        /// </summary>
        CalendarDayCellStyle DefaultDayCellStyle { get { return DefaultStyle as CalendarDayCellStyle; } }
        internal Color ActualTodayBackgroundColor { get { return IsSet(TodayBackgroundColorProperty) ? TodayBackgroundColor : DefaultDayCellStyle.TodayBackgroundColor; } }
        internal Color ActualTodayEllipseBackgroundColor { get { return IsSet(TodayEllipseBackgroundColorProperty) ? TodayEllipseBackgroundColor : DefaultDayCellStyle.TodayEllipseBackgroundColor; } }
        /// <summary>
        /// Example: if TodayTextColor is never set, this returns the default style's
        /// TodayTextColor; after it is set to Color.Red, this returns Color.Red.
        /// </summary>
        internal Color ActualTodayTextColor { get { return IsSet(TodayTextColorProperty) ? TodayTextColor : DefaultDayCellStyle.TodayTextColor; } }
        internal string ActualTodayFontFamily { get { return IsSet(TodayFontFamilyProperty) ? TodayFontFamily : DefaultDayCellStyle.TodayFontFamily; } }
        internal double ActualTodayFontSize { get { return IsSet(TodayFontSizeProperty) ? TodayFontSize : DefaultDayCellStyle.TodayFontSize; } }
        internal FontAttributes ActualTodayFontAttributes { get { return IsSet(TodayFontAttributesProperty) ? TodayFontAttributes : DefaultDayCellStyle.TodayFontAttributes; } }

        protected override CalendarCellStyle CreateDefaultStyle()
        {
            return new Themes.CalendarDefaultDayCellStyle();
        }
    }
}
