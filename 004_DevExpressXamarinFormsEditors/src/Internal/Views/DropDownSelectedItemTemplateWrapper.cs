/*
 * Wraps drop-down item templates so each created item view sits in a Grid whose background is
 * bound to the appearance context's selected-item background color. A plain template is wrapped in
 * a new DataTemplate, while a template selector is wrapped in a selector that wraps whatever
 * template the inner selector picks. A converter turns item values into display text through an
 * item view's formatter.
 */
using DevExpress.XamarinForms.CollectionView.Internal;
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Internal.Views {
    class DropDownSelectedItemTemplateWrapper : DataTemplateSelector {

        public static DataTemplate Create(DataTemplate dataTempate, DropDownItemsAppearanceContext appearanceContext) {
            if(dataTempate is DataTemplateSelector) {
                return new DropDownSelectedItemTemplateWrapper((DataTemplateSelector)dataTempate, appearanceContext);
            }
            return new DataTemplate(() => {
                // The template's content must be a View; the cast throws for any other content.
                return CreateWrapper((View)dataTempate.CreateContent(),appearanceContext);
            });
        }

        static object CreateWrapper(View customView, DropDownItemsAppearanceContext appearanceContext) {
            Grid view = new Grid();
            // The binding's source is the appearance context itself, so the Grid's background
            // follows that context rather than the item's BindingContext.
            view.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(DropDownItemsAppearanceContext.DropDownSelectedItemBackgroundColor), BindingMode.Default, null, null, null, appearanceContext));
            view.Children.Add(customView);
            return view;
        }

        public DropDownSelectedItemTemplateWrapper(DataTemplateSelector customTemplateSelector, DropDownItemsAppearanceContext appearanceContext) {
            this.CustomTemplateSelector = customTemplateSelector;
            this.AppearanceContext = appearanceContext;
        }
        DataTemplateSelector CustomTemplateSelector { get; }
        DropDownItemsAppearanceContext AppearanceContext { get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            // A new wrapping template is built on each selection, so every item gets its own Grid
            // around the content of the template the inner selector chose.
            return new DataTemplate(() => {
               return CreateWrapper((View)CustomTemplateSelector.SelectTemplate(item, container).CreateContent(), AppearanceContext);
           });
        }
    }
    public class DisplayNameConverter : IValueConverter {
        public object FormatterOwner { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            DropDownItemViewBase owner = FormatterOwner as DropDownItemViewBase;
            // Formatting needs both a DropDownItemViewBase owner and a non-null value; otherwise
            // the value passes through unchanged.
            if(owner != null && value != null) {
                return owner.ItemFormatter.Format(value);
            }
            return value;
        }

        /// <summary>
        /// Returns the value as is; display text is not turned back into an item.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return value;
        }
    }

    public class DropDownItemViewBase : ContentView{
        public DropDownItemsAppearanceContext Appearance { get; set; }
        internal ItemFormatter ItemFormatter { get; set; }
    }
}
