/*
 * Shows the signed-in client's upcoming bookings and lets them cancel a booking or send a message
 * to the shop about it. GetMyPrenotazioni loads the bookings from the REST service, swaps each
 * operator key for a full name, and keeps one entry per bundle. CheckAndPrintPrenotazioni then
 * drops old slots and binds the rest to the list. The page state is the slotsPrenotazione list,
 * the operazioneInAtto flag and the cached operator names, shop user and shop, all shared by every
 * handler. On the first load, local reminders are rebuilt from the list, and a 60-second timer
 * reloads it while the client tab page is the main page.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Services;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenotazioni : ContentPage
    {
        /// <summary>
        /// Booking slot with the operator's display name and two flags that decide which buttons a
        /// row offers.
        /// </summary>
        public class SlotPrenotazioneCliente : SlotPrenotazione
        {
            /// <summary>
            /// Static and writable, so a change applies to every slot on every page instance.
            /// </summary>
            public static int MinutiMaxDisdetta = 60;
            public string NomeCompletoOperatore { get; set; }
            /// <summary>
            /// True only for a non-periodic slot that starts less than 60 minutes from now, or has
            /// already started. Example: start 10:30, now 10:00 gives 30 &lt; 60, so messages are
            /// allowed and cancelling is not. At 09:00 the gap is 90, so only cancelling is
            /// allowed. Periodic slots can always be cancelled and never messaged.
            /// </summary>
            public bool PuoMandareMex { get { return !this.Periodico && this.OraInizio.Subtract(System.DateTime.Now).TotalMinutes < MinutiMaxDisdetta; } }
            public bool PuoAnnullare { get { return !this.PuoMandareMex; } }
        }

        /// <summary>
        /// Set while a cancel or message handler runs; OnAnnullato returns early when it is set.
        /// </summary>
        bool operazioneInAtto = false;
        List<SlotPrenotazioneCliente> slotsPrenotazione = new List<SlotPrenotazioneCliente>();
        /// <summary>
        /// Static, so notifications are rebuilt only once per process, whichever page instance
        /// loads first.
        /// </summary>
        static bool resettateNotifiche = false;
        Utente utenteBottega;
        Bottega bottega;
        /// <summary>
        /// Operator key to full name. It stays null if the fetch fails, so GetNomiOperatori tries
        /// again on the next load.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> utentiOperatori;

        public ClientePrenotazioni()
        {
            InitializeComponent();

            this.listView.SelectionMode = ListViewSelectionMode.None;

            // The callback returns true to keep firing only while the main page is TabPageCliente.
            // Once it returns false the timer stops, and only a new page instance starts another
            // one.
            Device.StartTimer(System.TimeSpan.FromSeconds(60f), () =>
            {
                if (Application.Current.MainPage is TabPageCliente)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await GetMyPrenotazioni();
                    });
                    return true;
                }
                else return false;
            });

        }

        /// <summary>
        /// Rebuilds all local reminders from the loaded bookings. The shop name comes from the
        /// cached user, then a fetch, and falls back to the raw BottegaAssociata value. The
        /// one-month reminder stays off if the shop settings cannot be fetched.
        /// </summary>
        async void ResetNotification()
        {
            if (resettateNotifiche)
                return;
            // Set before the first await, so a second call made while this one is suspended
            // returns at once.
            resettateNotifiche = true;

            string bottegaNomeCompleto;

            if (this.utenteBottega != null)
                bottegaNomeCompleto = this.utenteBottega.NomeCompleto;
            else
            {
                var _response = await App.RestService.GetUtente(App.Cliente.BottegaAssociata);

                if (_response.IsSuccessStatusCode)
                {
                    var json = await _response.Content.ReadAsStringAsync();
                    this.utenteBottega = Utili.DeserializeJSON<Utente>(json);
                    bottegaNomeCompleto = this.utenteBottega.NomeCompleto;
                }
                else
                {
                    bottegaNomeCompleto = App.Cliente.BottegaAssociata;
                }
            }

            bool notifica1Mese = false;
            if (this.bottega != null)
                notifica1Mese = !this.bottega.Settings.RimuovereNotificaCiManchi;
            else
            {
                var _response = await App.RestService.GetMyBottega(App.Cliente.BottegaAssociata);

                if (_response.IsSuccessStatusCode)
                {
                    var json = await _response.Content.ReadAsStringAsync();
                    this.bottega = Utili.DeserializeJSON<Bottega>(json);
                    notifica1Mese = !this.bottega.Settings.RimuovereNotificaCiManchi;
                }
            }

            // Clears every scheduled notification first, so re-adding them does not leave
            // duplicates from an earlier schedule.
            Plugin.LocalNotification.NotificationCenter.Current.CancelAll();

            // Uses the list as it stands when the loop runs, after the awaits above.
            foreach (var slotPrenotazione in slotsPrenotazione)
            {
                LocalNotificationService.AddNotifiche(slotPrenotazione, bottegaNomeCompleto);
            }

            if (notifica1Mese)
                LocalNotificationService.AddNotificaPrenotazione1Mese(bottegaNomeCompleto);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Inizializzazione();
        }

        /// <summary>
        /// Called from OnAppearing, so every return to the page reloads from the server.
        /// </summary>
        async void Inizializzazione()
        {
            await GetMyPrenotazioni();
            CheckAndPrintPrenotazioni();
        }


        /// <summary>
        /// Shows the spinner, makes sure operator names are loaded, then fetches the bookings. On a
        /// failed response the previous list is kept and shown again.
        /// </summary>
        async System.Threading.Tasks.Task GetMyPrenotazioni()
        {
            this.ActivitySpinner.IsVisible = true;

            await GetNomiOperatori();

            var response = await App.RestService.GetPrenotazioniCliente();
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();

                List<SlotPrenotazioneCliente> _slotsPrenotazione = Utili.DeserializeJSON<List<SlotPrenotazioneCliente>>(json);

                foreach (var slotsp in _slotsPrenotazione)
                {
                    // If the names are missing or lack this key, the raw Barbiere value is shown.
                    if (utentiOperatori != null && utentiOperatori.ContainsKey(slotsp.Barbiere))
                        slotsp.NomeCompletoOperatore = utentiOperatori[slotsp.Barbiere];
                    else
                        slotsp.NomeCompletoOperatore = slotsp.Barbiere;
                }

                //remove duplicati bundle
                _slotsPrenotazione = _slotsPrenotazione.OrderBy(x => x.OraInizio).ToList();

                // After sorting by start time, only the earliest slot of each BundleID is kept.
                // Its services become one entry with the bundle name and price 0. Example: bundle
                // B at 10:00, 10:30 and 11:00 shows a single 10:00 row. Slots with no BundleID are
                // always kept.
                this.slotsPrenotazione = new List<SlotPrenotazioneCliente>();
                foreach (var slot in _slotsPrenotazione)
                {
                    // First() compares by reference, so the kept slot is the first object in the
                    // sorted list with that BundleID.
                    bool loadSlot = string.IsNullOrEmpty(slot.BundleID) || _slotsPrenotazione.Where(x => x.BundleID == slot.BundleID).First() == slot;
                    if (loadSlot)
                    {
                        if (!string.IsNullOrEmpty(slot.BundleID))
                            slot.ServiziPrenotati = new List<Servizio> { new Servizio { Nome = slot.NomeServizioBundle, Prezzo = 0 } };
                        this.slotsPrenotazione.Add(slot);
                    }
                }

                // Not awaited; it does any work only on the first successful load in the process.
                ResetNotification();
            }

            this.ActivitySpinner.IsVisible = false;

            CheckAndPrintPrenotazioni();
        }

        async System.Threading.Tasks.Task GetNomiOperatori()
        {
            if (this.utentiOperatori != null)
                return;

            var _response = await App.RestService.GetNomiOperatori(App.Cliente.BottegaAssociata);

            if (_response.IsSuccessStatusCode)
            {
                var json = await _response.Content.ReadAsStringAsync();
                utentiOperatori = Utili.DeserializeJSON<Dictionary<string, string>>(json);
            }

            return;
        }

        /// <summary>
        /// Filters the shared list in place and binds it. The empty list and BeginRefresh come
        /// first so the view takes up the new source.
        /// </summary>
        void CheckAndPrintPrenotazioni()
        {
            this.LabelNoPrenotazioni.IsVisible = true;
            this.listView.IsVisible = true;
            this.listView.ItemsSource = new List<SlotPrenotazioneCliente>();
            this.listView.BeginRefresh();

            // Keeps slots starting no earlier than one hour ago. Example: at 12:00 a slot at 11:15
            // stays and one at 10:59 is dropped until the next fetch.
            slotsPrenotazione = slotsPrenotazione.Where(x => System.DateTime.Compare(x.OraInizio, System.DateTime.Now.AddHours(-1)) >= 0).ToList();

            // When nothing is left, the list is hidden and the "no bookings" label set visible
            // above stays shown.
            if (slotsPrenotazione.Count == 0)
            {
                this.listView.EndRefresh();
                this.listView.IsVisible = false;
                return;
            }

            this.listView.ItemsSource = slotsPrenotazione;
            this.listView.EndRefresh();
            this.LabelNoPrenotazioni.IsVisible = false;
        }


        /// <summary>
        /// The button's CommandParameter holds the slot Id, which is looked up in the bound list to
        /// open the detail page.
        /// </summary>
        async void OnInfo(object sender, System.EventArgs e)
        {
            var _idSlot = (sender as Button).CommandParameter as string;

            SlotPrenotazioneCliente _slotPrenotazione = null;
            foreach (var s in this.listView.ItemsSource as System.Collections.Generic.IEnumerable<SlotPrenotazioneCliente>)
            {
                if (s.Id == _idSlot)
                {
                    _slotPrenotazione = s;
                    break;
                }
            }

            if (_slotPrenotazione != null)
                await this.Navigation.PushAsync(new PrenotazionePage(_slotPrenotazione));
        }
        /// <summary>
        /// Asks for confirmation, then cancels in one of three ways: periodic, single or bundle.
        /// </summary>
        async void OnAnnullato(object sender, System.EventArgs e)
        {
            var _idSlot = (sender as Button).CommandParameter as string;

            SlotPrenotazioneCliente _slotPrenotazione = null;
            foreach (var s in this.listView.ItemsSource as System.Collections.Generic.IEnumerable<SlotPrenotazioneCliente>)
            {
                if (s.Id == _idSlot)
                {
                    _slotPrenotazione = s;
                    break;
                }
            }

            if (_slotPrenotazione == null)
                return;

            // Checked after the lookup but before the dialog, so a cancel already in progress
            // blocks this one.
            if (operazioneInAtto)
                return;

            bool answer = await DisplayAlert("Attenzione", "Sei sicuro di voler annullare questa prenotazione?", "Si", "No");
            if (!answer)
                return;
            operazioneInAtto = true;

            // A periodic appointment is cancelled for its date only. The list is then reloaded
            // from the server, since the server creates the next occurrence.
            if (_slotPrenotazione.Periodico)
            {
                await DisplayAlert("Attenzione", "Il prossimo appuntamento sarà ricreato automaticamente dal sistema.", "Ok");
                var response = await App.RestService.DeletePrenotazionePeriodicaCliente(new SpostaOCancellaAppuntamentoPeriodicoModel { IdAppuntamentoPeriodico = _slotPrenotazione.Id, DataSpostamento = _slotPrenotazione.OraInizio.Date });
                if (response.IsSuccessStatusCode)
                {
                    LocalNotificationService.DeleteNotifiche(_slotPrenotazione);
                    await GetMyPrenotazioni();
                    await DisplayAlert("Successo", "La prenotazione è stata annullata.", "Ok");
                }
                else
                {
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                }
            }
            else if (string.IsNullOrEmpty(_slotPrenotazione.BundleID))
            {
                var response = await App.RestService.DeletePrenotazioneCliente(_slotPrenotazione.Id);
                if (response.IsSuccessStatusCode)
                {
                    this.slotsPrenotazione = this.slotsPrenotazione.Where(x => x.Id != _idSlot).ToList();
                    LocalNotificationService.DeleteNotifiche(_slotPrenotazione);
                    await DisplayAlert("Successo", "La prenotazione è stata annullata.", "Ok");
                }
                else
                {
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                }
            }
            else
            {
                // The bundle is cancelled through the Id of its displayed first slot. Every local
                // slot sharing its BundleID is removed.
                var response = await App.RestService.DeletePrenotazioneBundleCliente(_slotPrenotazione.Id);
                if (response.IsSuccessStatusCode)
                {
                    this.slotsPrenotazione = this.slotsPrenotazione.Where(x => x.BundleID != _slotPrenotazione.BundleID).ToList();
                    LocalNotificationService.DeleteNotifiche(_slotPrenotazione);
                    await DisplayAlert("Successo", "La prenotazione è stata annullata.", "Ok");
                }
                else
                {
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                }

            }
            
            // Cleared whether the server call succeeded or failed.
            operazioneInAtto = false;

            CheckAndPrintPrenotazioni();
        }

        /// <summary>
        /// Sends a fixed five-minute-late notice for the slot whose button was tapped.
        /// </summary>
        async void OnRitardo(object sender, System.EventArgs e)
        {
            var _idSlot = (sender as Button).CommandParameter as string;

            SlotPrenotazioneCliente _slotPrenotazione = null;
            operazioneInAtto = true;

            foreach (var s in this.listView.ItemsSource as System.Collections.Generic.IEnumerable<SlotPrenotazioneCliente>)
            {
                if (s.Id == _idSlot)
                {
                    _slotPrenotazione = s;
                    break;
                }
            }

            if (_slotPrenotazione == null)
            {
                operazioneInAtto = false;
                return;
            }

            // SendMexPrenotazione is async void and not awaited, so the flag below is cleared as
            // soon as the send starts.
            SendMexPrenotazione(_idSlot, "Ritardo 5 minuti!");

            operazioneInAtto = false;
        }

        /// <summary>
        /// Same flow as OnRitardo, with an "on my way" text.
        /// </summary>
        async void OnArrivo(object sender, System.EventArgs e)
        {
            var _idSlot = (sender as Button).CommandParameter as string;

            SlotPrenotazioneCliente _slotPrenotazione = null;
            operazioneInAtto = true;

            foreach (var s in this.listView.ItemsSource as System.Collections.Generic.IEnumerable<SlotPrenotazioneCliente>)
            {
                if (s.Id == _idSlot)
                {
                    _slotPrenotazione = s;
                    break;
                }
            }

            if (_slotPrenotazione == null)
            {
                operazioneInAtto = false;
                return;
            }

            SendMexPrenotazione(_idSlot, "Sto arrivando!");

            operazioneInAtto = false;
        }
        /// <summary>
        /// Asks the client for free text and sends it for the tapped slot.
        /// </summary>
        async void OnMessaggio(object sender, System.EventArgs e)
        {
            var _idSlot = (sender as Button).CommandParameter as string;

            SlotPrenotazioneCliente _slotPrenotazione = null;
            operazioneInAtto = true;

            foreach (var s in this.listView.ItemsSource as System.Collections.Generic.IEnumerable<SlotPrenotazioneCliente>)
            {
                if (s.Id == _idSlot)
                {
                    _slotPrenotazione = s;
                    break;
                }
            }

            if (_slotPrenotazione == null)
            {
                operazioneInAtto = false;
                return;
            }

            string resultMex = await DisplayPromptAsync("Messaggio!", "Inserisci un messaggio da inviare al barbiere per informarlo:" + System.Environment.NewLine, "Invia", "Cancel");

            // A cancelled prompt or empty text sends nothing.
            if (!string.IsNullOrEmpty(resultMex))
            {
                SendMexPrenotazione(_idSlot, resultMex);
            }

            operazioneInAtto = false;
        }

        /// <summary>
        /// Posts the slot Id and text in a MexPrenotazioniModel and shows an alert for success or
        /// failure.
        /// </summary>
        async void SendMexPrenotazione(string id, string messaggio)
        {
            var _response = await App.RestService.SendMexPrenotazione(new MexPrenotazioniModel { slotPrenotazioneID = id, messaggio = messaggio });

            if (_response.IsSuccessStatusCode)
            {
                await DisplayAlert("Inviato!", "Messaggio inviato con successo!", "Ok");
            }
            else
            {
                await DisplayAlert("Errore!", "Attenzione! Qualcosa è andato storto!", "Ok");
            }

        }



        /// <summary>
        /// A one-shot 200 ms timer (the callback returns false) switches the tabbed main page to
        /// its second child. Nothing happens if the main page is not a TabbedPage.
        /// </summary>
        void ButtonPrenotaOra_Clicked(object sender, System.EventArgs e)
            => Device.StartTimer(new System.TimeSpan(0, 0, 0, 0, 200), () =>
            {
                if (Application.Current.MainPage is TabbedPage)
                {
                    var tp = Application.Current.MainPage as TabbedPage;
                    tp.CurrentPage = tp.Children[1];// TABBED PAGE
                }
                return false;
            });


        /// <summary>
        /// The button is disabled while reloading, so repeated taps cannot start overlapping
        /// reloads from it.
        /// </summary>
        async void ButtonRicarica_Clicked(object sender, System.EventArgs e)
        {
            this.ButtonRicarica.IsEnabled = false;

            await GetMyPrenotazioni();

            this.ButtonRicarica.IsEnabled = true;
        }

    }
}
