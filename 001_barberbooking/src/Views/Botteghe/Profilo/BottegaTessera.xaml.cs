/*
 * Edits the shop's loyalty-card settings held in App.Bottega.InfoTesseraPunti. The constructor
 * copies the stored settings into the checkboxes, the entries and a list of point thresholds; the
 * add and remove buttons change only that local list. Saving builds a new settings object from the
 * controls and sends it through App.RestService. Only when the server reports success does it
 * replace the shared App.Bottega value and close the page. The hardware back button is intercepted
 * so the user is offered a save first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaTessera : ContentPage
    {
        /// <summary>
        /// Working copy of the thresholds bound to the collection view; changes reach App.Bottega
        /// only after a successful save.
        /// </summary>
        ObservableCollection<int> soglie;

        public BottegaTessera()
        {
            InitializeComponent();

            // Null settings are replaced with a new object, which is also stored on App.Bottega,
            // so the reads below need no null checks.
            if (App.Bottega.InfoTesseraPunti == null)
            {
                App.Bottega.InfoTesseraPunti = new BarberBooking.Domain.Models.BottegaInfoTesseraPunti();
            }
            cb_TesseraPuntiAttiva.IsChecked = App.Bottega.InfoTesseraPunti.TesseraPuntiAttiva;
            cb_ConsideraProdotti.IsChecked = App.Bottega.InfoTesseraPunti.ConsideraProdotti;

            entry_TesseraPuntiPerPrenotazione.Text = App.Bottega.InfoTesseraPunti.TesseraPuntiPerPrenotazione.ToString();
            entry_TesseraPuntiPerCostoPrenotazione.Text = App.Bottega.InfoTesseraPunti.TesseraPuntiPerCostoPrenotazione.ToString();
            entry_TesseraCostoDivisionePrenotazione.Text = App.Bottega.InfoTesseraPunti.TesseraCostoDivisionePrenotazione.ToString();
            entry_IstruzioniPerClienti.Text = App.Bottega.InfoTesseraPunti.IstruzioniPerClienti;

            if (App.Bottega.InfoTesseraPunti.SogliePuntiSegnalazione != null)
            {
                // Copying into a new collection keeps additions and removals away from the stored
                // list until a save succeeds.
                soglie = new ObservableCollection<int>(App.Bottega.InfoTesseraPunti.SogliePuntiSegnalazione);
            }
            else
            {
                soglie = new ObservableCollection<int>();
            }

            collectionViewSoglie.ItemsSource = soglie;
        }

        async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            var info = new BarberBooking.Domain.Models.BottegaInfoTesseraPunti();

            info.TesseraPuntiAttiva = cb_TesseraPuntiAttiva.IsChecked;
            info.ConsideraProdotti = cb_ConsideraProdotti.IsChecked;

            // A non-integer entry such as "abc" fails TryParse, so the field keeps the new
            // object's starting value, not the previously stored one.
            if (int.TryParse(entry_TesseraPuntiPerPrenotazione.Text, out int puntiOK))
            {
                info.TesseraPuntiPerPrenotazione = puntiOK;
            }

            if(int.TryParse(entry_TesseraPuntiPerCostoPrenotazione.Text, out int puntiPerCostoOK))
            {
                info.TesseraPuntiPerCostoPrenotazione = puntiPerCostoOK;
            }
            if (int.TryParse(entry_TesseraCostoDivisionePrenotazione.Text, out int costoDivisioneOK))
            {
                info.TesseraCostoDivisionePrenotazione = costoDivisioneOK;
            }

            info.IstruzioniPerClienti = entry_IstruzioniPerClienti.Text;

            // Saved in ascending order whatever the insertion order; for example, 50, 10, 30 is
            // saved as 10, 30, 50.
            info.SogliePuntiSegnalazione = (new List<int>(soglie)).OrderBy(x => x).ToList();

            // Disabling save while the request is pending stops a second tap from sending another
            // request.
            OnWaitingNetwork();

            var response = await App.RestService.SetBottegaInfoTesseraPunti(info);

            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo", "Impostazioni settate con successo.", "Ok");

                // Shared state is replaced only on success, so a failed save leaves the previous
                // settings in place.
                App.Bottega.InfoTesseraPunti = info;

                await Navigation.PopAsync(true);
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            // Runs on both paths, so after a failure save is enabled again and the user can retry.
            OnEndWaitingNetwork();
        }


        void OnWaitingNetwork()
        {
            SaveItem.IsEnabled = false;

            ActivitySpinner.IsVisible = true;
        }

        void OnEndWaitingNetwork()
        {
            SaveItem.IsEnabled = true;

            ActivitySpinner.IsVisible = false;
        }

        //Disabilito il tasto indietro del telefono
        protected override bool OnBackButtonPressed()
        {

            // OnBackButtonPressed must return synchronously, so the async dialog is posted to the
            // main thread. Returning true blocks the default back navigation, and the page closes
            // only through the path the user chooses.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No"))
                {
                    // Reuses the save handler, which ignores its sender and args. If the save
                    // fails, the page stays open.
                    SaveToolbarItem_Clicked(null, null);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }

        private async void ButtonAddSoglia_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayPromptAsync("Nuova soglia", "Inserisci il valore della soglia", "Ok", "Annulla", null, -1, Keyboard.Numeric, "");

            if(int.TryParse(result, out int soglia) == false)
            {
                await DisplayAlert("Attenzione!", "Inserire un valore intero per la soglia!", "Ok");
                return;
            }

            // Duplicate values are ignored silently, so each threshold appears at most once.
            if (!soglie.Contains(soglia))
                soglie.Add(soglia);
        }

        private void ButtonRimuoviSoglia_Clicked(object sender, EventArgs e)
        {
            // The tapped button's CommandParameter carries its row's threshold, which is unboxed
            // to int to remove that value.
            var soglia = (sender as Button).CommandParameter;

            soglie.Remove((int)soglia);
        }
    }
}
