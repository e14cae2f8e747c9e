/*
 * Loads the payment history from the REST service and shows it in the page's list, sorted by start
 * date, with a spinner visible while the request runs.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaPagamenti : ContentPage
    {
        public BottegaPagamenti()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns and the page can appear while payments are
            // still loading.
            SistemazioneListaPagamenti();
        }

        private async void SistemazioneListaPagamenti()
        {
            listview_Pagamenti.SelectionMode = ListViewSelectionMode.None;
            ActivitySpinner.IsVisible = true;
            HttpResponseMessage responce = await App.RestService.GetPagamenti();
            // On a non-success status the list gets no items; only the spinner is hidden.
            if (responce.IsSuccessStatusCode)
            {
                string json = await responce.Content.ReadAsStringAsync();
                List<PagamentoStorico> l = Utili.DeserializeJSON<List<PagamentoStorico>>(json);
                // Ascending order puts the earliest start date first.
                listview_Pagamenti.ItemsSource = l.OrderBy(x => x.DataInizio).ToList();
            }
            ActivitySpinner.IsVisible = false;
        }

    }
}
