/*
 * Drives a barbershop's daily dashboard page: it picks a day, loads that day's bookings, promotion
 * and queue size from the REST service, and shows the bookings both as a list of cards and as a
 * per-barber calendar grid. The date strip (`date`), the current day (`data`) and the booking list
 * (`slotsPrenotazione`) are shared state. The navigation handlers always rebuild the strip first
 * and then call `ModificaData`, which marks the selected entry and refreshes the list and
 * calendar. `Inizializzazione` builds the calendar columns before the barber download fills their
 * headers. A 60-second timer reloads the shop and redraws the current day while the shop tab page
 * is the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Views.Botteghe.Menu;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaHome : ContentPage
    {
        /// <summary>
        /// Bookings for the shown day, sorted by `OraInizio` in `ModificaData`. They serve as the
        /// list's `ItemsSource` and as the input for `PrintCalendario`.
        /// </summary>
        private List<SlotPrenotazioneViewClient> slotsPrenotazione = new List<SlotPrenotazioneViewClient>();
        /// <summary>
        /// The day on display, always set to midnight. `DateTime` equality compares ticks only, so
        /// this `Utc` value still equals the `Unspecified` date coming from the `DatePicker`.
        /// </summary>
        private DateTime data;
        /// <summary>
        /// The 15-day strip shown in `collectionData`. `CreazioneDateGrafica` refills it, and
        /// `ModificaData` flags the entry that matches `data` as selected.
        /// </summary>
        private TrulyObservableCollection<DataBottegaHome> date = new TrulyObservableCollection<DataBottegaHome>();
        /// <summary>
        /// Header image and name label for each barber, keyed by username. `CreateCalendario` fills
        /// them and `PrintInfoBarbieri` updates them once the accounts arrive.
        /// </summary>
        private Dictionary<string, Image> imageBarbieri = new Dictionary<string, Image>();
        private Dictionary<string, Label> textBarbieri = new Dictionary<string, Label>();
        /// <summary>
        /// Maps each barber username to its grid column. The values are 2, 4, 6 and so on, the odd
        /// columns being 1-unit dividers.
        /// </summary>
        private Dictionary<string, int> ColumnIndexOperatori = new Dictionary<string, int>();
        private bool operazioneInAtto = false;
        private List<View> ViewPrenotazioniCalendario = new List<View>();
        private Visualizzazione visualizzazione;
        /// <summary>
        /// The set uses `PointTupleComparatore` to decide when two (x, y) tuples count as the same
        /// entry.
        /// </summary>
        private System.Collections.Generic.HashSet<System.Tuple<int, int>> hashSetPosXPosY = new System.Collections.Generic.HashSet<System.Tuple<int, int>>(new PointTupleComparatore<Tuple<int, int>>());
        private List<Frame> framesNuovaPrenotazione = new List<Frame>();
        private DateTime lastPrimoOrario;
        private DateTime lastUltimoOrario;
        private bool lastDraw = false;
        private int contatoreRecensisci = 0;
        /// <summary>
        /// Stays null until `DownloadImmaginiBarbieri` receives a successful response.
        /// </summary>
        private List<Utente> barbieriAccount = null;
        public BottegaHome()
        {
            // The item templates are set before `Inizializzazione` assigns `ItemsSource`, so the
            // strip's items render with `LoadDateTemplate` from the start.
            InitializeComponent();
            collectionData.ItemTemplate = new DataTemplate(LoadDateTemplate);
            listView.ItemTemplate = new DataTemplate(CreaCellaPrenotazione);
            datePickerData.DateSelected += async (o, e) =>
            {
                // The strip is rebuilt before the data load because `ModificaData` marks the
                // selected entry inside `date`. If the order were reversed, a day outside the old
                // strip would end up with nothing selected.
                CreazioneDateGrafica(datePickerData.Date);
                await ModificaData(datePickerData.Date);
            };
            Inizializzazione();
        }

        /// <summary>
        /// Prepares the page once, from the constructor. It switches UWP to the calendar view,
        /// resets `data` to today, shows the subscription banner and the booking search, starts the
        /// refresh timer, and builds the calendar columns. Only then does it start the barber
        /// download, whose results fill those columns' headers.
        /// </summary>
        public void Inizializzazione()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.UWP)
            {
                ChangeVisualizzazione(Visualizzazione.Calendario);
            }
            // The date parts come from the local `Today`, so only the `Kind` says UTC. The value
            // is simply local midnight.
            data = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, DateTimeKind.Utc); // Azzero le ore

            collectionData.ItemsSource = date;
            // Only the payment with the latest `DataFine` counts. With no payments, or an inactive
            // shop, no banner is shown.
            var pagamento = App.Bottega.Pagamenti.OrderByDescending(x => x.DataFine).FirstOrDefault();
            if (pagamento != null && App.Bottega.Attiva)
            {
                // The subscription is expired when it ends before today, which gives the red
                // banner.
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
                    // `num` lies between 0 and 7 because of the guard above. For example,
                    // `DataFine` three days from today gives "tra 3 giorni!", one day gives "tra 1
                    // giorno!", and today gives "oggi!".
                    var num = pagamento.DataFine.Subtract(DateTime.Today).Days;
                    spanPaga.Text = "L'abbonamento scadrà " + (num == 0 ? "oggi!" : "tra " + num + (num == 1 ? " giorno!": " giorni!"));
                }
            }

            if (App.Bottega.Settings.MostraRicercaPrenotazioni)
            {
                frameRicercaPrenotazioni.IsVisible = true;
            }

            // The callback runs every 60 seconds and keeps the timer alive by returning true. Once
            // `MainPage` is no longer a `TabPageBottega` it returns false, and the timer stops for
            // good. The reload is posted to the main thread because it touches UI controls.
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

            // The header columns and the `imageBarbieri`/`textBarbieri` maps must exist before the
            // download, because `PrintInfoBarbieri` only updates entries found in those maps.
            CreateCalendario();
            DownloadImmaginiBarbieri();
        }

        protected override void OnDisappearing()
        {
            // When the page goes away, the status bar colour follows the current app theme. If no
            // `IStatusBarChangeColor` implementation is registered, `Get` yields null and nothing
            // changes.
            base.OnDisappearing();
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
            // The step is taken from `data`, not from the strip's centre, so the strip recentres
            // on the new day each time.
            CreazioneDateGrafica(data.AddDays(-1));
            await ModificaData(data.AddDays(-1));
        }

        private async void ImageButtonHome_Clicked(object sender, EventArgs e)
        {
            // `data` is set before the call, so inside `ModificaData` the day counts as unchanged.
            // The list therefore scrolls to the next booking only if the first-time flag is still
            // set.
            data = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, DateTimeKind.Utc); // Azzero le ore
            CreazioneDateGrafica(data);
            await ModificaData(data);
        }

        private async void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            CreazioneDateGrafica(data.AddDays(1));
            await ModificaData(data.AddDays(1));
        }

        /// <summary>
        /// Replaces `App.Bottega` with the server copy and redraws the current day. A failed
        /// response leaves everything as it was. The calendar columns made by `CreateCalendario`
        /// are not rebuilt here.
        /// </summary>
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
            // The strip is cleared first so that repeated calls do not pile up entries.
            date.Clear();
            // The loop is inclusive on both ends and gives 15 days. A centre of the 10th yields
            // the 3rd to the 17th, with the centre at index 7.
            for (var i = dataCentrale.AddDays(-7); i.CompareTo(dataCentrale.AddDays(7)) <= 0; i = i.AddDays(1))
            {
                date.Add(new DataBottegaHome(i));
            }
            // A one-shot timer (it returns false) that centres index 7 after one second, giving
            // the collection time to lay out the new items.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                collectionData.ScrollTo(7, position: ScrollToPosition.Center, animate: true);
                return false;
            });
        }
        private async Task ModificaData(DateTime nuovaData)
        {
            bool spostaAPrenotazioneCorrente = false;
            // The list scrolls to the next booking only when the day actually changes, or on the
            // first call.
            if (data != nuovaData || firstTimeModificaData == true)
            {
                spostaAPrenotazioneCorrente = true;
            }
            firstTimeModificaData = false;
            data = nuovaData;
            // Exactly one strip entry ends up selected when `data` falls within the strip.
            // Otherwise none is selected.
            foreach (var item in date)
            {
                if (item.Data.CompareTo(data) == 0)
                {
                    item.Selezionata = true;
                }
                else
                {
                    item.Selezionata = false;
                }
            }
            // The month name is formatted in the current culture, and only the first character is
            // uppercased. In an Italian culture, for example, this gives "Marzo, 05 martedì".
            var s = data.ToString("MMMM, dd dddd");
            label_giorno.Text = char.ToUpper(s[0]) + s.Substring(1);

            //Operazioni necessarie per visualizzare le operazioni sulla listView
            listView.BeginRefresh();
            var respPrenotazioni = await App.RestService.GetPrenotazioniBottega(data);

            if (respPrenotazioni.IsSuccessStatusCode)
            {
                slotsPrenotazione = barberbooking.Models.Utili.DeserializeJSON<List<SlotPrenotazioneViewClient>>(await respPrenotazioni.Content.ReadAsStringAsync());
                // Sorting by start time orders the cards and also makes the `FirstOrDefault` below
                // pick the earliest booking still to come.
                slotsPrenotazione = slotsPrenotazione.OrderBy(x => x.OraInizio).ToList();
                RefreshGraphics();
                if (spostaAPrenotazioneCorrente)
                {
                    // The search uses local `DateTime.Now`. When no booking starts at or after
                    // now, `FirstOrDefault` yields null.
                    listView.ScrollTo(slotsPrenotazione.Where(x => x.OraInizio.CompareTo(DateTime.Now) >= 0).FirstOrDefault(), ScrollToPosition.Start, true);
                }
                // The promotion check runs only after the bookings load. Any non-success response
                // hides the banner and clears its text.
                var respPromo = await App.RestService.CheckPromozione(new IsConPromozioneModel { UsernameBottega = App.Bottega.Username, Data = data });
                if (respPromo.IsSuccessStatusCode)
                {
                    var promo = barberbooking.Models.Utili.DeserializeJSON<Promozione>(await respPromo.Content.ReadAsStringAsync());
                    framePromozione.IsVisible = true;
                    spanPromozione.Text = promo.MessaggioPrenotazione;
                    // The animation is not awaited, so it runs on while the queue count is
                    // fetched.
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
                // On a failed booking fetch the user is alerted, the app's start sequence runs
                // again, and the method returns before the queue count is requested.
                await DisplayAlert("Attenzione", "A causa di un problema di connesione non è stato possibile recuperare le prenotazioni!", "Riprova");
                ((App)Application.Current).OnStartCalling();
                return;
            }
            listView.EndRefresh();

            var resUtentiCoda = await App.RestService.GetCodeBottega(data);
            if (resUtentiCoda.IsSuccessStatusCode)
            {
                var utenti = barberbooking.Models.Utili.DeserializeJSON<List<Coda>>(await resUtentiCoda.Content.ReadAsStringAsync());
                // The label shows how many queue entries the server returned for the day.
                labelUtentiCoda.Text = utenti.Count.ToString();
            }
        }

        /// <summary>
        /// Wobbles the promotion icon five times. Each pass has four 500 ms rotations, so it lasts
        /// 2 s and the whole run about 10 s. The scale calls are not awaited and run alongside each
        /// rotation.
        /// </summary>
        async void Animazioni()
        {
            for (int i =0; i < 5; i++) {
                imagePromozione.ScaleTo(1.15, 500);
                await imagePromozione.RelRotateTo(30, 500);
                imagePromozione.ScaleTo(1, 500);
                await imagePromozione.RelRotateTo(-30, 500);

                imagePromozione.ScaleTo(1.15, 500);
                await imagePromozione.RelRotateTo(-30, 500);
                imagePromozione.ScaleTo(1, 500);
                await imagePromozione.RelRotateTo(30, 500);
                // The rotations cancel out (+30, −30, −30, +30). Setting 0 outright keeps rounding
                // from leaving the icon tilted.
                imagePromozione.Rotation = 0;
            }
        }

        /// <summary>
        /// The list and the calendar are both drawn from the same `slotsPrenotazione`, so they
        /// always show the same bookings.
        /// </summary>
        private void RefreshGraphics()
        {
            listView.ItemsSource = slotsPrenotazione;
            PrintCalendario();
        }

        private async Task DownloadImmaginiBarbieri()
        {
            // Fetches the account of each username in `App.Bottega.Barbieri`. If the request
            // fails, the headers keep the placeholder image and the raw usernames.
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
            // The bundled placeholder is used unless the account has a photo URL. `new Uri` throws
            // `UriFormatException` if that URL is not a valid absolute URI.
            ImageSource imageSource = ImageSource.FromFile("fotoProfilo");
            if (!string.IsNullOrEmpty(utenteBarbiere.FotoProfiloUrl))
            {
                imageSource = ImageSource.FromUri(new Uri(utenteBarbiere.FotoProfiloUrl));
            }
            var nomeCompleto = utenteBarbiere.NomeCompleto;
            // `TryGetValue` skips any account whose username has no header column.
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
            // Column 0 of both grids is a 50-unit gutter, and each barber then adds a 1-unit
            // divider and a content column. With 3 barbers the widths are 50, 1, w, 1, w, 1, w,
            // and the barbers sit in columns 2, 4 and 6.
            gridCalendarioHeader.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(50)},
            };
            gridCalendario.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(50)},
            };
            // Header row 0 holds the barber card and row 1 the 1-unit white divider.
            gridCalendarioHeader.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition {Height = new GridLength(1)},
            };
            int widthRequest = 150;
            if(Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Tablet)
            {
                // Barber columns take 75% of the screen width in device-independent units, shared
                // among the barbers, with a floor of 150. For example, 1080 px at density 2.625
                // gives about 308.6, so 2 barbers get 154 each while 3 barbers fall back to 150.
                widthRequest = (int)Math.Max(150,((Device.Info.PixelScreenSize.Width * 0.75) / DeviceDisplay.MainDisplayInfo.Density) / App.Bottega.Barbieri.Count);
            }          
            for (int i = 0; i < App.Bottega.Barbieri.Count; i++)
            {
                gridCalendarioHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                gridCalendario.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

                gridCalendarioHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthRequest) });
                gridCalendario.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthRequest) });
            }
            // Starting at 2 skips the gutter and the first divider. The `+= 2` below skips each
            // following divider.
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
                // `Dictionary.Add` throws `ArgumentException` on a repeated key, so `Barbieri`
                // must hold distinct usernames. The same applies to `ColumnIndexOperatori` below.
                imageBarbieri.Add(barbiereUsername, image);
                textBarbieri.Add(barbiereUsername, label);
                // The card goes in row 0, the divider in row 1, and an empty vertical scroll view
                // in row 2, all in the barber's column.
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

                // The stored index is the same column number in `gridCalendario`, whose columns
                // were added in step with the header's.
                ColumnIndexOperatori.Add(barbiereUsername, index);
                index += 2;
            }
        }

        /// <summary>
        /// Builds the appointment card as a ViewCell; every binding path is a property name on
        /// SlotPrenotazioneViewClient, so renaming one of those properties silently blanks the matching label or
        /// icon instead of failing to compile.
        /// </summary>
        ViewCell CreaCellaPrenotazione()
        {
            // The small named font size is read once and reused by every secondary label and span.
            double small = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var labelCliente = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            labelCliente.SetBinding(Label.TextProperty, "ClienteNomeCompleto");
            labelCliente.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            var tapCliente = new TapGestureRecognizer();
            tapCliente.Tapped += LabelCliente_Tapped;
            // The username is passed as the command parameter; LabelCliente_Tapped reads it from
            // the label's first gesture recognizer.
            tapCliente.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ClienteUsername");
            labelCliente.GestureRecognizers.Add(tapCliente);

            var labelServizi = new Label
            {
                FontSize = small,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            // `stringFormat` prefixes the bound text, so "taglio" is shown as "Servizi: taglio".
            labelServizi.SetBinding(Label.TextProperty, "ServiziPrenotatiString", stringFormat: "Servizi: {0}");
            labelServizi.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);

            var labelOperatore = new Label { FontAttributes = FontAttributes.Bold };
            labelOperatore.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            // The fixed "Operatore: " span and the bound barber span share one label, so only the
            // name changes from cell to cell.
            var spanOperatore = new Span { Text = "Operatore: ", FontSize = small };
            var spanBarbiere = new Span { FontSize = small };
            spanBarbiere.SetBinding(Span.TextProperty, "Barbiere");
            var testoOperatore = new FormattedString();
            testoOperatore.Spans.Add(spanOperatore);
            testoOperatore.Spans.Add(spanBarbiere);
            labelOperatore.FormattedText = testoOperatore;

            var labelDescrizione = new Label
            {
                FontSize = small,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            labelDescrizione.SetBinding(Label.TextProperty, "Descrizione", stringFormat: "Descrizione: {0}");
            labelDescrizione.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);

            var stackCliente = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            stackCliente.Children.Add(labelCliente);
            stackCliente.Children.Add(labelServizi);
            stackCliente.Children.Add(labelOperatore);
            stackCliente.Children.Add(labelDescrizione);

            var imageSpostati = new Image { WidthRequest = 30, HeightRequest = 30, Source = "warning.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            // Each status icon is shown or hidden by a bool on the booking, so cards show only the
            // icons that apply.
            imageSpostati.SetBinding(VisualElement.IsVisibleProperty, "HasAppuntamentiSpostati");

            var imagePeriodico = new Image { WidthRequest = 30, HeightRequest = 30, Source = "periodiche100.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imagePeriodico.SetBinding(VisualElement.IsVisibleProperty, "Periodico");
            imagePeriodico.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);

            var imageCompleanno = new Image { WidthRequest = 30, HeightRequest = 30, Source = "cake.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imageCompleanno.SetBinding(VisualElement.IsVisibleProperty, "CompleannoCliente");
            imageCompleanno.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);

            // The book icon and the red count label both sit in the single 30×30 cell, so the
            // count is drawn on top of the icon.
            var gridMessaggi = new Grid { WidthRequest = 30, HeightRequest = 30 };
            gridMessaggi.SetBinding(VisualElement.IsVisibleProperty, "ThereAreMexPrenotazione");
            gridMessaggi.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridMessaggi.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });

            var imageMessaggi = new Image { WidthRequest = 30, HeightRequest = 30, Source = "book.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imageMessaggi.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);
            var tapMessaggi = new TapGestureRecognizer();
            tapMessaggi.Tapped += ButtonMexPrenotazione_Clicked;
            // The appointment Id becomes the tap parameter; ButtonMexPrenotazione_Clicked opens
            // that booking's messages with it.
            tapMessaggi.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            imageMessaggi.GestureRecognizers.Add(tapMessaggi);
            gridMessaggi.Children.Add(imageMessaggi);

            var labelMessaggi = new Label
            {
                TextColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold
            };
            labelMessaggi.SetBinding(Label.TextProperty, "MessaggiPrenotazioneString");
            gridMessaggi.Children.Add(labelMessaggi);

            var labelOraInizio = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                FontAttributes = FontAttributes.Bold
            };
            labelOraInizio.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            // Start and end times show as hours and minutes only, for example 09:30.
            labelOraInizio.SetBinding(Label.TextProperty, "OraInizio", stringFormat: "{0:HH:mm}");

            var labelOraFine = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                FontAttributes = FontAttributes.Bold
            };
            labelOraFine.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            labelOraFine.SetBinding(Label.TextProperty, "OraFine", stringFormat: "{0:HH:mm}");

            var stackInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // `stackInfo` sits in the Auto column on the right and `stackCliente` in the star
            // column, which takes the remaining width.
            Grid.SetColumn(stackInfo, 1);
            stackInfo.Children.Add(imageSpostati);
            stackInfo.Children.Add(imagePeriodico);
            stackInfo.Children.Add(imageCompleanno);
            stackInfo.Children.Add(gridMessaggi);
            stackInfo.Children.Add(labelOraInizio);
            stackInfo.Children.Add(labelOraFine);

            var gridIntestazione = new Grid();
            gridIntestazione.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridIntestazione.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridIntestazione.Children.Add(stackCliente);
            gridIntestazione.Children.Add(stackInfo);

            // Every action button carries the appointment Id as CommandParameter; the handlers
            // depend on that to find their slot in slotsPrenotazione.
            Button CreaPulsante(string testo, EventHandler onClicked)
            {
                var pulsante = new Button { Text = testo, CornerRadius = 15, TextColor = Color.Black };
                pulsante.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Orange);
                pulsante.Clicked += onClicked;
                pulsante.SetBinding(Button.CommandParameterProperty, "Id");
                return pulsante;
            }

            // The three fixed-height rows hold Chiama, Servito and Disdici side by side in row 0,
            // then the full-width Sposta and Info rows. The columns are created from the
            // `Grid.SetColumn` indexes.
            var gridPulsanti = new Grid();
            gridPulsanti.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridPulsanti.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridPulsanti.RowDefinitions.Add(new RowDefinition { Height = 30 });

            // With no column set, Chiama lands in column 0.
            var buttonChiama = CreaPulsante("Chiama", OnChiama);
            gridPulsanti.Children.Add(buttonChiama);

            var buttonServito = CreaPulsante("Servito", OnServito);
            Grid.SetColumn(buttonServito, 1);
            gridPulsanti.Children.Add(buttonServito);

            var buttonDisdici = CreaPulsante("Disdici", OnEliminato);
            Grid.SetColumn(buttonDisdici, 2);
            gridPulsanti.Children.Add(buttonDisdici);

            // Sposta spans all three columns of row 1 so it fills the card's width.
            var buttonSposta = CreaPulsante("Sposta", OnSpostato);
            buttonSposta.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetRow(buttonSposta, 1);
            Grid.SetColumnSpan(buttonSposta, 3);
            gridPulsanti.Children.Add(buttonSposta);

            // Info opens the booking's detail page (OnInfo) on a third full-width row.
            var buttonInfo = CreaPulsante("Info", OnInfo);
            Grid.SetRow(buttonInfo, 2);
            Grid.SetColumnSpan(buttonInfo, 3);
            gridPulsanti.Children.Add(buttonInfo);

            var stackPrincipale = new StackLayout { Orientation = StackOrientation.Vertical };
            stackPrincipale.Children.Add(gridIntestazione);
            stackPrincipale.Children.Add(gridPulsanti);

            var frame = new Frame
            {
                Margin = new Thickness(10, 0, 10, 10),
                Padding = 20,
                HasShadow = true,
                Content = stackPrincipale
            };
            // The card is dark blue in dark theme and white in light theme, and the shadow colour
            // follows the theme too.
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#1C3473"), Color.White);
            frame.SetAppThemeColor(ShadowEffect.ColorProperty, Color.Black, Color.White);
            frame.SetValue(ShadowEffect.RadiusProperty, 5d);
            // The card's opacity comes from each booking's `Opacita` value, so individual bookings
            // can be drawn faded.
            frame.SetBinding(VisualElement.OpacityProperty, "Opacita");

            return new ViewCell { View = frame };
        }
    }
}
