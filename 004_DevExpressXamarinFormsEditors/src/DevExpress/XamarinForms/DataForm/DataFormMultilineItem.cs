/*
 * Describes a multi-line text field in a data form by holding line-count, autofill and
 * character-limit settings as bindable properties. CreateEditor always builds a MultilineEdit.
 * RegisterMapper casts the editor to MultilineEdit and links each property to the same-named
 * editor property. The attribute constructor copies only the values an editor attribute marks as
 * set. Unlike the date and masked items, it does not copy DisplayFormat.
 */
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormMultilineItem : DataFormTextItemBase {
        public static readonly BindableProperty MinLineCountProperty;
        public static readonly BindableProperty MaxLineCountProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;

        static DataFormMultilineItem() {
            var registrator = BindableRegistrar.New<DataFormMultilineItem>();
            MinLineCountProperty = registrator.Create(it => it.MinLineCount).AsProperty();
            // int.MaxValue as the default leaves the line count with no practical upper bound
            // until MaxLineCount is set. MinLineCount has no explicit default and takes the
            // registrar's.
            MaxLineCountProperty = registrator.Create(it => it.MaxLineCount).WithDefaultValue(int.MaxValue).AsProperty();
            AutofillContentTypeProperty = registrator.Create(it => it.AutofillContentType).AsProperty();
            MaxCharacterCountProperty = registrator.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrator.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }
        internal override EditorType EditorType { get { return EditorType.MultilineText; } }
        public int MinLineCount {
            get { return (int)GetValue(MinLineCountProperty); }
            set { SetValue(MinLineCountProperty, value); }
        }
        public int MaxLineCount {
            get { return (int)GetValue(MaxLineCountProperty); }
            set { SetValue(MaxLineCountProperty, value); }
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
        public DataFormMultilineItem() {
        }
        /// <summary>
        /// Only attribute values reported as set are assigned, so unset ones keep their registered
        /// defaults.
        /// </summary>
        internal DataFormMultilineItem(DataFormMultilineEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("MinLineCount"))
                this.MinLineCount = editorAttribute.MinLineCount;
            if(editorAttribute.IsSet("MaxLineCount"))
                this.MaxLineCount = editorAttribute.MaxLineCount;
            if(editorAttribute.IsSet("AutofillContentType"))
                this.AutofillContentType = editorAttribute.AutofillContentType;
            if (editorAttribute.IsSet("MaxCharacterCount"))
                this.MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if (editorAttribute.IsSet("MaxCharacterCountOverflowMode"))
                this.MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }
        internal override System.Type GetDefaultPropertyType() {
            return typeof(string);
        }
        /// <summary>
        /// Sealed so derived items cannot replace the MultilineEdit, which RegisterMapper's cast
        /// requires.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() {
            return new MultilineEdit();
        }
        internal override IDataFormPropertyMapper RegisterMapper(VisualElement editor) {
            // The mapper receives the base class's mapper, then adds one mapping per property,
            // each writing the item's value onto the matching MultilineEdit property. Any other
            // editor type makes the cast throw InvalidCastException.
            var mapper = PropertyMapper.Create<DataFormMultilineItem, MultilineEdit>(this, (MultilineEdit)editor, base.RegisterMapper(editor));
            mapper.RegisterMapping<int>(MinLineCountProperty, (MultilineEdit e, int v) => e.MinLineCount = v);
            mapper.RegisterMapping<int>(MaxLineCountProperty, (MultilineEdit e, int v) => e.MaxLineCount = v);
            mapper.RegisterMapping<AutofillContentType>(AutofillContentTypeProperty, (MultilineEdit e, AutofillContentType v) => e.AutofillContentType = v);
            mapper.RegisterMapping<int>(MaxCharacterCountProperty, (MultilineEdit e, int v) => e.MaxCharacterCount = v);
            mapper.RegisterMapping<OverflowMode>(MaxCharacterCountOverflowModeProperty, (MultilineEdit e, OverflowMode v) => e.MaxCharacterCountOverflowMode = v);
            return mapper;
        }
    }
}
