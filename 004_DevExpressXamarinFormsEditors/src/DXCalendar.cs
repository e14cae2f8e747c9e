/*
 * Provides the state and per-cell data of a calendar view whose drawing is left to the object held
 * in NativeControl. Date properties are clamped to MinDate..MaxDate by coerce and change
 * callbacks, and each change then asks NativeControl to update or rebuild when it is set. For each
 * cell, Create*CellData works out the date, text and disabled, selected and trailing flags, and
 * Get*CellViewInfo starts from a DefaultThemeStyle style and lets the Custom*CellStyle events
 * adjust it. DisabledDates caches DisableDate answers per grid cell index, and
 * CustomCellStyleEventArgs gives event handlers direct write access to a cell's view info and
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public class DXCalendar : View {
        /// <summary>
        /// Shared builder through which every bindable property of this class is declared.
        /// </summary>
        static readonly BindableRegistrar<DXCalendar> registrar = BindableRegistrar.New<DXCalendar>();

        /// <summary>
        /// Nullable and null by default; values go through CoerceSelectedDate before being stored,
        /// and changes go to OnSelectedDateChanged, which raises the event, runs the command and
        /// refreshes the native view.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = registrar.Create(x => x.SelectedDate)
            .WithDefaultValue(default(DateTime?)).WithDefaultBinding(BindingMode.TwoWay)
            .WithCoerce((it, newValue) => it.CoerceSelectedDate(newValue))
            .WhenChanged(it => it.OnSelectedDateChanged()).AsProperty();
        /// <summary>
        /// Defaults to DateTime.MinValue and has no coercion of its own; its change callback pushes
        /// MaxDate, SelectedDate and DisplayDate up so that none stays below it.
        /// </summary>
        public static readonly BindableProperty MinDateProperty = registrar.Create(x => x.MinDate)
            .WithDefaultValue(DateTime.MinValue).WithDefaultBinding(BindingMode.TwoWay)
            .WhenChanged(it => it.OnMinDateChanged()).AsProperty();
        /// <summary>
        /// Mirror of MinDateProperty: defaults to DateTime.MaxValue, and OnMaxDateChanged pulls
        /// MinDate, SelectedDate and DisplayDate down to it.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty = registrar.Create(x => x.MaxDate)
            .WithDefaultValue(DateTime.MaxValue).WithDefaultBinding(BindingMode.TwoWay)
            .WhenChanged(it => it.OnMaxDateChanged()).AsProperty();
        /// <summary>
        /// The default is read from DateTime.Today once, when this static field is initialized, so
        /// calendars created on later days still start from that first day unless DisplayDate is
        /// set.
        /// </summary>
        public static readonly BindableProperty DisplayDateProperty = registrar.Create(x => x.DisplayDate)
            .WithDefaultValue(DateTime.Today).WithDefaultBinding(BindingMode.TwoWay)
            .WithCoerce((it, newValue) => it.CoerceDisplayDate(newValue))
            .WhenChanged(it => it.OnDisplayDateChanged()).AsProperty();
        public static readonly BindableProperty ActiveViewTypeProperty = registrar.Create(x => x.ActiveViewType)
            .WithDefaultBinding(BindingMode.TwoWay).AsProperty();
        public static readonly BindableProperty CellMinSizeProperty = registrar.Create(x => x.CellMinSize).AsProperty();
        /// <summary>
        /// The default comes from CurrentCulture when the type is initialized. A change rebuilds
        /// the layout because the day grid's column order in GetDateFromCellIndex and
        /// CreateDayOfWeekCellData depends on this value.
        /// </summary>
        public static readonly BindableProperty FirstDayOfWeekProperty = registrar.Create(x => x.FirstDayOfWeek)
            .WithDefaultValue(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
            .WhenChanged(it => it.RebuildNativeLayout()).AsProperty();
        public static readonly BindableProperty ShowTrailingDaysProperty = registrar
            .Create(x => x.ShowTrailingDays).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();

        public static readonly BindableProperty HorizontalCellSpacingProperty =
            registrar.Create(it => it.HorizontalCellSpacing).AsProperty();
        public static readonly BindableProperty VerticalCellSpacingProperty =
            registrar.Create(it => it.VerticalCellSpacing).AsProperty();
        public static readonly BindableProperty PaddingProperty =
            registrar.Create(it => it.Padding).AsProperty();

        /// <summary>
        /// The template properties rebuild the native layout when changed, while the style
        /// properties below only trigger an update through OnStyleChanged.
        /// </summary>
        internal static readonly BindableProperty HeaderTemplateProperty = registrar
            .Create(x => x.HeaderTemplate).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();
        public static readonly BindableProperty DayCellTemplateProperty = registrar
            .Create(x => x.DayCellTemplate).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();
        public static readonly BindableProperty DayOfWeekCellTemplateProperty = registrar
            .Create(x => x.DayOfWeekCellTemplate).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();
        public static readonly BindableProperty MonthCellTemplateProperty = registrar
            .Create(x => x.MonthCellTemplate).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();
        public static readonly BindableProperty YearCellTemplateProperty = registrar
            .Create(x => x.YearCellTemplate).WhenChanged(it => it.RebuildNativeLayout()).AsProperty();

        /// <summary>
        /// Each style property goes through OnStyleChanged, which moves the PropertyChanged
        /// subscription and Parent from the old style to the new one.
        /// </summary>
        public static readonly BindableProperty DayCellStyleProperty = registrar
            .Create(x => x.DayCellStyle).WhenChanged((it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty DayOfWeekCellStyleProperty = registrar
            .Create(x => x.DayOfWeekCellStyle).WhenChanged((it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty MonthCellStyleProperty = registrar
            .Create(x => x.MonthCellStyle).WhenChanged((it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty YearCellStyleProperty = registrar
            .Create(x => x.YearCellStyle).WhenChanged((it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();
        public static readonly BindableProperty HeaderStyleProperty = registrar
            .Create(x => x.HeaderStyle).WhenChanged((it, oldValue, newValue) => it.OnStyleChanged(oldValue, newValue)).AsProperty();

        /// <summary>
        /// Executed from OnSelectedDateChanged with SelectedDateChangedCommandParameter, and only
        /// when CanExecute returns true.
        /// </summary>
        public static readonly BindableProperty SelectedDateChangedCommandProperty =
            registrar.Create(t => t.SelectedDateChangedCommand).AsProperty();
        public static readonly BindableProperty SelectedDateChangedCommandParameterProperty =
           registrar.Create(t => t.SelectedDateChangedCommandParameter).AsProperty();
        
        internal static readonly BindableProperty BackwardIconColorProperty = registrar.Create(x => x.BackwardIconColor).AsProperty();
        internal static readonly BindableProperty ForwardIconColorProperty = registrar.Create(x => x.ForwardIconColor).AsProperty();
        internal static readonly BindableProperty PressedItemColorProperty = registrar.Create(x => x.PressedItemColor).AsProperty();

        /// <summary>
        /// Raised from CheckDate for in-range dates that are not already cached for their cell; a
        /// handler sets IsDisabled on the args to disable the date.
        /// </summary>
        public event EventHandler<DisableDateEventArgs> DisableDate;
        
        public event EventHandler<EventArgs> SelectedDateChanged;
        
        /// <summary>
        /// The Custom*CellStyle events are raised by the Get*CellViewInfo methods after the theme
        /// style is applied, so handler changes take precedence over it.
        /// </summary>
        public event EventHandler<CustomDayOfWeekCellStyleEventArgs> CustomDayOfWeekCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> CustomDayCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> CustomMonthCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> CustomYearCellStyle;
        
        /// <summary>
        /// While this is null, UpdateViewInNative, RebuildNativeLayout and ResetToDefaultView do
        /// nothing.
        /// </summary>
        internal IDXCalendarNative NativeControl { get; set; }
        
        /// <summary>
        /// Maps a grid cell index to the date last reported as disabled in that cell. Only disabled
        /// answers are stored, so an enabled date raises DisableDate again every time its cell is
        /// queried.
        /// </summary>
        Dictionary<int, DateTime> DisabledDates { get; } = new Dictionary<int, DateTime>();

        internal DXCalendarStyle DefaultThemeStyle { get; }

        /// <summary>
        /// Loads the core theme before DefaultThemeStyle is built for this calendar.
        /// </summary>
        public DXCalendar() {
            ThemeLoader<StylesCore>.Instance.LoadTheme();
            DefaultThemeStyle = new DXCalendarStyle(this);
        }

        /// <summary>
        /// Order is event first, then command, then native update. A null command makes the ??
        /// yield false, so Execute is skipped.
        /// </summary>
        void OnSelectedDateChanged() {
            SelectedDateChanged?.Invoke(this, EventArgs.Empty);
            if(SelectedDateChangedCommand?.CanExecute(SelectedDateChangedCommandParameter) ?? false) {
                SelectedDateChangedCommand.Execute(SelectedDateChangedCommandParameter);
            }  
            UpdateViewInNative();
        }

        void OnDisplayDateChanged() {
            UpdateViewInNative();
        }

        /// <summary>
        /// Null passes through unchanged. With MinDate 2020-01-10, assigning 2020-01-01 stores
        /// 2020-01-10, and a date past MaxDate becomes MaxDate.
        /// </summary>
        internal DateTime? CoerceSelectedDate(DateTime? newValue) {
            if(newValue.HasValue) {
                if(newValue.Value < MinDate) return MinDate;
                if(newValue.Value > MaxDate) return MaxDate;
            }
            return newValue;
        }
        /// <summary>
        /// Same clamping as CoerceSelectedDate for the non-nullable DisplayDate.
        /// </summary>
        internal DateTime CoerceDisplayDate(DateTime newValue) {
            if(newValue < MinDate) return MinDate;
            if(newValue > MaxDate) return MaxDate;
            return newValue;
        }
        
        /// <summary>
        /// Raising MinDate above MaxDate sets MaxDate equal to it, which runs OnMaxDateChanged;
        /// there MinDate &gt; MaxDate is false, so the two callbacks do not bounce. A null
        /// SelectedDate compares false and stays null.
        /// </summary>
        void OnMinDateChanged() {
            if(MaxDate < MinDate) {
                MaxDate = MinDate;
            }
            if(SelectedDate < MinDate) {
                SelectedDate = MinDate;
            }
            if(DisplayDate < MinDate) {
                DisplayDate = MinDate;
            }
            UpdateViewInNative();
        }

        /// <summary>
        /// Mirror of OnMinDateChanged. Lowering MaxDate below MinDate drags MinDate down to the
        /// same value.
        /// </summary>
        void OnMaxDateChanged() {
            if(MinDate > MaxDate) {
                MinDate = MaxDate;
            }
            if(SelectedDate > MaxDate) {
                SelectedDate = MaxDate;
            }
            if(DisplayDate > MaxDate) {
                DisplayDate = MaxDate;
            }
            UpdateViewInNative();
        }

        /// <summary>
        /// Unhooking the old style keeps it from triggering updates after it is replaced. The new
        /// style gets this calendar as parent and the current BindingContext so its bindings
        /// resolve against the same context.
        /// </summary>
        void OnStyleChanged(CalendarCellStyle oldValue, CalendarCellStyle newValue) {
            if(oldValue != null) {
                oldValue.PropertyChanged -= OnStylePropertyChanged;
                oldValue.Parent = null;
            }
            if(newValue != null) {
                newValue.PropertyChanged += OnStylePropertyChanged;
                newValue.Parent = this;
                SetInheritedBindingContext(newValue, BindingContext);
            }
            UpdateViewInNative();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // DefaultThemeStyle and any assigned user styles receive the new context here.
            SetInheritedBindingContext(DefaultThemeStyle, BindingContext);
            // Style properties may be unset, so null entries are skipped.
            foreach(CalendarCellStyle style in new CalendarCellStyle[] { DayCellStyle, DayOfWeekCellStyle, MonthCellStyle, YearCellStyle, HeaderStyle }) {
                if(style != null) SetInheritedBindingContext(style, BindingContext);
            }
        }
        
        /// <summary>
        /// While ThemeManager.IsRefreshing is true, style property changes trigger no update from
        /// here.
        /// </summary>
        void OnStylePropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(ThemeManager.IsRefreshing == false) {
                UpdateViewInNative();
            }
        }
        
        /// <summary>
        /// -1 stands for no selection; it never equals a year or year-month id of a valid date, so
        /// no cell matches.
        /// </summary>
        int SelectedYear => SelectedDate.HasValue ? SelectedDate.Value.Year : -1;
        int SelectedYearMonth => SelectedDate.HasValue ? CalculateYearMonth(SelectedDate.Value) : -1;
        
        internal int MinYearMonth => CalculateYearMonth(MinDate);
        internal int MaxYearMonth => CalculateYearMonth(MaxDate);
        
        /// <summary>
        /// Counts months from year 0 so that months compare as plain integers; March 2024 gives
        /// 2024 * 12 + 3 - 1 = 24290. CreateMonthCellData builds its cell ids on the same scale.
        /// </summary>
        internal int CalculateYearMonth(DateTime date) => date.Year * 12 + date.Month - 1;

        /// <summary>
        /// Out-of-range dates are never cached, because IsDisabledDate reports them directly. If
        /// the cell already holds this date, the event is not raised again. If the cell holds a
        /// different date, the stale entry is removed before handlers are asked.
        /// </summary>
        void CheckDate(int cellIndex, DateTime date) {
            if(IsDateOutOfLimitInterval(date)) return;
            if(DisabledDates.ContainsKey(cellIndex)) {
                if(DisabledDates[cellIndex] == date) return;
                DisabledDates.Remove(cellIndex);
            }
            if(DisableDate != null) {
                var args = new DisableDateEventArgs(date);
                DisableDate?.Invoke(this, args);
                if(args.IsDisabled) {
                    DisabledDates.Add(cellIndex, date);
                }
            }
        }
        /// <summary>
        /// Refreshes the cache for this cell, then reports disabled when the date is outside
        /// MinDate..MaxDate or the cell's cached date equals this date.
        /// </summary>
        internal bool IsDisabledDate(int cellIndex, DateTime date) {
            CheckDate(cellIndex, date);
            bool isDisabled = DisabledDates.ContainsKey(cellIndex);
            return IsDateOutOfLimitInterval(date) || isDisabled && DisabledDates[cellIndex] == date;
        }
        internal bool IsDateOutOfLimitInterval(DateTime date) => date < MinDate || date > MaxDate;

        /// <summary>
        /// Accepts column indexes 0 to 6 and rotates by FirstDayOfWeek; with Monday (1), index 6
        /// gives (6 + 1) % 7 = 0, Sunday.
        /// </summary>
        internal DayOfWeekCellData CreateDayOfWeekCellData(int cellIndex) {
            if(cellIndex < 0 || cellIndex > 6) throw new ArgumentOutOfRangeException();
            return new DayOfWeekCellData((DayOfWeek)((cellIndex + (int)FirstDayOfWeek) % 7));
        }
        /// <summary>
        /// Covers a 6 x 7 grid of 42 cells. Offset is the number of leading cells before day 1 of
        /// the month. For June 2024, June 1 is a Saturday (6), so with Monday (1) first the offset
        /// is (6 - 1 + 7) % 7 = 5: cell 0 is May 27 and cell 5 is June 1. The + 7 keeps the
        /// difference non-negative before the modulo.
        /// </summary>
        internal DateTime GetDateFromCellIndex(int year, int month, int cellIndex) {
            if(cellIndex < 0 || cellIndex > 41) throw new ArgumentOutOfRangeException();
            DateTime firstDayOfMonthInGrid = new DateTime(year, month, 1);
            int offset = ((int)firstDayOfMonthInGrid.DayOfWeek - (int)FirstDayOfWeek + 7) % 7;
            return firstDayOfMonthInGrid.AddDays(cellIndex - offset);
        }
        /// <summary>
        /// A trailing cell shows a date from the neighbouring month. With ShowTrailingDays off,
        /// such a cell gets empty text, is disabled and is never selected. IsDisabledDate still
        /// runs for it, so DisableDate can be raised for hidden dates. A null SelectedDate is
        /// compared as DateTime.MinValue.
        /// </summary>
        internal CalendarCellData CreateDayCellData(int year, int month, int cellIndex) {
            DateTime date = GetDateFromCellIndex(year, month, cellIndex);
            bool isTrailing = date.Month != month;
            bool showDisplayText = !isTrailing || ShowTrailingDays;
            return new CalendarCellData(date, showDisplayText ? date.Day.ToString() : "") {
                IsDisabled = IsDisabledDate(cellIndex, date) || (isTrailing && !ShowTrailingDays),
                IsSelected = date.Date == (SelectedDate?.Date ?? DateTime.MinValue) && showDisplayText,
                IsTrailing = isTrailing
            };
        }
        /// <summary>
        /// Twelve cells, one per month, with ids on the CalculateYearMonth scale. A month is
        /// disabled only when it lies wholly outside MinDate..MaxDate: with MinDate 2024-03-15,
        /// March 2024 has id 24290, which equals MinYearMonth, so it stays enabled. The "MMM" text
        /// follows the current culture.
        /// </summary>
        internal CalendarCellData CreateMonthCellData(int year, int cellIndex) {
            if(cellIndex < 0 || cellIndex > 11) throw new ArgumentOutOfRangeException();
            var cellId = year * 12 + cellIndex;
            var date = new DateTime(year, cellIndex + 1, 1);
            return new CalendarCellData(date, date.ToString("MMM")) {
                IsDisabled = cellId < MinYearMonth || cellId > MaxYearMonth,
                IsSelected = cellId == SelectedYearMonth,
            };
        }
        /// <summary>
        /// Twelve cells starting at decade * 10. For decade 202 they are 2020 to 2031, and cells 10
        /// and 11 (2030 and 2031) belong to the next decade, so they are marked trailing. A year is
        /// disabled only if it lies wholly outside the MinDate and MaxDate years.
        /// </summary>
        internal CalendarCellData CreateYearCellData(int decade, int cellIndex) {
            if(cellIndex < 0 || cellIndex > 11) throw new ArgumentOutOfRangeException();
            var cellId = decade * 10 + cellIndex;
            var date = new DateTime(cellId, 1, 1);
            return new CalendarCellData(date, date.ToString("yyyy")) {
                IsDisabled = cellId < MinDate.Year || cellId > MaxDate.Year,
                IsSelected = cellId == SelectedYear,
                IsTrailing = cellIndex > 9,
            };
        }
        
        /// <summary>
        /// DisplayText is copied after the event because the args' DisplayText setter writes into
        /// the cell data, so a handler's text change reaches the view info this way.
        /// </summary>
        internal CellViewInfo GetDayOfWeekCellViewInfo(DayOfWeekCellData cellData) {
            var viewInfo = new CellViewInfo(DefaultThemeStyle.ActualDayOfWeekCellStyle);
            RaiseCustomDayOfWeekCellStyle(viewInfo, cellData);
            viewInfo.DisplayText = cellData.DisplayText;
            return viewInfo;
        }
        
        /// <summary>
        /// Header view info takes the theme header style only; no customization event is raised for
        /// it.
        /// </summary>
        internal CellViewInfo GetHeaderViewInfo(HeaderData cellData) {
            return new CellViewInfo(cellData, DefaultThemeStyle.ActualHeaderStyle);
        }
        
        /// <summary>
        /// Same sequence as GetDayOfWeekCellViewInfo: theme day style, then CustomDayCellStyle
        /// handlers, then the possibly changed text. The month and year variants below differ only
        /// in style and event.
        /// </summary>
        internal SelectableCellViewInfo GetDayCellViewInfo(CalendarCellData cellData) {
            var viewInfo = new SelectableCellViewInfo(cellData, DefaultThemeStyle.ActualDayCellStyle);
            RaiseCustomDayCellStyle(viewInfo, cellData);
            viewInfo.DisplayText = cellData.DisplayText;
            return viewInfo;
        }

        internal SelectableCellViewInfo GetMonthCellViewInfo(CalendarCellData cellData) {
            var viewInfo = new SelectableCellViewInfo(cellData, DefaultThemeStyle.ActualMonthCellStyle);
            RaiseCustomMonthCellStyle(viewInfo, cellData);
            viewInfo.DisplayText = cellData.DisplayText;
            return viewInfo;
        }

        internal SelectableCellViewInfo GetYearCellViewInfo(CalendarCellData cellData) {
            var viewInfo = new SelectableCellViewInfo(cellData, DefaultThemeStyle.ActualYearCellStyle);
            RaiseCustomYearCellStyle(viewInfo, cellData);
            viewInfo.DisplayText = cellData.DisplayText;
            return viewInfo;
        }

        /// <summary>
        /// Setting DisplayDate first is coerced into range and triggers an update through
        /// OnDisplayDateChanged; the native reset then runs on the new DisplayDate.
        /// </summary>
        internal void ResetToDefaultView() {
            if(NativeControl != null) {
                DisplayDate = SelectedDate ?? DateTime.Today;
                NativeControl.ResetToDefaultView();
            }
        }
        /// <summary>
        /// Used by date and style changes; template, FirstDayOfWeek and ShowTrailingDays changes go
        /// through RebuildNativeLayout instead.
        /// </summary>
        void UpdateViewInNative() {
            NativeControl?.Update();
        }
        void RebuildNativeLayout() {
            NativeControl?.Rebuild();
        }
        
        internal void RaiseCustomDayOfWeekCellStyle(CellViewInfo viewInfo, DayOfWeekCellData data) =>
            CustomDayOfWeekCellStyle?.Invoke(this, new CustomDayOfWeekCellStyleEventArgs(viewInfo, data));

        internal void RaiseCustomDayCellStyle(SelectableCellViewInfo viewInfo, CalendarCellData data) =>
            CustomDayCellStyle?.Invoke(this, new CustomSelectableCellStyleEventArgs(viewInfo, data));

        internal void RaiseCustomMonthCellStyle(SelectableCellViewInfo viewInfo, CalendarCellData data) =>
            CustomMonthCellStyle?.Invoke(this, new CustomSelectableCellStyleEventArgs(viewInfo, data));

        internal void RaiseCustomYearCellStyle(SelectableCellViewInfo viewInfo, CalendarCellData data) =>
            CustomYearCellStyle?.Invoke(this, new CustomSelectableCellStyleEventArgs(viewInfo, data));

        /// <summary>
        /// The setter goes through SelectedDateProperty, so the stored value can differ from the
        /// assigned one after CoerceSelectedDate.
        /// </summary>
        public DateTime? SelectedDate {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        public DateTime MinDate {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }
        public DateTime MaxDate {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }
        public DateTime DisplayDate {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }
        public DXCalendarViewType ActiveViewType {
            get { return (DXCalendarViewType)GetValue(ActiveViewTypeProperty); }
            set { SetValue(ActiveViewTypeProperty, value); }
        }
        public DayOfWeek FirstDayOfWeek {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }
        public bool ShowTrailingDays {
            get { return (bool)GetValue(ShowTrailingDaysProperty); }
            set { SetValue(ShowTrailingDaysProperty, value); }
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
        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        internal DataTemplate HeaderTemplate {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }
        public DataTemplate DayCellTemplate {
            get { return (DataTemplate)GetValue(DayCellTemplateProperty); }
            set { SetValue(DayCellTemplateProperty, value); }
        }
        public DataTemplate DayOfWeekCellTemplate {
            get { return (DataTemplate)GetValue(DayOfWeekCellTemplateProperty); }
            set { SetValue(DayOfWeekCellTemplateProperty, value); }
        }
        public DataTemplate MonthCellTemplate {
            get { return (DataTemplate)GetValue(MonthCellTemplateProperty); }
            set { SetValue(MonthCellTemplateProperty, value); }
        }
        public DataTemplate YearCellTemplate {
            get { return (DataTemplate)GetValue(YearCellTemplateProperty); }
            set { SetValue(YearCellTemplateProperty, value); }
        }
        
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

        public ICommand SelectedDateChangedCommand {
            get { return (ICommand)GetValue(SelectedDateChangedCommandProperty); }
            set { SetValue(SelectedDateChangedCommandProperty, value); }
        }
        public object SelectedDateChangedCommandParameter {
            get { return GetValue(SelectedDateChangedCommandParameterProperty); }
            set { SetValue(SelectedDateChangedCommandParameterProperty, value); }
        }

        internal Color BackwardIconColor {
            get { return (Color)GetValue(BackwardIconColorProperty); }
            set { SetValue(BackwardIconColorProperty, value); }
        }
        internal Color ForwardIconColor {
            get { return (Color)GetValue(ForwardIconColorProperty); }
            set { SetValue(ForwardIconColorProperty, value); }
        }
        internal Color PressedItemColor {
            get { return (Color)GetValue(PressedItemColorProperty); }
            set { SetValue(PressedItemColorProperty, value); }
        }
    }
    
    /// <summary>
    /// Handlers edit the cell directly: the colour and font setters write into the CellViewInfo,
    /// and DisplayText writes into the cell data. The Get*CellViewInfo methods then read these
    /// after the event. IsDisabled is read-only, so handlers can restyle a disabled cell but cannot
    /// enable it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public class CustomCellStyleEventArgs<DisplayDataType> where DisplayDataType : DisplayData {
        protected DisplayDataType Data { get; }
        
        CellViewInfo ViewInfo { get; } 

        public string DisplayText {
            get => Data.DisplayText;
            set => Data.DisplayText = value;
        }

        public Color BackgroundColor {
            get { return ViewInfo.BackgroundColor; }
            set { ViewInfo.BackgroundColor = value; }
        }

        public Color TextColor {
            get { return ViewInfo.TextColor; }
            set { ViewInfo.TextColor = value; }
        }

        public string FontFamily {
            get { return ViewInfo.FontFamily; }
            set { ViewInfo.FontFamily = value; }
        }
        public double FontSize {
            get { return ViewInfo.FontSize; }
            set { ViewInfo.FontSize = value; }
        }
        public FontAttributes FontAttributes {
            get { return ViewInfo.FontAttributes; }
            set { ViewInfo.FontAttributes = value; }
        }

        public bool IsDisabled => Data.IsDisabled;

        /// <summary>
        /// The constructor is internal, so only this assembly creates these args, always paired
        /// with the view info and data of the cell being styled.
        /// </summary>
        internal CustomCellStyleEventArgs(CellViewInfo viewInfo, DisplayDataType data) {
            Data = data;
            ViewInfo = viewInfo;
        }
    }
}
