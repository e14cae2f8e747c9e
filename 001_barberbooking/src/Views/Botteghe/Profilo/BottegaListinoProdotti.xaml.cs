/*
 * Shows a shop's products and opens the add/edit product page. The shop's username comes from the
 * logged-in user or from the caller. The list is refetched from the REST service each time the
 * page appears. The tap and add handlers compare that username with the logged-in user's to decide
 * what to open.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaListinoProdotti : ContentPage
    {
        private string usernameBottega;
        public BottegaListinoProdotti()
        {
            InitializeComponent();
            // With no argument this is the user's own shop, so the add button is shown.
            usernameBottega = App.Utente.Username;
            buttonAddProdotto.IsVisible = true;
        }


        public BottegaListinoProdotti(string usernameBottega)
        {
            InitializeComponent();
            this.usernameBottega = usernameBottega;
        }

        /// <summary>
        /// Returning from the edit page triggers a reload. The spinner is hidden after success and
        /// after the failure path.
        /// </summary>
        protected async override void OnAppearing()
        {
            ActivitySpinner.IsVisible = true;

            var risultato = await App.RestService.GetProdotti(usernameBottega);
            if (risultato.IsSuccessStatusCode)
            {
                listview_Prodotti.ItemsSource = (await risultato.Content.ReadAsStringAsync()).DeserializeJSON<List<ProdottoClient>>();
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
                await Navigation.PopAsync();
            }

            ActivitySpinner.IsVisible = false;
        }

        private void ProdottoTapped(object sender, EventArgs e)
        {
            // The tapped Frame's first gesture recognizer carries the product as its
            // CommandParameter.
            var prodotto = (Prodotto)((sender as Frame).GestureRecognizers[0] as TapGestureRecognizer)
                .CommandParameter;
            // Non-owners get the editor with the extra true argument, and owners get the plain
            // editor.
            if (App.Utente.Username != usernameBottega)
            {
                this.Navigation.PushAsync(new BottegaAddEditProdotto(prodotto, true));
                return;
            }

            this.Navigation.PushAsync(new BottegaAddEditProdotto(prodotto));
        }

        private void ButtonAddProdotto_Clicked(object sender, EventArgs e)
        {

            // Non-owners are ignored even if the button is visible.
            if (App.Utente.Username != usernameBottega)
                return;

            Navigation.PushAsync(new BottegaAddEditProdotto());
        }
    }
}
