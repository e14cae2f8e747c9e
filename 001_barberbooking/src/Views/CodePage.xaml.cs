/*
 * Loads the customer queue for the page's date from the REST service, using the shop or the barber
 * endpoint according to the logged-in user's type, sorts it by slot start and binds it to the
 * list. Each row's call button finds its queue entry by Id, fetches that customer's profile for
 * the phone number and opens the device dialer, showing an alert when any step fails.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CodePage : ContentPage
	{
        private DateTime data;
		public CodePage(DateTime data)
		{
            this.data = data;
			InitializeComponent ();
            // Started without awaiting, so the page appears before the queue arrives and the list
            // shows its refresh state meanwhile.
            Inizializzazione();
        }

        private async void Inizializzazione()
        {
            listViewCode.BeginRefresh();

            var response = App.Utente.TipoUtente == TipoUtente.Bottega ? await App.RestService.GetCodeBottega(this.data) : await App.RestService.GetCodeBarbiere(this.data);

            if(response.IsSuccessStatusCode)
            {
                List<Coda> code = Utili.DeserializeJSON<List<Coda>>(await response.Content.ReadAsStringAsync());
                if (code.Count == 0)
                {
                    await DisplayAlert("Attenzione!", "Nessun cliente in coda", "Ok");
                    await Navigation.PopAsync();
                }

                // Ascending by slot start, so the earliest booking comes first.
                code = code.OrderBy(x => x.FasciaOrariaInizio).ToList();

                listViewCode.ItemsSource = code;
            }
            else
            {
                // An empty list rather than null keeps the lookup in OnChiama from iterating a
                // null source.
                listViewCode.ItemsSource = new List<Coda>() { };
            }

            listViewCode.EndRefresh();
        }

        private async void OnChiama(object sender, EventArgs e)
        {
            // The button's CommandParameter must be the queue entry's Id as a string; anything
            // else gives null and matches no entry.
            var id = (sender as Button).CommandParameter as string;

            Coda c = null;
            foreach(var x in listViewCode.ItemsSource as IEnumerable<Coda>)
            {
                if(x.Id == id)
                {
                    c = x;
                    break;
                }
            }

            // An Id with no matching entry ends the handler without any message.
            if (c is null)
                return;

            var response = await App.RestService.GetUtente(c.UsernameCliente);
            if(response.IsSuccessStatusCode)
            {
                Utente u = Utili.DeserializeJSON<Utente>(await response.Content.ReadAsStringAsync());

                try
                {
                    PhoneDialer.Open(u.Telefono);
                }
                catch (FeatureNotSupportedException)
                {
                    // PhoneDialer raises this on devices without calling support, such as most
                    // tablets.
                    await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
                }
                catch (Exception)
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
                }
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
            }
        }
    }
}
