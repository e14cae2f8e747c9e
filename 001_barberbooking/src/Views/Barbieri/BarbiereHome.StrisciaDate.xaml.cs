/*
 * Handles the barber home page's appearance and builds the look of its horizontal strip of dates.
 * On appearing, the page tints the status bar to suit the light or dark theme, then passes the
 * page's data value first to CreazioneDateGrafica and then to the awaited ModificaData.
 * TemplateData supplies the per-item cell, which binds to each item's Colore and Data properties.
 * An invisible button in the cell sends taps to ButtonFrameData_Tapped.
 */
using barberbooking.Data;
using barberbooking.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace barberbooking.Views.Barbieri
{
    public partial class BarbiereHome : ContentPage
    {
        /// <summary>
        /// The override must return void, so this is async void and the base caller does not wait
        /// for ModificaData to finish.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // DependencyService.Get returns null when no platform implementation is registered,
            // which is why both branches check before calling.
            var statusbar = DependencyService.Get<IStatusBarChangeColor>();
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                if (statusbar != null)
                {
                    statusbar.SetStatusBarColor(Color.FromHex("212121"), false);
                }
            }
            else
            {
                if (statusbar != null)
                {
                    statusbar.SetStatusBarColor(Color.FromHex("ebecf0"), true);
                }

            }

            // The graphics are built before the awaited update, so ModificaData works on a strip
            // that already exists.
            CreazioneDateGrafica(data);
            await ModificaData(data);
        }

        DataTemplate TemplateData()
        {
            // The factory runs once for each rendered item, so each cell gets its own controls and
            // handler subscription.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(0, 0) };
                // The 70-unit column matches the frame's WidthRequest of 70.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var frameData = new Frame
                {
                    CornerRadius = 10,
                    WidthRequest = 70,
                    HeightRequest = 100,
                    Padding = new Thickness(0, 10),
                    Margin = new Thickness(0)
                };
                Grid.SetColumn(frameData, 0);
                frameData.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Colore"));

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };

                var labelNumero = new Label
                {
                    FontSize = 30,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The "dd" format gives a two-digit day, so the 5th shows as 05.
                labelNumero.SetBinding(Label.TextProperty, new Binding("Data", stringFormat: "{0:dd}"));
                // Text colour follows the app theme: black in light theme, white in dark theme.
                labelNumero.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                stack.Children.Add(labelNumero);

                var labelGiorno = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The "ddd" format gives the abbreviated weekday name for the current culture.
                labelGiorno.SetBinding(Label.TextProperty, new Binding("Data", stringFormat: "{0:ddd}"));
                labelGiorno.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                stack.Children.Add(labelGiorno);

                frameData.Content = stack;
                grid.Children.Add(frameData);

                var frameSpazio = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 10
                };
                grid.Children.Add(frameSpazio);

                // The transparent button spans both columns and is added last, so it lies on top
                // and receives taps over the whole cell.
                var buttonData = new Button { BackgroundColor = Color.Transparent };
                Grid.SetColumnSpan(buttonData, 2);
                buttonData.Clicked += ButtonFrameData_Tapped;
                // The handler can read the tapped item's date from the button's CommandParameter.
                buttonData.SetBinding(Button.CommandParameterProperty, new Binding("Data"));
                grid.Children.Add(buttonData);

                return grid;
            });
        }
    }
}
