/*
 * Shows the details of one booked slot. It fetches the barber and the client named in the slot in
 * a single request, then fills the page's spans and profile pictures. It also wires taps that open
 * the client's profile, let the shop edit the booked services, and call the client. The slot given
 * to the constructor is the shared state: the services popup edits it in place, and the edit
 * handler then sends that same object to the server and rereads its services text.
 */
using barberbooking.Popup;
using barberbooking.Views.Clienti;
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrenotazionePage : ContentPage
    {
        /// <summary>
        /// Assigned before InitializeComponent and Inizializzazione, because Inizializzazione reads
        /// it straight away.
        /// </summary>
        SlotPrenotazione slotPrenotazione;
        public PrenotazionePage(SlotPrenotazione slotPrenotazione)
        {
            this.slotPrenotazione = slotPrenotazione;
            InitializeComponent();
            // Inizializzazione is async void, so the constructor returns before the users arrive
            // and the spans fill in only when the request completes.
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            List<String> utenti = new List<String>();
            utenti.Add(slotPrenotazione.Barbiere);
            utenti.Add(slotPrenotazione.ClienteUsername);

            Utente UtenteCliente = null;

            // Both usernames go in one request. TipoUtente, not the order of the list, decides
            // whether a returned user fills the barber side or the client side.
            HttpResponseMessage risposta = await App.RestService.GetUtenti(utenti);

            if (risposta.IsSuccessStatusCode)
            {
                List<Utente> listaUtenti = Models.Utili.DeserializeJSON<List<Utente>>(await risposta.Content.ReadAsStringAsync());

                foreach (Utente utente in listaUtenti)
                {
                    Image image = null;

                    // A user of any other type leaves image null and sets no span. If two returned
                    // users share a type, the later one overwrites the earlier one.
                    switch (utente.TipoUtente)
                    {
                        case TipoUtente.Barbiere:
                            image = fotoProfiloBarbiere;
                            SpanBarbiere.Text = utente.NomeCompleto;
                            break;
                        case TipoUtente.Cliente:
                            image = fotoProfiloCliente;
                            UtenteCliente = utente;
                            SpanCliente.Text = utente.NomeCompleto;
                            break;
                    }

                    if (image != null)
                    {
                        // A null or empty URL falls back to the local "fotoProfilo" image.
                        if (string.IsNullOrEmpty(utente.FotoProfiloUrl))
                        {
                            image.Source = ImageSource.FromFile("fotoProfilo");
                        }
                        else
                        {
                            image.Source = ImageSource.FromUri(new Uri(utente.FotoProfiloUrl));
                        }
                    }
                }
            }

            TapGestureRecognizer tapProfiloCliente = new TapGestureRecognizer();
            // The handler captures UtenteCliente. If the request failed or returned no client, it
            // stays null and the tap does nothing.
            tapProfiloCliente.Tapped += async (object sender, EventArgs e) =>{

                if (UtenteCliente == null)
                    return;

                // Each tap makes a fresh request for the Cliente record. A failure status is
                // ignored and no page opens.
                HttpResponseMessage response = await App.RestService.GetMyCliente(UtenteCliente.Username);

                if (response.IsSuccessStatusCode)
                {
                    Cliente cliente = Models.Utili.DeserializeJSON<Cliente>(await response.Content.ReadAsStringAsync());
                    await Navigation.PushAsync(new ClienteProfilo(UtenteCliente, cliente));
                }
            };
            SpanCliente.GestureRecognizers.Add(tapProfiloCliente);

            SpanServizio.Text = slotPrenotazione.ServiziPrenotatiString;
            // "d" is the current culture's short date pattern; "HH:mm" is 24-hour time.
            SpanData.Text = slotPrenotazione.OraInizio.ToString("d");
            SpanOraInizio.Text = slotPrenotazione.OraInizio.ToString("HH:mm");
            SpanOraFine.Text = slotPrenotazione.OraFine.ToString("HH:mm");
            SpanDataPrenotazione.Text = slotPrenotazione.DataPrenotazione.ToString("d");
            SpanDescrizione.Text = slotPrenotazione.Descrizione;

            // For other user types the call button keeps the visibility set in the XAML.
            if (App.Utente.TipoUtente == TipoUtente.Barbiere || App.Utente.TipoUtente == TipoUtente.Bottega)
                ButtonChiama.IsVisible = true;

            // The shop edits the booked services and their prices by tapping them.
            if (App.Utente.TipoUtente == TipoUtente.Bottega)
            {
                TapGestureRecognizer tapServizi = new TapGestureRecognizer();
                tapServizi.Tapped += ModificaServizi_Tapped;
                SpanServizio.GestureRecognizers.Add(tapServizi);
            }
        }

        async void ModificaServizi_Tapped(object sender, EventArgs e)
        {
            // Annulla restores the services in the popup itself; only Conferma (true) saves them.
            if (!(await Navigation.ShowPopupAsync(new PopupModificaServiziPrenotati(slotPrenotazione)) is bool conferma && conferma))
                return;

            // The popup has already changed slotPrenotazione, so the edited object itself is sent.
            // On failure the span keeps its previous text.
            HttpResponseMessage response = await App.RestService.ModificaPrenotazioneServizi(slotPrenotazione);
            if (response.IsSuccessStatusCode)
                SpanServizio.Text = slotPrenotazione.ServiziPrenotatiString;
            else
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
        }

        async void OnChiama(System.Object sender, System.EventArgs e)
        {
            // The client is fetched again by username, so calling does not depend on
            // Inizializzazione having loaded UtenteCliente.
            HttpResponseMessage response = await App.RestService.GetUtente(slotPrenotazione.ClienteUsername);

            if (response.IsSuccessStatusCode)
            {
                Utente cliente = Models.Utili.DeserializeJSON<Utente>(await response.Content.ReadAsStringAsync());

                // 0 means the dialer opened, 1 means the device cannot place calls, and 2 means
                // any other exception. The matching alert is shown after the try block.
                int tipoErrore = 0;

                try
                {
                    PhoneDialer.Open(cliente.Telefono);
                }
                catch (FeatureNotSupportedException)
                {
                    // Phone Dialer is not supported on this device.
                    tipoErrore = 1;
                }
                catch (Exception)
                {
                    // Other error has occurred.
                    tipoErrore = 2;
                }

                switch (tipoErrore)
                {
                    case 1:
                        await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
                        break;
                    case 2:
                        await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
                        break;
                }
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
            }
        }
    }
}
