/*
 * Shows the reservations whose client name matches a search text. On construction it queries the
 * REST service, deserializes the JSON reply into slots and binds them to the list by start time,
 * or shows an alert and leaves the page when the request fails or finds nothing.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RicercaPrenotazioni : ContentPage
    {
        private readonly string _query;
        public RicercaPrenotazioni(string query)
        {
            _query = query;
            InitializeComponent();
            // Runs after InitializeComponent because it uses ActivitySpinner and listView from the
            // XAML; being async void, the constructor returns before loading finishes.
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            ActivitySpinner.IsVisible = true;
            var response = await App.RestService.GetPrenotazioniConQueryNomeCliente(_query);
            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                List<SlotPrenotazione> lista = str.DeserializeJSON<List<SlotPrenotazione>>();
                if (lista.Count == 0)
                {
                    await DisplayAlert("Attenzione!", $"Nessuna prenotazione trovata con il criterio di ricerca {_query}", "Ok");
                    await Navigation.PopAsync();
                }
                // Ascending by OraInizio, so the earliest slot is listed first.
                listView.ItemsSource = lista.OrderBy(x => x.OraInizio);
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                await Navigation.PopAsync();
            }
            ActivitySpinner.IsVisible = false;
        }
    }
}
