/*
 * A bindable check box view. Every setting is a BindableProperty registered through one static
 * registrar and exposed through a plain property wrapper over GetValue and SetValue. A change to
 * IsChecked runs its change callback, which raises the public CheckedChanged event. Each of the
 * three state images is watched. When an image source is replaced, the old source's
 * PropertyChanged subscription is dropped, the new source is subscribed and inherits this view's
 * BindingContext. That context is pushed again to all three images whenever it changes. Edits
 * inside an image source come out as the internal IconPropertyChanged event, tagged with which
 * image changed.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
	public class CheckEdit : View {
		/// <summary>
		/// Shared by all the property registrations below. Each Create call takes a lambda that
		/// names the property wrapper the BindableProperty backs.
		/// </summary>
		static readonly BindableRegistrar<CheckEdit> builder = BindableRegistrar.New<CheckEdit>();
		/// <summary>
		/// Two-way by default, so a binding on IsChecked also receives the user's toggles. Its
		/// change callback is the only path in this class that raises CheckedChanged.
		/// </summary>
		public static readonly BindableProperty IsCheckedProperty = builder
			.Create(e => e.IsChecked)
			.WithDefaultValue(false)
			.WithDefaultBinding(BindingMode.TwoWay)
			.WhenChanged(e => e.OnCheckedPropertyChagned())
			.AsProperty();
		public static readonly BindableProperty LabelProperty = builder
			.Create(e => e.Label)
			.AsProperty();
		public static readonly BindableProperty AllowIndeterminateInputProperty = builder
			.Create(e => e.AllowIndeterminateInput)
			.AsProperty();
		public static readonly BindableProperty CheckBoxPositionProperty = builder
			.Create(e => e.CheckBoxPosition)
			.WithDefaultValue(CheckBoxPosition.Start)
			.AsProperty();
		public static readonly BindableProperty CheckBoxAlignmentProperty = builder
			.Create(e => e.CheckBoxAlignment)
			.WithDefaultValue(TextAlignment.Center)
			.AsProperty();
		public static readonly BindableProperty LabelHorizontalAlignmentProperty = builder
			.Create(e => e.LabelHorizontalAlignment)
			.WithDefaultValue(TextAlignment.Start)
			.AsProperty();
		public static readonly BindableProperty LabelVerticalAlignmentProperty = builder
			.Create(e => e.LabelVerticalAlignment)
			.WithDefaultValue(TextAlignment.Center)
			.AsProperty();
		public static readonly BindableProperty CheckBoxIndentProperty = builder
			.Create(e => e.CheckBoxIndent)
			.AsProperty();
		/// <summary>
		/// The three image properties share OnIconChanged. Each passes its own handler, so a
		/// PropertyChanged from that source is reported with the matching CheckEditIconType.
		/// </summary>
		public static readonly BindableProperty CheckedCheckBoxImageProperty = builder
			.Create(e => e.CheckedCheckBoxImage)
			.WithDefaultValue(null)
			.WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnCheckedIconPropertyChanged))
			.AsProperty();
		public static readonly BindableProperty UncheckedCheckBoxImageProperty = builder
			.Create(e => e.UncheckedCheckBoxImage)
			.WithDefaultValue(null)
			.WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnUncheckedIconPropertyChanged))
			.AsProperty();
		public static readonly BindableProperty IndeterminateCheckBoxImageProperty = builder
			.Create(e => e.IndeterminateCheckBoxImage)
			.WithDefaultValue(null)
			.WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnIndeterminateIconPropertyChanged))
			.AsProperty();
		public static readonly BindableProperty CheckBoxColorProperty = builder
			.Create(e => e.CheckBoxColor)
			.AsProperty();
		public static readonly BindableProperty CheckedCheckBoxColorProperty = builder
			.Create(e => e.CheckedCheckBoxColor)
			.AsProperty();
		public static readonly BindableProperty DisabledCheckBoxColorProperty = builder
			.Create(e => e.DisabledCheckBoxColor)
			.AsProperty();
		public static readonly BindableProperty DisabledCheckedCheckBoxColorProperty = builder
			.Create(e => e.DisabledCheckedCheckBoxColor)
			.AsProperty();
		public static readonly BindableProperty LabelColorProperty = builder
			.Create(e => e.LabelColor)
			.AsProperty();
		public static readonly BindableProperty DisabledLabelColorProperty = builder
			.Create(e => e.DisabledLabelColor)
			.AsProperty();
		public static readonly BindableProperty LabelFontAttributesProperty = builder
			.Create(e => e.LabelFontAttributes)
			.AsProperty();
		public static readonly BindableProperty LabelFontFamilyProperty = builder
			.Create(e => e.LabelFontFamily)
			.AsProperty();
		public static readonly BindableProperty LabelFontSizeProperty = builder
			.Create(e => e.LabelFontSize)
			.AsProperty();
		public static readonly BindableProperty LabelTextDecorationsProperty = builder
			.Create(e => e.LabelTextDecorations)
			.AsProperty();
		public static readonly BindableProperty PaddingProperty = builder
			.Create(it => it.Padding)
			.AsProperty();
		/// <summary>
		/// Loads the core theme first, then builds the default style object, which is handed this
		/// instance.
		/// </summary>
		public CheckEdit() {
			ThemeLoader<StylesCore>.Instance.LoadTheme();
			DefaultThemeStyle = new CheckEditStyle(this);
		}
		/// <summary>
		/// Nullable, so the value can be null as well as true or false. The registered default is
		/// false.
		/// </summary>
		public bool? IsChecked {
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}
		public string Label {
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}
		public bool AllowIndeterminateInput {
			get { return (bool)GetValue(AllowIndeterminateInputProperty); }
			set { SetValue(AllowIndeterminateInputProperty, value); }
		}
		public CheckBoxPosition CheckBoxPosition {
			get { return (CheckBoxPosition)GetValue(CheckBoxPositionProperty); }
			set { SetValue(CheckBoxPositionProperty, value); }
		}
		public TextAlignment CheckBoxAlignment {
			get { return (TextAlignment)GetValue(CheckBoxAlignmentProperty); }
			set { SetValue(CheckBoxAlignmentProperty, value); }
		}
		public TextAlignment LabelHorizontalAlignment {
			get { return (TextAlignment)GetValue(LabelHorizontalAlignmentProperty); }
			set { SetValue(LabelHorizontalAlignmentProperty, value); }
		}
		public TextAlignment LabelVerticalAlignment {
			get { return (TextAlignment)GetValue(LabelVerticalAlignmentProperty); }
			set { SetValue(LabelVerticalAlignmentProperty, value); }
		}
		public double CheckBoxIndent {
			get { return (double)GetValue(CheckBoxIndentProperty); }
			set { SetValue(CheckBoxIndentProperty, value); }
		}
		public ImageSource CheckedCheckBoxImage {
			get { return (ImageSource)GetValue(CheckedCheckBoxImageProperty); }
			set { SetValue(CheckedCheckBoxImageProperty, value); }
		}
		public ImageSource UncheckedCheckBoxImage {
			get { return (ImageSource)GetValue(UncheckedCheckBoxImageProperty); }
			set { SetValue(UncheckedCheckBoxImageProperty, value); }
		}
		public ImageSource IndeterminateCheckBoxImage {
			get { return (ImageSource)GetValue(IndeterminateCheckBoxImageProperty); }
			set { SetValue(IndeterminateCheckBoxImageProperty, value); }
		}
		public Color CheckBoxColor {
			get { return (Color)GetValue(CheckBoxColorProperty); }
			set { SetValue(CheckBoxColorProperty, value); }
		}
		public Color CheckedCheckBoxColor {
			get { return (Color)GetValue(CheckedCheckBoxColorProperty); }
			set { SetValue(CheckedCheckBoxColorProperty, value); }
		}
		public Color DisabledCheckBoxColor {
			get { return (Color)GetValue(DisabledCheckBoxColorProperty); }
			set { SetValue(DisabledCheckBoxColorProperty, value); }
		}
		public Color DisabledCheckedCheckBoxColor {
			get { return (Color)GetValue(DisabledCheckedCheckBoxColorProperty); }
			set { SetValue(DisabledCheckedCheckBoxColorProperty, value); }
		}
		public Color LabelColor {
			get { return (Color)GetValue(LabelColorProperty); }
			set { SetValue(LabelColorProperty, value); }
		}
		public Color DisabledLabelColor {
			get { return (Color)GetValue(DisabledLabelColorProperty); }
			set { SetValue(DisabledLabelColorProperty, value); }
		}
		public FontAttributes LabelFontAttributes {
			get { return (FontAttributes)GetValue(LabelFontAttributesProperty); }
			set { SetValue(LabelFontAttributesProperty, value); }
		}
		public string LabelFontFamily {
			get { return (string)GetValue(LabelFontFamilyProperty); }
			set { SetValue(LabelFontFamilyProperty, value); }
		}
		/// <summary>
		/// FontSizeConverter lets XAML set this from the framework's named sizes as well as from
		/// plain numbers.
		/// </summary>
		[Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
		public double LabelFontSize {
			get { return (double)GetValue(LabelFontSizeProperty); }
			set { SetValue(LabelFontSizeProperty, value); }
		}
		public TextDecorations LabelTextDecorations {
			get { return (TextDecorations)GetValue(LabelTextDecorationsProperty); }
			set { SetValue(LabelTextDecorationsProperty, value); }
		}
		public Thickness Padding {
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}
		/// <summary>
		/// Raised with EventArgs.Empty, so handlers read IsChecked to get the new value.
		/// </summary>
		public event EventHandler CheckedChanged;
		/// <summary>
		/// Assigned once in the constructor and never replaced.
		/// </summary>
		internal CheckEditStyle DefaultThemeStyle { get; }
		/// <summary>
		/// Raised through RaiseIconSourcePropertyChanged whenever a property of one of the current
		/// image sources changes.
		/// </summary>
		internal event EventHandler<CheckEditIconPropertyChangedEventArgs> IconPropertyChanged;
		/// <summary>
		/// The image sources are property values, not children, so they don't pick up the
		/// BindingContext on their own. Each non-null source is given the new context here.
		/// </summary>
		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();
			SetInheritedContext(CheckedCheckBoxImage);
			SetInheritedContext(UncheckedCheckBoxImage);
			SetInheritedContext(IndeterminateCheckBoxImage);
		}
		/// <summary>
		/// The old and new sources come from the property's change callback. Removing the handler
		/// works because the delegate built from the method group on each call compares equal to
		/// the one added earlier, since both have the same target and method. Null on either side
		/// is skipped, so setting an image to null only unsubscribes the old one.
		/// </summary>
		protected void OnIconChanged(ImageSource oldSource, ImageSource newSource, PropertyChangedEventHandler propertyChangedHandler) {
			if(oldSource != null)
				oldSource.PropertyChanged -= propertyChangedHandler;
			if(newSource != null) {
				newSource.PropertyChanged += propertyChangedHandler;
				SetInheritedContext(newSource);
			}
		}
		/// <summary>
		/// Null is ignored, so callers can pass unset image properties straight in.
		/// </summary>
		protected void SetInheritedContext(BindableObject bindableObject) {
			if(bindableObject != null)
				BindableObject.SetInheritedBindingContext(bindableObject, BindingContext);
		}
		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		internal void RaiseIconSourcePropertyChanged(CheckEditIconType iconType, string propertyName) {
			IconPropertyChanged?.Invoke(this, new CheckEditIconPropertyChangedEventArgs(iconType, propertyName));
		}
		/// <summary>
		/// Forwards the changed property name from the checked-state image source as a Checked
		/// notification.
		/// </summary>
		void OnCheckedIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
			RaiseIconSourcePropertyChanged(CheckEditIconType.Checked, e.PropertyName);
		}
		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		void RaiseCheckedChanged() {
			CheckedChanged?.Invoke(this, EventArgs.Empty);
		}
		void OnUncheckedIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
			RaiseIconSourcePropertyChanged(CheckEditIconType.Unchecked, e.PropertyName);
		}
		/// <summary>
		/// Forwards the changed property name from the indeterminate-state image source as an
		/// Indeterminate notification.
		/// </summary>
		void OnIndeterminateIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
			RaiseIconSourcePropertyChanged(CheckEditIconType.Indeterminate, e.PropertyName);
		}
		/// <summary>
		/// Invoked by the IsChecked change callback registered above.
		/// </summary>
		void OnCheckedPropertyChagned() {
			RaiseCheckedChanged();
		}
	}
	/// <summary>
	/// Carries which state image changed and the name of the property that changed on its source.
	/// </summary>
	internal class CheckEditIconPropertyChangedEventArgs : EventArgs {
		public CheckEditIconType IconType { get; }
		public string PropertyName { get; }
		public CheckEditIconPropertyChangedEventArgs(CheckEditIconType iconType, string propertyName) {
			IconType = iconType;
			PropertyName = propertyName;
		}
	}
}
