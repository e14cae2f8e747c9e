// Stand-in for DevExpress's DXCollectionView and ItemFormatter, written from their callers in 001 and 004.
using System.Collections;
using System.Collections.Specialized;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Utils.Internal;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/xamarin/2014/forms/collectionview", "DevExpress.XamarinForms.CollectionView")]

namespace DevExpress.XamarinForms.CollectionView {
    /// <summary>
    /// Shows one ItemTemplate view per item of ItemsSource, in order. ItemsSource keeps the very
    /// list it was given, and a drag reorders that list itself.
    /// </summary>
    public class DXCollectionView : StackLayout {
        static readonly BindableRegistrar<DXCollectionView> registrar = BindableRegistrar.New<DXCollectionView>();
        public static readonly BindableProperty ItemsSourceProperty = registrar.Create(it => it.ItemsSource,
            changed: (it, oldValue, newValue) => BindableLayout.SetItemsSource(it, newValue)).AsProperty();
        public static readonly BindableProperty ItemTemplateProperty = registrar.Create(it => it.ItemTemplate,
            changed: (it, oldValue, newValue) => BindableLayout.SetItemTemplate(it, newValue)).AsProperty();
        public static readonly BindableProperty AllowDragDropItemsProperty = registrar.Create(it => it.AllowDragDropItems).AsProperty();

        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public DataTemplate ItemTemplate {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public bool AllowDragDropItems {
            get { return (bool)GetValue(AllowDragDropItemsProperty); }
            set { SetValue(AllowDragDropItemsProperty, value); }
        }

        /// <summary>
        /// A drag and drop of the item at sourceIndex onto targetIndex: the item moves inside the
        /// bound list. A list that reports no changes of its own is shown again from the start.
        /// Does nothing unless AllowDragDropItems is on and ItemsSource is a list.
        /// </summary>
        public void MoveItem(int sourceIndex, int targetIndex) {
            if(!AllowDragDropItems || !(ItemsSource is IList list))
                return;
            object item = list[sourceIndex];
            list.RemoveAt(sourceIndex);
            list.Insert(targetIndex, item);
            if(!(list is INotifyCollectionChanged)) {
                BindableLayout.SetItemsSource(this, null);
                BindableLayout.SetItemsSource(this, list);
            }
        }
    }
}

namespace DevExpress.XamarinForms.CollectionView.Internal {
    /// <summary>
    /// Turns an item into the text shown for it: its DisplayMember when one is named, then
    /// DisplayFormat when one is given.
    /// </summary>
    public class ItemFormatter {
        public string DisplayMember { get; set; }
        public string DisplayFormat { get; set; }

        public object Format(object value) {
            if(!string.IsNullOrEmpty(DisplayMember))
                ReflectionUtils.TryGetPropertyValue(value, DisplayMember, out value);
            return string.IsNullOrEmpty(DisplayFormat) ? value : string.Format(DisplayFormat, value);
        }
    }
}
