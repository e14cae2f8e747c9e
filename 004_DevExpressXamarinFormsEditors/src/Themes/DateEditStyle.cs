/*
 * Holds theme values for a DateEdit's date picker as bindable properties: colors, first day of
 * week, trailing days, cell sizing, spacing and padding. It also holds five calendar sub-styles
 * that the constructor creates. Each Actual* getter resolves the effective value by checking
 * whether the owning DateEdit has set its matching property. If it has, the editor's value wins;
 * otherwise this style's value is returned. Callers that render the picker read the Actual*
 * members, so editor settings take priority over theme settings.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using DevExpress.XamarinForms.Core.Internal;
	using Xamarin.Forms;

	public class DateEditStyle : EditBaseStyle {
		DateEdit ownerEdit;
		/// <summary>
		/// Typed view of the base owner: the cast happens on first access and is cached in
		/// ownerEdit, so later reads skip it.
		/// </summary>
		protected DateEdit OwnerEdit => ownerEdit ?? (ownerEdit = (DateEdit)base.OwnerEdit);

		static readonly BindableRegistrar<DateEditStyle> registrar = BindableRegistrar.New<DateEditStyle>();
		/// <summary>
		/// These attributes hide the picker button members from IntelliSense and designer property
		/// grids; the members stay public and bindable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static readonly BindableProperty PickerButtonBackgroundColorProperty = registrar.Create(it => it.PickerButtonBackgroundColor).AsProperty();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static readonly BindableProperty PickerButtonPressedBackgroundColorProperty = registrar.Create(it => it.PickerButtonPressedBackgroundColor).AsProperty();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static readonly BindableProperty PickerButtonTextColorProperty = registrar.Create(it => it.PickerButtonTextColor).AsProperty();
		public static readonly BindableProperty PickerBackgroundColorProperty = registrar.Create(it => it.PickerBackgroundColor).AsProperty();
		/// <summary>
		/// The default is read from CurrentCulture once, when this type's static fields initialize,
		/// so a later culture change does not alter it; for example en-US gives Sunday.
		/// </summary>
		public static readonly BindableProperty PickerFirstDayOfWeekProperty = registrar.Create(it => it.PickerFirstDayOfWeek).WithDefaultValue(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek).AsProperty();
		public static readonly BindableProperty PickerShowTrailingDaysProperty = registrar.Create(it => it.PickerShowTrailingDays).AsProperty();
		public static readonly BindableProperty PickerCellMinSizeProperty = registrar.Create(it => it.PickerCellMinSize).AsProperty();
		public static readonly BindableProperty PickerHorizontalCellSpacingProperty = registrar.Create(it => it.PickerHorizontalCellSpacing).AsProperty();
		public static readonly BindableProperty PickerVerticalCellSpacingProperty = registrar.Create(it => it.PickerVerticalCellSpacing).AsProperty();
		public static readonly BindableProperty PickerPaddingProperty = registrar.Create(it => it.PickerPadding).AsProperty();

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color PickerButtonBackgroundColor {
			get { return (Color)GetValue(PickerButtonBackgroundColorProperty); }
			set { SetValue(PickerButtonBackgroundColorProperty, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color PickerButtonPressedBackgroundColor {
			get { return (Color)GetValue(PickerButtonPressedBackgroundColorProperty); }
			set { SetValue(PickerButtonPressedBackgroundColorProperty, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color PickerButtonTextColor {
			get { return (Color)GetValue(PickerButtonTextColorProperty); }
			set { SetValue(PickerButtonTextColorProperty, value); }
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

		public Thickness PickerPadding {
			get { return (Thickness)GetValue(PickerPaddingProperty); }
			set { SetValue(PickerPaddingProperty, value); }
		}

		/// <summary>
		/// The sub-styles are get-only objects created in the constructor rather than bindable
		/// values, so they cannot be replaced on the style itself.
		/// </summary>
		public CalendarDayCellStyle PickerDayCellStyle { get; }
		public CalendarDayOfWeekCellStyle PickerDayOfWeekCellStyle { get; }
		public CalendarMonthCellStyle PickerMonthCellStyle { get; }
		public CalendarYearCellStyle PickerYearCellStyle { get; }
		public CalendarHeaderStyle PickerHeaderStyle { get; }

		/// <summary>
		/// Every Actual* getter below follows one rule: once the DateEdit has a value set for the
		/// matching property, even one equal to the default, that value wins. For example, an
		/// editor with PickerBackgroundColor set to Red gives Red; if it was never set, this
		/// style's value is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color ActualPickerButtonBackgroundColor {
			get { return OwnerEdit.IsSet(DateEdit.PickerButtonBackgroundColorProperty) ? OwnerEdit.PickerButtonBackgroundColor : PickerButtonBackgroundColor; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color ActualPickerButtonPressedBackgroundColor {
			get { return OwnerEdit.IsSet(DateEdit.PickerButtonPressedBackgroundColorProperty) ? OwnerEdit.PickerButtonPressedBackgroundColor : PickerButtonPressedBackgroundColor; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Color ActualPickerButtonTextColor {
			get { return OwnerEdit.IsSet(DateEdit.PickerButtonTextColorProperty) ? OwnerEdit.PickerButtonTextColor : PickerButtonTextColor; }
		}

		public Color ActualPickerBackgroundColor {
			get { return OwnerEdit.IsSet(DateEdit.PickerBackgroundColorProperty) ? OwnerEdit.PickerBackgroundColor : PickerBackgroundColor; }
		}

		/// <summary>
		/// When neither the editor nor a theme sets it, this returns the culture default captured
		/// when the type loaded.
		/// </summary>
		public DayOfWeek ActualPickerFirstDayOfWeek {
			get { return OwnerEdit.IsSet(DateEdit.PickerFirstDayOfWeekProperty) ? OwnerEdit.PickerFirstDayOfWeek : PickerFirstDayOfWeek; }
		}

		public bool ActualPickerShowTrailingDays {
			get { return OwnerEdit.IsSet(DateEdit.PickerShowTrailingDaysProperty) ? OwnerEdit.PickerShowTrailingDays : PickerShowTrailingDays; }
		}

		public double ActualPickerCellMinSize {
			get { return OwnerEdit.IsSet(DateEdit.PickerCellMinSizeProperty) ? OwnerEdit.PickerCellMinSize : PickerCellMinSize; }
		}

		public double ActualPickerHorizontalCellSpacing {
			get { return OwnerEdit.IsSet(DateEdit.PickerHorizontalCellSpacingProperty) ? OwnerEdit.PickerHorizontalCellSpacing : PickerHorizontalCellSpacing; }
		}

		public double ActualPickerVerticalCellSpacing {
			get { return OwnerEdit.IsSet(DateEdit.PickerVerticalCellSpacingProperty) ? OwnerEdit.PickerVerticalCellSpacing : PickerVerticalCellSpacing; }
		}

		/// <summary>
		/// For sub-styles the whole object is chosen: a style set on the editor replaces this one
		/// entirely, with no merging of single properties.
		/// </summary>
		public CalendarDayCellStyle ActualPickerDayCellStyle {
			get { return OwnerEdit.IsSet(DateEdit.PickerDayCellStyleProperty) ? OwnerEdit.PickerDayCellStyle : PickerDayCellStyle; }
		}

		public CalendarDayOfWeekCellStyle ActualPickerDayOfWeekCellStyle {
			get { return OwnerEdit.IsSet(DateEdit.PickerDayOfWeekCellStyleProperty) ? OwnerEdit.PickerDayOfWeekCellStyle : PickerDayOfWeekCellStyle; }
		}

		public CalendarMonthCellStyle ActualPickerMonthCellStyle {
			get { return OwnerEdit.IsSet(DateEdit.PickerMonthCellStyleProperty) ? OwnerEdit.PickerMonthCellStyle : PickerMonthCellStyle; }
		}

		public CalendarYearCellStyle ActualPickerYearCellStyle {
			get { return OwnerEdit.IsSet(DateEdit.PickerYearCellStyleProperty) ? OwnerEdit.PickerYearCellStyle : PickerYearCellStyle; }
		}

		public CalendarHeaderStyle ActualPickerHeaderStyle {
			get { return OwnerEdit.IsSet(DateEdit.PickerHeaderStyleProperty) ? OwnerEdit.PickerHeaderStyle : PickerHeaderStyle; }
		}

		/// <summary>
		/// The editor is passed to the base, and OwnerEdit later casts it back to DateEdit.
		/// </summary>
		public DateEditStyle(DateEdit ownerEdit) : base(ownerEdit) {
			// Each sub-style gets the editor, not this style, as its Element parent.
			this.PickerDayCellStyle = new CalendarDayCellStyle() { Parent = ownerEdit };
			this.PickerDayOfWeekCellStyle = new CalendarDayOfWeekCellStyle() { Parent = ownerEdit };
			this.PickerMonthCellStyle = new CalendarMonthCellStyle() { Parent = ownerEdit };
			this.PickerYearCellStyle = new CalendarYearCellStyle() { Parent = ownerEdit };
			this.PickerHeaderStyle = new CalendarHeaderStyle() { Parent = ownerEdit };
		}
	}
}
