/*
 * A date editor control that keeps a nullable selected date, its allowed range, display format, a
 * clickable date icon and many calendar-picker settings as bindable properties, each read and
 * written through GetValue/SetValue. Every change to Date, including one arriving through a
 * binding, raises DateChanged and then runs DateChangedCommand. Picker cell styles assigned to the
 * editor are parented to it and given its binding context, and that context is pushed again
 * whenever the editor's own context changes. Date icon clicks go through the IDateEditController
 * members: subscribed handlers run first, then DateIconCommand, and the handlers' Handled flag is
 * returned. Internal Raise methods forward calendar customization callbacks to the public Picker
 * events, and FinishEdit signals RaiseForceChange listeners.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using DevExpress.Utils;
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using System.Globalization;

namespace DevExpress.XamarinForms.Editors {
    public class DateEdit : EditBase, IDateEditController {
        /// <summary>
        /// One typed registrar shared by every property declared below; the lambda selectors give
        /// it each property's name and type. Static initializers run in text order, so this field
        /// must stay above its users or they would see null while the type initializes.
        /// </summary>
        static readonly BindableRegistrar<DateEdit> builder = BindableRegistrar.New<DateEdit>();
        /// <summary>
        /// Null means no date is selected. TwoWay lets a date chosen in the editor flow back to the
        /// bound source, and the changed callback routes every change into OnDateChanged.
        /// </summary>
        public static readonly BindableProperty DateProperty = builder
            .Create(x => x.Date, defaultValue: default(DateTime?), defaultBindingMode: BindingMode.TwoWay,
                 changed: (t) => t.OnDateChanged()
            ).AsProperty();
        /// <summary>
        /// DateTime.MinValue and MaxValue as defaults leave the range open; this class itself never
        /// checks Date against MinDate or MaxDate, nor that MinDate is not after MaxDate.
        /// </summary>
        public static readonly BindableProperty MinDateProperty = builder
            .Create(x => x.MinDate, defaultValue: DateTime.MinValue, defaultBindingMode: BindingMode.TwoWay)
            .AsProperty();
        public static readonly BindableProperty MaxDateProperty = builder
            .Create(x => x.MaxDate, defaultValue: DateTime.MaxValue, defaultBindingMode: BindingMode.TwoWay)
            .AsProperty();
        /// <summary>
        /// "D" is the .NET standard long-date format specifier, so an unset DisplayFormat shows the
        /// full long-date form rather than the short numeric one.
        /// </summary>
        public static readonly BindableProperty DisplayFormatProperty = builder
            .Create(x => x.DisplayFormat, defaultValue: "D", defaultBindingMode: BindingMode.TwoWay)
            .AsProperty();
        /// <summary>
        /// The changed callback passes the old and new image sources and OnDateIconPropertyChanged
        /// to the inherited OnIconChanged, which lets changes inside the icon reach
        /// OnDateIconPropertyChanged.
        /// </summary>
        public static readonly BindableProperty DateIconProperty = builder
            .Create(t => t.DateIcon, defaultValue: (ImageSource)null,
                changed: (DateEdit e, ImageSource o, ImageSource n) => e.OnIconChanged(o, n, e.OnDateIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// Created through BindingUtils with no default or callback; it is read only when
        /// SendDateIconClicked runs.
        /// </summary>
        public static readonly BindableProperty DateIconCommandProperty = BindingUtils
            .Instance.CreateBindableProperty<DateEdit, ICommand>(t => t.DateIconCommand);
        public static readonly BindableProperty DateIconCommandParameterProperty = BindingUtils
            .Instance.CreateBindableProperty<DateEdit, object>(t => t.DateIconCommandParameter);
        /// <summary>
        /// Read only in OnDateChanged, so assigning it does not run it; it runs on the next date
        /// change.
        /// </summary>
        public static readonly BindableProperty DateChangedCommandProperty = builder
            .Create(t => t.DateChangedCommand)
            .AsProperty();
        public static readonly BindableProperty DateChangedCommandParameterProperty = builder
            .Create(t => t.DateChangedCommandParameter)
            .AsProperty();
        /// <summary>
        /// Visible by default; OneWay means the control never writes this back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsDateIconVisibleProperty = builder
           .Create(x => x.IsDateIconVisible, defaultValue: true, defaultBindingMode: BindingMode.OneWay)
           .AsProperty();
        /// <summary>
        /// Starts closed; no binding mode is given, so the registrar's default mode applies.
        /// </summary>
        public static readonly BindableProperty IsPickerShownProperty = builder
           .Create(x => x.IsPickerShown, defaultValue: false)
           .AsProperty();
        /// <summary>
        /// DXColor.NullColor as the default marks the icon colour as not set.
        /// </summary>
        public static readonly BindableProperty DateIconColorProperty = builder.Create(x => x.DateIconColor, DXColor.NullColor).AsProperty();

        /// <summary>
        /// Defaults to DateAutofillContentType.None.
        /// </summary>
        public static readonly BindableProperty AutofillContentTypeProperty = builder.Create(
            it => it.AutofillContentType,
            DateAutofillContentType.None
        ).AsProperty();

        /// <summary>
        /// Off by default.
        /// </summary>
        public static readonly BindableProperty UseNativePickerProperty = builder.Create(x => x.UseNativePicker,
            defaultValue: false).AsProperty();
        /// <summary>
        /// TwoWay, so a view type changed inside the editor is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty PickerActiveViewTypeProperty = builder.Create(x => x.PickerActiveViewType, defaultBindingMode: BindingMode.TwoWay).AsProperty();
        /// <summary>
        /// DateTime.Today is evaluated once, when the static field initializes, so this default
        /// stays at the day the type was first loaded even if the app runs past midnight.
        /// </summary>
        public static readonly BindableProperty PickerDisplayDateProperty = builder.Create(x => x.PickerDisplayDate, DateTime.Today).AsProperty();
        public static readonly BindableProperty PickerBackgroundColorProperty = builder.Create(x => x.PickerBackgroundColor).AsProperty();
        /// <summary>
        /// Also captured once at type initialization from CurrentCulture; later culture changes do
        /// not alter this default.
        /// </summary>
        public static readonly BindableProperty PickerFirstDayOfWeekProperty = builder.Create(x => x.PickerFirstDayOfWeek, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek).AsProperty();
        public static readonly BindableProperty PickerShowTrailingDaysProperty = builder.Create(x => x.PickerShowTrailingDays).AsProperty();
        public static readonly BindableProperty PickerCellMinSizeProperty = builder.Create(it => it.PickerCellMinSize).AsProperty();
        public static readonly BindableProperty PickerHorizontalCellSpacingProperty = builder.Create(it => it.PickerHorizontalCellSpacing).AsProperty();
        public static readonly BindableProperty PickerVerticalCellSpacingProperty = builder.Create(it => it.PickerVerticalCellSpacing).AsProperty();
        public static readonly BindableProperty PickerDayCellTemplateProperty = builder.Create(x => x.PickerDayCellTemplate).AsProperty();
        public static readonly BindableProperty PickerDayOfWeekCellTemplateProperty = builder.Create(x => x.PickerDayOfWeekCellTemplate).AsProperty();
        public static readonly BindableProperty PickerMonthCellTemplateProperty = builder.Create(x => x.PickerMonthCellTemplate).AsProperty();
        public static readonly BindableProperty PickerYearCellTemplateProperty = builder.Create(x => x.PickerYearCellTemplate).AsProperty();
        /// <summary>
        /// All five picker style properties share OnStyleChanged, which keeps each style's Parent
        /// and binding context in step with this editor.
        /// </summary>
        public static readonly BindableProperty PickerDayCellStyleProperty = builder.Create(x => x.PickerDayCellStyle, changed: (it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty PickerDayOfWeekCellStyleProperty = builder.Create(x => x.PickerDayOfWeekCellStyle, changed: (it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty PickerMonthCellStyleProperty = builder.Create(x => x.PickerMonthCellStyle, changed: (it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty PickerYearCellStyleProperty = builder.Create(x => x.PickerYearCellStyle, changed: (it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty PickerHeaderStyleProperty = builder.Create(x => x.PickerHeaderStyle, changed: (it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();

        /// <summary>
        /// Internal button colours with no explicit default.
        /// </summary>
        internal static readonly BindableProperty PickerButtonBackgroundColorProperty = builder.Create(it => it.PickerButtonBackgroundColor).AsProperty();
        internal static readonly BindableProperty PickerButtonPressedBackgroundColorProperty = builder.Create(it => it.PickerButtonPressedBackgroundColor).AsProperty();
        internal static readonly BindableProperty PickerButtonTextColorProperty = builder.Create(it => it.PickerButtonTextColor).AsProperty();
        /// <summary>
        /// Internal flag, true unless set otherwise, with OneWay binding so it is never written
        /// back.
        /// </summary>
        internal static readonly BindableProperty SetDateOnShowDialogProperty = builder.Create(x => x.SetDateOnShowDialog,
            true).WithDefaultBinding(BindingMode.OneWay)
        .AsProperty();

        /// <summary>
        /// Explicit backing delegate for DateIconClicked, so the event accessors can send
        /// notifications and HasDateIconClickedHandler can test for subscribers.
        /// </summary>
        HandledEventHandler dateIconClicked;

        /// <summary>
        /// Cache filled on first read of DefaultThemeStyle.
        /// </summary>
        DateEditStyle defaultThemeStyle;

        public DateTime? Date {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
        public DateTime MinDate {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }
        public DateTime MaxDate {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }
        public string DisplayFormat {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
        public ImageSource DateIcon {
            get { return (ImageSource)GetValue(DateIconProperty); }
            set { SetValue(DateIconProperty, value); }
        }
        public ICommand DateIconCommand {
            get { return (ICommand)GetValue(DateIconCommandProperty); }
            set { SetValue(DateIconCommandProperty, value); }
        }
        public object DateIconCommandParameter {
            get { return GetValue(DateIconCommandParameterProperty); }
            set { SetValue(DateIconCommandParameterProperty, value); }
        }
        public ICommand DateChangedCommand {
            get { return (ICommand)GetValue(DateChangedCommandProperty); }
            set { SetValue(DateChangedCommandProperty, value); }
        }
        public object DateChangedCommandParameter {
            get { return GetValue(DateChangedCommandParameterProperty); }
            set { SetValue(DateChangedCommandParameterProperty, value); }
        }
        public bool IsDateIconVisible {
            get { return (bool)GetValue(IsDateIconVisibleProperty); }
            set { SetValue(IsDateIconVisibleProperty, value); }
        }
        public bool IsPickerShown {
            get { return (bool)GetValue(IsPickerShownProperty); }
            set { SetValue(IsPickerShownProperty, value); }
        }
        public Color DateIconColor {
            get { return (Color)GetValue(DateIconColorProperty); }
            set { SetValue(DateIconColorProperty, value); }
        }
        public DateAutofillContentType AutofillContentType {
            get { return (DateAutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public DXCalendarViewType PickerActiveViewType {
            get { return (DXCalendarViewType)GetValue(PickerActiveViewTypeProperty); }
            set { SetValue(PickerActiveViewTypeProperty, value); }
        }
        public DateTime PickerDisplayDate {
            get { return (DateTime)GetValue(PickerDisplayDateProperty); }
            set { SetValue(PickerDisplayDateProperty, value); }
        }
        public Color PickerBackgroundColor {
            get { return (Color)GetValue(PickerBackgroundColorProperty); }
            set { SetValue(PickerBackgroundColorProperty, value); }
        }
        public DayOfWeek PickerFirstDayOfWeek {
            get { return (DayOfWeek)GetValue(PickerFirstDayOfWeekProperty); }
            set { SetValue(PickerFirstDayOfWeekProperty, value); }
        }
        public bool PickerShowTrailingDays {
            get { return (bool)GetValue(PickerShowTrailingDaysProperty); }
            set { SetValue(PickerShowTrailingDaysProperty, value); }
        }
        public double PickerCellMinSize {
            get { return (double)GetValue(PickerCellMinSizeProperty); }
            set { SetValue(PickerCellMinSizeProperty, value); }
        }
        public double PickerHorizontalCellSpacing {
            get { return (double)GetValue(PickerHorizontalCellSpacingProperty); }
            set { SetValue(PickerHorizontalCellSpacingProperty, value); }
        }
        public double PickerVerticalCellSpacing {
            get { return (double)GetValue(PickerVerticalCellSpacingProperty); }
            set { SetValue(PickerVerticalCellSpacingProperty, value); }
        }
        public DataTemplate PickerDayCellTemplate {
            get { return (DataTemplate)GetValue(PickerDayCellTemplateProperty); }
            set { SetValue(PickerDayCellTemplateProperty, value); }
        }
        public DataTemplate PickerDayOfWeekCellTemplate {
            get { return (DataTemplate)GetValue(PickerDayOfWeekCellTemplateProperty); }
            set { SetValue(PickerDayOfWeekCellTemplateProperty, value); }
        }
        public DataTemplate PickerMonthCellTemplate {
            get { return (DataTemplate)GetValue(PickerMonthCellTemplateProperty); }
            set { SetValue(PickerMonthCellTemplateProperty, value); }
        }
        public DataTemplate PickerYearCellTemplate {
            get { return (DataTemplate)GetValue(PickerYearCellTemplateProperty); }
            set { SetValue(PickerYearCellTemplateProperty, value); }
        }
        public CalendarDayCellStyle PickerDayCellStyle { 
            get => (CalendarDayCellStyle)GetValue(PickerDayCellStyleProperty);
            set => SetValue(PickerDayCellStyleProperty, value);
        }
        public CalendarDayOfWeekCellStyle PickerDayOfWeekCellStyle {
            get => (CalendarDayOfWeekCellStyle)GetValue(PickerDayOfWeekCellStyleProperty);
            set => SetValue(PickerDayOfWeekCellStyleProperty, value);
        }
        public CalendarMonthCellStyle PickerMonthCellStyle {
            get => (CalendarMonthCellStyle)GetValue(PickerMonthCellStyleProperty);
            set => SetValue(PickerMonthCellStyleProperty, value);
        }
        public CalendarYearCellStyle PickerYearCellStyle {
            get => (CalendarYearCellStyle)GetValue(PickerYearCellStyleProperty);
            set => SetValue(PickerYearCellStyleProperty, value);
        }
        public CalendarHeaderStyle PickerHeaderStyle {
            get => (CalendarHeaderStyle)GetValue(PickerHeaderStyleProperty);
            set => SetValue(PickerHeaderStyleProperty, value);
        }
        
        internal Color PickerButtonBackgroundColor {
            get { return (Color)GetValue(PickerButtonBackgroundColorProperty); }
            set { SetValue(PickerButtonBackgroundColorProperty, value); }
        }
        internal Color PickerButtonPressedBackgroundColor {
            get { return (Color)GetValue(PickerButtonPressedBackgroundColorProperty); }
            set { SetValue(PickerButtonPressedBackgroundColorProperty, value); }
        }
        internal Color PickerButtonTextColor {
            get { return (Color)GetValue(PickerButtonTextColorProperty); }
            set { SetValue(PickerButtonTextColorProperty, value); }
        }
        public bool UseNativePicker {
            get { return (bool)GetValue(UseNativePickerProperty); }
            set { SetValue(UseNativePickerProperty, value); }
        }
        internal bool SetDateOnShowDialog {
            get { return (bool)GetValue(SetDateOnShowDialogProperty); }
            set { SetValue(SetDateOnShowDialogProperty, value); }
        }

        /// <summary>
        /// Casts the base style to DateEditStyle on first access and keeps it; a null base result
        /// is not cached and is fetched again on the next read. The cast relies on
        /// CreateDefaultThemeStyle below returning a DateEditStyle.
        /// </summary>
        internal DateEditStyle DefaultThemeStyle {
            get {
                if (defaultThemeStyle == null)
                    defaultThemeStyle = (DateEditStyle)base.DefaultThemeStyle;
                return defaultThemeStyle;
            }
        }

        /// <summary>
        /// Both accessors notify with IconType.Date after changing the delegate, so whatever tracks
        /// whether icon clicks are handled is updated. Adding the same handler twice makes it run
        /// twice; removing an absent handler leaves the list unchanged but still notifies.
        /// </summary>
        public event HandledEventHandler DateIconClicked {
            add {
                dateIconClicked += value;
                RaiseIconClickedHandledChanged(IconType.Date);
            }
            remove {
                dateIconClicked -= value;
                RaiseIconClickedHandledChanged(IconType.Date);
            }
        }

        public event EventHandler DateChanged;

        /// <summary>
        /// Runs the base update first, then hands the new context to the icon and all five picker
        /// styles so their own bindings resolve against the editor's context.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            SetInheritedContext(DateIcon);
            SetInheritedContext(PickerDayCellStyle);
            SetInheritedContext(PickerMonthCellStyle);
            SetInheritedContext(PickerYearCellStyle);
            SetInheritedContext(PickerHeaderStyle);
            SetInheritedContext(PickerDayOfWeekCellStyle);
        }

        /// <summary>
        /// Clearing the old style's Parent stops a replaced style from staying attached here. The
        /// new style also gets the context immediately, because OnBindingContextChanged only runs
        /// when the context changes later, not when a style is assigned.
        /// </summary>
        void OnStyleChanged(CalendarCellStyle oldValue, CalendarCellStyle newValue) {
            if (oldValue != null) {
                oldValue.Parent = null;
            }
            if (newValue != null) {
                newValue.Parent = this;
                SetInheritedContext(newValue);
            }
        }

        /// <summary>
        /// The event fires before the command. Because this is virtual, an override that skips the
        /// base call suppresses both.
        /// </summary>
        protected virtual void OnDateChanged() {
            DateChanged?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(DateChangedCommand, DateChangedCommandParameter);
        }

        /// <summary>
        /// Factory for the theme style; the DefaultThemeStyle getter above relies on it returning a
        /// DateEditStyle.
        /// </summary>
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new DateEditStyle(this);
        }

        /// <summary>
        /// Raised only from FinishEdit.
        /// </summary>
        internal event EventHandler RaiseForceChange;
        /// <summary>
        /// True if either an event handler is subscribed or a command is set, whichever combination
        /// it is.
        /// </summary>
        bool IDateEditController.HasDateIconClickedHandler { get { return dateIconClicked != null || DateIconCommand != null; } }
        /// <summary>
        /// All handlers share one args object created with Handled false, so the result is true if
        /// any handler set it. The command runs whether or not a handler marked the click handled
        /// and has no effect on the result; for example, with no handlers and a command set, the
        /// command runs and false is returned.
        /// </summary>
        bool IDateEditController.SendDateIconClicked() {
            HandledEventArgs args = new HandledEventArgs(false);
            if (dateIconClicked != null)
                dateIconClicked(this, args);
            ExecuteCommand(DateIconCommand, DateIconCommandParameter);
            return args.Handled;
        }
        /// <summary>
        /// Each Raise method forwards its args unchanged to the matching public event; with no
        /// subscribers the args keep whatever values the caller set.
        /// </summary>
        internal void RaiseCalendarCustomYearCellStyle(CustomSelectableCellStyleEventArgs e) => PickerCustomYearCellStyle?.Invoke(this, e);
        internal void RaiseCalendarCustomMonthCellStyle(CustomSelectableCellStyleEventArgs e) => PickerCustomMonthCellStyle?.Invoke(this, e);
        internal void RaiseCalendarCustomDayCellStyle(CustomSelectableCellStyleEventArgs e) => PickerCustomDayCellStyle?.Invoke(this, e);
        internal void RaiseCalendarCustomDayOfWeekCellStyle(CustomDayOfWeekCellStyleEventArgs e) => PickerCustomDayOfWeekCellStyle?.Invoke(this, e);
        internal void RaiseCalendarDisableDate(DisableDateEventArgs e) => PickerDisableDate?.Invoke(this, e);
        /// <summary>
        /// Ends editing by signalling RaiseForceChange listeners with empty args; it does not call
        /// the base implementation, and it does nothing when no listener is attached.
        /// </summary>
        internal override void FinishEdit() {
            if (RaiseForceChange != null)
                RaiseForceChange(this, new EventArgs());
        }

        /// <summary>
        /// Turns a property change inside the date icon into an icon notification tagged
        /// IconType.Date with the same property name.
        /// </summary>
        void OnDateIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Date, e.PropertyName);
        }
        #region Calendar
        /// <summary>
        /// Raised through RaiseCalendarDisableDate; handlers receive DisableDateEventArgs with the
        /// editor as sender.
        /// </summary>
        public event EventHandler<DisableDateEventArgs> PickerDisableDate;
        /// <summary>
        /// Raised through RaiseCalendarCustomDayOfWeekCellStyle.
        /// </summary>
        public event EventHandler<CustomDayOfWeekCellStyleEventArgs> PickerCustomDayOfWeekCellStyle;
        /// <summary>
        /// This and the next two events, for days, months and years, share
        /// CustomSelectableCellStyleEventArgs and are raised by their matching Raise methods above.
        /// </summary>
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomDayCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomMonthCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomYearCellStyle;
        #endregion
    }
}
