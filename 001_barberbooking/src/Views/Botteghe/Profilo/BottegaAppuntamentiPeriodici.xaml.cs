/*
 * Shows a shop's periodic appointments in a list that is fetched from the REST service each time
 * the page appears, and lets the user add, edit or delete them. The appuntamenti field holds the
 * last successful fetch. The edit and delete buttons carry an appointment id in CommandParameter,
 * which is matched against that field, so they act only on entries already loaded. Add and edit
 * push the detail page, and coming back to this page runs OnAppearing again, which reloads the
 * list.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaAppuntamentiPeriodici : ContentPage
    {
        /// <summary>
        /// Backing list for the ListView and lookup source for the button handlers; it is replaced
        /// on each successful load.
        /// </summary>
        private List<AppuntamentoPeriodico> appuntamenti = new List<AppuntamentoPeriodico>();

        public BottegaAppuntamentiPeriodici()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so the page finishes appearing while the request is still running.
            GetAppuntamentiPeriodici();
        }

        private async Task GetAppuntamentiPeriodici()
        {
            listView.BeginRefresh();

            // Clears the old rows so nothing stale shows during the request; if the request fails,
            // the list stays empty.
            listView.ItemsSource = new List<AppuntamentoPeriodico>();
            HttpResponseMessage response = await App.RestService.GetAppuntamentiPeriodici();

            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
            else
            {
                appuntamenti = Utili.DeserializeJSON<List<AppuntamentoPeriodico>>(await response.Content.ReadAsStringAsync());
                listView.ItemsSource = appuntamenti;
            }

            listView.EndRefresh();
        }

        private async void ButtonAdd_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaAppuntamentoPeriodico());
        }

        private async void ButtonModify_Clicked(object sender, EventArgs e)
        {
            var id = ((Button)sender).CommandParameter as string;
            // If no loaded appointment has this id, the handler does nothing.
            var appuntamento = appuntamenti.Where(x => x.Id == id).FirstOrDefault();

            if (appuntamento != null)
            {
                await Navigation.PushAsync(new BottegaAppuntamentoPeriodico(appuntamento));
            }
        }

        private async void ButtonRemove_Clicked(object sender, EventArgs e)
        {
            // Cancelling returns before any lookup or delete request.
            bool answer = await DisplayAlert("Attenzione!", "Sei sicuro di voler cancellare questa prenotazione periodica?", "Ok", "Annulla");
            if (!answer)
            {
                return;
            }

            var id = ((Button)sender).CommandParameter as string;
            var appuntamento = appuntamenti.Where(x => x.Id == id).FirstOrDefault();

            if (appuntamento != null)
            {
                HttpResponseMessage response = await App.RestService.DeleteAppuntamentiPeriodici(appuntamento);
                if (response.IsSuccessStatusCode)
                {
                    // Assigning an empty list first makes the ListView rebind. Setting the same
                    // List instance again would not count as a change, and List<T> does not report
                    // removals.
                    listView.ItemsSource = new List<AppuntamentoPeriodico>();
                    appuntamenti.Remove(appuntamento);
                    listView.ItemsSource = appuntamenti;
                    await DisplayAlert("Successo!", "Prenotazione eliminata con succeso!", "Ok");
                }
                else
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                }
            }
        }
    }
}
