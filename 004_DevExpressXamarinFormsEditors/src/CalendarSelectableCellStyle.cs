/*
 * Base style for calendar cells that can be selected or disabled. It holds background, text color
 * and font settings for both states, plus an ellipse background for the selected state, all as
 * bindable properties. The day, month and year subclasses each override CreateDefaultStyle to name
 * their theme defaults, and the day style adds settings for today's cell. Rendering reads the
 * internal Actual getters rather than the public ones. Each returns the value set on this
 * instance, or, when IsSet is false, the same property of DefaultStyle viewed as a
 * CalendarSelectableCellStyle. A user style therefore needs to set only the values it changes.
 */
using Xamarin.Forms;
using DevExpress.XamarinForms.Core.Internal;
using System.Linq.Expressions;
namespace DevExpress.XamarinForms.Editors
{
    public abstract class CalendarSelectableCellStyle : CalendarCellStyle
    {
        /// <summary>
        /// This registrar is private to this class, so its registrations are separate from the
        /// registrar in CalendarDayCellStyle. Each property is created from a lambda that selects
        /// its wrapper property below.
        /// </summary>
        private static readonly BindableRegistrar<CalendarSelectableCellStyle> registrar = BindableRegistrar.New<CalendarSelectableCellStyle>();
        public static readonly BindableProperty SelectedBackgroundColorProperty = registrar.Create(it => it.SelectedBackgroundColor).AsProperty();
        public static readonly BindableProperty SelectedEllipseBackgroundColorProperty = registrar.Create(it => it.SelectedEllipseBackgroundColor).AsProperty();
        public static readonly BindableProperty SelectedTextColorProperty = registrar.Create(it => it.SelectedTextColor).AsProperty();

        public static readonly BindableProperty DisabledBackgroundColorProperty = registrar.Create(it => it.DisabledBackgroundColor).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty = registrar.Create(it => it.DisabledTextColor).AsProperty();

        public static readonly BindableProperty SelectedFontFamilyProperty = registrar.Create(it => it.SelectedFontFamily).AsProperty();
        public static readonly BindableProperty SelectedFontSizeProperty = registrar.Create(it => it.SelectedFontSize).AsProperty();
        public static readonly BindableProperty SelectedFontAttributesProperty = registrar.Create(it => it.SelectedFontAttributes).AsProperty();

        public static readonly BindableProperty DisabledFontFamilyProperty = registrar.Create(it => it.DisabledFontFamily).AsProperty();
        public static readonly BindableProperty DisabledFontSizeProperty = registrar.Create(it => it.DisabledFontSize).AsProperty();
        public static readonly BindableProperty DisabledFontAttributesProperty = registrar.Create(it => it.DisabledFontAttributes).AsProperty();

        /// <summary>
        /// The constructor is protected on an abstract class, so instances are created only through
        /// subclasses such as the day, month and year styles.
        /// </summary>
        protected CalendarSelectableCellStyle() { }

        /// <summary>
        /// Unlike the selected settings, the disabled settings have no ellipse color, so there is
        /// no disabled ellipse value to resolve.
        /// </summary>
        public Color DisabledBackgroundColor { get { return (Color)GetValue(DisabledBackgroundColorProperty); } set { SetValue(DisabledBackgroundColorProperty, value); } }
        public Color DisabledTextColor { get { return (Color)GetValue(DisabledTextColorProperty); } set { SetValue(DisabledTextColorProperty, value); } }

        public Color SelectedBackgroundColor { get { return (Color)GetValue(SelectedBackgroundColorProperty); } set { SetValue(SelectedBackgroundColorProperty, value); } }
        public Color SelectedEllipseBackgroundColor { get { return (Color)GetValue(SelectedEllipseBackgroundColorProperty); } set { SetValue(SelectedEllipseBackgroundColorProperty, value); } }
        public Color SelectedTextColor { get { return (Color)GetValue(SelectedTextColorProperty); } set { SetValue(SelectedTextColorProperty, value); } }

