/*
 * Lets the user pick a client through a server-side search: a two-second timer on the main thread
 * polls the search text and page, and a download runs only when either differs from the last
 * successful one. Editing the search resets the page, the more button advances it, and results are
 * cleared on a new filter or appended on a later page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using barberbooking.Models;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelezionaCliente : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// Filter and page of the last successful download; the timer refetches only when these
        /// differ from the current ones.
        /// </summary>
        private string lastResearch = "a";
        private readonly ObservableCollection<UtenteClient> utenti = new ObservableCollection<UtenteClient>();
        private int pagina;
        /// <summary>
        /// Stops overlapping requests, since a tick can fire before the previous download ends.
        /// </summary>
        private bool isDownloading;
        private int lastPagina;
        private bool dismissed;
        private object lockerList = new object();
        public PopupSelezionaCliente()
        {
            InitializeComponent();

            Listview.SelectionMode = ListViewSelectionMode.None;

            Listview.ItemsSource = utenti;

            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                if (!dismissed)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DownloadUtentiTask();
                    });
                    return true;
                }
                return false;
            });
            Dismissed += (o, e) =>
            {
                dismissed = true;
            };
        }

        public void OnSearchBarChanged(object sender, EventArgs e)
        {
            // Page zero makes the next tick fetch the first page for the new filter, and because
            // the filter differs, the list is cleared.
            pagina = 0;

        }
        /// <summary>
        /// Only client-type users close the popup, and the tapped user becomes the popup result.
        /// </summary>
        public async void OnUtenteTapped(object sender, ItemTappedEventArgs e)
        {
            var user = (UtenteClient)e.Item;
            if (user.TipoUtente == TipoUtente.Cliente)
                Dismiss(user);
        }
        public void OnMorePageClicked(object sender, EventArgs e)
        {
            ++pagina;
        }

        private async Task DownloadUtentiTask()
        {
            DownloadUtenti(Searchbar.Text, pagina);
        }
        private async void DownloadUtenti(string filtro, int pagina)
        {
            if (lastResearch == filtro && lastPagina == pagina)
                return;
            if (isDownloading)
                return;
            Console.WriteLine("+++++++++++++++++ Sono qui");
            isDownloading = true;
            HttpResponseMessage result = await App.RestService.GetUtenti(new SearchUtentiModel
            {
                UsernameMittente = App.Utente.Username,
                Filtro = filtro,
                TipoUtente = TipoUtente.Cliente,
                Pagina = pagina
            });
            if (result.IsSuccessStatusCode)
            {
                var listaUtenti = (await result.Content.ReadAsStringAsync()).DeserializeJSON<List<UtenteClient>>();
                // Results apply only for a new filter or a higher page; e.g. after page 0 of "ro",
                // page 1 is appended without clearing, skipping the signed-in user and any
                // username already listed.
                lock (lockerList)
                    if (lastResearch != filtro || lastPagina < pagina)
                    {
                        Listview.BeginRefresh();
                        if (filtro != lastResearch)
                            utenti.Clear();
                        foreach (UtenteClient utente in listaUtenti)
                        {
                            if (utente.Username != App.Utente.Username && !utenti.Any(x => x.Username == utente.Username))
                                utenti.Add(utente);
                        }
                        Listview.EndRefresh();
                    }
            }
            isDownloading = false;
            // On failure the last filter and page are kept, so the next tick retries the same
            // request.
            if (!result.IsSuccessStatusCode)
                return;
            lastResearch = filtro;
            lastPagina = pagina;
            // Re-checks the search text, which may have changed during the request; it returns at
            // once if nothing differs.
            DownloadUtenti(Searchbar.Text, pagina);
        }
        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            _ = DownloadUtentiTask();
        }
    }
}
