/*
 * Binds a date edit to a popup calendar dialog. It copies the edit's picker settings onto the
 * dialog and its calendar, opens and closes the dialog, and writes the chosen date back on OK. It
 * also keeps the edit's picker-shown flag in line with the dialog's open state. The constructor
 * wires the dialog, calendar and owner events and pushes all settings, and Dispose removes those
 * same handlers. Owner property changes flow through one switch that maps each property name to a
 * calendar or dialog setter, while calendar cell-style and disable-date events flow the other way,
 * back to the edit.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Internal {
    public class AdvancedDateEditPickerDialogWrapper {
        /// <summary>
        /// Created once per wrapper; the popup, the calendar and every handler below belong to this
        /// single dialog instance.
        /// </summary>
        AdvancedDatePickerDialog Dialog { get; } = new AdvancedDatePickerDialog();
        DateEdit OwnerEdit { get; }
        /// <summary>
        /// Shorthand for the dialog's calendar; every calendar setting and calendar event in this
        /// class goes through it.
        /// </summary>
        DXCalendar Calendar { get { return Dialog.Picker; } }

        public View Popup { get { return Dialog.Popup; } }
        public bool IsDialogOpened { get { return Dialog.IsOpen; } }

        public AdvancedDateEditPickerDialogWrapper(DateEdit owner) {
            this.OwnerEdit = owner;
            // Makes the edit the popup's parent element; Dispose sets this back to null.
            this.Popup.Parent = owner;
            // Pushes the current picker settings before any change notification arrives, so the
            // calendar starts in line with the edit.
            UpdateCalendarProperties();
            // Each subscription here has a matching removal in Dispose, so a handler added here
            // needs its removal added there too.
            Dialog.OkClicked += OnOkClicked;
            Dialog.CancelClicked += OnCancelClicked;
            Dialog.Opened += OnDialogOpened;
            Dialog.Closed += OnDialogClosed;
            Calendar.DisableDate += OnCalendarDisableDate;
            Calendar.CustomDayOfWeekCellStyle += OnCalendarCustomDayOfWeekCellStyle;
            Calendar.CustomDayCellStyle += OnCalendarCustomDayCellStyle;
            Calendar.CustomMonthCellStyle += OnCalendarCustomMonthCellStyle;
            Calendar.CustomYearCellStyle += OnCalendarCustomYearCellStyle;
            OwnerEdit.PropertyChanged += OnDateEditPropertyChanged;
        }

        public void Show() {
            // A second Show while the dialog is open does nothing, so the date and view of an open
            // dialog are not reset.
            if(Dialog.IsOpen)
                return;
            // Settings and the date range are refreshed right before opening. Date, MinDate and
            // MaxDate have no case in the property switch, so this call is where they reach the
            // calendar.
            UpdateCalendarProperties();
            UpdatePickerProperties();
            Dialog.IsOpen = true;
            // Reports the new open state to the edit after the dialog has been opened.
            UpdateIsPickerShown();
        }
        /// <summary>
        /// Copies the edit's date and its allowed range onto the calendar, then returns the
        /// calendar to its default view; Show runs this on each opening.
        /// </summary>
        public void UpdatePickerProperties() {
            Calendar.SelectedDate = OwnerEdit.Date;
            Calendar.MinDate = OwnerEdit.MinDate;
            Calendar.MaxDate = OwnerEdit.MaxDate;
            Calendar.ResetToDefaultView();
        }
        /// <summary>
        /// Closes the dialog without touching the edit's date, then reports the closed state.
        /// </summary>
        public void Dismiss() {
            Dialog.IsOpen = false;
            UpdateIsPickerShown();
        }
        /// <summary>
        /// Undoes the constructor: it detaches the popup and removes each handler the constructor
        /// added, so the dialog and calendar stop calling into the edit.
        /// </summary>
        public void Dispose() {
            this.Popup.Parent = null;
            Dialog.OkClicked -= OnOkClicked;
            Dialog.CancelClicked -= OnCancelClicked;
            Dialog.Opened -= OnDialogOpened;
            Dialog.Closed -= OnDialogClosed;
            Calendar.DisableDate -= OnCalendarDisableDate;
            Calendar.CustomDayOfWeekCellStyle -= OnCalendarCustomDayOfWeekCellStyle;
            Calendar.CustomDayCellStyle -= OnCalendarCustomDayCellStyle;
            Calendar.CustomMonthCellStyle -= OnCalendarCustomMonthCellStyle;
            Calendar.CustomYearCellStyle -= OnCalendarCustomYearCellStyle;
            OwnerEdit.PropertyChanged -= OnDateEditPropertyChanged;
        }
        /// <summary>
        /// Mirrors Dialog.IsOpen into the edit's IsPickerShown property through
        /// SetValueFromRenderer. It runs after Show and Dismiss and on the dialog's Opened and
        /// Closed events, so the flag follows the dialog whichever way it opens or closes.
        /// </summary>
        void UpdateIsPickerShown() {
            OwnerEdit.SetValueFromRenderer(DateEdit.IsPickerShownProperty, Dialog.IsOpen);
        }
        void OnOkClicked(object sender, EventArgs e) {
            // The selected date is written to the edit before closing; Cancel closes without this
            // step, so the edit keeps its old date.
            OwnerEdit.Date = Calendar.SelectedDate;
            Dismiss();
        }
        void OnCancelClicked(object sender, EventArgs e) {
            Dismiss();
        }
        void OnDialogOpened(object sender, EventArgs e) {
            UpdateIsPickerShown();
        }
        void OnDialogClosed(object sender, EventArgs e) {
            UpdateIsPickerShown();
        }
        void OnDateEditPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Every owner property change comes here; names with no case in the switch are
            // ignored.
            UpdateCalendarProperty(e.PropertyName);
        }
        /// <summary>
        /// The cell-style and disable-date handlers pass the calendar's own event args to the edit,
        /// so handlers on the edit act on the same args object the calendar reads.
        /// </summary>
        void OnCalendarCustomYearCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            OwnerEdit.RaiseCalendarCustomYearCellStyle(e);
        }
        void OnCalendarCustomMonthCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            OwnerEdit.RaiseCalendarCustomMonthCellStyle(e);
        }
        void OnCalendarCustomDayCellStyle(object sender, CustomSelectableCellStyleEventArgs e) {
            OwnerEdit.RaiseCalendarCustomDayCellStyle(e);
        }
        void OnCalendarCustomDayOfWeekCellStyle(object sender, CustomDayOfWeekCellStyleEventArgs e) {
            OwnerEdit.RaiseCalendarCustomDayOfWeekCellStyle(e);
        }
        void OnCalendarDisableDate(object sender, DisableDateEventArgs e) {
            OwnerEdit.RaiseCalendarDisableDate(e);
        }
        /// <summary>
        /// Maps one edit property name to its calendar or dialog setter. Appearance values come
        /// from DefaultThemeStyle's Actual members, while view type, display date and templates
        /// come straight from the edit. For example, a change named PickerButtonTextColor sets
        /// Dialog.ButtonTextColor to DefaultThemeStyle.ActualPickerButtonTextColor. Without an
        /// argument, CallerMemberName supplies the caller's name; every call shown passes a name.
        /// </summary>
        void UpdateCalendarProperty([CallerMemberName]string propertyName = null) {
            switch(propertyName) {
                case "PickerActiveViewType":
                    Calendar.ActiveViewType = OwnerEdit.PickerActiveViewType;
                    break;
                case "PickerDisplayDate":
                    Calendar.DisplayDate = OwnerEdit.PickerDisplayDate;
                    break;
                case "PickerBackgroundColor":
                    Dialog.BackgroundColor = OwnerEdit.DefaultThemeStyle.ActualPickerBackgroundColor;
                    break;
                case "PickerButtonBackgroundColor":
                    Dialog.ButtonBackgroundColor = OwnerEdit.DefaultThemeStyle.ActualPickerButtonBackgroundColor;
                    break;
                case "PickerButtonPressedBackgroundColor":
                    Dialog.ButtonPressedBackgroundColor = OwnerEdit.DefaultThemeStyle.ActualPickerButtonPressedBackgroundColor;
                    break;
                case "PickerButtonTextColor":
                    Dialog.ButtonTextColor = OwnerEdit.DefaultThemeStyle.ActualPickerButtonTextColor;
                    break;
                case "PickerFirstDayOfWeek":
                    Calendar.FirstDayOfWeek = OwnerEdit.DefaultThemeStyle.ActualPickerFirstDayOfWeek;
                    break;
                case "PickerShowTrailingDays":
                    Calendar.ShowTrailingDays = OwnerEdit.DefaultThemeStyle.ActualPickerShowTrailingDays;
                    break;
                case "PickerHorizontalCellSpacing":
                    Calendar.HorizontalCellSpacing = OwnerEdit.DefaultThemeStyle.ActualPickerHorizontalCellSpacing;
                    break;
                case "PickerVerticalCellSpacing":
                    Calendar.VerticalCellSpacing = OwnerEdit.DefaultThemeStyle.ActualPickerVerticalCellSpacing;
                    break;
                case "PickerDayCellTemplate":
                    Calendar.DayCellTemplate = OwnerEdit.PickerDayCellTemplate;
                    break;
                case "PickerDayOfWeekCellTemplate":
                    Calendar.DayOfWeekCellTemplate = OwnerEdit.PickerDayOfWeekCellTemplate;
                    break;
                case "PickerMonthCellTemplate":
                    Calendar.MonthCellTemplate = OwnerEdit.PickerMonthCellTemplate;
                    break;
                case "PickerYearCellTemplate":
                    Calendar.YearCellTemplate = OwnerEdit.PickerYearCellTemplate;
                    break;
                case "PickerDayCellStyle":
                    Calendar.DayCellStyle = OwnerEdit.DefaultThemeStyle.ActualPickerDayCellStyle;
                    break;
                case "PickerDayOfWeekCellStyle":
                    Calendar.DayOfWeekCellStyle = OwnerEdit.DefaultThemeStyle.ActualPickerDayOfWeekCellStyle;
                    break;
                case "PickerMonthCellStyle":
                    Calendar.MonthCellStyle = OwnerEdit.DefaultThemeStyle.ActualPickerMonthCellStyle;
                    break;
                case "PickerYearCellStyle":
                    Calendar.YearCellStyle = OwnerEdit.DefaultThemeStyle.ActualPickerYearCellStyle;
                    break;
                case "PickerHeaderStyle":
                    Calendar.HeaderStyle = OwnerEdit.DefaultThemeStyle.ActualPickerHeaderStyle;
                    break;
                case "PickerCellMinSize":
                    Calendar.CellMinSize = OwnerEdit.DefaultThemeStyle.ActualPickerCellMinSize;
                    break;
            }
        }
        /// <summary>
        /// Runs each case of the switch once to push every setting. A case added to the switch must
        /// also be listed here, or its value reaches the calendar only after a change notification.
        /// </summary>
        void UpdateCalendarProperties() {
            UpdateCalendarProperty("PickerActiveViewType");
            UpdateCalendarProperty("PickerDisplayDate");
            UpdateCalendarProperty("PickerBackgroundColor");
            UpdateCalendarProperty("PickerButtonBackgroundColor");
            UpdateCalendarProperty("PickerButtonPressedBackgroundColor");
            UpdateCalendarProperty("PickerButtonTextColor");
            UpdateCalendarProperty("PickerFirstDayOfWeek");
            UpdateCalendarProperty("PickerShowTrailingDays");
            UpdateCalendarProperty("PickerHorizontalCellSpacing");
            UpdateCalendarProperty("PickerVerticalCellSpacing");
            UpdateCalendarProperty("PickerDayCellTemplate");
            UpdateCalendarProperty("PickerDayOfWeekCellTemplate");
            UpdateCalendarProperty("PickerMonthCellTemplate");
            UpdateCalendarProperty("PickerYearCellTemplate");
            UpdateCalendarProperty("PickerDayCellStyle");
            UpdateCalendarProperty("PickerDayOfWeekCellStyle");
            UpdateCalendarProperty("PickerMonthCellStyle");
            UpdateCalendarProperty("PickerYearCellStyle");
            UpdateCalendarProperty("PickerHeaderStyle");
            UpdateCalendarProperty("PickerCellMinSize");
        }
    }
}
