/*
 * Shows the clients waiting for the shop's approval, lets the barber search them, page through
 * them ten at a time, and accept or reject each one. The constructor starts a background download
 * of the user records. While the page is visible, a one-second polling loop rebuilds the
 * observable collection bound to the list whenever the search text or page number changes. Accept
 * and reject remove the user from both lists at once, then put them back if the server call fails.
 */
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientiInAttesaPage : ContentPage
    {
        /// <summary>
        /// Full downloaded set. It stays null until the download completes, and the polling loop
        /// waits until then.
        /// </summary>
        List<UtenteClient> utenti;
        readonly ObservableCollection<UtenteClient> utentiVista = new ObservableCollection<UtenteClient>();
        /// <summary>
        /// Starts different from the empty text set in the constructor, so the first loop pass
        /// after the download renders page 0.
        /// </summary>
        private string lastResearch = "a";
        private int lastPagina;
        private bool downloading;
        /// <summary>
        /// Zero-based page index: page n covers matches 10n to 10n+9.
        /// </summary>
        private int pagina;

        public ClientiInAttesaPage()
        {
            // Not awaited, so the page is built before the data arrives; the loop covers that by
            // skipping while utenti is null.
            DownloadUtenti();
            InitializeComponent();
            Searchbar.Text = "";
            Listview.ItemsSource = utentiVista;
        }

        protected override void OnAppearing()
        {
            // The loop checks this flag on each tick, so clearing it on disappearing ends the loop
            // within about a second.
            downloading = true;
            RefreshList();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            downloading = false;
            base.OnDisappearing();
        }

        public void OnMorePageClicked(object sender, EventArgs e)
        {
            // Only moves the counter; the next loop tick appends the following ten matches below
            // the rows already shown.
            pagina++;
        }

        private async void DownloadUtenti()
        {
            // Requests only the first 50 pending usernames.
            var result = await App.RestService.GetUtenti(App.Bottega.RichiesteClienti.Take(50));
            if (result.IsSuccessStatusCode)
                utenti = Utili.DeserializeJSON<List<UtenteClient>>(await result.Content.ReadAsStringAsync());
        }

        private async void RefreshList()
        {
            while(downloading)
            {
                if ((lastResearch == Searchbar.Text && lastPagina == pagina) || utenti == null)
                {
                    await Task.Delay(1000);
                    continue;
                }

                Listview.BeginRefresh();

                // A new search clears the rows and restarts from page 0. A page change alone keeps
                // the existing rows, so pages accumulate.
                if (Searchbar.Text != lastResearch)
                {
                    utentiVista.Clear();
                    pagina = 0;
                }

                lastResearch = Searchbar.Text;
                lastPagina = pagina;

                List<UtenteClient> utentiUX;
                // Example: with search "ro" and pagina 2, the matches whose username, full name or
                // phone start with "RO" in any case are taken from the 21st onward, and the loop
                // below adds at most 10 of them.
                if (string.IsNullOrEmpty(lastResearch))
                    utentiUX = utenti
                        .Skip(10 * pagina)
                        .ToList();
                else
                    utentiUX = utenti
                        .Where(x => x.Username.ToUpper().StartsWith(lastResearch.ToUpper()) || x.NomeCompleto.ToUpper().StartsWith(lastResearch.ToUpper()) || x.Telefono.ToUpper().StartsWith(lastResearch.ToUpper()))
                        .Skip(10 * pagina)
                        .ToList();

                Console.WriteLine($"+++++++++++++++++ Sono qui");
                int i = 0;
                foreach (UtenteClient utente in utentiUX)
                {
                    utentiVista.Add(utente);
                    i++;
                    if (i >= 10)
                        break;
                }

                Listview.EndRefresh();
                await Task.Delay(1000);
            }
        }

        private async void Button_ClickedAccetta(object sender, EventArgs e)
        {
            string username = (sender as Button).CommandParameter as string;

            UtenteClient utente = utenti.Where(x => x.Username == username).FirstOrDefault();
            if (utente == null)
                return;

            // Removed before the server call, so the row disappears immediately.
            utentiVista.Remove(utente);
            utenti.Remove(utente);

            // Only a successful response removes the username from the shop's pending requests. On
            // failure the user is put back at the end of both lists, not in its former position.
            var risultato = await App.RestService.AccettaCliente(username);
            if (!risultato.IsSuccessStatusCode)
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");

                utenti.Add(utente);
                utentiVista.Add(utente);
            } 
            else
                App.Bottega.RichiesteClienti.Remove(username);
        }

        /// <summary>
        /// Same optimistic flow as accepting, but calls the reject endpoint.
        /// </summary>
        private async void Button_ClickedRifiuta(object sender, EventArgs e)
        {
            string username = (sender as Button).CommandParameter as string;
            UtenteClient utente = utenti.Where(x => x.Username == username).FirstOrDefault();
            if (utente == null)
                return;

            utentiVista.Remove(utente);
            utenti.Remove(utente);

            var risultato = await App.RestService.RifiutaCliente(username);
            if (!risultato.IsSuccessStatusCode)
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");

                utenti.Add(utente);
                utentiVista.Add(utente);
            }
            else
                App.Bottega.RichiesteClienti.Remove(username);
        }
    }
}
