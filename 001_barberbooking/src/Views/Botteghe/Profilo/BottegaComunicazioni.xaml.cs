/*
 * Shows the logged-in user's communications in a list and reloads them from the REST service each
 * time the page appears. If the first load returns none, it opens the page for writing a new
 * communication. Deleting asks for confirmation, takes the id from the tapped label, and reloads
 * the list on success.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaComunicazioni : ContentPage
    {
        /// <summary>
        /// Adds an Icona property for list items to bind to, filled from the custom logo picture.
        /// </summary>
        private class ComunicazioneClient : Comunicazione
        {
            public ImageSource Icona
            {
                get => InfoPersonalizzata.GetSourceFotoPersonalizzate(BarberBooking.Domain.JSONModel.FotoPersonalizzataModel.Tipo.Logo, true);
            }
        }

        /// <summary>
        /// Lets only the first empty load open the new-communication page, so coming back from it
        /// with still no communications does not open it again.
        /// </summary>
        private bool firstTime = true;

        public BottegaComunicazioni()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            ActivitySpinner.IsVisible = true;
            HttpResponseMessage primaRicevuta = await App.RestService.GetComunicazioni(App.Utente.Username);
            if (primaRicevuta.IsSuccessStatusCode)
            {
                List<ComunicazioneClient> comunicazioni = Utili.DeserializeJSON<List<ComunicazioneClient>>(await primaRicevuta.Content.ReadAsStringAsync());
                if (comunicazioni.Count == 0 && firstTime)
                {
                    firstTime = false;
                    await Navigation.PushAsync(new BottegaComunicazione());
                }
                listview.ItemsSource = comunicazioni;
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
            }
            ActivitySpinner.IsVisible = false;
        }


        private async void ButtonAddComunicazione_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaComunicazione());
        }

        private async void ButtonDeleteComunicazione_Clicked(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Attenzione!", "Sei sicuro di voler eliminare questa comunicazione?", "Si", "No"))
                return;
            // The id is the string CommandParameter of the label's first gesture recognizer, so
            // that recognizer must be a TapGestureRecognizer at index 0.
            string id = (((sender as Label).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string);
            HttpResponseMessage cancellazione = await App.RestService.DeleteComunicazione(id);
            if (cancellazione.IsSuccessStatusCode)
            {
                // Reloads the list so the deleted communication disappears from it.
                Inizializzazione();
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
            }
        }
    }
}
