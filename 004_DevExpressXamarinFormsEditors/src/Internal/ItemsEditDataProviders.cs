/*
 * Builds the item list an items editor displays and turns its selected item into display text. The
 * combo box provider rebuilds the list on every filter change and adds a placeholder item when
 * nothing matches. The autocomplete provider sets its list once and ignores filter text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.Core.Utils.Internal;

namespace DevExpress.XamarinForms.Editors.Internal {
	abstract class ItemsEditDataProviderBase {
		protected ItemsEditDataProviderBase(ItemsEditBase itemsEdit) {
			Edit = itemsEdit;
		}
		public IList ItemsSource { get; protected set; }
		protected ItemsEditBase Edit { get; }
		protected abstract object SelectedItem { get; }

		public abstract void ApplyFilterText(string filterText);

		public string RequestDisplayText() {
			object item = SelectedItem;
			return GetDisplayMemberValue(item);
		}
		/// <summary>
		/// With no DisplayMember set, the item is used as is. Otherwise the named property is read
		/// by reflection. The result is formatted in the current UI culture, so 1.5 can show as
		/// "1,5", and null becomes "".
		/// </summary>
		protected string GetDisplayMemberValue(object item) {
			object value;
			if (string.IsNullOrEmpty(Edit.DisplayMember)) {
				value = item;
			} else {
				ReflectionUtils.TryGetPropertyValue(item, Edit.DisplayMember, out value);
			}
			return value != null ? System.Convert.ToString(value, System.Globalization.CultureInfo.CurrentUICulture) : "";
		}
	}
	class ComboBoxEditDataProvider : ItemsEditDataProviderBase {
		public ComboBoxEditDataProvider(ComboBoxEdit comboBox) : base(comboBox) {
			// Filtering with empty text builds the first list, which is the full collection or the
			// placeholder case.
			ApplyFilterText("");
		}
		ComboBoxEdit ComboBoxEdit { get { return (ComboBoxEdit)Edit; } }
		protected override object SelectedItem { get { return ComboBoxEdit.SelectedItem; } }
		public override void ApplyFilterText(string filterText) {
			// HasEmptyItem is true only when the list holds EmptyFilterResultText instead of real
			// items. It is then sent to the editor before UpdateVisualData.
			bool hasEmptyItem = false;
			if (Edit.CollectionWrapper.Collection == null) {
				var itemsSource = new List<object>();
				if (ComboBoxEdit.IsFilterEnabled) { 
					hasEmptyItem = true;
					itemsSource.Add(ComboBoxEdit.EmptyFilterResultText);
				}
				ItemsSource = itemsSource;
			} else if (ComboBoxEdit.IsFilterEnabled && !string.IsNullOrEmpty(filterText)) {
				var filteredItems = Edit.CollectionWrapper.Collection.Cast<object>().Where(GetFilterPredicate(filterText)).ToList();
				if (!filteredItems.Any()) {
					hasEmptyItem = true;
					filteredItems.Add(ComboBoxEdit.EmptyFilterResultText);
				}
				ItemsSource = filteredItems;
			} else {
				// An IList source is used as the same instance. Any other enumerable is copied
				// into a new list.
				var collection = Edit.CollectionWrapper.Collection as IList;
				if (collection != null) {
					ItemsSource = collection;
				} else {
					ItemsSource = Edit.CollectionWrapper.Collection.Cast<object>().ToList();
				}
			}
			Edit.HasEmptyItem = hasEmptyItem;
			Edit.UpdateVisualData(ItemsSource);
		}
		/// <summary>
		/// For filter "ap" with an ignore-case comparison and items "Grape" and "Apple", Contains
		/// matches both and StartsWith matches only "Apple". Any other mode keeps every item.
		/// </summary>
		System.Func<object, bool> GetFilterPredicate(string filterText) {
			switch (ComboBoxEdit.FilterMode) {
				case FilterMode.StartsWith: return obj => GetDisplayMemberValue(obj).StartsWith(filterText, ComboBoxEdit.FilterComparisonType);
				case FilterMode.EndsWith: return obj => GetDisplayMemberValue(obj).EndsWith(filterText, ComboBoxEdit.FilterComparisonType);
				case FilterMode.Contains: return obj => GetDisplayMemberValue(obj).IndexOf(filterText, ComboBoxEdit.FilterComparisonType) >= 0;
				default: return obj => true;
			}
		}
	}

	class AutocompleteEditDataProvider : ItemsEditDataProviderBase {
		public AutocompleteEditDataProvider(AutoCompleteEdit autocomplete) : base(autocomplete) {
			if (Edit.CollectionWrapper.Collection == null) {
				ItemsSource = new List<object>();
			} else {
				var collection = Edit.CollectionWrapper.Collection as IList;
				if (collection != null) {
					ItemsSource = collection;
				} else {
					ItemsSource = Edit.CollectionWrapper.Collection.Cast<object>().ToList();
				}
			}
			Edit.UpdateVisualData(ItemsSource);
		}
		AutoCompleteEdit AutoCompleteEdit { get { return (AutoCompleteEdit)Edit; } }
		protected override object SelectedItem { get { return AutoCompleteEdit.ChosenSuggestion; } }	
		/// <summary>
		/// Filter text is ignored here, so ItemsSource stays the list set in the constructor.
		/// </summary>
		public override void ApplyFilterText(string filterText) { 
		}
	}
}
