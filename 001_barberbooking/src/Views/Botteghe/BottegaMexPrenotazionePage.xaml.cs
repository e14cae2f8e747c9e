/*
 * Shows the messages for one booking slot. The constructor stores the slot id and builds the XAML
 * controls, then starts a load that fetches the messages from the REST service and binds them to
 * the list view, with the spinner visible meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System.Net.Http;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaMexPrenotazionePage : ContentPage
    {
        string slotId;
        public BottegaMexPrenotazionePage(string slotId)
        {
            this.slotId = slotId;
            InitializeComponent();
            // Must come after InitializeComponent, because the load uses the spinner and the list
            // view.
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            ActivitySpinner.IsVisible = true;
            HttpResponseMessage risposta = await App.RestService.GetMexPrenotazione(slotId);
            if (risposta.IsSuccessStatusCode)
            {
                // Each message's Data is converted to local time before binding.
                List<BarberBooking.Domain.Models.MexPrenotazione> mex = (await risposta.Content.ReadAsStringAsync()).DeserializeJSON<List<BarberBooking.Domain.Models.MexPrenotazione>>().Select(x => { x.Data = x.Data.ToLocalTime(); return x; }).ToList();
                listview.ItemsSource = mex;

            }
            // Reached on a failed status too, which leaves ItemsSource unchanged.
            ActivitySpinner.IsVisible = false;
        }
    }
}
