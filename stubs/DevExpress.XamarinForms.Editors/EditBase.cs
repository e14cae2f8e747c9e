// Stand-in for DevExpress's editor base classes (EditBase family, ComboBoxEdit, AutoCompleteEdit, TextEdit, TimeEdit), written from 004's callers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public abstract class EditBase : View {
        EditBaseStyle defaultThemeStyle;

        /// <summary>
        /// Built once, on first use, from CreateDefaultThemeStyle.
        /// </summary>
        internal EditBaseStyle DefaultThemeStyle => defaultThemeStyle ?? (defaultThemeStyle = CreateDefaultThemeStyle());
        protected virtual EditBaseStyle CreateDefaultThemeStyle() => null;

        /// <summary>
        /// Commits a pending value; editors that hold one override this.
        /// </summary>
        internal virtual void FinishEdit() {
        }

        /// <summary>
        /// Raised for a platform view to follow: whether an icon's click is handled now, and a
        /// property change inside an icon's image source.
        /// </summary>
        internal event Action<IconType> IconClickedHandledChanged;
        internal event Action<IconType, string> IconPropertyChanged;
        internal void RaiseIconClickedHandledChanged(IconType iconType) => IconClickedHandledChanged?.Invoke(iconType);
        internal void RaiseIconPropertyChanged(IconType iconType, string propertyName) => IconPropertyChanged?.Invoke(iconType, propertyName);

        /// <summary>
        /// The replaced image stops reporting its changes; the new one reports them and gets this
        /// editor's binding context.
        /// </summary>
        protected void OnIconChanged(ImageSource oldSource, ImageSource newSource, PropertyChangedEventHandler handler) {
            if(oldSource != null)
                oldSource.PropertyChanged -= handler;
            if(newSource != null) {
                newSource.PropertyChanged += handler;
                SetInheritedContext(newSource);
            }
        }
        protected void SetInheritedContext(BindableObject bindableObject) {
            if(bindableObject != null)
                SetInheritedBindingContext(bindableObject, BindingContext);
        }
        protected void ExecuteCommand(ICommand command, object parameter) {
            if(command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }

    /// <summary>
    /// Items editor: ItemsSource is what the editor is bound to, and the list it shows is the one
    /// the data provider computed from it.
    /// </summary>
    public abstract class ItemsEditBase : EditBase {
        static readonly BindableRegistrar<ItemsEditBase> registrar = BindableRegistrar.New<ItemsEditBase>();
        public static readonly BindableProperty ItemsSourceProperty = registrar.Create(it => it.ItemsSource, changed: it => it.UpdateDataProvider()).AsProperty();

        protected ItemsEditBase() {
            CollectionWrapper = new ItemsCollectionWrapper(this);
            UpdateDataProvider();
        }
        /// <summary>
        /// A new provider is made for each ItemsSource; it computes the shown list at once.
        /// </summary>
        internal ItemsEditDataProviderBase DataProvider { get; private set; }
        internal abstract ItemsEditDataProviderBase CreateDataProvider();
        void UpdateDataProvider() {
            DataProvider = CreateDataProvider();
        }
        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public string DisplayMember { get; set; }
        internal ItemsCollectionWrapper CollectionWrapper { get; }
        internal bool HasEmptyItem { get; set; }
        internal IList VisualData { get; private set; }
        internal void UpdateVisualData(IList items) {
            VisualData = items;
        }
    }

    internal class ItemsCollectionWrapper {
        readonly ItemsEditBase owner;
        public ItemsCollectionWrapper(ItemsEditBase owner) {
            this.owner = owner;
        }
        public IEnumerable Collection => owner.ItemsSource;
    }

    public class ComboBoxEdit : ItemsEditBase {
        /// <summary>
        /// SelectedItem is a plain property in this stub, so setting it raises no PropertyChanged
        /// and it can't be a binding target, unlike DevExpress's ComboBoxEdit, where it is a
        /// bindable property.
        /// </summary>
        public object SelectedItem { get; set; }
        public bool IsFilterEnabled { get; set; }
        public string EmptyFilterResultText { get; set; }
        public FilterMode FilterMode { get; set; }
        public StringComparison FilterComparisonType { get; set; }
        protected override EditBaseStyle CreateDefaultThemeStyle() => new ComboBoxEditStyle(this);
        internal override ItemsEditDataProviderBase CreateDataProvider() => new ComboBoxEditDataProvider(this);
    }

    public class AutoCompleteEdit : ItemsEditBase {
        static readonly BindableRegistrar<AutoCompleteEdit> registrar = BindableRegistrar.New<AutoCompleteEdit>();
        public static readonly BindableProperty WaitIndicatorColorProperty = registrar.Create(it => it.WaitIndicatorColor).AsProperty();

        public Color WaitIndicatorColor {
            get { return (Color)GetValue(WaitIndicatorColorProperty); }
            set { SetValue(WaitIndicatorColorProperty, value); }
        }
        public object ChosenSuggestion { get; set; }
        protected override EditBaseStyle CreateDefaultThemeStyle() => new AutoCompleteEditStyle(this);
        internal override ItemsEditDataProviderBase CreateDataProvider() => new AutocompleteEditDataProvider(this);
    }

    public class TextEdit : EditBase {
        /// <summary>
        /// These are plain properties in this stub, with no change notification and no binding,
        /// unlike DevExpress's TextEdit, which exposes them as bindable properties; Mask here also
        /// does nothing to any input.
        /// </summary>
        public string DisplayFormat { get; set; }
        public string Mask { get; set; }
        public char MaskPlaceholderChar { get; set; }
        public AutofillContentType AutofillContentType { get; set; }
        public int MaxCharacterCount { get; set; }
        public OverflowMode MaxCharacterCountOverflowMode { get; set; }
    }

    public class MultilineEdit : EditBase {
        public int MinLineCount { get; set; }
        public int MaxLineCount { get; set; }
        public AutofillContentType AutofillContentType { get; set; }
        public int MaxCharacterCount { get; set; }
        public OverflowMode MaxCharacterCountOverflowMode { get; set; }
    }

    public class TimeEdit : EditBase {
        public string Format { get; set; }
        internal bool SetTimeOnShowDialog { get; set; } = true;
    }

    public interface IDateEditController {
        bool HasDateIconClickedHandler { get; }
        bool SendDateIconClicked();
    }

    internal interface IDXCalendarNative {
        void Update();
        void Rebuild();
        void ResetToDefaultView();
    }

    public enum DXCalendarViewType { Month, Year, Decade }
    public enum CheckBoxPosition { Start, End }
    public enum CheckEditIconType { Checked, Unchecked, Indeterminate }
    public enum IconType { Date }
    public enum DateAutofillContentType { None }
    public enum AutofillContentType { None }
    public enum OverflowMode { None }
    public enum TimeFormatMode { Auto, HourFormat12, HourFormat24 }
    public enum FilterMode { StartsWith, EndsWith, Contains }
}

