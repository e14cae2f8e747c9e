/*
 * Describes a date field in a data form by holding calendar-picker settings as bindable properties
 * and building a DateEdit to show them. The static constructor registers each property with its
 * default. The attribute constructor copies only the values an editor attribute marks as set.
 * CreateEditor makes the DateEdit and hooks its picker events, and each hooked event is re-raised
 * from this item. RegisterMapper then links every property to the matching DateEdit property. That
 * mapping casts the editor to DateEdit, so it relies on CreateEditor having produced that editor.
 */
using System;
using System.Globalization;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormDateItem : DataFormTextItemBase {
        public static readonly BindableProperty PickerActiveViewTypeProperty;
        public static readonly BindableProperty PickerFirstDayOfWeekProperty;
        public static readonly BindableProperty PickerShowTrailingDaysProperty;
        public static readonly BindableProperty PickerDisplayDateProperty;
        public static readonly BindableProperty MinDateProperty;
        public static readonly BindableProperty MaxDateProperty;
        public static readonly BindableProperty UseNativePickerProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;
        /// <summary>
        /// These five events are raised only by forwarding from the DateEdit built in CreateEditor,
        /// so they fire only once that editor exists and its picker raises its own event.
        /// </summary>
        public event EventHandler<DisableDateEventArgs> PickerDisableDate;
        public event EventHandler<CustomDayOfWeekCellStyleEventArgs> PickerCustomDayOfWeekCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomDayCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomMonthCellStyle;
        public event EventHandler<CustomSelectableCellStyleEventArgs> PickerCustomYearCellStyle;
        /// <summary>
        /// The defaults below are computed once, when the type is first initialized, and are not
        /// recomputed for later instances.
        /// </summary>
        static DataFormDateItem() {
            var registrator = BindableRegistrar.New<DataFormDateItem>();
            PickerActiveViewTypeProperty = registrator.Create(it => it.PickerActiveViewType).WithDefaultValue(DXCalendarViewType.Month).AsProperty();
            // The default first day of week is read from the culture current at type
            // initialization. A culture change made after that point does not alter it for items
            // created later.
            PickerFirstDayOfWeekProperty = registrator.Create(it => it.PickerFirstDayOfWeek).WithDefaultValue(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek).AsProperty();
            // DateTime.Today is captured once as the default. In an app that stays open past
            // midnight, items created the next day still default to the earlier day unless
            // PickerDisplayDate is set explicitly.
            PickerDisplayDateProperty = registrator.Create(it => it.PickerDisplayDate).WithDefaultValue(DateTime.Today).AsProperty();
            // DateTime.MinValue and DateTime.MaxValue as defaults leave the selectable range
            // unbounded until MinDate or MaxDate is assigned.
            MinDateProperty = registrator.Create(it => it.MinDate).WithDefaultValue(DateTime.MinValue).AsProperty();
            MaxDateProperty = registrator.Create(it => it.MaxDate).WithDefaultValue(DateTime.MaxValue).AsProperty();
            PickerShowTrailingDaysProperty = registrator.Create(it => it.PickerShowTrailingDays).WithDefaultValue(false).AsProperty();
            UseNativePickerProperty = registrator.Create(it => it.UseNativePicker).WithDefaultValue(false).AsProperty();
            AutofillContentTypeProperty = registrator.Create(it => it.AutofillContentType).AsProperty();
        }
        internal override EditorType EditorType { get { return EditorType.Date; } }
        public DXCalendarViewType PickerActiveViewType {
            get { return (DXCalendarViewType)GetValue(PickerActiveViewTypeProperty); }
            set { SetValue(PickerActiveViewTypeProperty, value); }
        }
        public DayOfWeek PickerFirstDayOfWeek {
            get { return (DayOfWeek)GetValue(PickerFirstDayOfWeekProperty); }
            set { SetValue(PickerFirstDayOfWeekProperty, value); }
        }
        public DateTime PickerDisplayDate {
            get { return (DateTime)GetValue(PickerDisplayDateProperty); }
            set { SetValue(PickerDisplayDateProperty, value); }
        }
        public DateTime MinDate {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }
        public DateTime MaxDate {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }
        public bool PickerShowTrailingDays {
            get { return (bool)GetValue(PickerShowTrailingDaysProperty); }
            set { SetValue(PickerShowTrailingDaysProperty, value); }
        }
        public bool UseNativePicker {
            get { return (bool)GetValue(UseNativePickerProperty); }
            set { SetValue(UseNativePickerProperty, value); }
        }
        public DateAutofillContentType AutofillContentType {
            get { return (DateAutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public DataFormDateItem() {
        }
        /// <summary>
        /// Each value is assigned only when the attribute reports it as set, so any property the
        /// attribute leaves unset keeps the default registered in the static constructor. Assigning
        /// here goes through SetValue, the same path a binding or code would use later.
        /// </summary>
        internal DataFormDateItem(DataFormDateEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("PickerActiveViewType"))
                this.PickerActiveViewType = editorAttribute.PickerActiveViewTypeValue;
            if(editorAttribute.IsSet("PickerFirstDayOfWeek"))
                this.PickerFirstDayOfWeek = editorAttribute.PickerFirstDayOfWeekValue;
            if(editorAttribute.IsSet("PickerDisplayDate"))
                this.PickerDisplayDate = editorAttribute.PickerDisplayDateValue;
            if(editorAttribute.IsSet("MinDate"))
                this.MinDate = editorAttribute.MinDateValue;
            if(editorAttribute.IsSet("MaxDate"))
                this.MaxDate = editorAttribute.MaxDateValue;
            if (editorAttribute.IsSet("DisplayFormat"))
                this.DisplayFormat = editorAttribute.DisplayFormat;
            if (editorAttribute.IsSet("PickerShowTrailingDates"))
                this.PickerShowTrailingDays = editorAttribute.PickerShowTrailingDates;
            if (editorAttribute.IsSet("UseNativePicker"))
                this.UseNativePicker = editorAttribute.UseNativePicker;
            if (editorAttribute.IsSet("AutofillContentType"))
                this.AutofillContentType = editorAttribute.AutofillContentType;
        }
        /// <summary>
        /// "d" is the .NET standard short date pattern, so the text shown follows the current
        /// culture's short date form (numeric month/day/year under en-US).
        /// </summary>
        protected override string DefaultDisplayFormat => "d";
        /// <summary>
        /// The type pattern makes this a no-op for any editor that is not a DateEdit, so the format
        /// is silently dropped rather than throwing.
        /// </summary>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            if (editor is DateEdit dateEdit)
                dateEdit.DisplayFormat = displayFormat;
        }
        internal override Type GetDefaultPropertyType() {
            return typeof(DateTime);
        }
        /// <summary>
        /// Sealed so derived items cannot swap in another editor type, which RegisterMapper's
        /// DateEdit cast depends on. Each picker event is subscribed here so that this item can
        /// re-raise it.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() {
            DateEdit dateEdit = new DateEdit();
            dateEdit.PickerCustomDayCellStyle += OnPickerCustomDayCellStyle;
            dateEdit.PickerCustomDayOfWeekCellStyle += OnPickerCustomDayOfWeekCellStyle;
            dateEdit.PickerCustomMonthCellStyle += OnPickerCustomMonthCellStyle;
            dateEdit.PickerCustomYearCellStyle += OnPickerCustomYearCellStyle;
            dateEdit.PickerDisableDate += OnPickerDisableDate;
            return dateEdit;
        }
        internal override IDataFormPropertyMapper RegisterMapper(VisualElement editor) {
            // The mapper receives the one built by the base class, then adds one mapping per date
            // property, each writing the item's value onto the same-named DateEdit property. A
            // non-DateEdit editor makes this cast throw InvalidCastException.
            var mapper = PropertyMapper.Create<DataFormDateItem, DateEdit>(this, (DateEdit)editor, base.RegisterMapper(editor));
            mapper.RegisterMapping<DXCalendarViewType>(PickerActiveViewTypeProperty, (DateEdit e, DXCalendarViewType v) => e.PickerActiveViewType = v);
            mapper.RegisterMapping<DayOfWeek>(PickerFirstDayOfWeekProperty, (DateEdit e, DayOfWeek v) => e.PickerFirstDayOfWeek = v);
            mapper.RegisterMapping<DateTime>(PickerDisplayDateProperty, (DateEdit e, DateTime v) => e.PickerDisplayDate = v);
            mapper.RegisterMapping<DateTime>(MinDateProperty, (DateEdit e, DateTime v) => e.MinDate = v);
            mapper.RegisterMapping<DateTime>(MaxDateProperty, (DateEdit e, DateTime v) => e.MaxDate = v);
            mapper.RegisterMapping<bool>(PickerShowTrailingDaysProperty, (DateEdit e, bool v) => e.PickerShowTrailingDays = v);
            mapper.RegisterMapping<bool>(UseNativePickerProperty, (DateEdit e, bool v) => e.UseNativePicker = v);
            mapper.RegisterMapping<DateAutofillContentType>(AutofillContentTypeProperty, (DateEdit e, DateAutofillContentType v) => e.AutofillContentType = v);
            return mapper;
        }
        /// <summary>
        /// Passes sender and args through unchanged, so subscribers see the DateEdit, not this
        /// item, as sender. The null-conditional call skips the raise when nobody has subscribed.
        /// </summary>
        private void OnPickerCustomDayCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            PickerCustomDayCellStyle?.Invoke(sender, e);
        }
        private void OnPickerCustomDayOfWeekCellStyle(object sender, CustomDayOfWeekCellStyleEventArgs e) {
            PickerCustomDayOfWeekCellStyle?.Invoke(sender, e);
        }
        private void OnPickerCustomMonthCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            PickerCustomMonthCellStyle?.Invoke(sender, e);
        }
        private void OnPickerCustomYearCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            PickerCustomYearCellStyle?.Invoke(sender, e);
        }
        private void OnPickerDisableDate(object sender, DisableDateEventArgs e) {
            PickerDisableDate?.Invoke(sender, e);
        }    
    }
}
