/*
 * Lets a client search for barber shops, page through the results and associate with one. A
 * two-second timer polls while the page is shown and calls DownloadUtenti with the search text and
 * current page. The handlers mostly change pagina or the filter settings and leave the request to
 * the next poll or to an explicit call. DownloadUtenti skips a request when the filter and page
 * match the last completed one or another request is running, and merges new results into the
 * bound collection without duplicate usernames. Tapping a shop asks for confirmation, then sends
 * the association and switches the main page by response status.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBottega : ContentPage
    {
        /// <summary>
        /// Starts at "a", with lastPagina at -1, so the first call with an empty filter at page 0
        /// is not taken for a repeat.
        /// </summary>
        string lastResearch = "a";
        bool associazione = false;
        int pagina = 0;
        /// <summary>
        /// Bound to the list view in the constructor, so clearing or adding here updates the
        /// displayed results.
        /// </summary>
        readonly ObservableCollection<UtenteClient> utenti = new ObservableCollection<UtenteClient>();
        bool isDownloading = false;
        int lastPagina = -1;
        /// <summary>
        /// Set by the second constructor after the timer is started; the timer reads it on each
        /// tick, so it already applies from the first tick.
        /// </summary>
        bool prova = false;
        bool forzaSessoNeutroInRicerca = false;

        public SearchBottega()
        {
            InitializeComponent();
            this.Listview.SelectionMode = ListViewSelectionMode.None;
            this.Listview.ItemsSource = utenti;

            // Without a user, or with an unspecified sex, the option frame is hidden; otherwise
            // the span names the user's sex.
            if (App.Utente == null || App.Utente.Sesso == Sesso.NonSpecificato)
            {
                this.frameVisualizzaSessoNeutro.IsVisible = false;
            }
            else if (App.Utente.Sesso == Sesso.Maschio)
            {
                spanSesso.Text = "maschili.";
            }
            else
            {
                spanSesso.Text = "femminili.";
            }

            DownloadUtenti("", this.pagina);
            // Returning false stops the timer for good, so once another page replaces this one, as
            // after a successful association, polling ends and this code does not restart it.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                if (Application.Current.MainPage == this
                    || (prova && Application.Current.MainPage is NavigationPage navMain && navMain.CurrentPage == this))
                {
                    Device.BeginInvokeOnMainThread(async () => await DownloadUtentiTask());
                    return true;
                }
                return false;
            });
        }

        public SearchBottega(bool prova) : this()
        {
            this.prova = prova;
        }

        public void OnSearchBarChanged(object sender, EventArgs e)
        {
            // Only resets the page; the new text is fetched by the next poll, within about two
            // seconds, or by the search button.
            this.pagina = 0;
        }
        // Manage clicking on a registered partner
        public async void OnUtenteTapped(object sender, ItemTappedEventArgs e)
        {
            //Prevent the associations from executing
            if (this.associazione)
            {
                return;
            }
            //If i'm in the preview mode, i can't associate
            if (prova)
            {
                await this.DisplayAlert("Attenzione", "Crea un account per associarti al tuo salone!", "Ok");
                return;
            }
            //Check if the client accept the require registration to a group
            Utente utente = (Utente)e.Item;
            if (await this.DisplayAlert("Attenzione", "Sei sicuro di voler registrarti con '" + utente.NomeCompleto + "' - " + utente.Citta, "Si", "No"))
            {
                // Set before the request so taps during the await return at the top; it is cleared
                // only after whichever status branch has run.
                this.associazione = true;
                HttpResponseMessage response = await App.RestService.AssociaBottega(utente.Username);
                if (response.IsSuccessStatusCode)
                {
                    // Assignment done
                    App.Cliente.BottegaAssociata = utente.Username;
                    Application.Current.MainPage = new TabPageCliente();
                }
                else if (response.StatusCode == HttpStatusCode.PreconditionFailed)
                {
                    // A 412 response sends the client to phone verification instead of
                    // associating.
                    Application.Current.MainPage = new VerificaTelefonoPage();
                }
                else if (response.StatusCode == HttpStatusCode.Gone)
                {
                    await this.DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto con l'invio dell'SMS di verifica!" + Environment.NewLine + "Riprova tra qualche istante!", "Ok");
                }
                else
                {
                    await this.DisplayAlert("Attenzione", "Sembra che qualcosa sia andata storto!", "Ok");
                }
                this.associazione = false;
            }
        }
        //manage clicking on more page button
        public void OnMorePageClicked(object sender, EventArgs e)
        {
            // The spinner stays until the next poll, because DownloadUtenti hides it as its first
            // step even when it then skips the request.
            this.pagina++;
            this.ActivitySpinner.IsVisible = true;
        }

        
        //download task to launch in the main thread..
        private async Task DownloadUtentiTask()
        {
            // DownloadUtenti is async void, so this task completes at its first await, not when
            // the list is updated; overlapping calls are held off by isDownloading instead.
            this.DownloadUtenti(this.Searchbar.Text, this.pagina);
        }

        //Download clients from the server
        private async void DownloadUtenti(string filtro, int pagina)
        {
            this.ActivitySpinner.IsVisible = false;
            // Example: once filter "" at page 0 has completed, each poll with empty text and page
            // 0 returns here until the text or page changes.
            if (this.lastResearch == filtro && this.lastPagina == pagina)
            {
                return;
            }
            //NOTE: This prevent multiple request while the client is typing
            if (this.isDownloading)
            {
                return;
            }
            Console.WriteLine("+++++++++++++++++ Sono qui");
            //Prepare and make the request
            this.isDownloading = true;
            HttpResponseMessage findPartnersResponse = await App.RestService.GetUtenti(new SearchUtentiModel
            {
                UsernameMittente = App.Utente == null ? "" : App.Utente.Username,
                Filtro = filtro,
                TipoUtente = TipoUtente.Bottega,
                Pagina = pagina,
                ForzaSessoNeutro = forzaSessoNeutroInRicerca
            });
            //Manage data
            if (findPartnersResponse.IsSuccessStatusCode)
            {
                List<UtenteClient> partners = Utili.DeserializeJSON<List<UtenteClient>>(await findPartnersResponse.Content.ReadAsStringAsync());
                // Results are kept only for a new filter or a higher page; a same-filter response
                // for an equal or lower page is dropped, though lastPagina is still set to it
                // below.
                if (this.lastResearch != filtro || this.lastPagina < pagina) { //Check if it is a new page and the more was requested
                    //Clean if it is a new research
                    if (filtro != this.lastResearch)
                    {
                        this.utenti.Clear();
                    }
                    //attach result
                    foreach (UtenteClient bottega in partners)
                    {
                        // Username is the key, so a shop already listed from an earlier page is
                        // not added again.
                        if (!this.utenti.Any(x => x.Username == bottega.Username))
                        {
                            this.utenti.Add(bottega);
                        }
                    }
                }
            }

            //Reset states
            this.isDownloading = false;
            // Only a completed search is recorded, so a failed one is tried again by the next poll.
            if (!findPartnersResponse.IsSuccessStatusCode)
                return;
            this.lastResearch = filtro;
            this.lastPagina = pagina;
        }

        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Requests at once instead of waiting for the poll; the page was already reset to 0
            // when the text changed.
            this.DownloadUtentiTask();
        }

        private void VisualizzaSessoNeutro_Tapped(object sender, EventArgs e)
        {
            forzaSessoNeutroInRicerca = true;
            this.frameVisualizzaSessoNeutro.IsVisible = false;
            // The setting changes the results, so the list restarts from page 0.
            this.utenti.Clear();
            this.pagina = 0;
            // With lastPagina at -1, the repeat check in DownloadUtenti passes and -1 < 0 lets the
            // results be added even though the filter is unchanged; if a request is running, the
            // next poll retries.
            this.lastPagina = -1;

            this.DownloadUtentiTask();
        }
    }
}