        public string SelectedFontFamily { get { return (string)GetValue(SelectedFontFamilyProperty); } set { SetValue(SelectedFontFamilyProperty, value); } }
        /// <summary>
        /// FontSizeConverter lets XAML supply a named size or a number; the disabled font size
        /// below uses the same converter.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double SelectedFontSize { get { return (double)GetValue(SelectedFontSizeProperty); } set { SetValue(SelectedFontSizeProperty, value); } }
        public FontAttributes SelectedFontAttributes { get { return (FontAttributes)GetValue(SelectedFontAttributesProperty); } set { SetValue(SelectedFontAttributesProperty, value); } }

        public string DisabledFontFamily { get { return (string)GetValue(DisabledFontFamilyProperty); } set { SetValue(DisabledFontFamilyProperty, value); } }
        [TypeConverter(typeof(FontSizeConverter))]
        public double DisabledFontSize { get { return (double)GetValue(DisabledFontSizeProperty); } set { SetValue(DisabledFontSizeProperty, value); } }
        public FontAttributes DisabledFontAttributes { get { return (FontAttributes)GetValue(DisabledFontAttributesProperty); } set { SetValue(DisabledFontAttributesProperty, value); } }

        /// <summary>
        /// DefaultStyle comes from the base class. The as cast yields null when it is not a
        /// CalendarSelectableCellStyle, and then every Actual getter below throws for any property
        /// not set on this instance.
        /// </summary>
        CalendarSelectableCellStyle DefaultSelectableStyle { get { return DefaultStyle as CalendarSelectableCellStyle; }}
        
        /// <summary>
        /// Example: a style that sets only SelectedTextColor returns it from
        /// ActualSelectedTextColor. ActualDisabledBackgroundColor, which is unset, returns the
        /// default style's DisabledBackgroundColor. The fallback is decided per property, not for
        /// the style as a whole.
        /// </summary>
        internal Color ActualDisabledBackgroundColor { get { return IsSet(DisabledBackgroundColorProperty) ? DisabledBackgroundColor : DefaultSelectableStyle.DisabledBackgroundColor; } }
        internal Color ActualDisabledTextColor { get { return IsSet(DisabledTextColorProperty) ? DisabledTextColor : DefaultSelectableStyle.DisabledTextColor; } }
        internal Color ActualSelectedBackgroundColor { get { return IsSet(SelectedBackgroundColorProperty) ? SelectedBackgroundColor : DefaultSelectableStyle.SelectedBackgroundColor; } }
        internal Color ActualSelectedEllipseBackgroundColor { get { return IsSet(SelectedEllipseBackgroundColorProperty) ? SelectedEllipseBackgroundColor : DefaultSelectableStyle.SelectedEllipseBackgroundColor; } }
        internal Color ActualSelectedTextColor { get { return IsSet(SelectedTextColorProperty) ? SelectedTextColor : DefaultSelectableStyle.SelectedTextColor; } }
        internal string ActualSelectedFontFamily { get { return IsSet(SelectedFontFamilyProperty) ? SelectedFontFamily : DefaultSelectableStyle.SelectedFontFamily; } }
        internal double ActualSelectedFontSize { get { return IsSet(SelectedFontSizeProperty) ? SelectedFontSize : DefaultSelectableStyle.SelectedFontSize; } }
        internal FontAttributes ActualSelectedFontAttributes { get { return IsSet(SelectedFontAttributesProperty) ? SelectedFontAttributes : DefaultSelectableStyle.SelectedFontAttributes; } }
        internal string ActualDisabledFontFamily { get { return IsSet(DisabledFontFamilyProperty) ? DisabledFontFamily : DefaultSelectableStyle.DisabledFontFamily; } }
        internal double ActualDisabledFontSize { get { return IsSet(DisabledFontSizeProperty) ? DisabledFontSize : DefaultSelectableStyle.DisabledFontSize; } }
        internal FontAttributes ActualDisabledFontAttributes { get { return IsSet(DisabledFontAttributesProperty) ? DisabledFontAttributes : DefaultSelectableStyle.DisabledFontAttributes; } }
    }
}
