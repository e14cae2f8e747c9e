/*
 * Shows one day's booked slots as a grid with one column per barber of App.Bottega, the names in
 * row 0 and each barber's slots stacked below in start-time order. The constructor starts
 * Inizializzazione without awaiting it, so the page opens first and fills in later.
 * Inizializzazione builds the header columns, downloads the day's slots into the slots field, then
 * places them. AddSlotsInGrid matches slots to columns by position in the same barber list, so the
 * header must be built first. Tapping a slot opens PrenotazionePage for that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using barberbooking.Models;
using BarberBooking.Domain.Models;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaSlotGiorno : ContentPage
    {
        /// <summary>
        /// The day shown on this page; it sets the title, selects what is downloaded and is passed
        /// on to ClientePrenota.
        /// </summary>
        private readonly DateTime _giorno;
        /// <summary>
        /// Starts empty, so when the download fails AddSlotsInGrid still runs and gives every
        /// barber the "no slots" frame.
        /// </summary>
        private List<SlotPrenotazione> slots = new List<SlotPrenotazione>();

        public BottegaSlotGiorno(DateTime giorno)
        {
            this._giorno = giorno;
            InitializeComponent();

            // Not awaited: the constructor returns while the download is still in progress.
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            // The "d" format gives the short date in the current culture's pattern.
            Title = _giorno.ToString("d");
            ActivitySpinner.IsVisible = true;

            //preparazione della griglia raccogliendo i dati sui dipendenti 
            CreateGridSlots();

            //Vado a scaricare gli slot 
            await DownloadSlotPrenotazioni();

            // This also runs after a failed download, while the page is being popped.
            AddSlotsInGrid();

            ActivitySpinner.IsVisible = false;
        }

        private async Task DownloadSlotPrenotazioni()
        {
            // Returns the raw response, so the status has to be checked here before the body is
            // read.
            HttpResponseMessage response = await App.RestService.GetPrenotazioniBottega(_giorno);

            if (response.IsSuccessStatusCode)
            {
                // Replaces the whole list with the slots for the day.
                slots = Utili.DeserializeJSON<List<SlotPrenotazione>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                await this.DisplayAlert("Attenzione!", "Un errore imprevisto è occorso", "Ok");
                // The page is popped only after the alert is dismissed, and Inizializzazione then
                // carries on with an empty list.
                await Navigation.PopAsync();
            }
        }

        private void CreateGridSlots()
        {
            // Clearing the children and replacing the definitions lets the grid be rebuilt from
            // scratch.
            grid_Slots.Children.Clear();

            grid_Slots.ColumnDefinitions = new ColumnDefinitionCollection();
            grid_Slots.RowDefinitions = new RowDefinitionCollection();

            // Row 0 holds the names at a fixed height of 50, and row 1 sizes to its content.
            grid_Slots.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            grid_Slots.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            //prima la colonna dei barbieri 
            for (int i = 0; i < App.Bottega.Barbieri.Count; i++)
            {
                grid_Slots.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150) });
            }
            //creo il barbiere inserendoli all'interno di un frame 
            int count = 0;
            // count follows the order of Barbieri, so header column i belongs to the i-th name.
            foreach (string nome in App.Bottega.Barbieri)
            {
                StackLayout sl = new StackLayout()
                {
                    Children =
                    {
                        new Frame()
                        {
                            IsClippedToBounds = true,
                            CornerRadius = Constant.cornerRadiusSlot,
                            Content = new Label() { Text = nome, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center },
                            Padding = new Thickness(10, 10, 10, 10),
                        },
                        new BoxView()
                        {
                             HorizontalOptions = LayoutOptions.FillAndExpand,
                             HeightRequest = 1,
                             BackgroundColor = Color.White
                        }
                    }
                };

                // Places the header in column count, row 0.
                grid_Slots.Children.Add(sl, count, 0);
                count++;
            }
        }

        private void AddSlotsInGrid()
        {
            //prima di inserire gli slot devo convertirli per categoria 
            Dictionary<string, List<SlotPrenotazione>> slotsPerBarbiere = new Dictionary<string, List<SlotPrenotazione>>();
            // Keys are added in the same order as the header columns; a duplicate name makes Add
            // throw.
            foreach (string item in App.Bottega.Barbieri)
            {
                slotsPerBarbiere.Add(item, new List<SlotPrenotazione>());
            }

            foreach (SlotPrenotazione item in slots)
            {
                //inserisco il barbiere 
                try
                {
                    // A slot whose Barbiere is not in the list makes the indexer throw, which
                    // lands in the catch.
                    slotsPerBarbiere[item.Barbiere].Add(item);
                }
                catch (Exception)
                {
                    // The alert is shown on the main thread, and the page is popped after it is
                    // dismissed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                        await Navigation.PopAsync();
                    });
                    // Leaves the grid with only the header row, because nothing has been placed
                    // yet.
                    return;

                }
            }
            //In tal caso io lo innserisco generando gli slot 
            int gridColumn = 0; 
            // Columns are assigned by walking Values, relying on it coming back in the order the
            // names were added.
            foreach (List<SlotPrenotazione> listSlot in slotsPerBarbiere.Values)
            {
                // Starts at 1 because row 0 holds the names.
                int gridRow = 1;

                // An empty list gets a single grey placeholder in row 1, and the loop below then
                // adds nothing.
                if (listSlot.Count == 0) //in tal caso segnalo che il barbiere non ha slot 
                {
                    Frame frame = new Frame()
                    {
                        BorderColor = Color.White,
                        HasShadow = false,
                        CornerRadius = Constant.cornerRadiusSlot,
                        Content = new Label() { VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "Non ci sono slot prenotati" },
                        BackgroundColor = Color.DarkGray
                    };
                    // The left/right/top/bottom overload makes the frame span exactly one cell.
                    grid_Slots.Children.Add(frame, gridColumn, gridColumn+1, gridRow, gridRow+1);
                }

                // Sorts by hour, then minute, ignoring the date part: for example, 09:30 comes
                // before 10:00, which comes before 10:15.
                foreach (SlotPrenotazione slot in listSlot.OrderBy(x => x.OraInizio.Hour).ThenBy(x => x.OraInizio.Minute).ToList())
                {
                    Frame frame = new Frame()
                    {
                        BorderColor = Color.Black,
                        HasShadow = false,
                        CornerRadius = Constant.cornerRadiusSlot,
                        Content = new Label()
                        {
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            Text = "da " + slot.OraInizio.Hour.ToString("00") + ":" + slot.OraInizio.Minute.ToString("00") + " a " + slot.OraFine.Hour.ToString("00") + ":" + slot.OraFine.Minute.ToString("00")
                        },
                        BindingContext = slot,
                        BackgroundColor = Color.PaleGreen
                    };

                    //Aggiungo il gesture recognization per aprire una informativa suo prenotazione 
                    TapGestureRecognizer prenotSlot = new TapGestureRecognizer();
                    // The tap handler captures this variable, so each frame opens its own slot.
                    SlotPrenotazione slotSalvato = slot;
                    prenotSlot.Tapped += async (object o, EventArgs e) =>
                    {
                        await Navigation.PushAsync(new PrenotazionePage(slotSalvato));
                    };

                    frame.GestureRecognizers.Add(prenotSlot);

                    //Add in the Grid 
                    grid_Slots.Children.Add(frame, gridColumn, gridColumn + 1, gridRow, gridRow + 1);

                    // Each slot goes one row below the previous one.
                    gridRow++;
                }

                // The next barber's slots go into the next header column.
                gridColumn++;
            }


        }

        /// <summary>
        /// Opens the booking page for the whole shop on this page's day.
        /// </summary>
        private async void OnRiservaClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Clienti.ClientePrenota(App.Bottega, _giorno));
        }
    }
}
