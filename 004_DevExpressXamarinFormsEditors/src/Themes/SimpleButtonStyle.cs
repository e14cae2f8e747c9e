/*
 * Stores the themed appearance of a SimpleButton as bindable properties. These cover background,
 * text, border and icon colors for normal, pressed and disabled looks, plus border shape, padding,
 * icon indent, font and shadow. Every Actual* property resolves a final value by preferring the
 * button's own value when that property has been set on the button, and falling back to the
 * style's value otherwise. The owning button is captured once in the constructor, both as Parent
 * and as OwnerButton. Both are assigned before the theme manager initializes this style.
 */
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public class SimpleButtonStyle : Element {
        /// <summary>
        /// Every BindableProperty below is created through this one registrar; each lambda selects
        /// the wrapper property the registration belongs to.
        /// </summary>
        static readonly BindableRegistrar<SimpleButtonStyle> registrar = BindableRegistrar.New<SimpleButtonStyle>();

        public static readonly BindableProperty BackgroundColorProperty = registrar.Create(it => it.BackgroundColor).AsProperty();
        /// <summary>
        /// Normal, pressed and disabled variants are stored side by side. Nothing in this type
        /// chooses among them by button state; each is resolved independently.
        /// </summary>
        public static readonly BindableProperty DisabledBackgroundColorProperty = registrar.Create(it => it.DisabledBackgroundColor).AsProperty();

        public static readonly BindableProperty TextColorProperty = registrar.Create(it => it.TextColor).AsProperty();
        public static readonly BindableProperty PressedTextColorProperty = registrar.Create(it => it.PressedTextColor).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty = registrar.Create(it => it.DisabledTextColor).AsProperty();

        public static readonly BindableProperty BorderColorProperty = registrar.Create(it => it.BorderColor).AsProperty();
        public static readonly BindableProperty PressedBorderColorProperty = registrar.Create(it => it.PressedBorderColor).AsProperty();
        public static readonly BindableProperty DisabledBorderColorProperty = registrar.Create(it => it.DisabledBorderColor).AsProperty();
        /// <summary>
        /// CornerRadius can carry a different radius per corner, while BorderThickness is a single
        /// uniform double.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = registrar.Create(it => it.CornerRadius).AsProperty();
        public static readonly BindableProperty BorderThicknessProperty = registrar.Create(it => it.BorderThickness).AsProperty();

        public static readonly BindableProperty PaddingProperty = registrar.Create(it => it.Padding).AsProperty();
        public static readonly BindableProperty IconIndentProperty = registrar.Create(it => it.IconIndent).AsProperty();
        public static readonly BindableProperty IconColorProperty = registrar.Create(it => it.IconColor).AsProperty();

        public static readonly BindableProperty FontFamilyProperty = registrar.Create(it => it.FontFamily).AsProperty();
        public static readonly BindableProperty FontSizeProperty = registrar.Create(it => it.FontSize).AsProperty();

        /// <summary>
        /// A bool with no explicit default, so unless a theme or caller sets it, it keeps the bool
        /// default of false.
        /// </summary>
        public static readonly BindableProperty ShowShadowProperty = registrar.Create(it => it.ShowShadow).AsProperty();

        
        public Color BackgroundColor {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Color DisabledBackgroundColor {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }
        

        public Color TextColor {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color PressedTextColor {
            get { return (Color)GetValue(PressedTextColorProperty); }
            set { SetValue(PressedTextColorProperty, value); }
        }

        public Color DisabledTextColor {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }

        public Color BorderColor {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color PressedBorderColor {
            get { return (Color)GetValue(PressedBorderColorProperty); }
            set { SetValue(PressedBorderColorProperty, value); }
        }

        public Color DisabledBorderColor {
            get { return (Color)GetValue(DisabledBorderColorProperty); }
            set { SetValue(DisabledBorderColorProperty, value); }
        }

        public CornerRadius CornerRadius {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public double BorderThickness {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public double IconIndent {
            get { return (double)GetValue(IconIndentProperty); }
            set { SetValue(IconIndentProperty, value); }
        }

        public Color IconColor {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public string FontFamily {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// FontSizeConverter lets XAML give a named size such as "Large" as well as a number; the
        /// name is converted to a double before it is stored.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public bool ShowShadow {
            get { return (bool)GetValue(ShowShadowProperty); }
            set { SetValue(ShowShadowProperty, value); }
        }


        /// <summary>
        /// IsSet is true only when the button holds a value for the property other than its
        /// default. Example: if the button's BorderThickness is set to 2 and this style's is 1,
        /// ActualBorderThickness is 2. Clearing the button's value makes it 1 again. Background
        /// uses the inherited VisualElement property; the rest check SimpleButton's own properties.
        /// </summary>
        public Color ActualBackgroundColor => OwnerButton.IsSet(VisualElement.BackgroundColorProperty) ? OwnerButton.BackgroundColor : BackgroundColor;
        /// <summary>
        /// The remaining properties apply the same per-property rule, so a button can override any
        /// one of them, such as its pressed text color, while the style still supplies every other
        /// value.
        /// </summary>
        public Color ActualDisabledBackgroundColor => OwnerButton.IsSet(SimpleButton.DisabledBackgroundColorProperty) ? OwnerButton.DisabledBackgroundColor : DisabledBackgroundColor;
        public Color ActualTextColor => OwnerButton.IsSet(SimpleButton.TextColorProperty) ? OwnerButton.TextColor : TextColor;
        public Color ActualPressedTextColor => OwnerButton.IsSet(SimpleButton.PressedTextColorProperty) ? OwnerButton.PressedTextColor : PressedTextColor;
        public Color ActualDisabledTextColor => OwnerButton.IsSet(SimpleButton.DisabledTextColorProperty) ? OwnerButton.DisabledTextColor : DisabledTextColor;
        public Color ActualBorderColor => OwnerButton.IsSet(SimpleButton.BorderColorProperty) ? OwnerButton.BorderColor : BorderColor;
        public Color ActualPressedBorderColor => OwnerButton.IsSet(SimpleButton.PressedBorderColorProperty) ? OwnerButton.PressedBorderColor : PressedBorderColor;
        public Color ActualDisabledBorderColor => OwnerButton.IsSet(SimpleButton.DisabledBorderColorProperty) ? OwnerButton.DisabledBorderColor : DisabledBorderColor;
        public CornerRadius ActualCornerRadius => OwnerButton.IsSet(SimpleButton.CornerRadiusProperty) ? OwnerButton.CornerRadius : CornerRadius;
        public double ActualBorderThickness => OwnerButton.IsSet(SimpleButton.BorderThicknessProperty) ? OwnerButton.BorderThickness : BorderThickness;
        public Thickness ActualPadding => OwnerButton.IsSet(SimpleButton.PaddingProperty) ? OwnerButton.Padding : Padding;
        public double ActualIconIndent => OwnerButton.IsSet(SimpleButton.IconIndentProperty) ? OwnerButton.IconIndent : IconIndent;
        public Color ActualIconColor => OwnerButton.IsSet(SimpleButton.IconColorProperty) ? OwnerButton.IconColor : IconColor;
        /// <summary>
        /// A FontFamily set on the button wins even when it is null, because IsSet is checked and
        /// not the value itself.
        /// </summary>
        public string ActualFontFamily => OwnerButton.IsSet(SimpleButton.FontFamilyProperty) ? OwnerButton.FontFamily : FontFamily;
        public double ActualFontSize => OwnerButton.IsSet(SimpleButton.FontSizeProperty) ? OwnerButton.FontSize : FontSize;
        public bool ActualShowShadow => OwnerButton.IsSet(SimpleButton.ShowShadowProperty) ? OwnerButton.ShowShadow : ShowShadow;

        /// <summary>
        /// This is get-only and assigned only in the constructor, so the owner used for every
        /// Actual* lookup never changes, even if Parent is reassigned later.
        /// </summary>
        SimpleButton OwnerButton { get; }

        /// <summary>
        /// Parent and OwnerButton are both assigned before ThemeManager.Initialize runs, so
        /// anything that call triggers on this style can already reach the owning button.
        /// </summary>
        public SimpleButtonStyle(SimpleButton ownerButton) {
            Parent = ownerButton;
            OwnerButton = ownerButton;
            ThemeManager.Initialize(this);
        }
    }
}
