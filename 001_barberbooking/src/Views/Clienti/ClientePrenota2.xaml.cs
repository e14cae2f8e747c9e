/*
 * Shows the free times of one shop day as tappable choices and lets the user step to other days,
 * join the day's queue, or pick a time. Every appearing and every day change runs CaricaSlots. It
 * loads operator names once, then asks for the slots of _giorno, merges slots that share a
 * BundleID into one SceltaSlot, and fills the list, its captions and the per-operator messages.
 * _giorno is the state they share: CaricaSlots reads it before and after its await, so only the
 * latest day's answer is shown. operazioneInAtto blocks new taps while a move is being sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using BarberBooking.Domain.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    /// <summary>
    /// Step 3 of booking: the free times of one day for the chosen services (or for a number of
    /// minutes), loaded with GetSlotsFittizi. A tap goes on to ClientePrenota3 or, when a booking
    /// is being moved, moves it there with SpostaPrenotazione.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenota2 : ContentPage
    {
        /// <summary>
        /// One choice of the list: the slots booked together (the phases of a bundle share a
        /// BundleID) and their caption.
        /// </summary>
        private class SceltaSlot
        {
            /// <summary>
            /// Slots are added in OraInizio order, so Slots[0] is the earliest phase; the caption,
            /// the bundle lookup and the move all read it.
            /// </summary>
            public List<SlotPrenotazione> Slots { get; } = new List<SlotPrenotazione>();
            public string Orario { get; set; }
            public string Operatore { get; set; }
        }

        private readonly Bottega _bottega;
        private DateTime _giorno;
        /// <summary>
        /// Null when built with a number of minutes; CaricaSlots then sends an empty service list.
        /// </summary>
        private readonly Dictionary<string, ServizioTempi> _servizi;
        /// <summary>
        /// Stays 0 when built with services.
        /// </summary>
        private readonly int _minuti;
        /// <summary>
        /// Set only by the moving constructor; when it is not null, Slot_Tapped moves this booking
        /// instead of opening ClientePrenota3.
        /// </summary>
        private readonly SlotPrenotazione _slotDaSpostare;
        /// <summary>
        /// Null unless PassaInfoGiorniWithInfo was called; ButtonGiorno_Clicked then steps day by
        /// day.
        /// </summary>
        private GetGiorniLavoroModelResponse giorniWithInfo;
        /// <summary>
        /// Stays null if the names request fails, so the next CaricaSlots asks again and
        /// NomeOperatore shows usernames meanwhile.
        /// </summary>
        private Dictionary<string, string> nomiOperatori;
        private bool operazioneInAtto = false;

        public ClientePrenota2(Bottega bottega, DateTime giorno, Dictionary<string, ServizioTempi> servizi)
        {
            _bottega = bottega;
            // Only the date is kept, so the comparisons with the working days and with
            // DateTime.Today work on whole days.
            _giorno = giorno.Date;
            _servizi = servizi;
            InitializeComponent();
        }

        public ClientePrenota2(Bottega bottega, DateTime giorno, int minuti)
        {
            _bottega = bottega;
            _giorno = giorno.Date;
            _minuti = minuti;
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to the minutes constructor runs InitializeComponent first, so labelSottotitolo
        /// exists when its text is set here.
        /// </summary>
        public ClientePrenota2(Bottega bottega, DateTime giorno, int minuti, SlotPrenotazione slotDaSpostare) : this(bottega, giorno, minuti)
        {
            _slotDaSpostare = slotDaSpostare;
            labelSottotitolo.Text = "Scegli il nuovo orario della prenotazione";
        }

        /// <summary>
        /// The working days already loaded by ClientePrenota1: the arrows then move between them
        /// only, instead of day by day.
        /// </summary>
        public void PassaInfoGiorniWithInfo(GetGiorniLavoroModelResponse giorniWithInfo)
        {
            this.giorniWithInfo = giorniWithInfo;
        }

        /// <summary>
        /// Loads on every appearing, so coming back from ClientePrenota3 after a conflict shows
        /// the times still free.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CaricaSlots();
        }

        private async void CaricaSlots()
        {
            ActivitySpinner.IsVisible = true;
            // The weekday, day and month name are written in the current culture.
            labelGiorno.Text = _giorno.ToString("dddd d MMMM");
            // Emptied first, so the previous day's times cannot be tapped while the new ones load.
            collectionSlots.ItemsSource = null;
            labelMessaggi.IsVisible = false;

            if (nomiOperatori == null)
            {
                HttpResponseMessage responseNomi = await App.RestService.GetNomiOperatori(_bottega.Username);
                if (responseNomi.IsSuccessStatusCode)
                    nomiOperatori = Utili.DeserializeJSON<Dictionary<string, string>>(await responseNomi.Content.ReadAsStringAsync());
            }

            // Example: the user taps next twice quickly; the first call's copy holds the old day,
            // _giorno has moved on, and that call returns without touching the page.
            DateTime giornoRichiesto = _giorno;
            HttpResponseMessage response = await App.RestService.GetSlotsFittizi(new SlotsFittiziModel
            {
                Bottega = _bottega.Username,
                Giorno = _giorno,
                Servizi = _servizi == null ? new List<string>() : _servizi.Keys.ToList(),
                MinutiSlot = _minuti
            });

            // A newer request for another day has taken over.
            if (giornoRichiesto != _giorno)
                return;

            // The list stays empty after the alert; the next appearing or day change tries again.
            if (!response.IsSuccessStatusCode)
            {
                ActivitySpinner.IsVisible = false;
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
                return;
            }

            ReturnSlotsFittiziModel risultato = Utili.DeserializeJSON<ReturnSlotsFittiziModel>(await response.Content.ReadAsStringAsync());
            // Decides the caption form, the holiday messages and whether the queue button shows.
            bool cliente = App.Utente.TipoUtente == TipoUtente.Cliente;

            List<SceltaSlot> scelte = new List<SceltaSlot>();
            foreach (SlotPrenotazione slot in risultato.SlotsPrenotazione.OrderBy(x => x.OraInizio))
            {
                // A slot with no BundleID always starts its own choice. Example: A 9:00 bundle X,
                // B 9:30 without a bundle, C 10:00 bundle X give two choices, [A, C] and [B].
                SceltaSlot scelta = string.IsNullOrEmpty(slot.BundleID) ? null : scelte.FirstOrDefault(x => x.Slots[0].BundleID == slot.BundleID);
                if (scelta == null)
                {
                    scelta = new SceltaSlot();
                    scelte.Add(scelta);
                }
                scelta.Slots.Add(slot);
            }
            foreach (SceltaSlot scelta in scelte)
            {
                // Example: [A 9:00-9:30, C 10:00-10:45] gives "9:00 - 10:45", because the end is
                // the latest OraFine; a client of a shop with the start-only setting sees "9:00".
                scelta.Orario = scelta.Slots[0].OraInizio.ToString("H:mm");
                // The shop may show its clients the start time only.
                if (!(cliente && _bottega.Settings.MostraSoloOraInizioSlotPrenotazioneCliente))
                    scelta.Orario += " - " + scelta.Slots.Max(x => x.OraFine).ToString("H:mm");
                // Distinct lists an operator who serves several phases only once.
                scelta.Operatore = string.Join(", ", scelta.Slots.Select(x => NomeOperatore(x.Barbiere)).Distinct());
            }
            collectionSlots.ItemsSource = scelte;

            List<string> messaggi = new List<string>();
            // Any message type not handled by the switch adds no line.
            foreach (KeyValuePair<string, ReturnSlotsFittiziModel.TipoMessaggio> messaggio in risultato.Messaggi)
            {
                switch (messaggio.Value)
                {
                    case ReturnSlotsFittiziModel.TipoMessaggio.Ferie:
                        // Operators on holiday are shown to clients only if the shop wants it.
                        if (!cliente || _bottega.Settings.VisualizzazioneOperatoriInFerie)
                            messaggi.Add(NomeOperatore(messaggio.Key) + " è in ferie");
                        break;
                    case ReturnSlotsFittiziModel.TipoMessaggio.NoServizio:
                        messaggi.Add(NomeOperatore(messaggio.Key) + " non effettua i servizi scelti");
                        break;
                    case ReturnSlotsFittiziModel.TipoMessaggio.Pieno:
                        messaggi.Add(NomeOperatore(messaggio.Key) + " non ha più orari liberi");
                        break;
                }
            }
            labelMessaggi.Text = string.Join(Environment.NewLine, messaggi);
            labelMessaggi.IsVisible = messaggi.Count > 0;
            // A full day: the client may wait in the queue for it (CodaPage).
            buttonCoda.IsVisible = cliente;

            ActivitySpinner.IsVisible = false;
        }

        private string NomeOperatore(string username)
        {
            // Falls back to the username, null included, when no non-empty name is known for it.
            if (username != null && nomiOperatori != null && nomiOperatori.TryGetValue(username, out string nome) && !string.IsNullOrEmpty(nome))
                return nome;
            return username;
        }

        private void ButtonGiorno_Clicked(object sender, EventArgs e)
        {
            // Any sender other than the next button counts as the previous button.
            int verso = sender == buttonGiornoSuccessivo ? 1 : -1;
            DateTime giorno = _giorno.AddDays(verso);

            if (giorniWithInfo?.Giorni != null)
            {
                // With the working days known, the nearest listed day in that direction is chosen.
                // Example: _giorno the 10th, days 8, 12 and 15: next gives the 12th, previous the
                // 8th; with no such day nothing happens.
                List<DateTime> giorni = giorniWithInfo.Giorni.Select(x => x.Date).Where(x => verso > 0 ? x > _giorno : x < _giorno).OrderBy(x => x).ToList();
                if (giorni.Count == 0)
                    return;
                giorno = verso > 0 ? giorni.First() : giorni.Last();
            }

            // Past days are never loaded, whether the day came from the list or from adding one
            // day.
            if (giorno < DateTime.Today)
                return;

            _giorno = giorno;
            CaricaSlots();
        }

        /// <summary>
        /// Queues the client for the day with any operator, for as long as the longest operator
        /// takes for the chosen services.
        /// </summary>
        private async void ButtonCoda_Clicked(object sender, EventArgs e)
        {
            // Each service counts the slowest operator's time, and the services are summed.
            // Example: {op1: 30, op2: 40} and {op1: 20} give 40 + 20 = 60. DefaultIfEmpty(0) makes
            // a service with no operator times count 0 instead of making Max throw.
            int minuti = _servizi.Values.Sum(x => x.BarbieriTempoMinuti.Values.DefaultIfEmpty(0).Max());
            await Navigation.PushAsync(new CodaPage(null, minuti, _giorno));
        }

        private async void Slot_Tapped(object sender, EventArgs e)
        {
            // The tapped view's BindingContext is the SceltaSlot item from ItemsSource.
            SceltaSlot scelta = (sender as BindableObject).BindingContext as SceltaSlot;
            if (scelta == null || operazioneInAtto)
                return;

            if (_slotDaSpostare == null)
            {
                await Navigation.PushAsync(new ClientePrenota3(_bottega, scelta.Slots, _servizi));
                return;
            }

            // The question shows only the first slot's start time.
            if (!await DisplayAlert("Attenzione", "Vuoi spostare la prenotazione a " + _giorno.ToString("d") + " alle " + scelta.Slots[0].OraInizio.ToString("H:mm") + "?", "Si", "No"))
                return;

            // Set only after the user confirms, so answering No leaves taps enabled.
            operazioneInAtto = true;
            ActivitySpinner.IsVisible = true;

            // Only the first slot's operator and times are copied. _slotDaSpostare itself is
            // changed before the request, so it keeps these values whatever the answer.
            _slotDaSpostare.Barbiere = scelta.Slots[0].Barbiere;
            _slotDaSpostare.OraInizio = scelta.Slots[0].OraInizio;
            _slotDaSpostare.OraFine = scelta.Slots[0].OraFine;

            HttpResponseMessage response = await App.RestService.SpostaPrenotazione(_slotDaSpostare);
            ActivitySpinner.IsVisible = false;
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("Fatto!", "Prenotazione modificata con successo!" + Environment.NewLine + "Una notifica è stata inviata al cliente", "Ok");
                await Navigation.PopAsync();
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                await DisplayAlert("Attenzione", "Qualcuno è stato più veloce di te nella prenotazione.", "Ok");
                // Reloading the day drops the time that was just taken.
                CaricaSlots();
            }
            else
            {
                await DisplayAlert("Errore", "Qualcosa è andato storto.", "Ok");
            }
            // Reached after every answer, the successful pop included.
            operazioneInAtto = false;
        }
    }
}
