/*
 * Copies the resolved drop-down item appearance values from a style object into its own bindable
 * properties. Bindings on this object can then follow them. The constructor copies all eight
 * values once. After that, a value changes only when its Update method is called, because nothing
 * here listens to the style.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Internal {
    public class DropDownItemsAppearanceContext : BindableObject {
        /// <summary>
        /// Static fields initialize in the order they are written. The registrar must come before
        /// the property fields, because each one calls builder.Create while it initializes.
        /// </summary>
        static readonly BindableRegistrar<DropDownItemsAppearanceContext> builder = BindableRegistrar.New<DropDownItemsAppearanceContext>();
        /// <summary>
        /// Each registration names its CLR property through a lambda, so the accessors below must
        /// exist with matching names and types.
        /// </summary>
        public static readonly BindableProperty DropDownSelectedItemBackgroundColorProperty = builder.Create(it => it.DropDownSelectedItemBackgroundColor).AsProperty();
        public static readonly BindableProperty DropDownSelectedItemTextColorProperty = builder.Create(it => it.DropDownSelectedItemTextColor).AsProperty();
        public static readonly BindableProperty DropDownItemTextColorProperty = builder.Create(it => it.DropDownItemTextColor).AsProperty();
        public static readonly BindableProperty DropDownBackgroundColorProperty = builder.Create(it => it.DropDownBackgroundColor).AsProperty();

        public static readonly BindableProperty DropDownItemPaddingProperty = builder.Create(it => it.DropDownItemPadding).AsProperty();
        public static readonly BindableProperty DropDownItemFontSizeProperty = builder.Create(it => it.DropDownItemFontSize).AsProperty();
        public static readonly BindableProperty DropDownItemFontAttributesProperty = builder.Create(it => it.DropDownItemFontAttributes).AsProperty();
        public static readonly BindableProperty DropDownItemFontFamilyProperty = builder.Create(it => it.DropDownItemFontFamily).AsProperty();

        /// <summary>
        /// The getters cast the boxed value straight back. A value of any other type stored under
        /// one of these properties makes the cast throw.
        /// </summary>
        public Color DropDownSelectedItemBackgroundColor {
            get { return (Color)GetValue(DropDownSelectedItemBackgroundColorProperty); }
            set { SetValue(DropDownSelectedItemBackgroundColorProperty, value); }
        }
        public Color DropDownSelectedItemTextColor {
            get { return (Color)GetValue(DropDownSelectedItemTextColorProperty); }
            set { SetValue(DropDownSelectedItemTextColorProperty, value); }
        }
        public Color DropDownItemTextColor {
            get { return (Color)GetValue(DropDownItemTextColorProperty); }
            set { SetValue(DropDownItemTextColorProperty, value); }
        }
        public Color DropDownBackgroundColor {
            get { return (Color)GetValue(DropDownBackgroundColorProperty); }
            set { SetValue(DropDownBackgroundColorProperty, value); }
        }

        public double DropDownItemFontSize {
            get { return (double)GetValue(DropDownItemFontSizeProperty); }
            set { SetValue(DropDownItemFontSizeProperty, value); }
        }
        public Thickness DropDownItemPadding {
            get { return (Thickness)GetValue(DropDownItemPaddingProperty); }
            set { SetValue(DropDownItemPaddingProperty, value); }
        }
        public FontAttributes DropDownItemFontAttributes {
            get { return (FontAttributes)GetValue(DropDownItemFontAttributesProperty); }
            set { SetValue(DropDownItemFontAttributesProperty, value); }
        }
        public string DropDownItemFontFamily {
            get { return (string)GetValue(DropDownItemFontFamilyProperty); }
            set { SetValue(DropDownItemFontFamilyProperty, value); }
        }
        /// <summary>
        /// Appearance is set once in the constructor and never replaced, so every Update method
        /// reads the same style object.
        /// </summary>
        ItemsEditBaseStyle Appearance { get; }
        /// <summary>
        /// A null appearance throws at the first Update call. The order of the eight calls does not
        /// matter, because each one writes a different property.
        /// </summary>
        public DropDownItemsAppearanceContext(ItemsEditBaseStyle appearance) {
            Appearance = appearance;
            UpdateDropDownSelectedItemTextColor();
            UpdateDropDownSelectedItemBackgroundColor();
            UpdateDropDownItemTextColor();
            UpdateDropDownBackgroundColor();
            UpdateDropDownItemFontSize();
            UpdateDropDownItemPadding();
            UpdateDropDownItemFontAttributes();
            UpdateDropDownItemFontFamily();
        }
        /// <summary>
        /// Each Update copies one Actual value from the style and stores it with SetValue. An owner
        /// must call the matching method after that style value changes, or this object keeps the
        /// old one.
        /// </summary>
        public void UpdateDropDownItemTextColor() {
            DropDownItemTextColor = Appearance.ActualDropDownItemTextColor;
        }
        public void UpdateDropDownSelectedItemBackgroundColor() {
            DropDownSelectedItemBackgroundColor = Appearance.ActualDropDownSelectedItemBackgroundColor;
        }
        public void UpdateDropDownBackgroundColor() {
            DropDownBackgroundColor = Appearance.ActualDropDownBackgroundColor;
        }
        public void UpdateDropDownItemFontSize() {
            DropDownItemFontSize = Appearance.ActualDropDownItemFontSize;
        }
        public void UpdateDropDownItemPadding() {
            DropDownItemPadding = Appearance.ActualDropDownItemPadding;
        }
        public void UpdateDropDownItemFontAttributes() {
            DropDownItemFontAttributes = Appearance.ActualDropDownItemFontAttributes;
        }
        public void UpdateDropDownItemFontFamily() {
            DropDownItemFontFamily = Appearance.ActualDropDownItemFontFamily;
        }
        public void UpdateDropDownSelectedItemTextColor() {
            DropDownSelectedItemTextColor = Appearance.ActualDropDownSelectedItemTextColor;
        }
    }
}
