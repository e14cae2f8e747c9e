/*
 * Shows a shop's customers for a date range, ranked by number of bookings, ten at a time. The
 * constructor starts the statistics download, which groups the records per customer username and
 * keeps the full ranking in a field. Each page of usernames is then resolved to user records, and
 * the matches are appended to the bound list. The "more" handler reads that same ranking and page
 * counter to fetch the next slice. Tapping a customer loads their client record and opens their
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using barberbooking.Models;
using barberbooking.DomainStandard.JSONModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaStatisticheClienti : ContentPage
    {
        private DateTime dataInizio;
        private DateTime dataFine;
        /// <summary>
        /// Bound to the ListView, so additions appear on screen directly; pages are appended, never
        /// replaced.
        /// </summary>
        private ObservableCollection<UtenteClientNumero> statistiche;
        /// <summary>
        /// Full ranking, kept for paging; it stays null until the first download succeeds.
        /// </summary>
        List<StatisticheRaggruppate> statisticheRaggruppate;

        int pagina = 0;
        const int utentiPerPagina = 10;

        public BottegaStatisticheClienti(DateTime dataInizio, DateTime dataFine)
        {
            this.dataInizio = dataInizio; this.dataFine = dataFine;

            statistiche = new ObservableCollection<UtenteClientNumero>();

            InitializeComponent();

            Listview.ItemsSource = statistiche;

            // Not awaited, so the page appears with an empty list that fills once both requests
            // finish.
            DownloadStatistiche();
        }

        private async Task DownloadStatistiche()
        {
            HttpResponseMessage response = await App.RestService.GetStatisticheGiorni
                (new StatisticheModel() { dataInizio = dataInizio, dataFine = dataFine });

            if (response.IsSuccessStatusCode)
            {
                List<BarberBooking.Domain.Models.Statistica> statistiche = Utili.DeserializeJSON<List<BarberBooking.Domain.Models.Statistica>>(await response.Content.ReadAsStringAsync());

                // Example: records a, a, b, a become a (Count 3, summed Prezzo) then b (Count 1),
                // since the sort is by Count descending.
                statisticheRaggruppate = statistiche
                    .GroupBy(x => x.UsernameCliente)
                    .Select(group => new StatisticheRaggruppate() {
                        Username = group.Key,
                        Count = group.Count(),
                        PrezzoTotale = group.Sum(x=> (decimal) x.Prezzo)
                    })
                    .OrderByDescending(x => x.Count)
                    .ToList();

                DownloadUtenti(statisticheRaggruppate.Take(utentiPerPagina));
            }
            else
            {
                // On any failed request the user is alerted and the page is closed.
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
                await Navigation.PopAsync();
            }
        }


        private async Task DownloadUtenti(IEnumerable<StatisticheRaggruppate> statisticheRaggruppate)
        {
            HttpResponseMessage response = await App.RestService.GetUtenti(statisticheRaggruppate.Select(x => x.Username));

            if (response.IsSuccessStatusCode)
            {
                List<UtenteClientNumero> utenti = Utili.DeserializeJSON<List<UtenteClientNumero>>(await response.Content.ReadAsStringAsync());

                // Loops over the ranked slice rather than the response, so the added rows keep the
                // ranking order.
                foreach (StatisticheRaggruppate utente in statisticheRaggruppate)
                {
                    UtenteClientNumero utenteSingolo = utenti
                        .Where(x => x.Username == utente.Username).FirstOrDefault();
                    // Usernames with no returned user, or whose user is not a Cliente, are
                    // skipped, so a page can add fewer than ten rows.
                    if (utenteSingolo != null && utenteSingolo.TipoUtente == BarberBooking.Domain.Models.TipoUtente.Cliente)
                    {
                        utenteSingolo.Count = utente.Count;
                        utenteSingolo.PrezzoTotale = utente.PrezzoTotale;
                        statistiche.Add(utenteSingolo);
                    }
                }
            }
            else
            {
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
                await Navigation.PopAsync();
            }
        }

        void OnMorePageClicked(object sender, EventArgs e)
        {
            // Ignores taps made before the ranking exists.
            if (statisticheRaggruppate == null)
                return;
            // Page 1 skips 10 and takes entries 11 to 20. Past the end, the slice is empty and
            // nothing is added.
            pagina++;
            DownloadUtenti(statisticheRaggruppate.Skip(pagina * utentiPerPagina).Take(utentiPerPagina));
        }

        private async void OnUtenteTapped(object sender, ItemTappedEventArgs e)
        {
            UtenteClientNumero utente = (UtenteClientNumero)e.Item;

            HttpResponseMessage response = await App.RestService.GetMyCliente(utente.Username);

            if (response.IsSuccessStatusCode)
            {
                BarberBooking.Domain.Models.Cliente cliente = Utili.DeserializeJSON<BarberBooking.Domain.Models.Cliente>(await response.Content.ReadAsStringAsync());
                // If the request fails or the client is null, the tap does nothing.
                if (cliente != null)
                {
                    await Navigation.PushAsync(new Clienti.ClienteProfilo(utente, cliente));
                }
            }

        }


        /// <summary>
        /// A user record plus that customer's booking count and total spent in the range.
        /// </summary>
        class UtenteClientNumero : UtenteClient
        {
            public int Count { get; set; }
            public decimal PrezzoTotale { get; set; }

        }

        class StatisticheRaggruppate
        {
            public string Username { get; set; }
            public int Count { get; set; }
            public decimal PrezzoTotale { get; set; }

        }
    }
}
