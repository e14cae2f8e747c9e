/*
 * Supplies an AutoCompleteEdit's themed wait indicator color and resolves the effective one: the
 * editor's own value wins when set on the editor, otherwise the style's bindable value is used.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public class AutoCompleteEditStyle : ItemsEditBaseStyle {
        AutoCompleteEdit ownerEdit;

        public static readonly BindableProperty WaitIndicatorColorProperty = BindableRegistrar<AutoCompleteEditStyle>.Register(it => it.WaitIndicatorColor).AsProperty();

        public Color WaitIndicatorColor {
            get { return (Color)GetValue(WaitIndicatorColorProperty); }
            set { SetValue(WaitIndicatorColorProperty, value); }
        }

        /// <summary>
        /// The editor's WaitIndicatorColor is used only when IsSet reports a value on the editor;
        /// otherwise this style's color applies.
        /// </summary>
        public Color ActualWaitIndicatorColor => OwnerEdit.IsSet(AutoCompleteEdit.WaitIndicatorColorProperty) ? OwnerEdit.WaitIndicatorColor : WaitIndicatorColor;

        /// <summary>
        /// The base owner is cast to AutoCompleteEdit on first access and cached in ownerEdit for
        /// later reads.
        /// </summary>
        protected AutoCompleteEdit OwnerEdit => ownerEdit ?? (ownerEdit = (AutoCompleteEdit)base.OwnerEdit);

        public AutoCompleteEditStyle(AutoCompleteEdit ownerEdit)
            : base(ownerEdit) { }

    }
}
