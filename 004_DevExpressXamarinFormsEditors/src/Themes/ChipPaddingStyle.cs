/*
 * Picks the padding for a chip from four themeable Thickness values, each backed by a bindable
 * property. ActualPadding works the choice out again on every read from the owning Chip's remove
 * icon, check icon, selection and leading icon state, so no result is cached and it follows the
 * chip's current state.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
	using DevExpress.XamarinForms.Core.Internal;
	using DevExpress.XamarinForms.Core.Themes;
	using Xamarin.Forms;

	public class ChipPaddingStyle : Element {
		private static readonly BindableRegistrar<ChipPaddingStyle> builder = BindableRegistrar.New<ChipPaddingStyle>();
		public static readonly BindableProperty PaddingWithBothIconsProperty = builder.Create(it => it.PaddingWithBothIcons).AsProperty();
		public static readonly BindableProperty PaddingWithRemoveIconProperty = builder.Create(it => it.PaddingWithRemoveIcon).AsProperty();
		public static readonly BindableProperty PaddingWithoutIconsProperty = builder.Create(it => it.PaddingWithoutIcons).AsProperty();
		public static readonly BindableProperty PaddingWithCheckIconProperty = builder.Create(it => it.PaddingWithCheckIcon).AsProperty();

		private Thickness PaddingWithBothIcons {
			get { return (Thickness)GetValue(PaddingWithBothIconsProperty); }
			set { SetValue(PaddingWithBothIconsProperty, value); }
		}

		private Thickness PaddingWithRemoveIcon {
			get { return (Thickness)GetValue(PaddingWithRemoveIconProperty); }
			set { SetValue(PaddingWithRemoveIconProperty, value); }
		}

		private Thickness PaddingWithoutIcons {
			get { return (Thickness)GetValue(PaddingWithoutIconsProperty); }
			set { SetValue(PaddingWithoutIconsProperty, value); }
		}

		private Thickness PaddingWithCheckIcon {
			get { return (Thickness)GetValue(PaddingWithCheckIconProperty); }
			set { SetValue(PaddingWithCheckIconProperty, value); }
		}

		public Thickness ActualPadding {
			get => GetActualPadding();
		}

		private Thickness GetActualPadding() {
			// A leading icon counts only when it is visible, assigned and not empty.
			bool hasIcon = Owner.IsIconVisible && Owner.Icon != null && !Owner.Icon.IsEmpty;
			// Remove icon only: the check mark is not shown, because it is hidden or the chip is
			// unselected, and there is no leading icon.
			if (Owner.IsRemoveIconVisible && (!Owner.IsCheckIconVisible || !Owner.IsSelected) && !hasIcon) {
				return PaddingWithRemoveIcon;
			}
			// One icon at the start and no remove icon; a leading icon gets the same padding as a
			// shown check mark.
			if (!Owner.IsRemoveIconVisible && ((Owner.IsCheckIconVisible && Owner.IsSelected) || hasIcon)) {
				return PaddingWithCheckIcon;
			}
			// Mixed cases land here, such as a visible remove icon on a selected chip whose check
			// icon is visible, because they fail both tests above.
			if (Owner.IsRemoveIconVisible || (Owner.IsCheckIconVisible && Owner.IsSelected) || hasIcon) {
				return PaddingWithBothIcons;
			}
			return PaddingWithoutIcons;
		}

		private Chip Owner { get; }

		public ChipPaddingStyle(Chip Owner) {
			this.Owner = Owner;
			ThemeManager.Initialize(this);
		}
	}
}
