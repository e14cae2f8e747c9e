/*
 * Confirms a booking for a set of already chosen time slots, either for a customer booking for
 * themselves or for a shop user booking on behalf of a walk-in or an existing customer. The
 * constructor sorts the slots, and the page then shows a summary of the day, start time, duration
 * and services, loading the shop's user record over REST. The reminder buttons and the description
 * field write their values into every slot. The book button sends the whole slot list to one of
 * the booking endpoints and picks the next screen from the HTTP status code.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using barberbooking.Popup;
using barberbooking.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenota3 : ContentPage
    {
        readonly Bottega _bottega;
        readonly List<SlotPrenotazione> _slots;
        /// <summary>
        /// Earliest and latest slots after sorting; the start time, duration and reminder highlight
        /// are all read from these two.
        /// </summary>
        readonly SlotPrenotazione _firstSlot, _lastSlot;
        Dictionary<string, ServizioTempi> servizi;
        Utente utenteBottega;
        /// <summary>
        /// Set while a booking request is in flight, so that repeated taps on the book button are
        /// ignored until the request finishes.
        /// </summary>
        bool operazioneInAtto = false;
        /// <summary>
        /// Null means the shop is booking for a free-text name typed into editor_NomeCompleto, not
        /// for a registered customer.
        /// </summary>
        Utente clienteSelezionatoDaBottega = null;

        public ClientePrenota3(Bottega bottega, List<SlotPrenotazione> slots, Dictionary<string, ServizioTempi> servizi)
        {
            _bottega = bottega;
            // Ordered by hour and then minute of the start time. First and Last below throw on an
            // empty list, so at least one slot is required.
            _slots = slots.OrderBy(x => x.OraInizio.Hour).ThenBy(x => x.OraInizio.Minute).ToList();
            _firstSlot = _slots.First();
            _lastSlot = _slots.Last();
            this.servizi = servizi;

            InitializeComponent();
            Inizializzazione();

            // Modifica layout in base allo stato del focus
            editor_NomeCompleto.Focused += (s, e) => SetLayoutPosition(true);
            editor_Descrizione.Focused += (s, e) => SetLayoutPosition(true);
            editor_NomeCompleto.Unfocused += (s, e) => SetLayoutPosition(false);
            editor_Descrizione.Unfocused += (s, e) => SetLayoutPosition(false);
        }

        /// <summary>
        /// Runs from the constructor without being awaited, so the page can appear while the shop
        /// user is still loading. The spinner stays visible until the request returns.
        /// </summary>
        async void Inizializzazione()
        {
            ActivitySpinner.IsVisible = true;

            //Se il cliente sta prenotando mostra Frame_cliente, se la bottega mostra 'Stack_BottegaInfoNomeCompleto'
            if (App.Utente.TipoUtente != TipoUtente.Cliente)
            {
                stack_BottegaInfoNomeCompleto.IsVisible = true;
                GridNotifiche.IsVisible = false;
            }

            //Stringa che viene mostrata nel riquadro riepilogativo
            string serviziStringa = "";
            // Keys are joined with " - ". For example, "Taglio" and "Barba" give "Taglio - Barba -
            // ", and the Substring then drops the final three characters to leave "Taglio -
            // Barba".
            if (servizi != null)
            {
                AddFotoServizi();
                foreach (string key in servizi.Keys)
                {
                    serviziStringa = serviziStringa + key + " - ";
                }
                serviziStringa = serviziStringa.Substring(0, serviziStringa.Length - 3);
            }

            //Utente dell'esercizio
            string serviceResultUtenteString = await (await App.RestService.GetUtente(_bottega.Username))
                                                                   .Content
                                                                   .ReadAsStringAsync();
            // Stored for later use: its full name goes into the notifications, the calendar event
            // and the Forbidden message when a customer books.
            utenteBottega = Utili.DeserializeJSON<Utente>(serviceResultUtenteString);

            // "d" is the culture's short date pattern. "H:mm" is a 24-hour time without a leading
            // zero, so a 9:05 start shows as "9:05".
            labelGiorno.Text = _firstSlot.OraInizio.ToString("d");
            labelOraInizio.Text = _firstSlot.OraInizio.ToString("H:mm");

            if (_bottega.Settings.NonMostraDurataAppuntamenti)
            {
                labelDurata.IsVisible = false;
            }
            else
            {
                // Minutes from the first slot's start to the last slot's end. A 9:00 start with a
                // last slot ending at 9:45 shows "45".
                spanDurata.Text = _lastSlot.OraFine.Subtract(_firstSlot.OraInizio).TotalMinutes.ToString();
            }
            labelServizi.Text = serviziStringa;

            ActivitySpinner.IsVisible = false;
            ChangeColorNotifiche();
        }
        /// <summary>
        /// Does something only on iOS: on focus it slides the centre layout up 100 units over 50 ms
        /// so the keyboard does not cover the editors, and on unfocus it slides it back.
        /// </summary>
        private void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    CenterStackLayout.TranslateTo(0, -100, 50);
                }
            } else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    CenterStackLayout.TranslateTo(0, 0, 50);
                }
            }
        }
        public async void OnPrenotaClicked(object sender, EventArgs e)
        {
            // A shop user must either pick a customer or type a name. This check comes before the
            // busy guard, so the alert can show even while a request is running.
            if (App.Utente.TipoUtente != TipoUtente.Cliente && clienteSelezionatoDaBottega == null && String.IsNullOrEmpty(editor_NomeCompleto.Text))
            {
                await DisplayAlert("Attenzione", "Inserisci un nome al cliente o selezionane uno", "Ok");
                return;
            }

            // The flag is cleared only at the end of the method, and every branch below reaches
            // that point.
            if (operazioneInAtto) return;
            ActivitySpinner.IsVisible = true;
            prenota_Button.IsEnabled = false;
            operazioneInAtto = true;

            // A null description is stored as an empty string on every slot before any endpoint is
            // called.
            foreach (SlotPrenotazione slot in _slots)
            {
                slot.Descrizione = editor_Descrizione.Text == null ? "" : editor_Descrizione.Text;
            }

            if (App.Utente.TipoUtente != TipoUtente.Cliente)
            {
                //La bottega inserisce la prenotazione per f2f con un cliente
                if (clienteSelezionatoDaBottega == null)
                {
                    // Walk-in booking: the typed name is stored and the username is cleared, so
                    // the slots are not tied to any account.
                    foreach (SlotPrenotazione slot in _slots)
                    {
                        slot.ClienteNomeCompleto = editor_NomeCompleto.Text == null ? "" : editor_NomeCompleto.Text;
                        slot.ClienteUsername = null;
                    }
                }
                else
                {
                    // Only the username is set here. ClienteNomeCompleto keeps whatever value the
                    // slot already had.
                    foreach (SlotPrenotazione slot in _slots)
                    {
                        slot.ClienteUsername = clienteSelezionatoDaBottega.Username;
                    }
                }
                var serviceResult = await App.RestService.RiservaPrenotazioni(_slots);
                if (serviceResult.IsSuccessStatusCode)
                {
                    await DisplayAlert("Successo", "Lo slot è stato riservato.", "Ok");
                    await Navigation.PopToRootAsync(true);
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    await DisplayAlert("Attenzione", "Sembra che non hai i permessi necessari.", "Ok");
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // Only shop users get the choice to force a booking over a conflict.
                    // Confirming calls the forced endpoint with the same slots.
                    var result = (PopupWarning.WarningResult)await Navigation.ShowPopupAsync(new PopupWarning("La tua prenotazione crea un conflitto con altri appuntamenti." + Environment.NewLine + "Vuoi comunque forzare la creazione?", true));
                    if (result.Ok)
                    {
                        serviceResult = await App.RestService.RiservaPrenotazioniForzate(_slots);
                        if (serviceResult.IsSuccessStatusCode)
                        {
                            await DisplayAlert("Successo", "Lo slot è stato riservato.", "Ok");
                            await Navigation.PopToRootAsync(true);
                        }
                        else
                        {
                            await DisplayAlert("Errore", "Qualcosa è andato storto.", "Ok");
                        }
                    }
                    else
                    {
                        // Declining the force option goes back one page, to the slot selection.
                        await Navigation.PopAsync(true);
                    }
                }
                else
                {
                    await DisplayAlert("Errore", "Qualcosa è andato storto.", "Ok");
                }
            }
            else
            {
                // Customer booking. On success, the reminders and the calendar event are based
                // only on the first slot.
                var serviceResult = await App.RestService.AddPrenotazioni(_slots);
                if (serviceResult.IsSuccessStatusCode)
                {
                    //Notifiche in-app
                    LocalNotificationService.AddNotifiche(_firstSlot, utenteBottega.NomeCompleto);

                    await CalendarService.AddEvent(_firstSlot, utenteBottega);

                    if (await DisplayAlert("Ottimo!", "Prenotazione effettuata!" + Environment.NewLine + "Vuoi prenotare ancora per lo stesso giorno?", "Prenota ancora", "No, grazie!"))
                    {
                        // Replaces the intermediate pages with a new booking page for the same
                        // date. For example, [root, A, B, this] becomes [root, New, A, B, this],
                        // then A and B are removed at index 2 until three pages remain, and the
                        // final pop leaves [root, New].
                        Navigation.InsertPageBefore(new ClientePrenota(App.Cliente.BottegaAssociata, _firstSlot.OraInizio.Date, true), Navigation.NavigationStack[1]);
                        while (Navigation.NavigationStack.Count > 3)
                        {
                            Navigation.RemovePage(Navigation.NavigationStack[2]);
                        }
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        // A one-shot 200 ms timer (it returns false) switches the tabbed main page
                        // to its third tab. Meanwhile the pop to root below runs right away.
                        Device.StartTimer(new TimeSpan(0, 0, 0, 0, 200), () =>
                        {
                            if (Application.Current.MainPage is TabbedPage)
                            {
                                TabbedPage tabbedPage = (Application.Current.MainPage as TabbedPage);
                                tabbedPage.CurrentPage = tabbedPage.Children[2];
                            }
                            return false;
                        });
                        await Navigation.PopToRootAsync(true);
                    }
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    await DisplayAlert("Attenzione", "Sembra che non ti è permesso prenotare presso '" + utenteBottega.NomeCompleto + "'!", "Ok");
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
                {
                    await DisplayAlert("Attenzione", "Gentile cliente il salone attiverà il tuo account al più presto," + System.Environment.NewLine + "grazie", "Ok");
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.NotAcceptable)
                {
                    await DisplayAlert("Attenzione", "Hai raggiunto il massimo numero di prenotazioni effettuabili.", "Ok");
                }
                else if (serviceResult.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // The slot was taken by someone else, so the customer goes back to choose
                    // another one.
                    await DisplayAlert("ERRORE", "Qualcuno è stato più veloce di te nella prenotazione.", "Ok");
                    await Navigation.PopAsync(true);
                }
                else
                {
                    await DisplayAlert("Errore", "Qualcosa è andato storto.", "Ok");
                }
            }
            // Resets the busy state on every path through the method, so the button can be used
            // again.
            prenota_Button.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
            operazioneInAtto = false;
        }
        /// <summary>
        /// The chosen minutes come from the CommandParameter of the frame's first gesture
        /// recognizer. A parameter that is not an integer is ignored.
        /// </summary>
        public async void Notifica_Clicked(object sender, EventArgs e)
        {
            var tappedFrame = sender as Frame;
            var tapGestureRecognizer = tappedFrame.GestureRecognizers[0] as TapGestureRecognizer;

            if (!Int32.TryParse(tapGestureRecognizer.CommandParameter as string, out int minutiNotifica))
            {
                return;
            }

            // Every slot gets the same reminder, but the highlight below reads only the first
            // slot.
            foreach(SlotPrenotazione slot in _slots)
            {
                slot.MinutiPrimaReminder = minutiNotifica;
            }

            ChangeColorNotifiche();
        }
        /// <summary>
        /// Only customers see service photos. At most two are shown, taken in dictionary order from
        /// the services that have a non-empty ImageURL.
        /// </summary>
        void AddFotoServizi()
        {
            if (App.Utente.TipoUtente != TipoUtente.Cliente) return;

            List<string> fotoServizi = new List<string>();
            foreach (string key in servizi.Keys)
            {
                ServizioTempi value = servizi[key];
                if (!String.IsNullOrEmpty(value.ImageURL))
                {
                    fotoServizi.Add(value.ImageURL);
                }
            }

            if (fotoServizi.Count > 0)
            {
                // Adds a 150-unit column to hold the photo grid next to the summary.
                gridRiepilogoEFoto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                gridFotoServizi.IsVisible = true;
                fotoServizio1.Source = new UriImageSource
                {
                    Uri = new System.Uri(fotoServizi[0]),
                };
                if (fotoServizi.Count >= 2)
                {
                    // A bad second URL is swallowed here, but frameServizio2 is still made
                    // visible. The first URL has no such try.
                    try
                    {
                        fotoServizio2.Source = new UriImageSource
                        {
                            Uri = new System.Uri(fotoServizi[1]),
                        };
                    } catch (System.Exception) { }
                    frameServizio2.IsVisible = true;
                }
            }
        }
        void ChangeColorNotifiche()
        {
            frame30.BackgroundColor = Xamarin.Forms.Color.Transparent;
            frame60.BackgroundColor = Xamarin.Forms.Color.Transparent;
            frame120.BackgroundColor = Xamarin.Forms.Color.Transparent;
            // Only 30, 60 and 120 have a frame. Any other value, including an unset one, leaves
            // all three frames transparent.
            switch (_firstSlot.MinutiPrimaReminder)
            {
                case 30:
                    frame30.BackgroundColor = Xamarin.Forms.Color.Orange;
                    break;
                case 60:
                    frame60.BackgroundColor = Xamarin.Forms.Color.Orange;
                    break;
                case 120:
                    frame120.BackgroundColor = Xamarin.Forms.Color.Orange;
                    break;
            }
        }
        /// <summary>
        /// The popup returns null when it is dismissed without a choice, and the current selection
        /// is then kept.
        /// </summary>
        async public void OnPrenotaClienteClicked(object sender, EventArgs e)
        {
            UtenteClient cliente = await Navigation.ShowPopupAsync(new PopupSelezionaCliente()) as UtenteClient;
            if (cliente == null)
            {
                return;
            }

            clienteSelezionatoDaBottega = cliente;
            label_NomeCliente.Text = cliente.NomeCompleto;
            image_cliente.Source = cliente.ImageSource;

            stack_BottegaInfoCliente.IsVisible = true;
            stack_BottegaInfoNomeCompleto.IsVisible = false;
        }
        /// <summary>
        /// Goes back to free-text mode. The name already typed in the editor is left in place.
        /// </summary>
        public void OnAnnullaClienteClicked(object sender, EventArgs e)
        {
            clienteSelezionatoDaBottega = null;
            stack_BottegaInfoCliente.IsVisible = false;
            stack_BottegaInfoNomeCompleto.IsVisible = true;
        }
        private void TapGestureRecognizerFotoServizio1_Tapped(object sender, EventArgs e)
        {
        }
        private void TapGestureRecognizerFotoServizio2_Tapped(object sender, EventArgs e)
        {
        }
    }
}
