/*
 * Shows one barber's bookable slots for a given day in a single-column grid. The constructor
 * starts an async setup that builds the grid header, downloads the day's slots through
 * App.RestService, then adds either one tappable frame per slot, ordered by start time, or a
 * single "no slots" frame. The slots field is filled only by the download and read by the grid
 * builder, so the slot rows can only be added after the download has finished. Tapping a slot
 * opens a booking page for it, and the reserve handler opens the client booking flow for the
 * barber's first shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BarberBooking.Domain.Models;

namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarbiereSlotGiorno : ContentPage
    {
        /// <summary>
        /// Stays null until a download succeeds, and remains null when the request fails.
        /// </summary>
        private List<SlotPrenotazione> slots;
        private readonly DateTime _giorno;
        public BarbiereSlotGiorno(DateTime giorno)
        {
            // Must be set before Inizializzazione runs, since it feeds both the page title and the
            // request.
            _giorno = giorno;
            // Must run before Inizializzazione, which uses grid_Slots and ActivitySpinner created
            // from the XAML.
            InitializeComponent();
            Inizializzazione();
        }

        /// <summary>
        /// Being async void, this returns to the constructor at the first await, so the page
        /// appears with the spinner on while the download is still running.
        /// </summary>
        private async void Inizializzazione()
        {
            Title = _giorno.ToString("d");
            ActivitySpinner.IsVisible = true;

            // The header is built before the download, so the barber's name is already visible
            // while waiting.
            CreateGridSlots();
            await DownloadSlotPrenotazioni();
            // Covers the failed-download path, where the alert has been shown and the page popped
            // with slots still null.
            if (slots != null)
                AddSlotsInGrid();
            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// On a non-success status it alerts and pops the page, leaving slots unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task DownloadSlotPrenotazioni()
        {
            System.Net.Http.HttpResponseMessage response = await App.RestService.GetPrenotazioniBarbiere(_giorno);
            if(response.IsSuccessStatusCode)
            {
                slots = Models.Utili.DeserializeJSON<List<SlotPrenotazione>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                await DisplayAlert("Attenzione!", "Un errore imprevisto è occorso", "Ok");
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Resets the grid to one 150-unit column, a fixed 50-unit header row and an auto-height
        /// row, then puts the barber's username in row 0 above a 1-unit white divider.
        /// </summary>
        private void CreateGridSlots()
        {
            grid_Slots.Children.Clear();
            grid_Slots.ColumnDefinitions = new ColumnDefinitionCollection();
            grid_Slots.RowDefinitions = new RowDefinitionCollection();
            grid_Slots.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid_Slots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid_Slots.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            
            StackLayout stackTitolo = new StackLayout
            {
                Children =
                {
                    new Frame
                    {
                        Content = new Label
                        {
                            Text = App.Barbiere.Username,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                        },
                        IsClippedToBounds = true,
                        CornerRadius = (float)Models.Constant.cornerRadiusSlot,
                        Padding = new Thickness(10),

                    },
                    new BoxView{
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        BackgroundColor = Color.White
                    }
                            
                }
            };

            grid_Slots.Children.Add(stackTitolo, 0, 0);
        }

        /// <summary>
        /// Slot rows start at 1 because row 0 holds the header added by CreateGridSlots.
        /// </summary>
        private void AddSlotsInGrid()
        {
            //Mostro la scritta non ci sono slot
            if (slots.Count == 0)
            {
                Frame frameNoSlot = new Frame
                {
                    BackgroundColor = Color.LightGray,
                    BorderColor = Color.White,
                    CornerRadius = (float)Models.Constant.cornerRadiusSlot,
                    Content = new Label
                    {
                        Text = "Non ci sono slot",
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                    }
                };

                // Spans column 0 to 1 and row 1 to 2, which is the first row below the header.
                grid_Slots.Children.Add(frameNoSlot, 0, 1, 1, 2);
                return;
            }


            // Sorts by hour and then minute only, ignoring the date part; for example 14:30, 9:00
            // and 14:05 become 9:00, 14:05 and 14:30.
            List<SlotPrenotazione> ordinati = slots.OrderBy(x => x.OraInizio.Hour).ThenBy(x => x.OraInizio.Minute).ToList();
            // Next free grid row; each slot takes one row, so the third slot lands in row 3.
            int count = 1;
            foreach (SlotPrenotazione slot in ordinati)
            {
                // The label reads like "da 09:05 a 09:35", with hours and minutes zero-padded to
                // two digits.
                Frame frame = new Frame
                {
                    Content = new Label
                    {
                        TextColor = Color.Black,
                        Text = $"da {slot.OraInizio.Hour.ToString("00")}:{slot.OraInizio.Minute.ToString("00")} a {slot.OraFine.Hour.ToString("00")}:{slot.OraFine.Minute.ToString("00")}",
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                    },
                    BindingContext = slot,
                    BackgroundColor = Color.PaleGreen,
                    BorderColor = Color.Black,
                    CornerRadius = (float)Models.Constant.cornerRadiusSlot,
                };

                // Each tap handler captures its own slot, so a tap opens the booking page for the
                // slot in that row.
                SlotPrenotazione slotSalvato = slot;
                TapGestureRecognizer tapTapped = new TapGestureRecognizer();
                tapTapped.Tapped += async (object o, EventArgs e) =>
                {
                    await Navigation.PushAsync(new PrenotazionePage(slotSalvato));
                };
                frame.GestureRecognizers.Add(tapTapped);

                this.grid_Slots.Children.Add(frame, 0, 1, count, count + 1);
                count++;
            }
        }

        private async void OnRiservaClicked(object sender, EventArgs e)
        {
            // Only the first shop is used; when the barber has no shops, the click does nothing.
            if(App.Barbiere.Botteghe.Count > 0)
                await Navigation.PushAsync(new Clienti.ClientePrenota(App.Barbiere.Botteghe[0], _giorno));
        }
    }
}
