using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Views.Botteghe.Menu;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaHome : ContentPage
    {
        private List<SlotPrenotazioneViewClient> slotsPrenotazione = new List<SlotPrenotazioneViewClient>();
        private DateTime data;
        private TrulyObservableCollection<DataBottegaHome> date = new TrulyObservableCollection<DataBottegaHome>();
        private Dictionary<string, Image> imageBarbieri = new Dictionary<string, Image>();
        private Dictionary<string, Label> textBarbieri = new Dictionary<string, Label>();
        private Dictionary<string, int> ColumnIndexOperatori = new Dictionary<string, int>();
        private bool operazioneInAtto = false;
        private List<View> ViewPrenotazioniCalendario = new List<View>();
        private Visualizzazione visualizzazione;
        private System.Collections.Generic.HashSet<System.Tuple<int, int>> hashSetPosXPosY = new System.Collections.Generic.HashSet<System.Tuple<int, int>>(new PointTupleComparatore<Tuple<int, int>>());
        private List<Frame> framesNuovaPrenotazione = new List<Frame>();
        private DateTime lastPrimoOrario;
        private DateTime lastUltimoOrario;
        private bool lastDraw = false;
        private int contatoreRecensisci = 0;
        private List<Utente> barbieriAccount = null;
        public BottegaHome()
        {
            InitializeComponent();
            datePickerData.DateSelected += async (o, e) =>
            {
                CreazioneDateGrafica(datePickerData.Date);
                await ModificaData(datePickerData.Date);
            };
            Inizializzazione();
        }

        public void Inizializzazione()
        {
            // On UWP the page opens in the calendar layout.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.UWP)
            {
                ChangeVisualizzazione(Visualizzazione.Calendario);
            }
            // Midnight with Utc kind, so comparisons against DataBottegaHome.Data and the
            // navigation days match on the date alone.
            data = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, DateTimeKind.Utc); // Azzero le ore

            collectionData.ItemsSource = date;
            // Only the payment with the latest end date is considered.
            var pagamento = App.Bottega.Pagamenti.OrderByDescending(x => x.DataFine).FirstOrDefault();
            if (pagamento != null && App.Bottega.Attiva)
            {
                // Expired means the latest end date is before today; the warning is shown only for
                // an active shop with at least one payment.
                if (pagamento.DataFine.CompareTo(DateTime.Today) < 0)
                {
                    framePaga.IsVisible = true;
                    framePaga.BackgroundColor = Color.Red;
                    spanPaga.Text = "L'abbonamento è scaduto giorno: " + pagamento.DataFine.ToString("d");
                }
                else if (pagamento.DataFine.CompareTo(DateTime.Today.AddDays(7)) <= 0 )
                {
                    framePaga.IsVisible = true;
                    framePaga.BackgroundColor = Color.OrangeRed;
                    var num = pagamento.DataFine.Subtract(DateTime.Today).Days;
                    spanPaga.Text = "L'abbonamento scadrà " + (num == 0 ? "oggi!" : "tra " + num + (num == 1 ? " giorno!": " giorni!"));
                }
            }

            if (App.Bottega.Settings.MostraRicercaPrenotazioni)
            {
                frameRicercaPrenotazioni.IsVisible = true;
            }

            // Reloads the shop and the day's bookings every 60 seconds; the timer stops for good
            // once the main page is no longer TabPageBottega.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                if (Application.Current.MainPage is TabPageBottega)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await GetMyBottega();
                    });
                    return true;
                }
                return false;
            });

            CreateCalendario();
            DownloadImmaginiBarbieri();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Restores the status bar colour for the current theme when leaving the page; the
            // boolean picks the icon style matching the background.
            var services = DependencyService.Get<IStatusBarChangeColor>();
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                if (services != null)
                {
                    services.SetStatusBarColor((System.Drawing.Color)Color.Black, false);
                }
            }
            else
            {
                if (services != null)
                {
                    services.SetStatusBarColor((System.Drawing.Color)Color.White, true);
                }
            }
        }
        private async void ImageButtonLeft_Clicked(object sender, EventArgs e)
        {
            // The graphic strip is rebuilt around the new day before loading its data;
            // ModificaData then sets data itself.
            CreazioneDateGrafica(data.AddDays(-1));
            await ModificaData(data.AddDays(-1));
        }

        private async void ImageButtonHome_Clicked(object sender, EventArgs e)
        {
            data = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, DateTimeKind.Utc); // Azzero le ore
            CreazioneDateGrafica(data);
            await ModificaData(data);
        }

        private async void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            CreazioneDateGrafica(data.AddDays(1));
            await ModificaData(data.AddDays(1));
        }

        private async Task GetMyBottega()
        {
            var resBottega = await App.RestService.GetMyBottega(App.Utente.Username);
            if (resBottega.IsSuccessStatusCode)
            {
                App.Bottega = (barberbooking.Models.Utili.DeserializeJSON<Bottega>(await resBottega.Content.ReadAsStringAsync()));
                await ModificaData(data);
            }
        }

        private void CreazioneDateGrafica(DateTime dataCentrale)
        {
            date.Clear();
            // Builds 15 days, from seven before to seven after the chosen day inclusive, so the
            // chosen day is always item 7.
            for (var i = dataCentrale.AddDays(-7); i.CompareTo(dataCentrale.AddDays(7)) <= 0; i = i.AddDays(1))
            {
                date.Add(new DataBottegaHome(i));
            }
            // The scroll to item 7 is delayed one second and runs once (returns false), giving the
            // collection time to lay out the new items.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                collectionData.ScrollTo(7, position: ScrollToPosition.Center, animate: true);
                return false;
            });
        }
        private async Task ModificaData(DateTime nuovaData)
        {
            bool spostaAPrenotazioneCorrente = false;
            // Scrolling to the current booking happens only on a real day change or on the first
            // load, so the 60-second refresh of the same day leaves the list where the owner left
            // it.
            if (data != nuovaData || firstTimeModificaData == true)
            {
                spostaAPrenotazioneCorrente = true;
            }
            firstTimeModificaData = false;
            data = nuovaData;
            foreach (var item in date)
            {
                // Marks only the day equal to the loaded date as selected, which keeps the strip
                // highlight in step with the shown day.
                if (item.Data.CompareTo(data) == 0)
                {
                    item.Selezionata = true;
                }
                else
                {
                    item.Selezionata = false;
                }
            }
            var s = data.ToString("MMMM, dd dddd");
            // Capitalises the first letter of the month name produced by the current culture.
            label_giorno.Text = char.ToUpper(s[0]) + s.Substring(1);

            //Operazioni necessarie per visualizzare le operazioni sulla listView
            listView.BeginRefresh();
            var respPrenotazioni = await App.RestService.GetPrenotazioniBottega(data);

            if (respPrenotazioni.IsSuccessStatusCode)
            {
                slotsPrenotazione = barberbooking.Models.Utili.DeserializeJSON<List<SlotPrenotazioneViewClient>>(await respPrenotazioni.Content.ReadAsStringAsync());
                // Sorted by start time so the list and the search for the next booking follow the
                // day's order.
                slotsPrenotazione = slotsPrenotazione.OrderBy(x => x.OraInizio).ToList();
                RefreshGraphics();
                if (spostaAPrenotazioneCorrente)
                {
                    // Scrolls to the first booking starting now or later; when none is left the
                    // argument is null.
                    listView.ScrollTo(slotsPrenotazione.Where(x => x.OraInizio.CompareTo(DateTime.Now) >= 0).FirstOrDefault(), ScrollToPosition.Start, true);
                }
                var respPromo = await App.RestService.CheckPromozione(new IsConPromozioneModel { UsernameBottega = App.Bottega.Username, Data = data });
                if (respPromo.IsSuccessStatusCode)
                {
                    var promo = barberbooking.Models.Utili.DeserializeJSON<Promozione>(await respPromo.Content.ReadAsStringAsync());
                    framePromozione.IsVisible = true;
                    spanPromozione.Text = promo.MessaggioPrenotazione;
                    Animazioni();
                }
                else
                {
                    framePromozione.IsVisible = false;
                    spanPromozione.Text = "";
                }
            }

            else
            {
                // On a failed booking download the method returns before EndRefresh and before the
                // queue count is read.
                await DisplayAlert("Attenzione", "A causa di un problema di connesione non è stato possibile recuperare le prenotazioni!", "Riprova");
                ((App)Application.Current).OnStartCalling();
                return;
            }
            listView.EndRefresh();

            var resUtentiCoda = await App.RestService.GetCodeBottega(data);
            if (resUtentiCoda.IsSuccessStatusCode)
            {
                var utenti = barberbooking.Models.Utili.DeserializeJSON<List<Coda>>(await resUtentiCoda.Content.ReadAsStringAsync());
                labelUtentiCoda.Text = utenti.Count.ToString();
            }
        }

        async void Animazioni()
        {
            // Five wiggles of the promotion icon, each rotating +30, back, -30, back while pulsing
            // the scale; Rotation is reset to 0 each round so rounding drift does not accumulate.
            for (int i =0; i < 5; i++) {
                // ScaleTo is not awaited so the scaling runs alongside the rotation it pairs with.
                imagePromozione.ScaleTo(1.15, 500);
                await imagePromozione.RelRotateTo(30, 500);
                imagePromozione.ScaleTo(1, 500);
                await imagePromozione.RelRotateTo(-30, 500);

                imagePromozione.ScaleTo(1.15, 500);
                await imagePromozione.RelRotateTo(-30, 500);
                imagePromozione.ScaleTo(1, 500);
                await imagePromozione.RelRotateTo(30, 500);
                imagePromozione.Rotation = 0;
            }
        }

        private void RefreshGraphics()
        {
            listView.ItemsSource = slotsPrenotazione;
            PrintCalendario();
        }

        private async Task DownloadImmaginiBarbieri()
        {
            var res = await App.RestService.GetUtenti(App.Bottega.Barbieri);
            if (res.IsSuccessStatusCode)
            {
                barbieriAccount = barberbooking.Models.Utili.DeserializeJSON<List<Utente>>(await res.Content.ReadAsStringAsync());
                foreach (var utenteBarbiere in barbieriAccount)
                {
                    PrintInfoBarbieri(utenteBarbiere);
                }
            }
        }

        private void PrintInfoBarbieri(Utente utenteBarbiere)
        {
            // Falls back to the bundled picture when the barber has no profile photo URL.
            ImageSource imageSource = ImageSource.FromFile("fotoProfilo");
            if (!string.IsNullOrEmpty(utenteBarbiere.FotoProfiloUrl))
            {
                imageSource = ImageSource.FromUri(new Uri(utenteBarbiere.FotoProfiloUrl));
            }
            var nomeCompleto = utenteBarbiere.NomeCompleto;
            if (imageBarbieri.TryGetValue(utenteBarbiere.Username, out Image image))
            {
                image.Source = imageSource;
            }
            if (textBarbieri.TryGetValue(utenteBarbiere.Username, out Label label))
            {
                label.Text = nomeCompleto;
            }
        }

        private void CreateCalendario()
        {
            gridCalendarioHeader.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(50)},
            };
            gridCalendario.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(50)},
            };
            gridCalendarioHeader.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition {Height = new GridLength(1)},
            };
            int widthRequest = 150;
            if(Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Tablet)
            {
                // On phone and tablet three quarters of the screen width, converted from pixels to
                // device-independent units, is split among the barbers, but never below 150.
                // Example: 1080 px at density 2.75 with 2 barbers gives 1080*0.75/2.75/2 ≈ 147, so
                // 150 is used.
                widthRequest = (int)Math.Max(150,((Device.Info.PixelScreenSize.Width * 0.75) / DeviceDisplay.MainDisplayInfo.Density) / App.Bottega.Barbieri.Count);
            }          
            // Each barber gets two columns: a 1-unit divider followed by a content column of
            // widthRequest, so with 3 barbers the grids have 7 columns (0 is the 50-unit time
            // column).
            for (int i = 0; i < App.Bottega.Barbieri.Count; i++)
            {
                gridCalendarioHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                gridCalendario.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

                gridCalendarioHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthRequest) });
                gridCalendario.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthRequest) });
            }
            // Content columns sit at even indexes 2, 4, 6...; index 1 and every odd index after a
            // barber are the dividers added above.
            var index = 2;
            foreach (var barbiereUsername in App.Bottega.Barbieri)
            {
                var stackLayout = new StackLayout();
                var image = new Image
                {
                    Source = ImageSource.FromFile("fotoProfilo"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 75,
                    WidthRequest = 75,
                    Aspect = Aspect.AspectFill,
                };
                var frameImage1 = new Frame
                {
                    IsClippedToBounds = true,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 75,
                    WidthRequest = 75,
                    CornerRadius = 38, //La metà di 75
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    Content = image
                };
                stackLayout.Children.Add(frameImage1);

                var label = new Label { Text = barbiereUsername, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, };
                stackLayout.Children.Add(label);
                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    CornerRadius = Constant.cornerRadiusSlot,
                    Padding = 0,
                    Content = stackLayout
                };
                // These lookups are filled here, before the download of profiles, so
                // PrintInfoBarbieri can swap in the real photo and full name; usernames not
                // created here are skipped by TryGetValue.
                imageBarbieri.Add(barbiereUsername, image);
                textBarbieri.Add(barbiereUsername, label);
                // Row 0 holds the barber header, row 1 a one-unit white divider, and row 2 a
                // vertical scroll area per barber.
                gridCalendarioHeader.Children.Add(frame, index, 0);
                //Aggiungo il divisore
                gridCalendarioHeader.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1, MinimumHeightRequest=  1, BackgroundColor = Color.White }, index, 1);
                var scrollview = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                    },
                };
                gridCalendarioHeader.Children.Add(scrollview, index, 2);

                // Maps each username to its content column so bookings can be placed in the right
                // barber column; Add throws if Barbieri holds the same username twice.
                ColumnIndexOperatori.Add(barbiereUsername, index);
                index += 2;
            }
        }
    }
}
