/*
 * Builds in code the list row for one booking on the barber's home page. The row is a themed frame
 * holding client details, status icons, start and end times, and a grid of action buttons. Every
 * value comes from a binding on the row's BindingContext by property name, so the item must expose
 * names such as Id, ClienteUsername, OraInizio and Opacita. Taps and clicks go to handlers on the
 * owning BarbiereHome through root, which must be set before LoadDataTemplate runs because the
 * handlers are attached while the row is built. Each button and tap passes the booking Id or
 * client username as CommandParameter, so the shared handlers can tell which row was used.
 */
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace barberbooking.Views.Barbieri
{
    public partial class BarbiereHome
    {
        private sealed partial class CellaPrenotazione
        {
            /// <summary>
            /// The owning page whose handlers every built row subscribes to; if it is null, the
            /// first handler hookup throws a NullReferenceException.
            /// </summary>
            internal BarbiereHome root;

            /// <summary>
            /// Each call builds a new ViewCell tree from scratch, so no control is shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // A null stringFormat shows the bound value as it is; with "Servizi: {0}" and the
                // value "Taglio", the label reads "Servizi: Taglio".
                Label CreateDetailLabel(string path, string stringFormat, NamedSize size)
                {
                    var label = new Label
                    {
                        FontSize = Device.GetNamedSize(size, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontAttributes = FontAttributes.Bold
                    };
                    label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
                    // The first color applies in the light theme and the second in the dark theme,
                    // which pairs with the frame background set below.
                    label.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
                    return label;
                }

                // The icon is a fixed 30x30 and sits top-right in its slot; callers add their own
                // visibility binding.
                Image CreateIcon(string source)
                {
                    return new Image
                    {
                        WidthRequest = 30d,
                        HeightRequest = 30d,
                        Source = source,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.End
                    };
                }

                Label CreateTimeLabel(string path)
                {
                    var label = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(0, 0, 5, 0),
                        FontAttributes = FontAttributes.Bold
                    };
                    // HH:mm gives a 24-hour clock with two-digit parts, so a start time of 9:05
                    // shows as 09:05.
                    label.SetBinding(Label.TextProperty, path, stringFormat: "{0:HH:mm}");
                    label.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
                    return label;
                }

                Button CreateActionButton(string text, EventHandler handler)
                {
                    var button = new Button
                    {
                        Text = text,
                        CornerRadius = 15
                    };
                    button.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Orange);
                    // The text stays black in both themes because both button backgrounds, white
                    // and orange, are light.
                    button.TextColor = Color.Black;
                    button.Clicked += handler;
                    // Binding Id here lets one handler serve all rows and identify the booking
                    // from the button that raised the event.
                    button.SetBinding(Button.CommandParameterProperty, "Id");
                    return button;
                }

                var cell = new ViewCell();

                var frame = new Frame { Margin = new Thickness(0, 0, 0, 5) };
                // Dark blue in the light theme and white in the dark theme; together with the
                // label colors this gives white text on blue or black text on white.
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#1C3473"), Color.White);
                // Opacita lets the item set the opacity of the whole row.
                frame.SetBinding(VisualElement.OpacityProperty, "Opacita");

                var content = new StackLayout { Orientation = StackOrientation.Vertical };

                var header = new Grid();
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column gives the details all the width left after the auto column is
                // sized to fit the status stack.
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                var clienteLabel = CreateDetailLabel("ClienteNomeCompleto", null, NamedSize.Medium);
                var clienteTap = new TapGestureRecognizer();
                // Tapping the client name sends ClienteUsername rather than the booking Id to the
                // page.
                clienteTap.Tapped += root.LabelCliente_Tapped;
                clienteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ClienteUsername");
                clienteLabel.GestureRecognizers.Add(clienteTap);
                details.Children.Add(clienteLabel);

                details.Children.Add(CreateDetailLabel("ServiziPrenotatiString", "Servizi: {0}", NamedSize.Small));
                details.Children.Add(CreateDetailLabel("Descrizione", "Descrizione: {0}", NamedSize.Small));

                header.Children.Add(details);

                var status = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The status stack goes in the auto column; details stays in column 0 by default.
                Grid.SetColumn(status, 1);

                var spostatiIcon = CreateIcon("warning.png");
                spostatiIcon.SetBinding(VisualElement.IsVisibleProperty, "HasAppuntamentiSpostati");
                status.Children.Add(spostatiIcon);

                var periodicoIcon = CreateIcon("periodiche100");
                periodicoIcon.SetBinding(VisualElement.IsVisibleProperty, "Periodico");
                periodicoIcon.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);
                status.Children.Add(periodicoIcon);

                var compleannoIcon = CreateIcon("cake.png");
                compleannoIcon.SetBinding(VisualElement.IsVisibleProperty, "CompleannoCliente");
                compleannoIcon.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);
                status.Children.Add(compleannoIcon);

                // The icon and the count label share one 30x30 cell, so the red count is drawn
                // centred over the book icon.
                var messaggiGrid = new Grid
                {
                    WidthRequest = 30d,
                    HeightRequest = 30d
                };
                // When ThereAreMexPrenotazione is false, the icon, the count and its tap are
                // hidden together.
                messaggiGrid.SetBinding(VisualElement.IsVisibleProperty, "ThereAreMexPrenotazione");
                messaggiGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                messaggiGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                var messaggiIcon = CreateIcon("book.png");
                messaggiIcon.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);
                var messaggiTap = new TapGestureRecognizer();
                messaggiTap.Tapped += root.ButtonMexPrenotazione_Clicked;
                // This tap sends the booking Id, unlike the client-name tap, which sends the
                // username.
                messaggiTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                messaggiIcon.GestureRecognizers.Add(messaggiTap);
                messaggiGrid.Children.Add(messaggiIcon);

                var messaggiLabel = new Label
                {
                    TextColor = Color.Red,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    FontAttributes = FontAttributes.Bold
                };
                messaggiLabel.SetBinding(Label.TextProperty, "MessaggiPrenotazioneString");
                messaggiGrid.Children.Add(messaggiLabel);

                status.Children.Add(messaggiGrid);

                status.Children.Add(CreateTimeLabel("OraInizio"));
                status.Children.Add(CreateTimeLabel("OraFine"));

                header.Children.Add(status);
                content.Children.Add(header);

                // No column definitions are added; setting column indices 1 and 2 makes the grid
                // create three equal columns, so row 0 holds Chiama, Servito and Disdici side by
                // side.
                var actions = new Grid();
                actions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                actions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                actions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

                var chiamaButton = CreateActionButton("Chiama", root.OnChiama);
                actions.Children.Add(chiamaButton);

                var servitoButton = CreateActionButton("Servito", root.OnServito);
                Grid.SetColumn(servitoButton, 1);
                actions.Children.Add(servitoButton);

                var disdiciButton = CreateActionButton("Disdici", root.OnEliminato);
                Grid.SetColumn(disdiciButton, 2);
                actions.Children.Add(disdiciButton);

                var spostaButton = CreateActionButton("Sposta", root.OnSpostato);
                Grid.SetRow(spostaButton, 1);
                // Spanning all three columns stretches Sposta across the full width of row 1.
                Grid.SetColumnSpan(spostaButton, 3);
                spostaButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                actions.Children.Add(spostaButton);

                // Info opens the booking's detail page (OnInfo) on a third full-width row.
                var infoButton = CreateActionButton("Info", root.OnInfo);
                Grid.SetRow(infoButton, 2);
                Grid.SetColumnSpan(infoButton, 3);
                actions.Children.Add(infoButton);

                content.Children.Add(actions);

                // The frame becomes the cell's only view, and the finished cell is returned to
                // whatever requested the template.
                frame.Content = content;
                cell.View = frame;
                return cell;
            }
        }
    }
}
