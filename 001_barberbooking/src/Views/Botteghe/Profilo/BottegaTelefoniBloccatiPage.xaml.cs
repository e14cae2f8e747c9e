/*
 * Shows the shop's banned phone numbers and lets the user add or remove one. Each change goes to
 * the REST service first, and the shared App.Bottega.TelefoniBannati collection is updated only if
 * the call succeeds. The list view is then re-bound.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaTelefoniBloccatiPage : ContentPage {

        public BottegaTelefoniBloccatiPage() {
            InitializeComponent();
            // The view binds straight to the shared collection, which the handlers below modify in
            // place.
            listView.ItemsSource = App.Bottega.TelefoniBannati;
        }

        private async void ButtonAdd_Clicked(object sender, EventArgs e) {
            var prefisso = (entry_Prefisso.Text ?? "").Trim();

            if (String.IsNullOrEmpty(prefisso)) {
                await DisplayAlert("Attenzione!", "Non lasciare bianco il campo prefisso!", "Ok");
                return;
            }

            // The prefix and number are joined with no separator, e.g. "39" + "3331234567" gives
            // "393331234567". The number may be empty, which leaves just the prefix; the prefix
            // check above keeps the string non-empty.
            var numero = prefisso + (entry_Telefono.Text ?? "").Trim();

            //Controllo che ci siano solo numeri nella stringa
            if (!Regex.IsMatch(numero, @"^[0-9]*$")) {
                await DisplayAlert("Attenzione!", "Inserisci solo numeri nel prefisso e nel numero di telefono!", "Ok");
                return;
            }

            var response = await App.RestService.AddBanTelefono(numero);

            if (response.IsSuccessStatusCode) {
                // Only the number is cleared, so the prefix stays for the next entry.
                entry_Telefono.Text = "";
                App.Bottega.TelefoniBannati.Add(numero);
                // Setting an empty list and then the same collection again makes the ListView
                // redraw with the changed contents.
                listView.ItemsSource = new List<string>();
                listView.ItemsSource = App.Bottega.TelefoniBannati;

            } else {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
        }

        private async void ButtonRemove_Clicked(object sender, EventArgs e) {
            // The number comes from the row button's CommandParameter.
            string numero = ((Button)sender).CommandParameter as string;
            var response = await App.RestService.DeleteBanTelefono(numero);

            if (response.IsSuccessStatusCode) {
                App.Bottega.TelefoniBannati.Remove(numero);
                listView.ItemsSource = new List<string>();
                listView.ItemsSource = App.Bottega.TelefoniBannati;

            } else {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
        }
    }
}
