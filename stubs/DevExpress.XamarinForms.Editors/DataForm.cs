// Stand-in for DevExpress's DataForm item bases, editor attributes and property mapper, written from 004's DataForm items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public enum EditorType { Text, Date, Mask, MultilineText }

    /// <summary>
    /// A form item edited as text. Its editor is created by CreateEditor and kept in step with the
    /// item's properties by the mapper that RegisterMapper returns.
    /// </summary>
    public abstract class DataFormTextItemBase : BindableObject {
        static readonly BindableRegistrar<DataFormTextItemBase> registrar = BindableRegistrar.New<DataFormTextItemBase>();
        public static readonly BindableProperty DisplayFormatProperty = registrar.Create(it => it.DisplayFormat).AsProperty();

        protected DataFormTextItemBase() { }
        internal DataFormTextItemBase(DataFormEditorAttributeBase editorAttribute) { }

        public string DisplayFormat {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
        internal abstract EditorType EditorType { get; }
        internal virtual Type GetDefaultPropertyType() => typeof(string);
        protected virtual string DefaultDisplayFormat => null;
        protected virtual void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
        }
        private protected virtual VisualElement CreateEditor() => new TextEdit();
        /// <summary>
        /// With no DisplayFormat of its own the item applies its DefaultDisplayFormat.
        /// </summary>
        internal virtual IDataFormPropertyMapper RegisterMapper(VisualElement editor) {
            var mapper = PropertyMapper.Create<DataFormTextItemBase, VisualElement>(this, editor, null);
            mapper.RegisterMapping<string>(DisplayFormatProperty, (e, v) => ApplyDisplayFormat(e, v ?? DefaultDisplayFormat));
            return mapper;
        }
    }

    public abstract class DataFormTextItemWithAffixBase : DataFormTextItemBase {
        protected DataFormTextItemWithAffixBase() { }
        internal DataFormTextItemWithAffixBase(DataFormMaskedEditorAttribute editorAttribute) : base(editorAttribute) { }
    }

    /// <summary>
    /// Remembers which properties were given, so items copy only those.
    /// </summary>
    public abstract class DataFormEditorAttributeBase : Attribute {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal bool IsSet(string propertyName) => values.ContainsKey(propertyName);
        protected T Get<T>([CallerMemberName] string propertyName = null) => values.TryGetValue(propertyName, out object value) ? (T)value : default(T);
        protected void Set(object value, [CallerMemberName] string propertyName = null) => values[propertyName] = value;
    }

    /// <summary>
    /// Dates are given as invariant-culture strings, since attribute arguments cannot be DateTime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataFormDateEditorAttribute : DataFormEditorAttributeBase {
        public DXCalendarViewType PickerActiveViewType { get => Get<DXCalendarViewType>(); set => Set(value); }
        public DayOfWeek PickerFirstDayOfWeek { get => Get<DayOfWeek>(); set => Set(value); }
        public string PickerDisplayDate { get => Get<string>(); set => Set(value); }
        public string MinDate { get => Get<string>(); set => Set(value); }
        public string MaxDate { get => Get<string>(); set => Set(value); }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        public bool PickerShowTrailingDates { get => Get<bool>(); set => Set(value); }
        public bool UseNativePicker { get => Get<bool>(); set => Set(value); }
        public DateAutofillContentType AutofillContentType { get => Get<DateAutofillContentType>(); set => Set(value); }

        internal DXCalendarViewType PickerActiveViewTypeValue => PickerActiveViewType;
        internal DayOfWeek PickerFirstDayOfWeekValue => PickerFirstDayOfWeek;
        internal DateTime PickerDisplayDateValue => DateTime.Parse(PickerDisplayDate, CultureInfo.InvariantCulture);
        internal DateTime MinDateValue => DateTime.Parse(MinDate, CultureInfo.InvariantCulture);
        internal DateTime MaxDateValue => DateTime.Parse(MaxDate, CultureInfo.InvariantCulture);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataFormMaskedEditorAttribute : DataFormEditorAttributeBase {
        public string Mask { get => Get<string>(); set => Set(value); }
        public char MaskPlaceholderChar { get => Get<char>(); set => Set(value); }
        public AutofillContentType AutofillContentType { get => Get<AutofillContentType>(); set => Set(value); }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataFormMultilineEditorAttribute : DataFormEditorAttributeBase {
        public int MinLineCount { get => Get<int>(); set => Set(value); }
        public int MaxLineCount { get => Get<int>(); set => Set(value); }
        public AutofillContentType AutofillContentType { get => Get<AutofillContentType>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
    }
}

namespace DevExpress.XamarinForms.DataForm.Internal {
    public interface IDataFormPropertyMapper {
    }

    internal static class PropertyMapper {
        public static PropertyMapper<TItem, TEditor> Create<TItem, TEditor>(TItem item, TEditor editor, IDataFormPropertyMapper baseMapper) where TItem : BindableObject {
            return new PropertyMapper<TItem, TEditor>(item, editor, baseMapper);
        }
    }

    /// <summary>
    /// Pushes an item property to its editor now and again on every change of that property. The
    /// base mapper keeps the mappings the base item registered.
    /// </summary>
    internal class PropertyMapper<TItem, TEditor> : IDataFormPropertyMapper where TItem : BindableObject {
        readonly TItem item;
        readonly TEditor editor;

        public PropertyMapper(TItem item, TEditor editor, IDataFormPropertyMapper baseMapper) {
            this.item = item;
            this.editor = editor;
            BaseMapper = baseMapper;
        }
        public IDataFormPropertyMapper BaseMapper { get; }
        public void RegisterMapping<T>(BindableProperty property, Action<TEditor, T> apply) {
            apply(editor, (T)item.GetValue(property));
            item.PropertyChanged += (sender, e) => {
                if(e.PropertyName == property.PropertyName)
                    apply(editor, (T)item.GetValue(property));
            };
        }
    }
}
