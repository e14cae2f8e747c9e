/*
 * Shows the logged-in shop's promotions and lets the user add, edit, notify about or delete them.
 * Each time the page appears, the list is fetched again from the REST service and kept in the
 * promozioni field. Button handlers look up the promotion in that field using the id from the
 * button's CommandParameter. Add and edit open the BottegaPromozione page, while notify and delete
 * first ask for confirmation and then call the service.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaPromozioni : ContentPage
    {
        /// <summary>
        /// Holds the last successful fetch; handlers search only this list, so a button whose id is
        /// not in it does nothing.
        /// </summary>
        List<Promozione> promozioni = new List<Promozione>();

        public BottegaPromozioni()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called without await, so OnAppearing returns before the request completes; returning
            // from the edit page triggers a reload.
            GetPromozioni();
        }

        async Task GetPromozioni()
        {
            listView.BeginRefresh();

            // Clears the rows before the request; on failure the view stays empty while promozioni
            // keeps its previous contents.
            listView.ItemsSource = new List<Promozione>();

            HttpResponseMessage response = await App.RestService.GetPromozioni(App.Bottega.Username);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
            else
            {
                promozioni = Utili.DeserializeJSON<List<Promozione>>(await response.Content.ReadAsStringAsync());

                listView.ItemsSource = promozioni;
            }

            listView.EndRefresh();
        }

        private async void ButtonAdd_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaPromozione());
        }

        private async void ButtonModify_Clicked(object sender, EventArgs e)
        {
            // If CommandParameter is not a string, id is null and the lookup below normally finds
            // nothing.
            var id = (sender as Button).CommandParameter as string;

            var promozione = promozioni.Where(x => x.Id == id).FirstOrDefault();
            if (promozione != null)
            {
                await Navigation.PushAsync(new BottegaPromozione(promozione));
            }
        }

        private async void ButtonNotifica_Clicked(object sender, EventArgs e)
        {
            bool action = await DisplayAlert("Attenzione!", "Sei sicuro di voler inviare una notifica a tutti gli utenti target per questa promozione?", "Ok", "Annulla");
            if (!action)
            {
                return;
            }

            var id = (sender as Button).CommandParameter as string;

            var promozione = promozioni.Where(x => x.Id == id).FirstOrDefault();
            if (promozione != null)
            {
                HttpResponseMessage response = await App.RestService.PromozioneSendNotifiche(id);
                if (!response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                }
                else
                {
                    await DisplayAlert("Successo!", "Notifiche inviate con successo!", "Ok");
                }
            }
        }

        private async void ButtonRemove_Clicked(object sender, EventArgs e)
        {
            bool action = await DisplayAlert("Attenzione!", "Sei sicuro di voler cancellare questa promozione?", "Ok", "Annulla");
            if (!action)
            {
                return;
            }

            var id = (sender as Button).CommandParameter as string;

            var promozione = promozioni.Where(x => x.Id == id).FirstOrDefault();
            if (promozione != null)
            {
                HttpResponseMessage response = await App.RestService.DeletePromozione(promozione.Id);
                if (!response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                }
                else
                {
                    // List<T> raises no change notifications, and assigning the same instance
                    // would not be a new value, so an empty list is swapped in first to force the
                    // rows to rebuild.
                    listView.ItemsSource = new List<Promozione>();

                    // The local copy is changed only after the server confirms the deletion.
                    promozioni.Remove(promozione);

                    listView.ItemsSource = promozioni;

                    await DisplayAlert("Successo!", "Promozione eliminata con succeso!", "Ok");
                }
            }
        }
    }
}
