/*
 * Style for a ComboBoxEdit that casts the base owner to ComboBoxEdit once and caches it.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
	public class ComboBoxEditStyle : ItemsEditBaseStyle {
		ComboBoxEdit ownerEdit;
		protected ComboBoxEdit OwnerEdit => ownerEdit ?? (ownerEdit = (ComboBoxEdit)base.OwnerEdit);
		public ComboBoxEditStyle(ComboBoxEdit ownerEdit) : base(ownerEdit) { }
	}
}
