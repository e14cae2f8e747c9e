/*
 * Describes a masked text field in a data form by holding mask, placeholder, autofill and
 * character-limit settings as bindable properties. The attribute constructor copies only the
 * values an editor attribute marks as set. RegisterMapper links each property to the same-named
 * TextEdit property. The editor itself comes from the base class, since no CreateEditor is given
 * here, so both the mapper and ApplyDisplayFormat require that editor to be a TextEdit.
 */
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormMaskedItem : DataFormTextItemWithAffixBase {
        public static readonly BindableProperty MaskProperty;
        public static readonly BindableProperty MaskPlaceholderCharProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;
        static DataFormMaskedItem() {
            var registrator = BindableRegistrar.New<DataFormMaskedItem>();
            MaskProperty = registrator.Create(p => p.Mask).AsProperty();
            AutofillContentTypeProperty = registrator.Create(p => p.AutofillContentType).AsProperty();
            // Only the placeholder character gets an explicit default here, '_'. The other
            // properties take whatever default the registrar supplies.
            MaskPlaceholderCharProperty = registrator.Create(p => p.MaskPlaceholderChar).WithDefaultValue('_').AsProperty();
            MaxCharacterCountProperty = registrator.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrator.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }
        public string Mask {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }
        public char MaskPlaceholderChar {
            get { return (char)GetValue(MaskPlaceholderCharProperty); }
            set { SetValue(MaskPlaceholderCharProperty, value); }
        }
        public AutofillContentType AutofillContentType {
            get { return (AutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public int MaxCharacterCount {
            get { return (int)GetValue(MaxCharacterCountProperty); }
            set { SetValue(MaxCharacterCountProperty, value); }
        }
        public OverflowMode MaxCharacterCountOverflowMode {
            get { return (OverflowMode)GetValue(MaxCharacterCountOverflowModeProperty); }
            set { SetValue(MaxCharacterCountOverflowModeProperty, value); }
        }
        internal override EditorType EditorType { get { return EditorType.Mask; } }
        public DataFormMaskedItem() {
        }
        /// <summary>
        /// Values the attribute does not mark as set are left at their registered defaults.
        /// DisplayFormat, which lives on the base, is copied here as well.
        /// </summary>
        internal DataFormMaskedItem(DataFormMaskedEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("Mask"))
                this.Mask = editorAttribute.Mask;
            if(editorAttribute.IsSet("MaskPlaceholderChar"))
                this.MaskPlaceholderChar = editorAttribute.MaskPlaceholderChar;
            if(editorAttribute.IsSet("AutofillContentType"))
                this.AutofillContentType = editorAttribute.AutofillContentType;
            if (editorAttribute.IsSet("DisplayFormat"))
                this.DisplayFormat = editorAttribute.DisplayFormat;
            if (editorAttribute.IsSet("MaxCharacterCount"))
                this.MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if (editorAttribute.IsSet("MaxCharacterCountOverflowMode"))
                this.MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }
        internal override System.Type GetDefaultPropertyType() {
            return typeof(string);
        }
        /// <summary>
        /// The as-cast yields null for any editor that is not a TextEdit, and the assignment would
        /// then throw NullReferenceException. This method therefore assumes the editor is a
        /// TextEdit.
        /// </summary>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            (editor as TextEdit).DisplayFormat = displayFormat;
        }
        internal override IDataFormPropertyMapper RegisterMapper(VisualElement editor) {
            // The mapper receives the base class's mapper, then adds one mapping per masked-item
            // property onto the TextEdit. The direct cast throws InvalidCastException if the
            // editor is of another type.
            var mapper = PropertyMapper.Create<DataFormMaskedItem, TextEdit>(this, (TextEdit)editor, base.RegisterMapper(editor));
            mapper.RegisterMapping<string>(MaskProperty, (TextEdit e, string v) => e.Mask = v);
            mapper.RegisterMapping<char>(MaskPlaceholderCharProperty, (TextEdit e, char v) => e.MaskPlaceholderChar = v);
            mapper.RegisterMapping<AutofillContentType>(AutofillContentTypeProperty, (TextEdit e, AutofillContentType v) => e.AutofillContentType = v);
            mapper.RegisterMapping<int>(MaxCharacterCountProperty, (TextEdit e, int v) => e.MaxCharacterCount = v);
            mapper.RegisterMapping<OverflowMode>(MaxCharacterCountOverflowModeProperty, (TextEdit e, OverflowMode v) => e.MaxCharacterCountOverflowMode = v);
            return mapper;
        }
    }
}
