/*
 * Lets a user pick the services of one shop (a Bottega) for a booking, then passes the choice on
 * to the next booking page. Constructors either receive the shop or download it by username, and
 * both paths end in Inizializzazione. That method loads the XAML, draws the services as a list
 * built in code or as bound blocks according to a shop setting, and fetches the shop's notices. A
 * tap on a service toggles its entry in the servizi dictionary, and RefreshGraficaAvanti then
 * restyles the Avanti button; staff users may instead enter a custom duration in minuti.
 * ButtonAvanti_Clicked checks the selection and chooses the next page from the user type, the
 * rebooking flag and whether a barber was given.
 */
using barberbooking.Models;
using barberbooking.Popup;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using DevExpress.XamarinForms.Core.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenota : ContentPage
    {
        /// <summary>
        /// Item model for the block layout, one instance per service bound by cv_ServiziBlocchi,
        /// holding its own selection flag so a tapped block can recolour itself.
        /// </summary>
        private class ServiziViewBlocchi : INotifyPropertyChanged
        {
            /// <summary>
            /// Service data read by the computed properties below and passed to the info popup.
            /// </summary>
            public ServizioTempi ServizioTempi;

            public string Nome { get; set; }
            public ImageSource Icona { get; set; }

            /// <summary>
            /// True when the service is flagged as new or as a promotion; NewPromo then picks the
            /// badge, preferring the new badge when both flags are set.
            /// </summary>
            public bool ThereIsNewPromo => ServizioTempi.IsNovita || ServizioTempi.IsPromo;
            public ImageSource NewPromo => ImageSource.FromFile(ServizioTempi.IsNovita ? "nuova.png" : "promo.png");

            private bool selezionato = false;
            /// <summary>
            /// Changing the selection raises a change only for ColoreServizio, so a binding on the
            /// colour is what repaints the block.
            /// </summary>
            public bool Selezionato {
                get => selezionato;
                set {
                    selezionato = value;
                    NotifyPropertyChanged("ColoreServizio");
                }
            }
            /// <summary>
            /// Orange while selected, white otherwise; the list layout uses the same orange for a
            /// selected row.
            /// </summary>
            public Color ColoreServizio
            { 
                get {
                    if (Selezionato)
                        return Color.Orange;

                    return Color.White;
                }
            }

            public ICommand LongPressCommand { get; private set; }
            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// The command reads Nome when it runs, not here, so the popup shows the name that
            /// FromDictionary assigns afterwards in its object initializer.
            /// </summary>
            public ServiziViewBlocchi(ServizioTempi servizioTempi, INavigation nav)
            {
                this.ServizioTempi = servizioTempi;

                LongPressCommand = new Command(async () =>
                {
                    await nav.ShowPopupAsync(new PopupInfoServizio(this.Nome, this.ServizioTempi));
                });
            }

            /// <summary>
            /// Builds one item per dictionary entry, in the dictionary's enumeration order, with
            /// the key as the displayed name; an empty dictionary yields an empty list.
            /// </summary>
            public static List<ServiziViewBlocchi> FromDictionary(Dictionary<string, ServizioTempi> dict, INavigation nav)
            {

                List<ServiziViewBlocchi> OutList = new List<ServiziViewBlocchi>();

                foreach (string nomeServizio in dict.Keys)
                {
                    var servizio = dict[nomeServizio];

                    // A non-empty ImageURL wins and goes through ImageSource's implicit conversion
                    // from string; otherwise the local icon chosen by ImageNumber is used.
                    OutList.Add(new ServiziViewBlocchi(servizio, nav)
                    {
                        Nome = nomeServizio,
                        Icona = string.IsNullOrEmpty(servizio.ImageURL) ? Utili.getImageSourceServizio(servizio.ImageNumber) : (ImageSource)servizio.ImageURL
                    });
                }

                return OutList;
            }
        }

        /// <summary>
        /// Shop being booked; in the constructors that take a username it stays unset until the
        /// download completes.
        /// </summary>
        BarberBooking.Domain.Models.Bottega _bottega;
        /// <summary>
        /// Booking day or start time; left at default(DateTime) by the constructors that don't take
        /// one.
        /// </summary>
        readonly DateTime _giorno;
        /// <summary>
        /// Barber username; when set, ButtonAvanti_Clicked builds the slot itself and opens
        /// ClientePrenota3 directly.
        /// </summary>
        readonly string _barbiere;
        /// <summary>
        /// Marks a client's second booking: the top row is collapsed, the navigation bar is not
        /// hidden, the title changes and Avanti does not go to ClientePrenota1.
        /// </summary>
        private bool clienteRiprenota;
        /// <summary>
        /// Current selection, keyed by service name, with values taken from _bottega.ServiziTempi;
        /// an empty dictionary means nothing is chosen.
        /// </summary>
        Dictionary<string, ServizioTempi> servizi = new Dictionary<string, ServizioTempi>();
        /// <summary>
        /// Background of an unselected list row, restored when a row is deselected.
        /// </summary>
        Color coloreFrameServizi = Color.White;
        /// <summary>
        /// Background of the custom-minutes row; it is built only for staff users outside demo
        /// mode, so it is checked for null before use.
        /// </summary>
        Frame framePersonalizzato;
        /// <summary>
        /// Custom duration for staff bookings without a service, changed in steps of 5 between 0
        /// and 180.
        /// </summary>
        int minuti = 0;
        /// <summary>
        /// Demo mode: service taps are ignored and the username label is blank.
        /// </summary>
        bool prova = false;

        /// <summary>
        /// Opacity that makes Avanti look unavailable; ButtonAvanti_Clicked repeats the same
        /// selection check on its own.
        /// </summary>
        const float opacityValueButton = 0.4f;

        public ClientePrenota(BarberBooking.Domain.Models.Bottega bottega)
        {
            _bottega = bottega;

            Inizializzazione();
        }

        /// <summary>
        /// Loads the shop asynchronously, and the XAML is initialised only after a successful
        /// download, inside DownloadInfoUtenteBottega.
        /// </summary>
        public ClientePrenota(string usernameBottega)
        {
            DownloadInfoUtenteBottega(usernameBottega);
        }

        /// <summary>
        /// The flag is stored after the chained constructor has started the download; it has to be
        /// set before Inizializzazione reads it.
        /// </summary>
        public ClientePrenota(string usernameBottega, DateTime giorno, bool clienteRiprenota) : this(usernameBottega, giorno)
        {
            this.clienteRiprenota = clienteRiprenota;
        }

        public ClientePrenota(BarberBooking.Domain.Models.Bottega bottega, DateTime giorno)
        {
            _bottega = bottega;
            _giorno = giorno;

            Inizializzazione();
        }

        public ClientePrenota(string usernameBottega, DateTime giorno)
        {
            _giorno = giorno;
            DownloadInfoUtenteBottega(usernameBottega);
        }

        public ClientePrenota(BarberBooking.Domain.Models.Bottega bottega, string usernameBarbiere, DateTime giorno)
        {
            _bottega = bottega;
            _barbiere = usernameBarbiere;
            _giorno = giorno;

            Inizializzazione();
        }

        /// <summary>
        /// Preview of a shop's services in which services cannot be selected, Avanti is hidden and
        /// the navigation bar is shown. The button is changed only after Inizializzazione, because
        /// InitializeComponent is what creates it.
        /// </summary>
        public ClientePrenota(BarberBooking.Domain.Models.Bottega bottega, bool prova)
        {
            _bottega = bottega;
            this.prova = true;

            Inizializzazione();

            buttonAvanti.IsVisible = false;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Shared setup reached from every constructor; _bottega must already be set, because the
        /// service layout and the notices both read it.
        /// </summary>
        void Inizializzazione()
        {
            InitializeComponent();

            bool unAsInfoPersonalizzata;
            // When a custom page background exists it is shown over a dark frame; otherwise the
            // background image is hidden.
            ImageSource sfondo = InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Page0, out unAsInfoPersonalizzata, true);
            if (unAsInfoPersonalizzata)
            {
                frameContenitoreSfondo.BackgroundColor = Color.FromHex("#212121");
                imageBackground.Source = sfondo;
            }
            else
                imageBackground.IsVisible = false;


            if (!prova)
                labelUsername.Text = App.Utente.Username;
            else
                labelUsername.Text = "";

            RefreshGraficaServizi();

            // Row 0 of the XAML grid is collapsed in demo mode, for staff users and for a second
            // booking, so only a client on a first booking sees it.
            if (prova || App.Utente.TipoUtente != TipoUtente.Cliente || clienteRiprenota)
                grid.RowDefinitions[0].Height = new GridLength(0);

            // A client on a first booking sees the page without the navigation bar.
            if (App.Utente != null && App.Utente.TipoUtente == TipoUtente.Cliente && !clienteRiprenota)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

            if (clienteRiprenota)
                Title = "Seconda prenotazione";

            // Started without awaiting, after the services are already drawn, so the notices are
            // added whenever the response arrives.
            GetComunicazioni();
        }

        /// <summary>
        /// Shows the shop's notices. A failed request changes nothing, and an empty list hides the
        /// notices grid.
        /// </summary>
        private async void GetComunicazioni()
        {
            HttpResponseMessage client = await App.RestService.GetComunicazioni(_bottega.Username);

            if (client.IsSuccessStatusCode)
            {
                List<Comunicazione> comunicazioni = Utili.DeserializeJSON<List<Comunicazione>>(await client.Content.ReadAsStringAsync());

                if (comunicazioni.Count > 0)
                    gridComunicazioni.IsVisible = true;
                else
                    gridComunicazioni.IsVisible = false;

                RefreshGraficaComunicazioni(comunicazioni);
            }
        }

        /// <summary>
        /// On a failed request the method returns before Inizializzazione, so the page's XAML
        /// content is never loaded.
        /// </summary>
        async void DownloadInfoUtenteBottega(string utente)
        {
            HttpResponseMessage client = await App.RestService.GetMyBottega(utente);

            if (!client.IsSuccessStatusCode)
                return;

            string content = await client.Content.ReadAsStringAsync();

            this._bottega = Utili.DeserializeJSON<BarberBooking.Domain.Models.Bottega>(content);

            // Copies the shop's cancellation limit into a static setting of
            // ClientePrenotazioni.SlotPrenotazioneCliente that the whole app shares; the
            // constructors that receive a Bottega leave it unchanged.
            ClientePrenotazioni.SlotPrenotazioneCliente.MinutiMaxDisdetta = this._bottega.Settings.MinutiMaxDisdettaPrenotazione;

            Inizializzazione();
        }

        /// <summary>
        /// Lays the notices side by side across two rows, with two columns per notice: 55 wide for
        /// the warning icon, then one for the text. For the third notice (j = 2), the frame spans
        /// columns 4 and 5 over both rows, the icon sits in column 4, the title spans columns 4 and
        /// 5 in row 0, and the body sits in column 5 in row 1.
        /// </summary>
        private void RefreshGraficaComunicazioni(List<Comunicazione> comunicazioni)
        {
            int j = 0;
            gridVComunicazioni.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            gridVComunicazioni.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            foreach (Comunicazione comunicazione in comunicazioni)
            {
                gridVComunicazioni.ColumnDefinitions.Add(new ColumnDefinition() { Width = 55 });
                var cd = new ColumnDefinition() { Width = 300 };
                gridVComunicazioni.ColumnDefinitions.Add(cd);
                // The 300 is only a starting width; the binding then makes the column follow the
                // width of frameTest.
                cd.SetBinding(ColumnDefinition.WidthProperty, new Binding("Width", source: frameTest));

                Frame frame = new Frame
                {
                    BackgroundColor = Color.FromHex("#DB5A4F"),
                    CornerRadius = 20,
                    Padding = new Thickness(10, 5),
                    Margin = new Thickness(0)
                };
                // One recogniser instance is shared by the frame and both labels and carries the
                // notice as CommandParameter, which Comunicazione_Tapped reads back from whichever
                // of them was tapped.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.CommandParameter = comunicazione;
                tapGestureRecognizer.Tapped += Comunicazione_Tapped;
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                Image imageWarning = new Image
                {
                    Source = ImageSource.FromFile("warning.png"),
                    HeightRequest = 55,
                    WidthRequest = 55,
                    Margin = new Thickness(10, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // The title is cut to one line and the body to three; the alert opened on tap
                // shows the full text.
                Label labelTitolo = new Label
                {
                    Text = comunicazione.Titolo,
                    Margin = new Thickness(5, 5, 10, 0),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 17,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                };
                labelTitolo.GestureRecognizers.Add(tapGestureRecognizer);

                Label labelCorpo = new Label
                {
                    Text = comunicazione.Corpo,
                    Margin = new Thickness(5, 0, 10, 5),
                    MaxLines = 3,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 15,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    HeightRequest = 60

                };
                labelCorpo.GestureRecognizers.Add(tapGestureRecognizer);

                // The frame is added first, so the icon and labels are drawn on top of it.
                gridVComunicazioni.Children.Add(frame, j * 2, j * 2 + 2, 0, 2);
                gridVComunicazioni.Children.Add(imageWarning, j * 2, j * 2 + 1, 0, 2);
                gridVComunicazioni.Children.Add(labelTitolo, j * 2, j * 2 + 2, 0, 1);
                gridVComunicazioni.Children.Add(labelCorpo, j * 2 + 1, j * 2 + 2, 1, 2);

                j++;
            }
        }

        /// <summary>
        /// Picks the layout from the shop setting: 0 builds the list in code and 1 fills the block
        /// collection, while any other value shows neither. Each branch makes only its own
        /// container visible.
        /// </summary>
        void RefreshGraficaServizi()
        {
            switch (_bottega.Settings.GraficaSceltaServizi)
            {
                case 0: // Lista(Custom)
                    RefreshStackLayoutServizi();
                    break;
                case 1: // Blocchi
                    RefreshBlocchiServizi();
                    break;
                default:
                    break;
            }
        }

        void RefreshBlocchiServizi()
        {
            cv_ServiziBlocchi.IsVisible = true;

            // Built from all the shop's services; unlike the list layout, this does not check
            // NonVisibile.
            cv_ServiziBlocchi.ItemsSource = ServiziViewBlocchi.FromDictionary(_bottega.ServiziTempi, this.Navigation);
        }

        /// <summary>
        /// Rebuilds the list layout. Row 0 is reserved for the staff custom-minutes row, and
        /// services fill rows from 1 upward with one grid per service.
        /// </summary>
        void RefreshStackLayoutServizi()
        {
            grid_Servizi.IsVisible = true;

            // Children are cleared, but within this method row definitions are only ever added.
            grid_Servizi.Children.Clear();

            // Avanti starts out looking unavailable, matching the empty selection the page starts
            // with.
            buttonAvanti.Opacity = opacityValueButton;

            int i = 1;
            // Only staff users outside demo mode get the custom-duration row.
            if (!prova && App.Utente.TipoUtente != TipoUtente.Cliente)
            {
                Grid grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition(){Width = GridLength.Auto },
                        new ColumnDefinition(){Width = GridLength.Star },
                        new ColumnDefinition(){Width = GridLength.Auto }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition(){Height = GridLength.Auto},
                    },
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                };


                // Background spanning all three columns; RefreshGraficaAvanti hides it and
                // collapses row 0 once any service is selected.
                framePersonalizzato = new Frame
                {
                    BackgroundColor = coloreFrameServizi,
                    BorderColor = Color.Gray,
                    CornerRadius = 20,
                    HeightRequest = 60,
                    Padding = new Thickness(10, 0)
                };

                Frame frameTextMinuti = new Frame
                {
                    Padding = new Thickness(10, 10, 0, 10),
                    WidthRequest = 40,
                    HeightRequest = 40,
                    IsClippedToBounds = false,
                    Content = new Image
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Aspect = Aspect.AspectFill,
                        BackgroundColor = Color.Transparent,
                        Source = ImageSource.FromFile("orologio48.png")
                    }
                };

                Label labelStepper = new Label
                {
                    Margin = new Thickness(10, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    Text = "Minuti: " + minuti.ToString(),
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black
                };
                StackLayout buttons = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0, 10, 0)
                };

                Button buttonMenoMinuti = new Button
                {
                    Text = "-",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    CornerRadius = 0,
                    WidthRequest = 50
                };

                Button buttonPiùMinuti = new Button
                {
                    Text = "+",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    CornerRadius = 0,
                    WidthRequest = 50
                };

                // Steps down by 5 and never below 0. Avanti looks available only while minuti is
                // above 0, so for example going from 5 to 0 dims it again.
                buttonMenoMinuti.Clicked += (object sender, EventArgs e) =>
                {
                    if (minuti > 0)
                        minuti -= 5;
                    labelStepper.Text = "Minuti: " + minuti.ToString();
                    if (minuti > 0)
                    {
                        buttonAvanti.Opacity = 1;
                        buttonAvanti.BackgroundColor = Color.Orange;
                    }
                    else
                    {
                        buttonAvanti.Opacity = opacityValueButton;
                        buttonAvanti.BackgroundColor = Color.White;
                    }
                };

                // Steps up by 5 up to 180, and a tap at 180 leaves the value unchanged. Because
                // minuti starts at 0 and moves only in steps of 5, it stays a multiple of 5.
                buttonPiùMinuti.Clicked += (object sender, EventArgs e) =>
                {
                    if (minuti < 180)
                        minuti += 5;
                    labelStepper.Text = "Minuti: " + minuti.ToString();
                    if (minuti > 0)
                    {
                        buttonAvanti.Opacity = 1;
                        buttonAvanti.BackgroundColor = Color.Orange;
                    }
                    else
                    {
                        buttonAvanti.Opacity = opacityValueButton;
                        buttonAvanti.BackgroundColor = Color.White;
                    }
                };

                buttons.Children.Add(buttonMenoMinuti);
                buttons.Children.Add(buttonPiùMinuti);

                grid.Children.Add(framePersonalizzato, 0, 3, 0, 1);
                grid.Children.Add(frameTextMinuti, 0, 1, 0, 1);
                grid.Children.Add(labelStepper, 1, 2, 0, 1);
                grid.Children.Add(buttons, 2, 3, 0, 1);

                grid_Servizi.Children.Add(grid, 0, 1, 0, 1);
            }

            // Adds one row per service in the dictionary's enumeration order; i counts only the
            // rows actually added.
            foreach (string nomeServizio in _bottega.ServiziTempi.Keys)
            {
                ServizioTempi servizio = _bottega.ServiziTempi[nomeServizio];

                // Services flagged NonVisibile are listed only when a logged-in user is not a
                // client.
                if (!servizio.NonVisibile || App.Utente != null && App.Utente.TipoUtente != TipoUtente.Cliente)
                {
                    Grid grid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition(){Width = GridLength.Auto },
                            new ColumnDefinition(){Width = GridLength.Star },
                            new ColumnDefinition(){Width = GridLength.Auto },
                            new ColumnDefinition(){Width = GridLength.Auto }
                        },
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition(){Height = GridLength.Auto},
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 0,
                        IsClippedToBounds = false
                    };

                    Image imageNew = null;

                    // Badge for new or promoted services, pushed up and left by its negative
                    // margin onto the row's corner; the grid's IsClippedToBounds = false lets it
                    // draw past the edge.
                    if (servizio.IsNovita || servizio.IsPromo)
                        imageNew = new Image
                        {
                            Margin = new Thickness(-10, -10, 0, 0),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            HeightRequest = 40,
                            WidthRequest = 40,
                            Source = ImageSource.FromFile(servizio.IsNovita ? "nuova.png" : "promo.png")
                        };

                    ImageButton imageButtonInfo = null;

                    // The info button appears only when the service has a description. The handler
                    // captures this iteration's nomeServizio and servizio, so each button opens
                    // the popup for its own service.
                    if (!string.IsNullOrEmpty(servizio.Descrizione))
                    {
                        imageButtonInfo = new ImageButton()
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 30,
                            WidthRequest = 30,
                            Source = ImageSource.FromFile("info32.png"),
                            BackgroundColor = Color.Transparent,
                        };

                        imageButtonInfo.Clicked += async (s, e) =>
                        {
                            await this.Navigation.ShowPopupAsync(new PopupInfoServizio(nomeServizio, servizio));
                        };
                    }

                    // The background frame stores the service name as its BindingContext, and
                    // Servizio_Tapped recolours this frame.
                    Frame frame = new Frame
                    {
                        BindingContext = nomeServizio,
                        BackgroundColor = coloreFrameServizi,
                        CornerRadius = 20,
                        HeightRequest = 40,
                        Padding = new Thickness(0, 0, 0, 0)
                    };
                    // Transparent overlay whose BindingContext is the background frame. It carries
                    // the tap recogniser, so Servizio_Tapped reaches the service name through two
                    // BindingContext steps.
                    Frame frameButton = new Frame
                    {
                        BindingContext = frame,
                        BackgroundColor = Color.Transparent,
                        CornerRadius = 20,
                        HeightRequest = 40,
                        Padding = new Thickness(0, 0, 0, 0)
                    };

                    Frame frameIcon = new Frame
                    {
                        Padding = new Thickness(10, 10, 0, 10),
                        WidthRequest = 40,
                        HeightRequest = 40,
                        IsClippedToBounds = false,
                        Content = new Image
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Aspect = Aspect.AspectFill,
                            BackgroundColor = Color.Transparent,
                            Source = Utili.getImageSourceServizio(servizio.ImageNumber)
                        }
                    };

                    Label labelPrice = new Label
                    {
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.End,
                        Text = servizio.getRealPrezzoString(),
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = 16,
                        TextColor = Color.Black
                    };

                    Label labelNome = new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Text = nomeServizio,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 18,
                        TextColor = Color.Black
                    };

                    // Adds an Auto row for this service before the service grid is placed at row
                    // i.
                    grid_Servizi.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                    grid.Children.Add(frame, 0, 4, 0, 1);
                    grid.Children.Add(frameButton, 0, 4, 0, 1);
                    grid.Children.Add(frameIcon, 0, 1, 0, 1);
                    grid.Children.Add(labelNome, 1, 2, 0, 1);
                    grid.Children.Add(labelPrice, 3, 4, 0, 1);

                    if (imageNew != null)
                        grid.Children.Add(imageNew, 0, 4, 0, 1);

                    if (imageButtonInfo != null)
                        grid.Children.Add(imageButtonInfo, 2, 3, 0, 1);

                    grid_Servizi.Children.Add(grid, 0, 1, i, i + 1);

                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    tap.Tapped += Servizio_Tapped;
                    frameButton.GestureRecognizers.Add(tap);

                    i++;
                }
            }
        }

        /// <summary>
        /// Toggles a block's service in the selection. The sender is read as an Image whose first
        /// gesture recogniser holds the block item as CommandParameter, and setting Selezionato
        /// repaints the block through ColoreServizio.
        /// </summary>
        private void ServizioBlocchi_Tapped(object sender, EventArgs e)
        {
            if (prova)
                return;

            ServiziViewBlocchi serv = ((sender as Image).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as ServiziViewBlocchi;
            string nomeServizio = serv.Nome;

            // Membership in servizi is the selection state: if the name is present the service is
            // deselected, and if absent it is selected.
            if (servizi.TryGetValue(nomeServizio, out _))
            {
                serv.Selezionato = false;
                servizi.Remove(nomeServizio);
            }
            else
            {
                serv.Selezionato = true;
                servizi[nomeServizio] = _bottega.ServiziTempi[nomeServizio];
            }

            RefreshGraficaAvanti();
        }

        /// <summary>
        /// List counterpart of ServizioBlocchi_Tapped. The sender is the overlay frame, its
        /// BindingContext is the background frame, and that frame's BindingContext is the service
        /// name.
        /// </summary>
        private void Servizio_Tapped(object sender, EventArgs e)
        {
            if (prova)
                return;

            Frame frame = (sender as Frame).BindingContext as Frame;
            string nomeServizio = frame.BindingContext as string;

            if (servizi.TryGetValue(nomeServizio, out _))
            {
                frame.BackgroundColor = coloreFrameServizi;
                servizi.Remove(nomeServizio);
            }
            else
            {
                frame.BackgroundColor = Color.Orange;
                servizi[nomeServizio] = _bottega.ServiziTempi[nomeServizio];
            }

            RefreshGraficaAvanti();
        }

        /// <summary>
        /// Avanti looks unavailable when nothing is selected, unless a staff user has set minuti
        /// above 0. For example, a staff user with no services and minuti 15 gets an orange button,
        /// while a client with no services gets a dimmed one.
        /// </summary>
        void RefreshGraficaAvanti()
        {
            if (servizi.Count == 0 && (App.Utente.TipoUtente == TipoUtente.Cliente || minuti == 0))
            {
                buttonAvanti.Opacity = opacityValueButton;
                buttonAvanti.BackgroundColor = Color.White;
            }
            else
            {
                buttonAvanti.Opacity = 1;
                buttonAvanti.BackgroundColor = Color.Orange;
            }

            // On screen, services and custom minutes exclude each other: selecting any service
            // collapses row 0 and hides the minutes row's background, and clearing the selection
            // restores them. minuti keeps its value meanwhile.
            if (framePersonalizzato != null)
            {
                if (servizi.Count > 0)
                {
                    grid_Servizi.RowDefinitions[0].Height = new GridLength(0);
                    framePersonalizzato.IsVisible = false;
                }
                else
                {
                    grid_Servizi.RowDefinitions[0].Height = GridLength.Auto;
                    framePersonalizzato.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The checks run in order, and the first that fails shows an alert and stops: an empty
        /// selection, then (for clients) a service that cannot be booked in the app, then an extra
        /// or bundle service chosen alongside others.
        /// </summary>
        async void ButtonAvanti_Clicked(object sender, EventArgs e)
        {
            if (servizi.Count == 0 && (App.Utente.TipoUtente == TipoUtente.Cliente || minuti == 0))
            {
                await DisplayAlert("Attenzione!", "Devi scegliere almeno un servizio", "Ok");
                return;
            }

            if (App.Utente.TipoUtente == TipoUtente.Cliente)
            {
                // The service's name is found by comparing each selected value by reference with
                // the offending service.
                ServizioTempi servizioNonPrenotabile = servizi.Values.Where(x => x.NonEffettuato).FirstOrDefault();
                if (servizioNonPrenotabile != null)
                {

                    string nomeServizioNonPrenotabile = "";

                    foreach (string nomeServ in servizi.Keys)
                        if (servizi[nomeServ] == servizioNonPrenotabile)
                            nomeServizioNonPrenotabile = nomeServ;

                    await DisplayAlert("Contatta il salone!", "Il servizio " + nomeServizioNonPrenotabile + " non è prenotabile in app! Contatta il salone per effettuare la tua prenotazione!", "Ok");
                    return;
                }
            }

            // An extra or bundle service chosen alone passes this check; only a mix with other
            // services is refused.
            ServizioTempi servizioNonAggiungibile = servizi.Values.Where(x => (x.IsServizioExtra || x.IsBundle)).FirstOrDefault();
            if (servizioNonAggiungibile != null && servizi.Count > 1)
            {
                string nomeServizioNonPrenotabile = "";

                foreach (string nomeServ in servizi.Keys)
                    if (servizi[nomeServ] == servizioNonAggiungibile)
                        nomeServizioNonPrenotabile = nomeServ;

                await DisplayAlert("Attenzione", "Il servizio " + nomeServizioNonPrenotabile + " non può essere prenotato insieme ad altri servizi!", "Ok");
                return;
            }

            // A client on a first booking continues to ClientePrenota1; every other case continues
            // with the chosen day.
            if (App.Utente.TipoUtente == TipoUtente.Cliente && !clienteRiprenota)
                await Navigation.PushAsync(new ClientePrenota1(_bottega, servizi));
            else
            {
                // When the barber is already known, the slot is built here and ClientePrenota3 is
                // opened directly.
                if (!string.IsNullOrEmpty(_barbiere))
                {
                    List<Servizio> ServiziPrenotati = new List<Servizio>();
                    bool firstTime = true;
                    // The duration starts from the custom minutes and is replaced by the sum of
                    // the barber's times once any selected service lists a time for that barber.
                    // For example, minuti 20 with services of 30 and 15 minutes for the barber
                    // gives 45; if neither service lists the barber, it stays 20.
                    int minutiTotali = minuti;
                    if (servizi != null)
                        foreach (string nomeServizio in servizi.Keys)
                        {
                            ServizioTempi servizio = servizi[nomeServizio];
                            if (servizio.IsBundle)
                            {
                                // A bundle chosen alone gets this far and is refused here.
                                await DisplayAlert("Attenzione!", "I servizi bundle devono essere prenotati cliccando il bottone + in basso a destra!", "Ok");
                                return;
                            }

                            if (servizio.BarbieriTempoMinuti.TryGetValue(_barbiere, out int minPrenotazione))
                            {
                                if (firstTime)
                                {
                                    minutiTotali = 0;
                                    firstTime = false;
                                }
                                minutiTotali += minPrenotazione;
                            }
                            ServiziPrenotati.Add(new Servizio()
                            {
                                Nome = nomeServizio,
                                Prezzo = servizio.Prezzo
                            });
                        }

                    // Null rather than an empty dictionary when no service was chosen, as in a
                    // custom-minutes booking.
                    Dictionary<string, ServizioTempi> serviziDaInviare = null;

                    if (servizi.Count > 0)
                        serviziDaInviare = servizi;

                    await Navigation.PushAsync(new ClientePrenota3(_bottega, new List<SlotPrenotazione>()
                {
                    new SlotPrenotazione()
                    {
                        // The shop username comes from App.Bottega, not from _bottega.
                        Bottega = App.Bottega.Username,
                        Barbiere = _barbiere,
                        OraInizio = _giorno,
                        OraFine = _giorno.AddMinutes(minutiTotali),
                        ServiziPrenotati = ServiziPrenotati
                    }
                }, serviziDaInviare));
                }
                else
                {
                    // Without a barber, ClientePrenota2 receives either the selected services or,
                    // for a custom booking, the minutes.
                    if (servizi.Count > 0)
                        await Navigation.PushAsync(new ClientePrenota2(_bottega, _giorno, servizi));
                    else
                        await Navigation.PushAsync(new ClientePrenota2(_bottega, _giorno, minuti));
                }
            }
        }

        /// <summary>
        /// Called from a notice's frame and both its labels, which share one recogniser at index 0
        /// whose CommandParameter is the notice.
        /// </summary>
        private async void Comunicazione_Tapped(object sender, EventArgs e)
        {
            Comunicazione comunicazione = ((sender as View)?.GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as Comunicazione;
            await DisplayAlert(comunicazione.Titolo, comunicazione.Corpo, "Ok");
        }
    }
}
