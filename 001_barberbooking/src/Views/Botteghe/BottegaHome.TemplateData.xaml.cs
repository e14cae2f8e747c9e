/*
 * Builds, in code, the visual tree for one date cell and returns it as an object. The cell is a
 * two-column grid holding a coloured rounded frame with the day number stacked over the short
 * weekday name, both bound to the item's Data, and the background bound to Colore. A transparent
 * button laid over the grid sends clicks to ButtonFrameData_Tapped with the same Data as its
 * CommandParameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    public partial class BottegaHome : ContentPage
    {
        private object LoadDateTemplate()
        {
            var grid = new Grid { Margin = new Thickness(0, 0) };
            // The fixed 70-unit first column matches the frame's WidthRequest; the second column
            // sizes to its content.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var dateFrame = new Frame
            {
                CornerRadius = 10f,
                WidthRequest = 70,
                HeightRequest = 100,
                Padding = new Thickness(0, 10),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(dateFrame, 0);
            dateFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Colore"));

            var dateStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            var dayLabel = new Label
            {
                FontSize = 30,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // "dd" gives a two-digit day, so 5 March shows "05".
            dayLabel.SetBinding(Label.TextProperty, new Binding("Data", stringFormat: "{0:dd}"));
            // Text is black under the light theme and white under the dark theme.
            dayLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            dateStack.Children.Add(dayLabel);

            var weekdayLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // "ddd" gives the abbreviated weekday name for the current culture, e.g. "Thu" in
            // English.
            weekdayLabel.SetBinding(Label.TextProperty, new Binding("Data", stringFormat: "{0:ddd}"));
            weekdayLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            dateStack.Children.Add(weekdayLabel);

            dateFrame.Content = dateStack;
            grid.Children.Add(dateFrame);

            var spacerFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 10
            };
            grid.Children.Add(spacerFrame);

            // Added to the grid last, so it sits above the frame and takes the taps, while its
            // transparency leaves the frame visible.
            var dateButton = new Button { BackgroundColor = Color.Transparent };
            // Spanning both columns makes the whole cell clickable.
            Grid.SetColumnSpan(dateButton, 2);
            dateButton.Clicked += ButtonFrameData_Tapped;
            dateButton.SetBinding(Button.CommandParameterProperty, new Binding("Data"));
            grid.Children.Add(dateButton);

            return grid;
        }
    }
}
