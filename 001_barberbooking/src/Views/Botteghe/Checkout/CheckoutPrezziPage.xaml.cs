/*
 * Checkout page that sums the booking's service prices and product price-times-quantity, shows the
 * total, and pre-fills the cash field with it and the card field with zero. On confirmation it
 * parses both amounts, requires their sum to cover the total, copies them into the request and
 * sends it through App.RestService. On OK it collects points and stock-threshold alerts into a
 * popup when there are any and returns to the navigation root; some other statuses show an alert
 * and leave the page open. A flag blocks a second submission while a call is pending.
 */
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Popup;
using System;
using System.Net;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Checkout
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckoutPrezziPage : ContentPage
	{
        private CheckoutPrenotazioneModel request;
        /// <summary>
        /// Computed once in the constructor; for example, two services at 15 and one product at 5
        /// with quantity 2 give 40.
        /// </summary>
        private float totale;
        /// <summary>
        /// True only while the checkout call is in flight, so repeated taps return early instead of
        /// sending duplicates.
        /// </summary>
        private bool azioneInAtto;

		public CheckoutPrezziPage (CheckoutPrenotazioneModel request)
		{
            this.request = request;
            totale = 0f;
            foreach(ServizioOperatore s in this.request.Servizi)
            {
                totale += s.Servizio.Prezzo;
            }
            foreach(ProdottoQuantita p in this.request.Prodotti)
            {
                totale += p.Prodotto.Prezzo * p.Quantita;
            }
            
            InitializeComponent ();

            this.labelTotale.Text = "€ " + totale.ToString();
            this.entry_contanti.Text = totale.ToString();
            this.entry_carta.Text = "0";
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void OnServiClicked(object sender, EventArgs e)
        {
            // The euro sign is stripped so a value typed as "€ 40" still parses; parsing uses the
            // current culture, as the constructor's ToString does.
            bool tryParse = float.TryParse(this.entry_contanti.Text.Trim().Replace("€", string.Empty), out float contanti);

            if (!tryParse)
            {
                await DisplayAlert("Attenzione!", "I prezzi non sono in formato numerico!", "Ok");
                return;
            }

            bool tryParse2 = float.TryParse(this.entry_carta.Text.Trim().Replace("€", string.Empty), out float carta);

            if (!tryParse2)
            {
                await DisplayAlert("Attenzione!", "I prezzi non sono in formato numerico!", "Ok");
                return;
            }

            // Overpayment is allowed and only a shortfall is rejected: with a total of 40, cash 30
            // plus card 5 fails, while 30 plus 15 passes.
            if(contanti+carta < totale)
            {
                await DisplayAlert("Attenzione!", "Il totale tra contanti e carta è minore del totale complessivo!", "Ok");
                return;
            }

            // Checked after validation, so format and shortfall alerts still appear while a
            // request is pending.
            if (this.azioneInAtto)
                return;

            azioneInAtto = true;
            // The amounts are written onto the request object passed to the constructor right
            // before sending.
            this.request.CifrePagamenti.Contanti = contanti;
            this.request.CifrePagamenti.Carta = carta;

            var response = await App.RestService.CheckoutPrenotazione(request);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    CheckoutPrenotazioneResponseModel responseData = Utili.DeserializeJSON<CheckoutPrenotazioneResponseModel>(await response.Content.ReadAsStringAsync());
                    string messaggio = "";

                    if (responseData.AlertSogliaPunti)
                    {
                        messaggio += "Il cliente ha raggiunto: " + responseData.PuntiCliente.ToString() + " punti." + Environment.NewLine;
                    }
                    if(responseData.AlertSogliaMagazzino != null)
                    {
                        foreach(string s in responseData.AlertSogliaMagazzino)
                        {
                            messaggio += s + " sotto soglia!" + Environment.NewLine;
                        }
                    }
                    if (!string.IsNullOrEmpty(messaggio))
                    {
                        // The popup is not awaited, so navigation back to the root proceeds
                        // immediately.
                        Navigation.ShowPopup(new PopupWarning(messaggio, false));
                    }

                    await Navigation.PopToRootAsync(true);
                    break;

                case HttpStatusCode.NotFound:
                    await DisplayAlert("Attenzione", "La prenotazione è stata eliminata o il cliente è già stato servito!", "Ok");
                    break;

                case HttpStatusCode.Forbidden:
                    await DisplayAlert("Attenzione", "Non hai i permessi per effettuare questa operazione!", "Ok");
                    break;

                case HttpStatusCode.BadRequest:
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                    break;

                case HttpStatusCode.Gone:
                    await DisplayAlert("Attenzione", "Prenotazione già servita!", "Ok");
                    break;

                case HttpStatusCode.Unauthorized:
                    break;

                case HttpStatusCode.PaymentRequired:
                    break;

                default:
                    break;
            }

            // Cleared after every handled status, so the user can retry after an error alert.
            this.azioneInAtto = false;
        }
    }
}
