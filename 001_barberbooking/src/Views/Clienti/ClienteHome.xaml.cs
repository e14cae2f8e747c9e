/*
 * Shows a client the home page of one barber shop, looked up by username. The constructor starts
 * DownloadInfoUtenteBottega, which fetches the shop record and then its owning user over
 * App.RestService, and only then calls Inizializzazione. Inizializzazione fills the labels, builds
 * the map and loads the product strip. The fields _bottega and _utenteBottega are the shared state
 * that every later tap handler reads. Posts are loaded in batches into a local buffer, and
 * SogliaPostRaggiunta copies them from there into the bound collection.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using barberbooking.Models;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.Tiling;
using Mapsui.Tiling.Layers;
using Mapsui.Widgets;
using Mapsui.Widgets.ScaleBar;
using Mapsui.Extensions;
using Mapsui.UI.Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mapsui.UI.Forms;
using System.Net.Http;
using barberbooking.Views.Botteghe.Profilo;
using System.Web;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Pagina Home del Cliente
    /// </summary>
    public partial class ClienteHome : ContentPage
    {
        /// <summary>
        /// Shop record from GetMyBottega; it stays null if that request fails, because the download
        /// then returns before Inizializzazione runs.
        /// </summary>
        BarberBooking.Domain.Models.Bottega _bottega;
        /// <summary>
        /// Owning user of the shop, the source of the photo, display name, address, city and phone
        /// used across the page.
        /// </summary>
        UtenteClient _utenteBottega;
        /// <summary>
        /// Posts already bound to the view; SogliaPostRaggiunta keeps it a prefix of posts by
        /// appending from the index where it ends.
        /// </summary>
        ObservableCollection<Post> postsCollectionView = new ObservableCollection<Post>();
        /// <summary>
        /// Every post downloaded so far, including ones not yet shown.
        /// </summary>
        List<Post> posts = new List<Post>();
        List<ProdottoClient> prodotti = new List<ProdottoClient>();
        /// <summary>
        /// Set while a pin click is opening the maps app, so further clicks during that await are
        /// ignored.
        /// </summary>
        bool mappaCliccata;
        public ClienteHome(string bottegaUsername)
        {
            InitializeComponent();
            // The method is async void, so the constructor returns at once and the page shows its
            // XAML defaults until both downloads finish.
            DownloadInfoUtenteBottega(bottegaUsername);
        }

        async void DownloadInfoUtenteBottega(string utente)
        {
            //Scarico i dati della bottega dal database
            HttpResponseMessage risposta = await App.RestService.GetMyBottega(utente);
            // On a failed shop request nothing is initialised and the page keeps its defaults.
            if (!risposta.IsSuccessStatusCode)
                return;
            string json = await risposta.Content.ReadAsStringAsync();
            _bottega = json.DeserializeJSON<BarberBooking.Domain.Models.Bottega>();

            //Scarico i dati dell'utente associato alla bottega dal database
            json = await (await App.RestService.GetUtente(utente)).Content.ReadAsStringAsync();
            _utenteBottega = json.DeserializeJSON<UtenteClient>();

            // Runs only after both fields are assigned, since it reads both of them.
            Inizializzazione();
        }

        /// <summary>
        /// Colours the status bar to match the page header: hex 212121 in dark theme, the MyBlue
        /// resource otherwise. The platform service may be missing, hence the null checks.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var statusBarPlatformSpecific = DependencyService.Get<IStatusBarChangeColor>();

            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                if (statusBarPlatformSpecific != null)
                {
                    statusBarPlatformSpecific.SetStatusBarColor(Xamarin.Forms.Color.FromHex("212121"), light: false);
                }
            }
            else
            {
                if (statusBarPlatformSpecific != null)
                {
                    statusBarPlatformSpecific.SetStatusBarColor((Xamarin.Forms.Color)Application.Current.Resources["MyBlue"], light: false);
                }
            }
        }       

        /// <summary>
        /// Puts back the status bar that OnAppearing changed: black in dark theme, white with light
        /// set to true otherwise.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var statusBarPlatformSpecific = DependencyService.Get<IStatusBarChangeColor>();

            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                if (statusBarPlatformSpecific != null)
                {
                    statusBarPlatformSpecific.SetStatusBarColor(Xamarin.Forms.Color.Black, light: false);
                }
            }
            else
            {
                if (statusBarPlatformSpecific != null)
                {
                    statusBarPlatformSpecific.SetStatusBarColor(Xamarin.Forms.Color.White, light: true);
                }
            }
        }

        void Inizializzazione()
        {
            //Rimuovo la barra di navigazione della pagina
            NavigationPage.SetHasNavigationBar(this, false);

            //Rendo invisibili le stack a cui non appartengono agli utenti

            ////Post
            postView.IsVisible = false;
            //Imposto le varie label con i dati dei negozi

            //Mappa
            if (_bottega?.CoordinateInMappa != null)
            {
                // The map is built only when the shop has coordinates; otherwise mapView keeps no
                // map.
                InizializzaMappa();
            }

            //Telefono
            if (_bottega?.Settings.NonMostrareTelefonoContatti == true)
            {
                // A null _bottega makes the comparison false, so the phone frame stays visible in
                // that case.
                frameTelefono.IsVisible = false;
            }

            //Foto Profilo
            fotoProfilo.Source = _utenteBottega.ImageSource;
            //Nome Negozio
            nomeNegozio_Label.Text = _utenteBottega.NomeCompleto;
            //Descrizione del Negozio
            descrizioneNegozio_Label.Text = _bottega.Descrizione;

            //Prendo i prodotti della bottega
            InizializzaProdotti();
        }

        /// <summary>
        /// Inizializza la mappa della bottega
        /// </summary>
        void InizializzaMappa()
        {
            // EPSG:3857 is spherical Mercator, the same projection as the GlobalSphericalMercator
            // tile schema and the FromLonLat conversion below.
            var map = new Mapsui.Map { CRS = "EPSG:3857" };

            var attribution = new BruTile.Attribution("OpenStreetMap contributors");

            var tileLayer = new TileLayer(new BruTile.Web.HttpTileSource(new BruTile.Predefined.GlobalSphericalMercator(),
            "https://tile.openstreetmap.org/{z}/{x}/{y}.png", new[] { "a", "b", "c" }, name: "OpenStreetMap",
            attribution: attribution));
            tileLayer.Name = "Carto Light";
            var baseLayer = tileLayer;
            map.Layers.Add(baseLayer);
            map.Widgets.Add(new ScaleBarWidget(map) { TextAlignment = Alignment.Center, HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Left, VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Bottom });
            // FromLonLat takes longitude first as x and latitude as y, while the Pin Position
            // further down takes latitude first.
            var pospoint = SphericalMercator.FromLonLat(new MPoint(_bottega.CoordinateInMappa.Longitudine, _bottega.CoordinateInMappa.Latitudine));
            // Centres on the shop at zoom level 10 once the map view has its size.
            map.Navigator.CenterOnAndZoomTo(pospoint, 10);
            mapView.Map = map;
            map.Navigator.ZoomTo(10);
            // The pin address joins Indirizzo and Citta with a comma, so "X" and "Y" give "X, Y".
            mapView.Pins.Add(new Pin(new MapView())
            {
                Position = new Position(_bottega.CoordinateInMappa.Latitudine,
                _bottega.CoordinateInMappa.Longitudine),
                Type = PinType.Pin, Label = _utenteBottega.NomeCompleto,
                Address = _utenteBottega.Indirizzo + ", " + _utenteBottega.Citta
            });
            mapView.PinClicked += async (o, e) =>
            {
                if (mappaCliccata)
                {
                    return;
                }
                mappaCliccata = true;

                // Coordinates are formatted with the invariant culture so the decimal separator is
                // always a dot. Under a comma-decimal locale, 45.5 would otherwise become "45,5"
                // and break the "lat,lon" pair.
                if (Device.RuntimePlatform == "iOS")
                {
                    await Launcher.OpenAsync("http://maps.apple.com/?q=" + 
                        _bottega.CoordinateInMappa.Latitudine.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + 
                        _bottega.CoordinateInMappa.Longitudine.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // The geo URI centres on the coordinates and searches for StringaRicerca, or
                    // for "Indirizzo, Citta" when that text is empty. Platforms other than iOS and
                    // Android open nothing.
                    await Launcher.OpenAsync("geo:" +
                        _bottega.CoordinateInMappa.Latitudine.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        _bottega.CoordinateInMappa.Longitudine.ToString(System.Globalization.CultureInfo.InvariantCulture) + "?q=" + 
                        (string.IsNullOrEmpty(_bottega.CoordinateInMappa.StringaRicerca) ? 
                        $"{_utenteBottega.Indirizzo}, {_utenteBottega.Citta}" : 
                        _bottega.CoordinateInMappa.StringaRicerca));
                }              
                // Cleared only after the launcher call returns, which re-enables pin clicks.
                mappaCliccata = false;
            };
        }

        /// <summary>
        /// The product strip stays hidden unless a successful response brings at least one product.
        /// </summary>
        async void InizializzaProdotti()
        {
            stackProdotti.IsVisible = false;
            if(_bottega == null)
            {
                return;
            }
            var response = await App.RestService.GetProdotti(_bottega.Username);

            if (response.IsSuccessStatusCode)
            {
                prodotti = (await response.Content.ReadAsStringAsync()).DeserializeJSON<List<ProdottoClient>>();
                if (prodotti.Count > 0)
                {
                    stackProdotti.IsVisible = true;
                    int counterProdotti = 0;
                    // The query counts as it goes, so it is read once into a list: every later
                    // enumeration of ItemsSource shows the same first five.
                    var prodottiTaken = prodotti.Where(x => counterProdotti++ < 5).ToList();
                    collectionProdotti.ItemsSource = prodottiTaken;
                }
            }
        }

        /// <summary>
        /// Cancelling returns "Annulla" or null, which matches neither branch, so nothing happens.
        /// </summary>
        async void ButtonTelefono_Clicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("Seleziona una modalità di contatto!", "Annulla", null,
                "Chiama", "Whatsapp");

            if(action == "Chiama")
            {
                try
                {
                    // FeatureNotSupportedException is raised on devices without telephony and gets
                    // its own message; any other error gets the generic alert.
                    PhoneDialer.Open(_utenteBottega.Telefono);
                }
                catch (FeatureNotSupportedException)
                {
                    await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
                }
            }
            else if(action == "Whatsapp")
            {
                try
                {
                    // The text parameter is UrlEncoded so the newline and spaces of the greeting
                    // survive in the query string. Any failure to open the link is swallowed.
                    await Browser.OpenAsync("https://wa.me/39" + _utenteBottega.Telefono+ "?text="
                        +System.Web.HttpUtility.UrlEncode("Ciao!\nSono " + App.Utente.NomeCompleto + " e ti contatto da Cutapp. Vorrei un aiuto relativo a ..." ));
                }catch(Exception)
                {
                    //Errore apertura app whatsapp
                }
            }
        }

        /// <summary>
        /// Raccoglie i dati di altri post
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void SogliaPostRaggiunta(object sender, EventArgs e)
        {
            // A new batch is requested when fewer than 10 downloaded posts are still unshown, with
            // Skip set to posts.Count so the server continues after them. Example: 25 held and 20
            // shown gives -5, so a fetch happens; 40 held and 20 shown gives 10, so no fetch.
            int steps = 10;
            if((posts.Count - postsCollectionView.Count - steps)<0) //Request more
            {
                  var result = await App.RestService.GetPosts(new GetPostsModel
                  {
                        Bottega = App.Cliente.BottegaAssociata,
                        Skip = posts.Count
                  });
                  // A failed fetch leaves posts unchanged, and the loop below still shows any
                  // posts already buffered.
                  if(result.IsSuccessStatusCode)
                  {
                      posts.AddRange((await result.Content.ReadAsStringAsync()).DeserializeJSON<List<Post>>());
                  }
            }
          
            // Copies every buffered post not yet shown, not just 10; with 40 held and 20 shown, 20
            // are added.
            for(int i = postsCollectionView.Count; i < posts.Count; i++)
            {
                postsCollectionView.Add(posts[i]);
            }
        }

        /// <summary>
        /// The salon's name opens its profile, where the client can also book ("Prenota!").
        /// </summary>
        void NomeNegozio_Tapped(object sender, EventArgs e)
        {
            // The guard covers a shop download that failed or has not finished yet.
            if (_bottega != null)
                Navigation.PushAsync(new Botteghe.BottegaProfilo(_utenteBottega, _bottega));
        }

        void TapGestureRecognizerAltro_Tapped(object sender, EventArgs e)
        {
            // Opens the full product list for the shop, while the strip on this page shows at most
            // five products.
            Navigation.PushAsync(new BottegaListinoProdotti(_bottega.Username));
        }

        void ProdottoTapped(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            // Each product frame carries its tap recognizer first among its gesture recognizers,
            // and that recognizer's CommandParameter holds the product to open.
            var taprecognizer = frame.GestureRecognizers[0] as TapGestureRecognizer;
            BarberBooking.Domain.Models.Prodotto prod = (BarberBooking.Domain.Models.Prodotto)taprecognizer.CommandParameter;
            Navigation.PushAsync(new BottegaAddEditProdotto(prod, true));
        }
    }
}
