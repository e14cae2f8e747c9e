// Stand-in for DevExpress's SimpleButton, Chip, DXPopup and the Editors Initializer, written from 004's and 001's callers.
using System;
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public static class Initializer {
        /// <summary>
        /// The app calls this at start so the editors assembly is loaded; nothing else to set up.
        /// </summary>
        public static void Init() {
        }
    }

    /// <summary>
    /// A tap on the button raises Clicked.
    /// </summary>
    public class SimpleButton : View {
        static readonly BindableRegistrar<SimpleButton> registrar = BindableRegistrar.New<SimpleButton>();
        public static readonly BindableProperty DisabledBackgroundColorProperty = registrar.Create(it => it.DisabledBackgroundColor).AsProperty();
        public static readonly BindableProperty TextColorProperty = registrar.Create(it => it.TextColor).AsProperty();
        public static readonly BindableProperty PressedTextColorProperty = registrar.Create(it => it.PressedTextColor).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty = registrar.Create(it => it.DisabledTextColor).AsProperty();
        public static readonly BindableProperty BorderColorProperty = registrar.Create(it => it.BorderColor).AsProperty();
        public static readonly BindableProperty PressedBorderColorProperty = registrar.Create(it => it.PressedBorderColor).AsProperty();
        public static readonly BindableProperty DisabledBorderColorProperty = registrar.Create(it => it.DisabledBorderColor).AsProperty();
        public static readonly BindableProperty IconColorProperty = registrar.Create(it => it.IconColor).AsProperty();
        public static readonly BindableProperty CornerRadiusProperty = registrar.Create(it => it.CornerRadius).AsProperty();
        public static readonly BindableProperty BorderThicknessProperty = registrar.Create(it => it.BorderThickness).AsProperty();
        public static readonly BindableProperty IconIndentProperty = registrar.Create(it => it.IconIndent).AsProperty();
        public static readonly BindableProperty FontSizeProperty = registrar.Create(it => it.FontSize).AsProperty();
        public static readonly BindableProperty PaddingProperty = registrar.Create(it => it.Padding).AsProperty();
        public static readonly BindableProperty FontFamilyProperty = registrar.Create(it => it.FontFamily).AsProperty();
        public static readonly BindableProperty ShowShadowProperty = registrar.Create(it => it.ShowShadow).AsProperty();

        public SimpleButton() {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
        }

        /// <summary>
        /// Text is a plain property with no bindable property behind it, so a XAML binding on it
        /// cannot be applied in this stub. In DevExpress's SimpleButton, Text is bindable.
        /// </summary>
        public string Text { get; set; }
        public Color PressedBackgroundColor { get; set; }
        public Color DisabledBackgroundColor { get { return (Color)GetValue(DisabledBackgroundColorProperty); } set { SetValue(DisabledBackgroundColorProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public Color PressedTextColor { get { return (Color)GetValue(PressedTextColorProperty); } set { SetValue(PressedTextColorProperty, value); } }
        public Color DisabledTextColor { get { return (Color)GetValue(DisabledTextColorProperty); } set { SetValue(DisabledTextColorProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public Color PressedBorderColor { get { return (Color)GetValue(PressedBorderColorProperty); } set { SetValue(PressedBorderColorProperty, value); } }
        public Color DisabledBorderColor { get { return (Color)GetValue(DisabledBorderColorProperty); } set { SetValue(DisabledBorderColorProperty, value); } }
        public Color IconColor { get { return (Color)GetValue(IconColorProperty); } set { SetValue(IconColorProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public double BorderThickness { get { return (double)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public double IconIndent { get { return (double)GetValue(IconIndentProperty); } set { SetValue(IconIndentProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public bool ShowShadow { get { return (bool)GetValue(ShowShadowProperty); } set { SetValue(ShowShadowProperty, value); } }

        public event EventHandler Clicked;
    }

    public class Chip : View {
        public bool IsIconVisible { get; set; }
        public ImageSource Icon { get; set; }
        public bool IsRemoveIconVisible { get; set; }
        public bool IsCheckIconVisible { get; set; }
        public bool IsSelected { get; set; }
    }
}

namespace DevExpress.XamarinForms.Popup {
    public enum PopupHorizontalAlignment { Left, Center, Right }
    public enum PopupVerticalAlignment { Top, Center, Bottom }

    /// <summary>
    /// Holds Content and whether it is shown. Opening and Closing handlers may cancel the change;
    /// Opened and Closed follow it.
    /// </summary>
    public class DXPopup : View {
        View content;
        bool isOpen;

        public View Content {
            get { return content; }
            set {
                content = value;
                if(content != null)
                    content.Parent = this;
            }
        }
        /// <summary>
        /// IsOpen is a plain property here, so a binding on it cannot be applied in this stub.
        /// DevExpress's DXPopup exposes IsOpen as a bindable property.
        /// </summary>
        public bool IsOpen {
            get { return isOpen; }
            set {
                if(isOpen == value)
                    return;
                var args = new CancelEventArgs();
                (value ? Opening : Closing)?.Invoke(this, args);
                if(args.Cancel)
                    return;
                isOpen = value;
                (value ? Opened : Closed)?.Invoke(this, EventArgs.Empty);
            }
        }
        public PopupHorizontalAlignment HorizontalAlignment { get; set; }
        public PopupVerticalAlignment VerticalAlignment { get; set; }
        public Color ScrimColor { get; set; }
        public bool AllowScrim { get; set; }

        public event CancelEventHandler Opening;
        public event EventHandler Opened;
        public event CancelEventHandler Closing;
        public event EventHandler Closed;
    }
}
