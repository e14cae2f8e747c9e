/*
 * Backs a user search page. A two-second timer polls DownloadUtenti with the current search text,
 * page number and user type for as long as the main page is the shop tab page. The event handlers
 * only change those three values, except the search button, which starts a download itself.
 * DownloadUtenti skips a poll that repeats the last completed search or that arrives while another
 * download is running. When the filter or type changes it clears the shared list bound to the
 * view, and otherwise it appends new pages. Tapping a row loads that user's details by type and
 * opens the matching profile page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BarberBooking.Domain;
using BarberBooking.Domain.Models;
using BarberBooking.Domain.JSONModel;

using barberbooking.Models;
using barberbooking.Views.Botteghe;
using System.Collections.ObjectModel;
using System.Net;

namespace barberbooking.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchUtente : ContentPage
    {

        /// <summary>
        /// Bound as the list's ItemsSource, so adds, removes and clears show in the view without
        /// rebinding. DownloadUtenti fills it, and OnUtenteTapped can remove from it.
        /// </summary>
        private readonly ObservableCollection<UtenteClient> utenti = new ObservableCollection<UtenteClient>();

        private int pagina;
        /// <summary>
        /// Starts as "a" while the search bar is set to an empty string, so the first poll sees a
        /// changed filter and downloads instead of being skipped as a repeat.
        /// </summary>
        private string lastResearch = "a";
        private TipoUtente tipoUtente = TipoUtente.Cliente;
        /// <summary>
        /// Set for the length of one download so that timer ticks and the search button cannot
        /// start overlapping requests.
        /// </summary>
        private bool isDownloading;


        /// <summary>
        /// Page and type of the last completed search. Together with lastResearch they let
        /// DownloadUtenti skip a poll that would repeat it.
        /// </summary>
        private int lastPagina;
        private TipoUtente lastTipoUtente;

        public SearchUtente()
        {
            InitializeComponent();

            Listview.SelectionMode = ListViewSelectionMode.None;
            this.Listview.ItemsSource = utenti;

            Inizializzazione();

            Searchbar.Text = "";

            // Each tick returns true to keep the timer running only while the main page is the
            // shop tab page. Once it is anything else the tick returns false and the timer stops
            // for good.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {

                if (Application.Current.MainPage is barberbooking.Views.Botteghe.Menu.TabPageBottega)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        await DownloadUtentiTask();
                        return;

                    });
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// This is async void, so the constructor does not wait for it. The count appears in the
        /// span when the request returns, or "Nan" on any non-success status.
        /// </summary>
        private async void Inizializzazione()
        {
            System.Net.Http.HttpResponseMessage response = await App.RestService.GetNumeroClientiIscritti();
            if (response.IsSuccessStatusCode)
            {
                spanNClienti.Text = await response.Content.ReadAsStringAsync();
            }
            else
            {
                spanNClienti.Text = "Nan";
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance, so the button follows changes made on pages pushed from
            // here. A count of 1 gives "1 cliente in attesa" and 3 gives "3 clienti in attesa".
            int nReichieste = App.Bottega.RichiesteClienti.Count;
            if (nReichieste > 0)
            {
                this.buttonRichiesteClienti.IsVisible = true;
                this.buttonRichiesteClienti.Text = nReichieste + " client" + (nReichieste == 1 ? "e" : "i") + " in attesa";
            }
            else
            {
                this.buttonRichiesteClienti.IsVisible = false;
            }
        }

        public void OnSearchBarChanged(object sender, EventArgs e)
        {
            // Only resets the page. The new text is sent by the next timer tick, which sees a
            // filter different from lastResearch.
            pagina = 0;
        }

        public void OnButtonSelectorClicked(object sender, EventArgs e)
        {

            Button selector = (Button)sender;

            // Each selector button carries its user type as an integer in AutomationId. Clicking
            // the type that is already selected does nothing.
            if ((int)tipoUtente != int.Parse(selector.AutomationId))
            {

                // The grey highlight is cleared on button_2 and button_3 only when the current
                // type is not the enum's default value.
                if (tipoUtente != default(TipoUtente))
                {
                    this.button_2.BackgroundColor = Color.LightGray;
                    this.button_3.BackgroundColor = Color.LightGray;
                }

                selector.BackgroundColor = Color.Gray;
                this.tipoUtente = (TipoUtente)int.Parse(selector.AutomationId);
                pagina = 0;
            }
        }

        /// <summary>
        /// Looks up the full record for the tapped row by its type and username, then opens the
        /// matching profile page. Rows of any other type are ignored.
        /// </summary>
        public async void OnUtenteTapped(object sender, ItemTappedEventArgs e)
        {
            UtenteClient utente = (UtenteClient)e.Item;

            switch (utente.TipoUtente)
            {
                case TipoUtente.Bottega:
                    System.Net.Http.HttpResponseMessage rispostaBottega = await App.RestService.GetMyBottega(utente.Username);
                    if (rispostaBottega.IsSuccessStatusCode)
                    {
                        Bottega bottega = Utili.DeserializeJSON<Bottega>(await rispostaBottega.Content.ReadAsStringAsync());
                        await Navigation.PushAsync(new BottegaProfilo(utente, bottega));
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Qualcosa è andato storto nella richiesta.", "Ok");
                    }
                    break;

                case TipoUtente.Barbiere:
                    System.Net.Http.HttpResponseMessage rispostaBarbiere = await App.RestService.GetMyBarbiere(utente.Username);
                    if (rispostaBarbiere.IsSuccessStatusCode)
                    {
                        Barbiere barbiere = Utili.DeserializeJSON<Barbiere>(await rispostaBarbiere.Content.ReadAsStringAsync());
                        await Navigation.PushAsync(new Barbieri.BarbiereProfilo(utente, barbiere));
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Qualcosa è andato storto nella richiesta.", "Ok");
                    }
                    break;

                case TipoUtente.Cliente:
                    System.Net.Http.HttpResponseMessage rispostaCliente = await App.RestService.GetMyCliente(utente.Username);
                    if (rispostaCliente.IsSuccessStatusCode)
                    {
                        Cliente cliente = Utili.DeserializeJSON<Cliente>(await rispostaCliente.Content.ReadAsStringAsync());
                        await Navigation.PushAsync(new Clienti.ClienteProfilo(utente, cliente));
                    }
                    else if (rispostaCliente.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A client the server answers 404 for is dropped from the list instead of
                        // showing an error.
                        this.utenti.Remove(utente);
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Qualcosa è andato storto nella richiesta.", "Ok");
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Loading happens on the next tick, because the higher page no longer matches lastPagina.
        /// DownloadUtenti hides the spinner when it starts.
        /// </summary>
        public void OnMorePageClicked(object sender, EventArgs e)
        {
            this.pagina++;
            this.ActivitySpinner.IsVisible = true;
        }

        /// <summary>
        /// Starts DownloadUtenti without awaiting it, since that method is async void. This task
        /// therefore completes before the request does, and isDownloading is what prevents overlap.
        /// </summary>
        async Task DownloadUtentiTask()
        {
            DownloadUtenti(this.Searchbar.Text, this.pagina, this.tipoUtente);
        }

        private async void DownloadUtenti(string filtro, int pagina, TipoUtente tipoUtente)
        {
            ActivitySpinner.IsVisible = false;
            // For example, after filter "ma", page 1, Cliente has completed, a tick with the same
            // three values returns here with no request.
            if (this.lastResearch == filtro && this.lastPagina == pagina && this.lastTipoUtente == tipoUtente)
                return;
            if (this.isDownloading)
                return;

            Console.WriteLine("+++++++++++++++++ Sono qui");

            this.isDownloading = true;

            SearchUtentiModel search = new SearchUtentiModel
            {
                UsernameMittente = App.Utente.Username,
                Filtro = filtro,
                TipoUtente = tipoUtente,
                Pagina = pagina
            };

            System.Net.Http.HttpResponseMessage risposta = await App.RestService.GetUtenti(search);
            if (risposta.IsSuccessStatusCode)
            {
                List<UtenteClient> utentiJSON = Utili.DeserializeJSON<List<UtenteClient>>(await risposta.Content.ReadAsStringAsync());

                // Results are used when the filter or type changed or the page moved forward. If
                // the page went back with the same filter and type, such as text edited and
                // restored after loading page 2, nothing is added but the values are still
                // recorded below.
                if (lastResearch != filtro || lastTipoUtente != tipoUtente || lastPagina < pagina)
                {
                    // A new filter or type starts a fresh list, while a higher page appends to the
                    // current one.
                    if (filtro != lastResearch || lastTipoUtente != tipoUtente)
                    {
                        this.utenti.Clear();
                    }

                    foreach (var item in utentiJSON)
                    {
                        // Skips the signed-in user and any username already listed, so overlapping
                        // pages add no duplicates.
                        if (App.Utente != null && item.Username != App.Utente.Username
                            && !this.utenti.Any(x => x.Username == item.Username))
                            this.utenti.Add(item);
                    }
                }
            }

            this.isDownloading = false;

            // Only a completed search is recorded, so a failed one is tried again by the next poll.
            if (!risposta.IsSuccessStatusCode)
                return;
            this.lastResearch = filtro;
            this.lastPagina = pagina;
            this.lastTipoUtente = tipoUtente;
        }

        private async void ButtonRicercaAvanzata_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchClientiAvanzata());
        }

        private async void ButtonAddCliente_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegistraCliente());
        }

        private async void buttonRichiesteClienti_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientiInAttesaPage());
        }

        /// <summary>
        /// Starts a download at once rather than waiting up to two seconds for the next tick.
        /// </summary>
        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            DownloadUtentiTask();
        }
    }
}
