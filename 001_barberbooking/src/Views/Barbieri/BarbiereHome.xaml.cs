/*
 * Shows a barber's bookings for one selected day, with a strip of 15 dates around that day, the
 * day's booking list loaded from the server and a frame showing how many clients are in the queue.
 * ModificaData is the routine every path goes through: it sets the current day, marks the matching
 * date in the strip, rewrites the header, loads and sorts the slots and then asks for the queue
 * size. The handlers for served, delete, call, move and info each find the tapped slot by matching
 * its Id in the list's ItemsSource. The served, delete, move and profile handlers share the
 * operazioneInAtto flag so that repeated taps return early. A 60-second timer reloads the barber
 * and the same day for as long as the main page is a TabPageBarbiere.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Popup;
using barberbooking.Views.Botteghe;
using barberbooking.Views.Botteghe.Checkout;
using barberbooking.Views.Clienti;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;

namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarbiereHome : ContentPage
    {
        /// <summary>
        /// Day currently shown. Every server query for bookings, queue, delete and navigation uses
        /// it, and it is compared for exact equality with the strip dates.
        /// </summary>
        DateTime data;
        /// <summary>
        /// Items of the horizontal date strip. CreazioneDateGrafica clears and refills this same
        /// instance, so the bound collection view follows the changes without being rebound.
        /// </summary>
        TrulyObservableCollection<BottegaHome.DataBottegaHome> date = new TrulyObservableCollection<BottegaHome.DataBottegaHome>();
        /// <summary>
        /// Set while an operation awaits the server or a popup. Handlers that check it return early
        /// so the same booking is not processed twice by quick repeated taps.
        /// </summary>
        bool operazioneInAtto = false;
        /// <summary>
        /// Being static, it is shared by every instance of the page, so only the very first
        /// ModificaData call in the process forces the hide-and-scroll behaviour when the day is
        /// unchanged.
        /// </summary>
        static bool firstTimeModificaData = true; //Non ha un vero e proprio senso ma serve perchè la prima volta che torno in barbiere home da fare un modifica data se il giorno è lo stesso di prima query al server non la lancio

        public BarbiereHome()
        {
            InitializeComponent();
            // Item templates are built in code; each booking cell receives this page as root.
            this.collectionData.ItemTemplate = this.TemplateData();
            this.listView.ItemTemplate = new DataTemplate(() => new CellaPrenotazione { root = this }.LoadDataTemplate());

            // Picking a date here opens ClientePrenota for the barber's first shop, Botteghe[0],
            // on the chosen date.
            this.datePickerSpostamento.DateSelected += async (object o, DateChangedEventArgs e) => await Navigation.PushAsync(new ClientePrenota(App.Barbiere.Botteghe[0], this.datePickerSpostamento.Date));
            // The day picker goes through ModificaData like the other ways of changing day, so
            // selection, header and list stay in step.
            this.datePickerData.DateSelected += async (object o, DateChangedEventArgs e) => await this.ModificaData(this.datePickerData.Date);
            this.Inizializzazione();

        }

        public void Inizializzazione()
        {
            // Today at midnight with Kind Utc. DateTime equality compares ticks only, so this
            // still matches strip entries for the same calendar day.
            this.data = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, DateTimeKind.Utc);
            this.collectionData.ItemsSource = this.date;

            // Returning true keeps the timer running every 60 seconds. Returning false stops it
            // for good once the main page is no longer a TabPageBarbiere. The reload is posted to
            // the main thread because ModificaData updates controls.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                if (Application.Current.MainPage is TabPageBarbiere)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.GetMyBarbiere();
                    });

                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The status bar service may not be registered, hence the null checks below; the
            // colour follows the OS theme, black when dark and white otherwise.
            IStatusBarChangeColor statusbar = DependencyService.Get<IStatusBarChangeColor>();
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            { //Check android + scherma impostato su telefono
                if (statusbar != null)
                    statusbar.SetStatusBarColor(Color.Black, false);
            }
            else
            {
                if (statusbar != null)
                    statusbar.SetStatusBarColor(Color.White, true);
            }
        }

        private async Task GetMyBarbiere()
        {
            // On a failed response nothing changes: App.Barbiere keeps its old value and the list
            // is not reloaded.
            HttpResponseMessage risposta = await App.RestService.GetMyBarbiere(App.Utente.Username);
            if (risposta.IsSuccessStatusCode)
            {
                App.Barbiere = Utili.DeserializeJSON<Barbiere>(await risposta.Content.ReadAsStringAsync());
                // Reloads the same day, so after the first call ModificaData neither hides the
                // queue frame nor scrolls, and the user's place in the list is kept during timer
                // refreshes.
                await this.ModificaData(this.data);
            }
        }

        private async void ImageButtonLeft_Clicked(object sender, EventArgs e)
        {
            // The strip is rebuilt before ModificaData so its selection loop finds the new day.
            // Example: with data on the 10th, a left tap builds the 2nd to the 16th and then marks
            // the 9th.
            this.CreazioneDateGrafica(this.data.AddDays(-1));
            await this.ModificaData(this.data.AddDays(-1));
        }

        private async void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            this.CreazioneDateGrafica(this.data.AddDays(1));
            await this.ModificaData(this.data.AddDays(1));
        }

        /// <summary>
        /// Fills the strip with days from dataCentrale minus 7 to plus 7 inclusive, 15 entries, so
        /// the central day sits at index 7. Example: center on the 10th gives the 3rd through the
        /// 17th.
        /// </summary>
        private void CreazioneDateGrafica(DateTime dataCentrale)
        {
            this.date.Clear();
            for (DateTime d = dataCentrale.AddDays(-7); d.CompareTo(dataCentrale.AddDays(7)) <= 0; d = d.AddDays(1))
            {
                this.date.Add(new BottegaHome.DataBottegaHome(d)); //Nuova data
            }
            // One-shot timer (it returns false) that waits a second before centering index 7,
            // giving the collection view time to lay out the new items.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                //Caricamento completato
                this.collectionData.ScrollTo(7, -1, ScrollToPosition.Center, true);
                return false;
            });
        }

        private async Task ModificaData(DateTime nuovaData)
        {
            // True when the day changes or on the very first call. In that case the queue frame is
            // hidden until the queue query shows it again, and the list is scrolled to the next
            // booking.
            bool spostaAPrenotazioneCorrente = false;
            if (this.data != nuovaData || firstTimeModificaData)
            {
                this.frameCode.IsVisible = false;
                spostaAPrenotazioneCorrente = true;
            }
            firstTimeModificaData = false;
            this.data = nuovaData;

            foreach (BottegaHome.DataBottegaHome d in this.date)
            {
                // Exact tick comparison: only a strip entry equal to this.data, including time of
                // day, is marked selected.
                if (d.Data.CompareTo(this.data) == 0)
                {
                    d.Selezionata = true;
                }
                else
                {
                    d.Selezionata = false;
                }
            }

            // Month name, day and weekday in the current culture with the first letter uppercased.
            // For example, under an Italian culture "giugno, 10 lunedì" becomes "Giugno, 10
            // lunedì".
            string s = this.data.ToString("MMMM, dd dddd");
            this.label_giorno.Text = s.Substring(0, 1).ToUpper() + s.Substring(1);

            // Shows the list's refresh indicator until EndRefresh. The Unauthorized branch returns
            // before EndRefresh and before the queue query.
            this.listView.BeginRefresh();
            HttpResponseMessage risposta;
            risposta = await App.RestService.GetPrenotazioniBarbiere(this.data);
            if (risposta.IsSuccessStatusCode)
            {
                string str = await risposta.Content.ReadAsStringAsync();
                List<SlotPrenotazioneViewClient> slots = Utili.DeserializeJSON<List<SlotPrenotazioneViewClient>>(str);
                slots = slots.OrderBy(x => x.OraInizio).ToList(); //Perchè il server fa una cosa strana con veloicità pazzesca e li mette su due es 9:20 e 9:00 (ve lo giuro)
                this.listView.ItemsSource = slots;

                if (spostaAPrenotazioneCorrente)
                {
                    //Scrollo al primo appuntamento che non sia passato
                    this.listView.ScrollTo(slots.Where(x => x.OraInizio.CompareTo(DateTime.Now) >= 0).FirstOrDefault(), ScrollToPosition.Start, true);
                }

            }
            else
            {
                if (risposta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // An expired session shows the alert and hands control to the App's
                    // OnStartCalling without touching the list further.
                    await DisplayAlert("Attenzione", "Sei stato troppo tempo inattivo!", "Ok");
                    ((App)Application.Current).OnStartCalling();
                    return;
                }
                else
                    this.listView.ItemsSource = new List<SlotPrenotazioneViewClient>();
            }
            this.listView.EndRefresh();

            // The queue frame is shown with the count only when the queue has at least one entry.
            // On zero or on failure the frame keeps its earlier visibility, which is hidden if the
            // day changed.
            risposta = await App.RestService.GetCodeBarbiere(this.data);
            if (risposta.IsSuccessStatusCode)
            {
                string str = await risposta.Content.ReadAsStringAsync();
                List<Coda> coda = Utili.DeserializeJSON<List<Coda>>(str);
                if(coda.Count > 0)
                {
                    this.frameCode.IsVisible = true;
                    this.labelUtentiCoda.Text = coda.Count.ToString();
                }
            }
        }

        private async void OnInfo(object sender, EventArgs e)
        {
            // The button's CommandParameter carries the slot Id. If no slot in the current list
            // matches, nothing opens.
            string id = (sender as Button).CommandParameter as string;
            IEnumerable<SlotPrenotazione> slots = this.listView.ItemsSource as IEnumerable<SlotPrenotazione>;
            foreach (SlotPrenotazione slot in slots)
            {
                if (slot.Id == id)
                {
                    await this.Navigation.PushAsync(new PrenotazionePage(slot));
                    break;
                }
            }
        }

        private async void OnServito(object sender, EventArgs e)
        {
            string id = (sender as Button).CommandParameter as string;
            // Checked before the lookup; the flag is only set after the user confirms.
            if (this.operazioneInAtto)
                return;

            //Posso cercare il mio slot in questione
            IEnumerable<SlotPrenotazioneViewClient> slots = this.listView.ItemsSource as IEnumerable<SlotPrenotazioneViewClient>;
            SlotPrenotazione slotPrenotazione = null;
            foreach (SlotPrenotazione slot in slots)
            {
                if (slot.Id == id)
                {
                    slotPrenotazione = slot;
                    break;
                }
            }

            if (slotPrenotazione == null)
                return;


            // An already served slot is rejected locally without any server call.
            if (slotPrenotazione.Servita)
            {
                await DisplayAlert("Attenzione", "Appuntamento già servito!", "Ok");
                return;
            }

            if (!await DisplayAlert("Attenzione", "Sei sicuro di aver servito questa prenotazione?", "Si", "No"))
                return;

            this.operazioneInAtto = true;
            // The slot's shop is fetched to read its settings, which decide between checking out
            // directly and opening the checkout page.
            Bottega bottega = Utili.DeserializeJSON<Bottega>(await (await App.RestService.GetMyBottega(slotPrenotazione.Bottega)).Content.ReadAsStringAsync());
            CheckoutPrenotazioneModel checkoutPrenotazioneModel = new CheckoutPrenotazioneModel()
            {
                Id = id,
                UsernameBottega = slotPrenotazione.Bottega,
                Periodico = slotPrenotazione.Periodico,
                DataPeriodico = slotPrenotazione.OraInizio.Date,
                CifrePagamenti = new CifrePagamento()
                {
                    Carta = 0,
                    Contanti = 0
                }
            };
            // When the shop records neither prices nor products, the booking is checked out at
            // once with no products, zero card and cash amounts, and every booked service credited
            // to the slot's barber.
            if (!bottega.Settings.ServitoConPrezzi && !bottega.Settings.ServitoConProdotti)
            {
                checkoutPrenotazioneModel.Prodotti = new List<ProdottoQuantita>();
                checkoutPrenotazioneModel.Servizi = slotPrenotazione.ServiziPrenotati.Select(x => new ServizioOperatore() { Servizio = x, Operatore = slotPrenotazione.Barbiere }).ToList<ServizioOperatore>();
                HttpResponseMessage risposta2 = await App.RestService.CheckoutPrenotazione(checkoutPrenotazioneModel);
                // Unauthorized, PaymentRequired and unlisted codes end without any message.
                switch (risposta2.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                    case HttpStatusCode.OK:
                        // Builds a warning with a points line when the client crossed the
                        // threshold and one line per stock item below threshold. Example: 50
                        // points plus "Gel" yields two lines; the popup appears only when at least
                        // one line exists.
                        CheckoutPrenotazioneResponseModel responseModel = Utili.DeserializeJSON<CheckoutPrenotazioneResponseModel>(await risposta2.Content.ReadAsStringAsync());
                        string alert = "";
                        if (responseModel.AlertSogliaPunti)
                            alert += "Il cliente ha raggiunto: " + responseModel.PuntiCliente.ToString() + " punti." + Environment.NewLine;
                        if (responseModel.AlertSogliaMagazzino != null)
                        {
                            foreach (string str in responseModel.AlertSogliaMagazzino)
                                alert += str + " sotto soglia!" + Environment.NewLine;
                        }
                        if(!string.IsNullOrEmpty(alert))
                            this.Navigation.ShowPopup(new PopupWarning(alert, true));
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
                    default:
                        break;
                }
            }
            else
            {
                //Devo andare alla checkout page
                await this.Navigation.PushAsync(new CheckoutServiziPage(checkoutPrenotazioneModel, slotPrenotazione, new List<Utente>() { App.Utente }, bottega.ServiziTempi));
            }

            this.operazioneInAtto = false;
        }

        private async void OnEliminato(object sender, EventArgs e)
        {
            string id = (sender as Button).CommandParameter as string;

            //Posso cercare il mio slot in questione
            IEnumerable<SlotPrenotazioneViewClient> slots = this.listView.ItemsSource as IEnumerable<SlotPrenotazioneViewClient>;
            // Unlike OnServito, the flag is checked after the lookup and before confirmation.
            SlotPrenotazione slotPrenotazione = null;
            foreach (SlotPrenotazione slot in slots)
            {
                if (slot.Id == id)
                {
                    slotPrenotazione = slot;
                    break;
                }
            }

            if (slotPrenotazione == null)
                return;

            if (this.operazioneInAtto)
                return;

            bool risultato = await DisplayAlert("Attenzione", "Sei sicuro di voler eliminare questa prenotazione?", "Si", "No");
            if (!risultato)
                return;

            String messaggio;
            // Cancelling the prompt does not stop the deletion; whatever the prompt returns is
            // sent as Notifica.
            messaggio = await this.DisplayPromptAsync("Attenzione!", "Inserisci un messaggio da inviare al cliente per informarlo:" + Environment.NewLine, "Invia", "Cancel");

            this.operazioneInAtto = true;
            HttpResponseMessage risposta = await App.RestService.DeletePrenotazioneBottega(new DeletePrenotazioneBottegaModel()
            {
                IdSlot = id,
                UsernameBottega = slotPrenotazione.Bottega,
                Periodico = slotPrenotazione.Periodico,
                DataPeriodico = data,
                Notifica = messaggio
            });
            // Success and unlisted codes show no message; in every case the flag is cleared and
            // the day reloaded so the list reflects the server.
            switch (risposta.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    await DisplayAlert("Attenzione", "La prenotazione sembra non esistere nel database.", "Ok");
                    break;
                case HttpStatusCode.Forbidden:
                    await DisplayAlert("Attenzione", "Non hai i permessi per effettuare questa operazione!", "Ok");
                    break;
                case HttpStatusCode.BadRequest:
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                    break;
                default:
                    break;
            }
            this.operazioneInAtto = false;
            await this.ModificaData(this.data);
        }

        private async void OnChiama(object sender, EventArgs e)
        {
            string id = (sender as Button).CommandParameter as string;

            //Posso cercare il mio slot in questione
            IEnumerable<SlotPrenotazioneViewClient> slots = this.listView.ItemsSource as IEnumerable<SlotPrenotazioneViewClient>;
            SlotPrenotazione slotPrenotazione = null;
            foreach (SlotPrenotazione slot in slots)
            {
                if (slot.Id == id)
                {
                    slotPrenotazione = slot;
                    break;
                }
            }

            if (slotPrenotazione == null)
                return;

            HttpResponseMessage risposta;
            // No operazioneInAtto guard here; the client's phone number is read from the user
            // record for the slot's ClienteUsername.
            risposta = await App.RestService.GetUtente(slotPrenotazione.ClienteUsername);
            if (risposta.IsSuccessStatusCode)
            {
                string str = await risposta.Content.ReadAsStringAsync();
                Utente utente = Utili.DeserializeJSON<Utente>(str);
                // 0 means the dialer opened, 1 means the device cannot place calls and 2 means any
                // other exception; the switch below turns these into messages.
                int worked = 0;
                try
                {
                    PhoneDialer.Open(utente.Telefono);
                }
                catch (FeatureNotSupportedException)
                {
                    //Phone Dialer is not supported on this device.
                    worked = 1;
                }
                catch (Exception)
                {
                    // Other error has occurred.
                    worked = 2;
                }

                switch (worked)
                {
                    case 1:
                        await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
                        break;
                    case 2:
                        await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
                        break;
                    default:
                        break;
                }
            }
            else
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
        }

        private async void OnSpostato(object sender, EventArgs e)
        {
            string id = (sender as Button).CommandParameter as string;

            //Posso cercare il mio slot in questione
            IEnumerable<SlotPrenotazioneViewClient> slots = this.listView.ItemsSource as IEnumerable<SlotPrenotazioneViewClient>;
            SlotPrenotazione slotPrenotazione = null;
            foreach (SlotPrenotazione slot in slots)
            {
                if (slot.Id == id)
                {
                    slotPrenotazione = slot;
                    break;
                }
            }
            if (slotPrenotazione == null)
                return;
            if (this.operazioneInAtto)
                return;


            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler spostare questa prenotazione?", "Si", "No"))
                return;

            this.operazioneInAtto = true;
            try
            {
                // The popup returns null when dismissed, true when the booking must move to
                // another shop, and false when the popup itself has already changed the booking.
                object result = await this.Navigation.ShowPopupAsync(new PopupSpostaPrenotazione(slotPrenotazione, new List<string>() { App.Utente.Username }));
                if (result == null)
                {
                    this.operazioneInAtto = false;
                    return;
                }
                if ((bool)result == true)
                {
                    //Nuova bottega
                    TimeSpan time = slotPrenotazione.OraFine.Subtract(slotPrenotazione.OraInizio);
                    Bottega bottega = Utili.DeserializeJSON< Bottega>(await (await App.RestService.GetMyBottega(slotPrenotazione.Bottega)).Content.ReadAsStringAsync());
                    await this.Navigation.PushAsync(new ClientePrenota2(bottega, this.data.Date, (int)time.TotalMinutes, slotPrenotazione));
                }
                else
                { 
                    await DisplayAlert("Fatto!", "Prenotazione modificata con successo!" + Environment.NewLine + "Una notifica è stata inviata al cliente", "Ok");
                    await this.ModificaData(this.data);
                }
            }
            catch (Exception)
            {
                this.operazioneInAtto = false;
            }
            this.operazioneInAtto = false;
        }

        private async void ButtonSlots_Clicked(object sender, EventArgs e)
        {
            // With no shops the button does nothing.
            if (App.Barbiere.Botteghe.Count == 0)
                return;

            string scelta = App.Barbiere.Botteghe[0]; //Solo una bottega posseduta
            if (App.Barbiere.Botteghe.Count > 1)
            {
                // With several shops the user picks one; cancelling returns the cancel label,
                // which is why "Annulla" is checked along with null or empty.
                scelta = await DisplayActionSheet("Scegli salone", "Annulla", null, App.Barbiere.Botteghe.ToArray());
            }
            if (string.IsNullOrEmpty(scelta) || scelta == "Annulla")
                return;
            await this.Navigation.PushAsync(new ClientePrenota(scelta, this.data.Date));
        }

        private void TapGestureRecognizerLabelGiorno_Tapped(object sender, EventArgs e)
        {
            // The day picker is hidden, so it is made visible just long enough for Focus to open
            // its dialog; the chosen date then arrives through the DateSelected handler set in the
            // constructor.
            this.datePickerData.IsVisible = true;
            this.datePickerData.Focus();
            this.datePickerData.IsVisible = false;
        }

        private async void ButtonCode_Clicked(object sender, EventArgs e)
        {
            // Opens the queue page for the day on screen.
            await Navigation.PushAsync(new CodePage(this.data));
        }

        private async void ButtonSlotGiorno_Clicked(object sender, EventArgs e)
        {
            // Opens the day's slot page for the day on screen.
            await Navigation.PushAsync(new BarbiereSlotGiorno(this.data));
        }

        private async void ButtonFrameData_Tapped(object sender, EventArgs e)
        {
            // Each strip item's button carries its DateTime as CommandParameter; the strip is not
            // rebuilt, only the selection moves.
            DateTime data2 = (DateTime)(sender as Button).CommandParameter;
            await this.ModificaData(data2);
        }

        private async void LabelCliente_Tapped(object sender, EventArgs e)
        {
            if (this.operazioneInAtto)
                return;
            this.operazioneInAtto = true;

            // The client's username comes from the label's first gesture recognizer.
            string usernameCliente = (((Label)sender).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string;
            HttpResponseMessage risposta = await App.RestService.GetMyCliente(usernameCliente);
            // The profile opens only if both the client record and the user record load; on any
            // other result the flag is cleared at the end and nothing opens.
            if (risposta.IsSuccessStatusCode)
            {
                string str = await risposta.Content.ReadAsStringAsync();
                Cliente cliente = Utili.DeserializeJSON<Cliente>(str);
                if (cliente == null)
                {
                    this.operazioneInAtto = false;
                    return;
                }
                risposta = await App.RestService.GetUtente(usernameCliente);
                if (risposta.IsSuccessStatusCode)
                {
                    string str2 = await risposta.Content.ReadAsStringAsync();
                    Utente utente = Utili.DeserializeJSON<Utente>(str2);
                    // Cleared before pushing so the page is not blocked while the profile is open.
                    this.operazioneInAtto = false;
                    await this.Navigation.PushAsync(new ClienteProfilo(utente, cliente));
                }
            }
            this.operazioneInAtto = false;
        }

        private void ButtonMexPrenotazione_Clicked(object sender, EventArgs e)
        {
            // Same lookup as LabelCliente_Tapped, but on an Image. The push here is not awaited.
            string usernameCliente = (((Image)sender).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string;
            this.Navigation.PushAsync(new BottegaMexPrenotazionePage(usernameCliente));
        }
    }
}
