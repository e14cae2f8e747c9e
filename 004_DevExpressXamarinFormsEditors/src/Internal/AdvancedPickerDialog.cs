/*
 * Shows a picker view inside a popup, with Cancel and OK buttons under it, and passes the popup's
 * and buttons' events on to subscribers. Each appearance property keeps its value in a field and,
 * when the value changes, copies it to the popup or to both buttons through a matching Update
 * method. The constructor builds the layout first, then sets defaults through those same
 * properties, and only then hooks up the events. The date picker variant puts a calendar inside
 * the dialog.
 */
using System;
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Popup;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Internal {
	public abstract class AdvancedPickerDialog<TPicker> where TPicker : View {
		/// <summary>
		/// The popup and both buttons are created once in the constructor and kept for the dialog's
		/// whole life. Every appearance property below writes through to them.
		/// </summary>
		readonly DXPopup popup;
		readonly SimpleButton okButton;
		readonly SimpleButton cancelButton;
		/// <summary>
		/// Each field keeps the last value given to its property. A setter returns early when the
		/// new value is equal, so a value the field already holds, including its initial default,
		/// is never copied to the popup or the buttons.
		/// </summary>
		Color backgroundColor;
		PopupHorizontalAlignment horizontalAlignment;
		PopupVerticalAlignment verticalAlignment;
		Thickness margin;
		Color scrimColor;
		bool allowScrim;
		Color buttonBackgroundColor;
		Color buttonTextColor;
		Color buttonPressedBackgroundColor;
		Thickness buttonPadding;
		string okButtonText;
		string cancelButtonText;

		protected AdvancedPickerDialog(TPicker popupContent) {
			popup = new DXPopup();
			okButton = new SimpleButton() { VerticalOptions = LayoutOptions.End };
			cancelButton = new SimpleButton() { VerticalOptions = LayoutOptions.End };
			
			// The same picker instance is exposed as Picker and placed in row 0 of the layout,
			// since a child with no row set goes in row 0.
			Picker = popupContent;

			// Row 1 is sized to the button strip, and row 0 takes all the height left over, so the
			// picker fills the popup above the buttons.
			var grid = new Grid {
				RowDefinitions = new RowDefinitionCollection {
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			grid.Children.Add(popupContent);
			// There are four equal columns, with Cancel in column 2 and OK in column 3. The first
			// two columns stay empty, so both buttons sit in the right half, each a quarter of the
			// width.
			var buttons = new Grid() {
				ColumnDefinitions = new ColumnDefinitionCollection() {
					new ColumnDefinition(),
					new ColumnDefinition(),
					new ColumnDefinition(),
					new ColumnDefinition()
				}
			};
			buttons.Children.Add(cancelButton);
			Grid.SetColumn(cancelButton, 2);
			buttons.Children.Add(okButton);
			Grid.SetColumn(okButton, 3);
			grid.Children.Add(buttons);
			Grid.SetRow(buttons, 1);

			popup.Content = grid;
			// Defaults go through the property setters rather than the fields, so each Update
			// method runs and the popup and buttons get the value. Margin 16 converts to a
			// Thickness of 16 on every side.
			VerticalAlignment = PopupVerticalAlignment.Center;
			HorizontalAlignment = PopupHorizontalAlignment.Center;
			Margin = 16;
			AllowScrim = true;
			ScrimColor = Color.FromHex("#99000000");
			// Thickness(6, 12, 6, 12) means 6 left and right and 12 top and bottom on phones.
			// Other idioms get 24 top and bottom instead.
			ButtonPadding = Device.Idiom == TargetIdiom.Phone ? new Thickness(6, 12, 6, 12) : new Thickness(6, 24, 6, 24);
			OkButtonText = "OK";
			CancelButtonText = "CANCEL";
			// The popup's events are raised again with the popup as sender and the same args
			// object. A handler that sets Cancel in Opening or Closing therefore sets it on the
			// args the popup raised.
			popup.Opening += OnOpening;
			popup.Opened += OnOpened;
			popup.Closing += OnClosing;
			popup.Closed += OnClosed;
			// Button clicks are passed on with the clicked button as sender, not the dialog.
			okButton.Clicked += OnOkButtonClicked;
			cancelButton.Clicked += OnCancelButtonClicked;
		}

		public Color BackgroundColor {
			get { return backgroundColor; }
			set {
				if(backgroundColor == value)
					return;
				backgroundColor = value;
				UpdateBackgroundColor();
			}
		}

		public PopupHorizontalAlignment HorizontalAlignment {
			get { return horizontalAlignment; }
			set {
				if(horizontalAlignment == value)
					return;
				horizontalAlignment = value;
				UpdateHorizontalAlignment();
			}
		}

		public PopupVerticalAlignment VerticalAlignment {
			get { return verticalAlignment; }
			set {
				if(verticalAlignment == value)
					return;
				verticalAlignment = value;
				UpdateVerticalAlignment();
			}
		}

		public Thickness Margin {
			get { return margin; }
			set {
				if(margin == value)
					return;
				margin = value;
				UpdateMargin();
			}
		}

		public Color ScrimColor {
			get { return scrimColor; }
			set {
				if(scrimColor == value)
					return;
				scrimColor = value;
				UpdateScrimColor();
			}
		}

		public bool AllowScrim {
			get { return allowScrim; }
			set {
				if(allowScrim == value)
					return;
				allowScrim = value;
				UpdateAllowScrim();
			}
		}

		public Color ButtonBackgroundColor {
			get { return buttonBackgroundColor; }
			set {
				if(buttonBackgroundColor == value)
					return;
				buttonBackgroundColor = value;
				UpdateButtonBackground();
			}
		}

		public Color ButtonTextColor {
			get { return buttonTextColor; }
			set {
				if(buttonTextColor == value)
					return;
				buttonTextColor = value;
				UpdateButtonTextColor();
			}
		}

		public Color ButtonPressedBackgroundColor {
			get { return buttonPressedBackgroundColor; }
			set {
				if(buttonPressedBackgroundColor == value)
					return;
				buttonPressedBackgroundColor = value;
				UpdateButtonPressedBackgroundColor();
			}
		}

		public Thickness ButtonPadding {
			get { return buttonPadding; }
			set {
				if(buttonPadding == value)
					return;
				buttonPadding = value;
				UpdateButtonPadding();
			}
		}

		public string OkButtonText {
			get { return okButtonText; }
			set {
				if(okButtonText == value)
					return;
				okButtonText = value;
				UpdateOkButtonText();
			}
		}

		public string CancelButtonText {
			get { return cancelButtonText; }
			set {
				if(cancelButtonText == value)
					return;
				cancelButtonText = value;
				UpdateCancelButtonText();
			}
		}

		/// <summary>
		/// IsOpen has no field of its own. It reads and writes the popup's state directly, so
		/// opening or closing done by the popup itself shows up here.
		/// </summary>
		public bool IsOpen { get { return popup.IsOpen; } set { popup.IsOpen = value; } }
		public TPicker Picker { get; }
		/// <summary>
		/// This is the same object as the private popup field, typed as View so it can be placed in
		/// a visual tree.
		/// </summary>
		internal View Popup { get { return popup; } }

		public event CancelEventHandler Opening;
		public event EventHandler Opened;
		public event CancelEventHandler Closing;
		public event EventHandler Closed;
		public event EventHandler OkClicked;
		public event EventHandler CancelClicked;

		void OnOpening(object sender, CancelEventArgs e) {
			Opening?.Invoke(sender, e);
		}
		void OnOpened(object sender, EventArgs e) {
			Opened?.Invoke(sender, e);
		}
		void OnClosing(object sender, CancelEventArgs e) {
			Closing?.Invoke(sender, e);
		}
		void OnClosed(object sender, EventArgs e) {
			Closed?.Invoke(sender, e);
		}
		void OnOkButtonClicked(object sender, EventArgs e) {
			OkClicked?.Invoke(sender, e);
		}
		void OnCancelButtonClicked(object sender, EventArgs e) {
			CancelClicked?.Invoke(sender, e);
		}

		/// <summary>
		/// Popup and popup refer to the same instance.
		/// </summary>
		void UpdateBackgroundColor() {
			Popup.BackgroundColor = BackgroundColor;
		}
		void UpdateButtonBackground() {
			okButton.BackgroundColor = ButtonBackgroundColor;
			cancelButton.BackgroundColor = ButtonBackgroundColor;
		}
		/// <summary>
		/// Pressed text color is given the same value as normal text color, so the text color does
		/// not change while a button is held.
		/// </summary>
		void UpdateButtonTextColor() {
			okButton.TextColor = ButtonTextColor;
			cancelButton.TextColor = ButtonTextColor;
			okButton.PressedTextColor = ButtonTextColor;
			cancelButton.PressedTextColor = ButtonTextColor;
		}
		void UpdateButtonPressedBackgroundColor() {
			okButton.PressedBackgroundColor = ButtonPressedBackgroundColor;
			cancelButton.PressedBackgroundColor = ButtonPressedBackgroundColor;
		}
		void UpdateButtonPadding() {
			okButton.Padding = ButtonPadding;
			cancelButton.Padding = ButtonPadding;
		}
		void UpdateHorizontalAlignment() {
			popup.HorizontalAlignment = HorizontalAlignment;
		}
		void UpdateVerticalAlignment() {
			popup.VerticalAlignment = VerticalAlignment;
		}
		void UpdateMargin() {
			popup.Margin = Margin;
		}
		void UpdateScrimColor() {
			popup.ScrimColor = ScrimColor;
		}
		void UpdateAllowScrim() {
			popup.AllowScrim = AllowScrim;
		}
		void UpdateOkButtonText() {
			okButton.Text = OkButtonText;
		}
		void UpdateCancelButtonText() {
			cancelButton.Text = CancelButtonText;
		}
	}

	/// <summary>
	/// A new calendar is created for each dialog and becomes its Picker.
	/// </summary>
	public class AdvancedDatePickerDialog : AdvancedPickerDialog<DXCalendar> {
		public AdvancedDatePickerDialog() : base(new DXCalendar()) { }
	}
}
