using Xamarin.Forms;

namespace barberbooking.Views.Clienti;

public partial class ClienteProfilo : ContentPage
{
	private sealed partial class ef
	{
		/// <summary>
		/// Builds one service card for the template; each call returns a new visual tree, so no
		/// view is shared between items.
		/// </summary>
		internal object LoadDataTemplate()
		{
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

			Frame card = new Frame
			{
				BackgroundColor = Color.Orange,
				BorderColor = Color.LightGray,
				VerticalOptions = LayoutOptions.Start,
				CornerRadius = 5f,
				WidthRequest = 200.0,
				Padding = new Thickness(5.0),
				Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
			};

			Grid content = new Grid
			{
				RowSpacing = 1.0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

			Label nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "NomeServizio");
			nameLabel.FontSize = 18.0;
			nameLabel.TextColor = Color.Black;
			nameLabel.FontAttributes = FontAttributes.Bold;
			nameLabel.HorizontalOptions = LayoutOptions.Center;
			content.Children.Add(nameLabel);

			Stepper durationStepper = new Stepper();
			Grid.SetRow(durationStepper, 1);
			// TwoWay writes the stepper value back to TempoServizio, so the label below, bound to
			// the same property, follows each step.
			durationStepper.SetBinding(Stepper.ValueProperty, "TempoServizio", BindingMode.TwoWay);
			durationStepper.Increment = 5.0;
			// With Increment 5 and Minimum 5 the stepper moves 5, 10, 15 and never goes below five
			// minutes.
			durationStepper.Minimum = 5.0;
			content.Children.Add(durationStepper);

			Label durationLabel = new Label();
			Grid.SetRow(durationLabel, 2);
			// A TempoServizio of 30 shows as "30 min".
			durationLabel.SetBinding(Label.TextProperty, "TempoServizio", stringFormat: "{0} min");
			durationLabel.FontSize = 18.0;
			durationLabel.TextColor = Color.Black;
			durationLabel.HorizontalOptions = LayoutOptions.Center;
			content.Children.Add(durationLabel);

			Button deleteButton = new Button();
			Grid.SetRow(deleteButton, 3);
			deleteButton.Text = "Elimina";
			deleteButton.TextColor = Color.Red;
			deleteButton.BackgroundColor = Color.Transparent;
			// The service name is passed as CommandParameter so the shared click handler can tell
			// which card's button was pressed.
			deleteButton.SetBinding(Button.CommandParameterProperty, "NomeServizio");
			deleteButton.Clicked += root.buttonEliminaServizio_Clicked;
			content.Children.Add(deleteButton);

			card.Content = content;
			layout.Children.Add(card);

			// Sits in the 5-unit second column as a gap beside the card.
			Frame spacer = new Frame();
			Grid.SetColumn(spacer, 1);
			spacer.HorizontalOptions = LayoutOptions.Fill;
			layout.Children.Add(spacer);

			return layout;
		}
	}
}
