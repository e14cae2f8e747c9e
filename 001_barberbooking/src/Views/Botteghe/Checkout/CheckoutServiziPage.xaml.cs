/*
 * Lets the user edit the services of a booking checkout before moving on to the next step. The
 * constructor builds an observable list from the slot's booked services, assigns each one to the
 * slot's barber, and fills a picker with the known service names. Picking a name adds a row with
 * that service's default price. Confirming parses each row's price text, turns the operator index
 * back into a username, and writes the services and technical notes into the shared request. It
 * then opens either the products page or the prices page.
 */
using BarberBooking.Domain.Models;
using barberbooking.DomainStandard.JSONModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutServiziPage : ContentPage
    {
        List<Utente> operatori;
        Dictionary<string, ServizioTempi> servizioTempi;
        List<string> operatoriUsername;
        List<string> operatoriNomiCompleti;
        CheckoutPrenotazioneModel request;
        SlotPrenotazione slot;
        ObservableCollection<ViewModelModificaServizi> servizi;

        public CheckoutServiziPage(CheckoutPrenotazioneModel request, SlotPrenotazione slot, List<Utente> operatori, Dictionary<string, ServizioTempi> servizioTempi)
        {
            this.request = request;
            this.operatori = operatori;
            // Both lists are projected from the same operator list in the same order. That lets an
            // OperatoreId index point to the same operator in the display names and in operatori.
            operatoriUsername = operatori.Select(x => x.Username).ToList();
            operatoriNomiCompleti = operatori.Select(x => x.NomeCompleto).ToList();
            this.slot = slot;
            this.servizioTempi = servizioTempi;
            servizi = new ObservableCollection<ViewModelModificaServizi>();
            foreach (var item in slot.ServiziPrenotati)
            {
                // OperatoreId is the position of the slot's barber username, or -1 if that barber
                // is not in the list. With -1, the lookup at confirmation throws, and the catch
                // leaves that service out of the request.
                servizi.Add(new ViewModelModificaServizi()
                {
                    Nome = item.Nome,
                    PrezzoString = item.Prezzo.ToString(),
                    OperatoreId = operatoriUsername.IndexOf(slot.Barbiere),
                    Operatori = operatoriNomiCompleti
                });
            }
            InitializeComponent();
            // On iOS the picker commits its selection only when the user finishes.
            // SelectedIndexChanged therefore fires once per choice rather than while scrolling.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Picker.SetUpdateMode(pickerServizi.On<Xamarin.Forms.PlatformConfiguration.iOS>(), Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode.WhenFinished);
            collectionServizi.ItemsSource = servizi;
            pickerServizi.ItemsSource = servizioTempi.Keys.ToList();
        }

        private void ButtonAddServizio_Clicked(object sender, EventArgs e)
        {
            pickerServizi.Focus();
        }

        private void pickerServizi_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The reset at the end of this handler raises the event again with -1, which returns
            // here.
            if (pickerServizi.SelectedIndex == -1)
            {
                return;
            }
            string nomeServizio = pickerServizi.SelectedItem as string;
            try
            {
                var s = servizioTempi[nomeServizio];
                // A new row copies the first row's operator, or uses index 0 when the list is
                // empty.
                servizi.Add(new ViewModelModificaServizi()
                {
                    Nome = nomeServizio,
                    PrezzoString = s.Prezzo.ToString(),
                    OperatoreId = servizi.Count > 0 ? servizi[0].OperatoreId : 0,
                    Operatori = operatoriNomiCompleti
                });
            }
            catch (Exception)
            {

            }
            // Clearing the selection lets the same service be picked again to add another row.
            pickerServizi.SelectedIndex = -1;
        }

        private void ButtonAnnulla_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void ButtonConferma_Clicked(object sender, EventArgs e)
        {
            request.Servizi = new List<ServizioOperatore>();
            foreach (var item in servizi)
            {
                float prezzo;
                // The text is trimmed and any euro sign removed, then parsed with the current
                // culture; for example " 15€ " becomes 15. The first invalid price shows an alert
                // and stops before navigating.
                if (!float.TryParse(item.PrezzoString.Trim().Replace("€", string.Empty), out prezzo))
                {
                    await DisplayAlert("Attenzione!", "I prezzi non sono in formato numerico!", "Ok");
                    return;
                }
                try
                {
                    request.Servizi.Add(new ServizioOperatore()
                    {
                        Operatore = operatori[item.OperatoreId].Username,
                        Servizio = new Servizio()
                        {
                            Nome = item.Nome,
                            Prezzo = prezzo
                        }
                    });
                }
                catch (Exception)
                {
                }
            }
            request.NoteTecniche = editor_noteTecniche.Text;
            // When there is no current shop, the products page is shown; otherwise products are
            // skipped only when the setting is off, with an empty product list.
            if (App.Bottega == null || App.Bottega.Settings.ServitoConProdotti)
            {
                await Navigation.PushAsync(new CheckoutProdottiPage(request));
            }
            else
            {
                request.Prodotti = new List<ProdottoQuantita>();
                await Navigation.PushAsync(new CheckoutPrezziPage(request));
            }
        }

        private void ButtonDelete_Clicked(object sender, EventArgs e)
        {
            // The delete button's CommandParameter carries the row's view model, so Remove drops
            // exactly that row.
            var vm = (sender as Button).CommandParameter as ViewModelModificaServizi;
            servizi.Remove(vm);
        }

        private class OperatoriViewClass
        {
            public ObservableCollection<string> Operatori { get; set; }

            public OperatoriViewClass(List<string> operatori)
            {
                Operatori = new ObservableCollection<string>(operatori);
            }
        }
    }
}
