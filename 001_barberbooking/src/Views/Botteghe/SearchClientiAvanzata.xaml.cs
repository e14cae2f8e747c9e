/*
 * Lists the customers of the current App.Bottega in a ListView, fetching them one page at a time
 * from App.RestService with the LastPrenotazioneServita search type. The constructor loads page 0,
 * and each OnMorePageClicked call loads the next page. isDownloading keeps a second request from
 * starting while one is running. Each returned Cliente/Utente pair is wrapped in the nested view
 * model, which supplies the row image, a colour for the days since the last served booking, and
 * the missed-appointment count. Tapping a row opens ClienteProfilo for that pair.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using barberbooking.Views.Clienti;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchClientiAvanzata : ContentPage
    {
        /// <summary>
        /// Zero-based page index sent to the server; it starts at 0 and only grows.
        /// </summary>
        private int pagina;
        private bool isDownloading;

        /// <summary>
        /// Bound as the ListView source, so rows added after each download appear without
        /// rebinding; pages are appended and never cleared.
        /// </summary>
        readonly ObservableCollection<UtenteClienteViewModel> utentiClienti = new ObservableCollection<UtenteClienteViewModel>();
        public SearchClientiAvanzata()
        {
            InitializeComponent();
            Listview.SelectionMode = ListViewSelectionMode.None;
            Listview.ItemsSource = utentiClienti;
            DownloadClienti(pagina);
        }

        public async void OnUtenteTapped(System.Object sender, ItemTappedEventArgs e)
        {
            var utenteClienteViewModel = (UtenteClienteViewModel)e.Item;
            await Navigation.PushAsync(new ClienteProfilo(utenteClienteViewModel.Utente, utenteClienteViewModel.Cliente));
        }

        public void OnMorePageClicked(object sender, EventArgs e)
        {
            if (isDownloading)
                return;
            // Incremented only after the busy check, so a click during a download neither skips a
            // page nor starts a second request.
            pagina++;

            DownloadClienti(pagina);
        }

        private async void DownloadClienti(int pagina)
        {
            ActivitySpinner.IsVisible = true;
            if (isDownloading)
                return;
            isDownloading = true;


            var result = await App.RestService.GetClienti(new SearchClientiModel()
            {
                UsernameBottega = App.Bottega.Username,
                TipoRicercaCliente = TipoRicercaCliente.LastPrenotazioneServita,
                Pagina = pagina
            });

            if(result.IsSuccessStatusCode)
            {
                var response = await result.Content.ReadAsStringAsync();
                // The server sends each pair as Item1 Cliente and Item2 Utente, which the view
                // model constructor maps to named properties.
                List<Tuple<Cliente, Utente>> clienti = Utili.DeserializeJSON<List<Tuple<Cliente, Utente>>>(response);
                foreach (var cliente in clienti)
                    utentiClienti.Add(new UtenteClienteViewModel(cliente));
            }

            // Cleared whether or not the request succeeded, so after a non-success status the user
            // can ask for more again.
            isDownloading = false;
            ActivitySpinner.IsVisible = false;
        }

        private class UtenteClienteViewModel
        {
            public Utente Utente { get; set; }
            public Cliente Cliente { get; set; }

            public ImageSource ImageSource
            {
                get
                {
                    // Without a profile URL, the bundled fotoProfilo image is used.
                    if (!string.IsNullOrEmpty(Utente.FotoProfiloUrl))
                        return ImageSource.FromUri(new Uri(Utente.FotoProfiloUrl));
                    return ImageSource.FromFile("fotoProfilo");
                }
            }

            public Color BackgroundColor
            {
                get
                {
                    // Days since the last served booking. For example, 40 days gives Orange and 90
                    // or more gives Black; a date after today gives a negative count and
                    // LightGreen.
                    double giornateDaUltimoAppuntamento = (DateTime.Today - Cliente.LastPrenotazioneServita).TotalDays;

                    if (giornateDaUltimoAppuntamento < 30) //verde
                        return Color.LightGreen;
                    if (giornateDaUltimoAppuntamento < 50) //arancio
                        return Color.Orange;
                    if (giornateDaUltimoAppuntamento < 90) //rosso
                        return Color.Red;
                    return Color.Black;
                }
            }



            public int AppuntamentiSaltati
            {
                get { return Cliente.DateAppuntamentiSaltati.Count; }
            }

            public UtenteClienteViewModel(Tuple<Cliente, Utente> tupla)
            {
                this.Utente = tupla.Item2;
                this.Cliente = tupla.Item1;
            }

        }
    }
}