namespace DevExpress.XamarinForms.Editors.Themes {
    /// <summary>
    /// Appearance of one editor; parented to it so it shares the editor's resources.
    /// </summary>
    public abstract class EditBaseStyle : Element {
        protected EditBaseStyle(EditBase ownerEdit) {
            OwnerEdit = ownerEdit;
            Parent = ownerEdit;
        }
        protected EditBase OwnerEdit { get; }
    }

    public abstract class ItemsEditBaseStyle : EditBaseStyle {
        protected ItemsEditBaseStyle(ItemsEditBase ownerEdit) : base(ownerEdit) { }

        public Color DropDownItemTextColor { get; set; }
        public Color DropDownSelectedItemBackgroundColor { get; set; }
        public Color DropDownSelectedItemTextColor { get; set; }
        public Color DropDownBackgroundColor { get; set; }
        public double DropDownItemFontSize { get; set; }
        public Thickness DropDownItemPadding { get; set; }
        public FontAttributes DropDownItemFontAttributes { get; set; }
        public string DropDownItemFontFamily { get; set; }

        internal Color ActualDropDownItemTextColor => DropDownItemTextColor;
        internal Color ActualDropDownSelectedItemBackgroundColor => DropDownSelectedItemBackgroundColor;
        internal Color ActualDropDownSelectedItemTextColor => DropDownSelectedItemTextColor;
        internal Color ActualDropDownBackgroundColor => DropDownBackgroundColor;
        internal double ActualDropDownItemFontSize => DropDownItemFontSize;
        internal Thickness ActualDropDownItemPadding => DropDownItemPadding;
        internal FontAttributes ActualDropDownItemFontAttributes => DropDownItemFontAttributes;
        internal string ActualDropDownItemFontFamily => DropDownItemFontFamily;
    }

    public class CheckEditStyle : Element {
        public CheckEditStyle(CheckEdit ownerEdit) {
            Parent = ownerEdit;
        }
    }
}

namespace DevExpress.XamarinForms.Editors.Internal {
    public interface IPlatformCultureService {
        bool Is24HourFormatCulture { get; }
    }
}
