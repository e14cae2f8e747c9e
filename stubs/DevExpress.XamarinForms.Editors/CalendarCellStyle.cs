// Stand-in for DevExpress's calendar cell style bases, written from 004's callers.
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// Look of one kind of calendar cell. A value left unset here is read from DefaultStyle, the
    /// theme's style of the same kind; a theme style is its own default.
    /// </summary>
    public abstract class CalendarCellStyle : Element {
        static readonly BindableRegistrar<CalendarCellStyle> registrar = BindableRegistrar.New<CalendarCellStyle>();
        public static readonly BindableProperty BackgroundColorProperty = registrar.Create(it => it.BackgroundColor).AsProperty();
        public static readonly BindableProperty TextColorProperty = registrar.Create(it => it.TextColor).AsProperty();
        public static readonly BindableProperty FontFamilyProperty = registrar.Create(it => it.FontFamily).AsProperty();
        public static readonly BindableProperty FontSizeProperty = registrar.Create(it => it.FontSize).AsProperty();
        public static readonly BindableProperty FontAttributesProperty = registrar.Create(it => it.FontAttributes).AsProperty();

        CalendarCellStyle defaultStyle;

        protected CalendarCellStyle() {
            if(IsDefault)
                ThemeManager.Initialize(this);
        }

        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }

        protected virtual bool IsDefault => false;
        protected abstract CalendarCellStyle CreateDefaultStyle();
        /// <summary>
        /// Created on first use and kept; never created for a theme style, which would otherwise
        /// create its own default without end.
        /// </summary>
        internal CalendarCellStyle DefaultStyle => IsDefault ? this : defaultStyle ?? (defaultStyle = CreateDefaultStyle());

        internal Color ActualBackgroundColor => IsSet(BackgroundColorProperty) ? BackgroundColor : DefaultStyle.BackgroundColor;
        internal Color ActualTextColor => IsSet(TextColorProperty) ? TextColor : DefaultStyle.TextColor;
        internal string ActualFontFamily => IsSet(FontFamilyProperty) ? FontFamily : DefaultStyle.FontFamily;
        internal double ActualFontSize => IsSet(FontSizeProperty) ? FontSize : DefaultStyle.FontSize;
        internal FontAttributes ActualFontAttributes => IsSet(FontAttributesProperty) ? FontAttributes : DefaultStyle.FontAttributes;
    }

    public class CalendarHeaderStyle : CalendarCellStyle {
        protected override CalendarCellStyle CreateDefaultStyle() => new Themes.CalendarDefaultHeaderStyle();
    }

    public class CalendarDayOfWeekCellStyle : CalendarCellStyle {
        protected override CalendarCellStyle CreateDefaultStyle() => new Themes.CalendarDefaultDayOfWeekCellStyle();
    }
}
