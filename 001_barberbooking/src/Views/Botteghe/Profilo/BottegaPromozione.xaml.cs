/*
 * Creates or edits a promotion. The constructor that takes an existing promotion opens in edit
 * mode and adds a delete toolbar item, while the parameterless one starts from a new, empty
 * promotion. The booking and notification messages come from entry fields, and the set of days
 * comes from a multi-date popup. Saving checks all three, then calls the REST service's edit or
 * add method. Saving and deleting both disable the toolbar and show a spinner while the request
 * runs, and pop the page on success.
 */
using BarberBooking.Domain.Models;
using barberbooking.Popup;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaPromozione : ContentPage
    {
        /// <summary>
        /// Only created in edit mode, so it stays null when adding, which is why the waiting
        /// helpers check it before use.
        /// </summary>
        ToolbarItem deleteItem;
        /// <summary>
        /// Set by the constructor that was used; it picks both the REST call and the success
        /// message when saving.
        /// </summary>
        private readonly bool edit;
        private readonly Promozione promozione;

        public BottegaPromozione(Promozione promozione)
        {
            edit = true;
            this.promozione = promozione;
            // Must run before the initialization helpers, because they write to the generated
            // entries and toolbar.
            InitializeComponent();
            InizializzazioneModifica();
        }

        public BottegaPromozione()
        {
            edit = false;
            this.promozione = new Promozione();
            InitializeComponent();
            InizializzazioneAggiungi();
        }

        private void InizializzazioneModifica()
        {
            Title = "Modifica Promozione";
            Entry_MexPrenotazione.Text = promozione.MessaggioPrenotazione;
            Entry_MexNotifica.Text = promozione.MessaggioNotifica;

            deleteItem = new ToolbarItem();
            deleteItem.IconImageSource = "delete_forever_black_48dp";
            deleteItem.Clicked += DeleteToolbarItem_Clicked;
            ToolbarItems.Add(deleteItem);
        }

        private void InizializzazioneAggiungi()
        {
            Title = "Aggiunta Promozione";

        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Entry_MexPrenotazione.Text))
            {
                await DisplayAlert("Attenzione", "Inserisci un messaggio da far visualizzare all'utente!", "Ok");
                return;
            }
            if (string.IsNullOrEmpty(Entry_MexNotifica.Text))
            {
                await DisplayAlert("Attenzione", "Inserisci un messaggio da mandare all'utente come notifica!", "Ok");
                return;
            }
            if(promozione.Giorni.Count == 0)
            {
                await DisplayAlert("Attenzione", "Inserisci almeno un giorno per la promozione!", "Ok");
                return;
            }
            // The promotion is only updated once every check has passed, so a failed validation
            // leaves it unchanged.
            promozione.MessaggioPrenotazione = Entry_MexPrenotazione.Text;
            promozione.MessaggioNotifica = Entry_MexNotifica.Text;

            // Disables save and delete while awaiting, so a second tap cannot send a duplicate
            // request.
            OnWaitingNetwork();

            HttpResponseMessage response;

            if (edit)
                response = await App.RestService.EditPromozione(promozione);
            else
                response = await App.RestService.AddPromozione(promozione);

            if (response.IsSuccessStatusCode)
            {
                if(edit)
                    await DisplayAlert("Successo", "Promozione modificata con successo.", "Ok");
                else
                    await DisplayAlert("Successo", "Promozione aggiunta con successo.", "Ok");
                await Navigation.PopAsync(true);
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
            // Runs on both outcomes, including after the page has already been popped on success.
            OnEndWaitingNetwork();
        }

        private async void DeleteToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The alert returns true only for "Si", so any other choice leaves the promotion
            // untouched.
            var result = await DisplayAlert("Attenzione", "Sei sicuro di voler cancellare questa promozione?", "Si", "No");
            if (!result)
                return;
            OnWaitingNetwork();

            var ris = await App.RestService.DeletePromozione(promozione.Id);

            if (ris.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo!", "Promozione eliminata con succeso!", "Ok");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }

            OnEndWaitingNetwork();
        }

        private void OnWaitingNetwork()
        {
            SaveItem.IsEnabled = false;
            if(deleteItem != null)
                deleteItem.IsEnabled = false;
            ActivitySpinner.IsVisible = true;
        }

        private void OnEndWaitingNetwork()
        {
            SaveItem.IsEnabled = true;
            if (deleteItem != null)
                deleteItem.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // The override cannot await, so the prompt is queued on the main thread and the page
            // is left only through its choices.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No");
                if (result)
                {
                    // The save is not awaited; it pops the page itself once it succeeds.
                    SaveToolbarItem_Clicked(null, null);
                }
                else
                    await Navigation.PopAsync();
            });
            // Returning true cancels the default back navigation.
            return true;
        }

        private async void ButtonGiorni_Clicked(object sender, EventArgs e)
        {
            // Passing the current set lets the popup show earlier selections, and a null result
            // (dismissed) keeps the existing days.
            var result = await Navigation.ShowPopupAsync(new PopupDatePickerMulti(promozione.Giorni));
            if (result == null)
                return;
            // Replaces the whole set with the popup's result, and the cast throws if the result is
            // any other type.
            promozione.Giorni = (HashSet<DateTime>)result;
        }
    }
}
