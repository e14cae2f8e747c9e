/*
 * Holds a DXCalendar's themed appearance and layout settings as bindable properties. These cover
 * colors, padding, cell sizing and spacing, week start and trailing days, plus five nested cell
 * and header styles. Each Actual* property resolves a final value the same way: the calendar's own
 * value wins when that property has been set on the calendar, and the style's value is the
 * fallback. The calendar is not stored in a field but read back from Parent. The constructor
 * assigns Parent first and then creates the nested styles, each parented to that calendar.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public class DXCalendarStyle : Element {
        /// <summary>
        /// A single registrar creates every BindableProperty of this type; each lambda selects the
        /// wrapper property that the registration is tied to.
        /// </summary>
        static readonly BindableRegistrar<DXCalendarStyle> registrar = BindableRegistrar.New<DXCalendarStyle>();

        public static readonly BindableProperty BackgroundColorProperty = registrar.Create(it => it.BackgroundColor).AsProperty();
        public static readonly BindableProperty PaddingProperty = registrar.Create(it => it.Padding).AsProperty();
        public static readonly BindableProperty CellMinSizeProperty = registrar.Create(it => it.CellMinSize).AsProperty();
        public static readonly BindableProperty HorizontalCellSpacingProperty = registrar.Create(it => it.HorizontalCellSpacing).AsProperty();
        public static readonly BindableProperty VerticalCellSpacingProperty = registrar.Create(it => it.VerticalCellSpacing).AsProperty();
        /// <summary>
        /// The default is read from CurrentCulture once, when the static fields initialize. A later
        /// change of the current culture does not change this default.
        /// </summary>
        public static readonly BindableProperty FirstDayOfWeekProperty = registrar.Create(it => it.FirstDayOfWeek).WithDefaultValue(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek).AsProperty();
        public static readonly BindableProperty ShowTrailingDaysProperty = registrar.Create(it => it.ShowTrailingDays).AsProperty();

        public static readonly BindableProperty DayCellStyleProperty = registrar.Create(it => it.DayCellStyle).AsProperty();
        public static readonly BindableProperty DayOfWeekCellStyleProperty = registrar.Create(it => it.DayOfWeekCellStyle).AsProperty();
        public static readonly BindableProperty MonthCellStyleProperty = registrar.Create(it => it.MonthCellStyle).AsProperty();
        public static readonly BindableProperty YearCellStyleProperty = registrar.Create(it => it.YearCellStyle).AsProperty();
        public static readonly BindableProperty HeaderStyleProperty = registrar.Create(it => it.HeaderStyle).AsProperty();

        /// <summary>
        /// Browsable(false) and EditorBrowsable(Never) hide these three properties from designers
        /// and IntelliSense; they remain public and bindable.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly BindableProperty BackwardIconColorProperty = registrar.Create(x => x.BackwardIconColor).AsProperty();
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly BindableProperty ForwardIconColorProperty = registrar.Create(x => x.ForwardIconColor).AsProperty();
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly BindableProperty PressedItemColorProperty = registrar.Create(x => x.PressedItemColor).AsProperty();

        public Color BackgroundColor {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public double CellMinSize {
            get { return (double)GetValue(CellMinSizeProperty); }
            set { SetValue(CellMinSizeProperty, value); }
        }

        public double HorizontalCellSpacing {
            get { return (double)GetValue(HorizontalCellSpacingProperty); }
            set { SetValue(HorizontalCellSpacingProperty, value); }
        }

        public double VerticalCellSpacing {
            get { return (double)GetValue(VerticalCellSpacingProperty); }
            set { SetValue(VerticalCellSpacingProperty, value); }
        }

        public DayOfWeek FirstDayOfWeek {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }

        public bool ShowTrailingDays {
            get { return (bool)GetValue(ShowTrailingDaysProperty); }
            set { SetValue(ShowTrailingDaysProperty, value); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color BackwardIconColor {
            get { return (Color)GetValue(BackwardIconColorProperty); }
            set { SetValue(BackwardIconColorProperty, value); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color ForwardIconColor {
            get { return (Color)GetValue(ForwardIconColorProperty); }
            set { SetValue(ForwardIconColorProperty, value); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color PressedItemColor {
            get { return (Color)GetValue(PressedItemColorProperty); }
            set { SetValue(PressedItemColorProperty, value); }
        }

        /// <summary>
        /// IsSet is true only when the calendar holds a value for the property other than its
        /// default. Example: if the calendar has CellMinSize set to 40 and this style has 32,
        /// ActualCellMinSize is 40. With nothing set on the calendar it is 32. With no DXCalendar
        /// as Parent, the style value is returned. Background uses the inherited VisualElement
        /// property rather than a calendar-specific one.
        /// </summary>
        public Color ActualBackgroundColor => Owner != null && Owner.IsSet(VisualElement.BackgroundColorProperty) ? Owner.BackgroundColor : BackgroundColor;
        public Thickness ActualPadding => Owner != null && Owner.IsSet(DXCalendar.PaddingProperty) ? Owner.Padding : Padding;
        public double ActualCellMinSize => Owner != null && Owner.IsSet(DXCalendar.CellMinSizeProperty) ? Owner.CellMinSize : CellMinSize;
        public double ActualHorizontalCellSpacing => Owner != null && Owner.IsSet(DXCalendar.HorizontalCellSpacingProperty) ? Owner.HorizontalCellSpacing : HorizontalCellSpacing;
        public double ActualVerticalCellSpacing => Owner != null && Owner.IsSet(DXCalendar.VerticalCellSpacingProperty) ? Owner.VerticalCellSpacing : VerticalCellSpacing;
        /// <summary>
        /// Week start and trailing days follow the same rule but call Owner without the null check
        /// used above. Example: with a Monday-first culture and neither the calendar nor this style
        /// changed, the result is Monday. Setting Sunday on the calendar makes it Sunday.
        /// </summary>
        public DayOfWeek ActualFirstDayOfWeek => Owner.IsSet(DXCalendar.FirstDayOfWeekProperty) ? Owner.FirstDayOfWeek : FirstDayOfWeek;
        public bool ActualShowTrailingDays => Owner.IsSet(DXCalendar.ShowTrailingDaysProperty) ? Owner.ShowTrailingDays : ShowTrailingDays;

        /// <summary>
        /// These are resolved like the visible Actual* colors, falling back to the hidden style
        /// colors.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color ActualBackwardIconColor => Owner != null && Owner.IsSet(DXCalendar.BackwardIconColorProperty) ? Owner.BackwardIconColor : BackwardIconColor;
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color ActualForwardIconColor => Owner != null && Owner.IsSet(DXCalendar.ForwardIconColorProperty) ? Owner.ForwardIconColor : ForwardIconColor;
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Color ActualPressedItemColor => Owner != null && Owner.IsSet(DXCalendar.PressedItemColorProperty) ? Owner.PressedItemColor : PressedItemColor;

        /// <summary>
        /// The constructor fills each of these five nested styles with a new instance, so each one
        /// starts non-null unless it is replaced later.
        /// </summary>
        public CalendarDayCellStyle DayCellStyle {
            get { return (CalendarDayCellStyle)GetValue(DayCellStyleProperty); }
            set { SetValue(DayCellStyleProperty, value); }
        }

        public CalendarDayOfWeekCellStyle DayOfWeekCellStyle {
            get { return (CalendarDayOfWeekCellStyle)GetValue(DayOfWeekCellStyleProperty); }
            set { SetValue(DayOfWeekCellStyleProperty, value); }
        }

        public CalendarMonthCellStyle MonthCellStyle {
            get { return (CalendarMonthCellStyle)GetValue(MonthCellStyleProperty); }
            set { SetValue(MonthCellStyleProperty, value); }
        }

        public CalendarYearCellStyle YearCellStyle {
            get { return (CalendarYearCellStyle)GetValue(YearCellStyleProperty); }
            set { SetValue(YearCellStyleProperty, value); }
        }

        public CalendarHeaderStyle HeaderStyle {
            get { return (CalendarHeaderStyle)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }
        /// <summary>
        /// The nested styles are resolved internally by the same rule. A style object assigned on
        /// the calendar replaces the whole nested style, not individual values inside it.
        /// </summary>
        internal CalendarDayCellStyle ActualDayCellStyle => Owner.IsSet(DXCalendar.DayCellStyleProperty) ? Owner.DayCellStyle : DayCellStyle;
        internal CalendarDayOfWeekCellStyle ActualDayOfWeekCellStyle => Owner.IsSet(DXCalendar.DayOfWeekCellStyleProperty) ? Owner.DayOfWeekCellStyle : DayOfWeekCellStyle;
        internal CalendarMonthCellStyle ActualMonthCellStyle => Owner.IsSet(DXCalendar.MonthCellStyleProperty) ? Owner.MonthCellStyle : MonthCellStyle;
        internal CalendarYearCellStyle ActualYearCellStyle => Owner.IsSet(DXCalendar.YearCellStyleProperty) ? Owner.YearCellStyle : YearCellStyle;
        internal CalendarHeaderStyle ActualHeaderStyle => Owner.IsSet(DXCalendar.HeaderStyleProperty) ? Owner.HeaderStyle : HeaderStyle;

        /// <summary>
        /// The owner is derived from Parent on every read. Reassigning Parent changes which
        /// calendar supplies the Actual* overrides, and a non-DXCalendar parent yields null.
        /// </summary>
        DXCalendar Owner => Parent as DXCalendar;
        /// <summary>
        /// The order matters. Parent must be set before the nested styles are built, because each
        /// one takes Owner as its parent and would otherwise get null. The theme is initialized
        /// after Parent is known and before the nested styles are assigned. If it assigned these
        /// five properties, the assignments below would replace those values.
        /// </summary>
        public DXCalendarStyle(DXCalendar owner) {
            Parent = owner;
            ThemeManager.Initialize(this);
            // Each nested style is parented to the calendar itself, not to this style object. They
            // are plain style instances, not the Default variants.
            DayCellStyle = new CalendarDayCellStyle() {Parent = Owner};
            DayOfWeekCellStyle = new CalendarDayOfWeekCellStyle() {Parent = Owner};
            MonthCellStyle = new CalendarMonthCellStyle() {Parent = Owner};
            YearCellStyle = new CalendarYearCellStyle() {Parent = Owner};
            HeaderStyle = new CalendarHeaderStyle() {Parent = Owner};
        }
    }
}
