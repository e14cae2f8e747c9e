/*
 * Shows and edits per-barber working time ranges for one of three cases: selected calendar dates,
 * selected weekdays, or a single list of extra service hours. Each constructor records the case
 * and the slot dictionary, then starts Inizializzazione, which fills in display names and missing
 * barber keys before building the grid. RefreshGridSlots rebuilds every control from slots on each
 * change, and the pickers and buttons write straight back into that dictionary. Button_Invia
 * checks ordering with CheckAccavallamentoSlotsBarbieri and sends the request that matches the
 * case. ToolBarChiudi marks the weekdays closed, and the back button reloads App.Bottega before
 * leaving.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using barberbooking.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaModifyOrario : ContentPage {

        /// <summary>
        /// Set once by the constructor that ran; it decides which request Button_Invia sends and
        /// whether the back button asks for confirmation.
        /// </summary>
        enum Tipologia {
            SettimanaTipica,
            GiorniAtipici,
            OrariServizioExtra
        }

        Tipologia tipologia;
        /// <summary>
        /// Only the date constructor sets this; it is sent as the list of days in the
        /// AddEditGiorniAtipici request.
        /// </summary>
        readonly List<DateTime> giorni;
        /// <summary>
        /// Only the weekday constructor sets this; it is sent as a HashSet, so repeated weekdays
        /// collapse into one.
        /// </summary>
        readonly List<DayOfWeek> giorniSettimana;
        List<string> barbieri;
        /// <summary>
        /// Maps username to full name, used only for the barber label; it stays empty if the user
        /// request fails, and the label then shows the raw key.
        /// </summary>
        readonly Dictionary<string, string> nomebarbieri = new Dictionary<string, string>();
        /// <summary>
        /// Barber key to time ranges. It is the caller's own dictionary object, so every add, copy,
        /// delete and picker edit on this page also changes what the caller holds.
        /// </summary>
        readonly Dictionary<string, List<DateFromTo>> slots;
        /// <summary>
        /// Created only in the weekday constructor; ToolBarChiudi detaches and reattaches its
        /// handler around the request.
        /// </summary>
        ToolbarItem Chiudi_ToolBarItem;

        public BottegaModifyOrario(List<DateTime> giorni, Dictionary<string, List<DateFromTo>> slots) {
            InitializeComponent();
            // For example, two dates produce the text "Modifica giorni: 01/02/2021 03/02/2021".
            tipologia = Tipologia.GiorniAtipici;
            this.giorni = giorni;
            this.slots = slots;
            string informazioni = "Modifica giorni:";
            foreach (var data in giorni) {
                informazioni += " " + data.ToString("dd/MM/yyyy");
            }
            label_Informazioni.Text = informazioni;
            Title = "Modifica giorni";
            // Inizializzazione is async void and is not awaited, so the constructor can return
            // before the grid exists when a user request is needed.
            Inizializzazione();
        }

        public BottegaModifyOrario(List<DayOfWeek> giorniSettimana, Dictionary<string, List<DateFromTo>> slots) {
            InitializeComponent();
            tipologia = Tipologia.SettimanaTipica;
            this.giorniSettimana = giorniSettimana;
            this.slots = slots;
            label_Informazioni.Text = "Giorni settimanali: ";
            foreach (var giorno in giorniSettimana) {
                // DayOfWeek.ToString gives the English enum name, for example "Monday".
                label_Informazioni.Text += " " + giorno.ToString();
            }
            Title = "Giorni settimanali";
            //Aggiunte toolbaritems
            Chiudi_ToolBarItem = new ToolbarItem {
                Text = "🔒",
                Order = ToolbarItemOrder.Secondary
            };
            Chiudi_ToolBarItem.Clicked += ToolBarChiudi;
            ToolbarItems.Add(Chiudi_ToolBarItem);
            Inizializzazione();
        }

        public BottegaModifyOrario(List<DateFromTo> slots) {
            InitializeComponent();
            tipologia = Tipologia.OrariServizioExtra;
            // The list is wrapped under a single key " " so the shared grid and check code can
            // treat it as one barber. The list itself is the caller's and is edited in place.
            this.slots = new Dictionary<string, List<DateFromTo>>() { { " ", slots } }; ;
            label_Informazioni.Text = "Orari servizio extra";
            Title = "Orari extra";
            // With this case Inizializzazione reaches no await, so the grid is fully built before
            // the save button is hidden.
            Inizializzazione();
            ButtonSalva.IsVisible = false;
            ToolbarItems.Clear();
        }

        public async void Inizializzazione() {
            //Per gli orari extra non si prendono i barbieri della bottega
            if (tipologia == Tipologia.OrariServizioExtra) {
                // The " " key matches the one the extra-hours constructor puts into slots, so the
                // loop below adds nothing.
                barbieri = new List<string> {
                    " "
                };
            }
            else {
                barbieri = App.Bottega.Barbieri;
                //Ottengo tutti gli utenti della bottega
                var response = await App.RestService.GetUtenti(App.Bottega.Barbieri);
                if (response.IsSuccessStatusCode) {
                    var result = await response.Content.ReadAsStringAsync();
                    List<Utente> utentiBottega = (List<Utente>)Utili.DeserializeJSON<List<Utente>>(result);
                    foreach (var utente in utentiBottega) {
                        // Dictionary.Add throws when a key is already present, so this step
                        // expects distinct usernames.
                        nomebarbieri.Add(utente.Username, utente.NomeCompleto);
                    }
                }
            }
            //Aggiungo eventuali barbieri non aggiunti ancora
            foreach (var barbiere in barbieri) {
                // Gives each barber of the shop an empty list so that a row with an add button
                // appears even when the caller had no times for that barber. Keys in slots that
                // are not barbers stay as they are.
                if (!slots.Keys.Contains(barbiere)) {
                    slots.Add(barbiere, new List<DateFromTo>());
                }
            }
            // CreateGridSlots must run only once because it adds a column each time;
            // RefreshGridSlots clears rows and children but not columns.
            CreateGridSlots();
            RefreshGridSlots();
        }

        private void CreateGridSlots() {
            //Aggiungo column unica
            grid_Slots.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            grid_Slots.RowSpacing = 10;
        }

        //Inserimento dei dati nella griglia
        private void RefreshGridSlots() {
            // The whole grid is rebuilt from slots, so every handler below finishes by calling
            // this method again rather than patching single controls.
            grid_Slots.Children.Clear();
            grid_Slots.RowDefinitions.Clear();
            int j = 0;
            // Row j of grid_Slots holds one orange frame per key: name and copy icon, the inner
            // time grid, and the add button.
            foreach (var barbiere in slots.Keys) {
                List<DateFromTo> orariBarbiere = slots[barbiere];
                // The inner grid has four columns: start picker, the "a" separator, end picker,
                // and the delete icon; row i is the i-th range of this barber.
                Grid grid_Orari = new Grid {
                    ColumnDefinitions ={
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Auto},
                    },
                };
                Button addorario = new Button {
                    Text = "➕ Aggiungi orario",
                    TextColor = Color.White,
                    BackgroundColor = Color.Black,
                    Margin = new Thickness(30, 0),
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                };
                // The lambda captures this iteration's barbiere, so each button adds only to its
                // own barber's list.
                addorario.Clicked += (object s, EventArgs e) => {
                    int initTime = 8;
                    //Caso in cui non ci sono orari prendo come valore iniziale 8.00, altrimenti prendo l'orario finale dell'ultimo slot
                    if (slots[barbiere].Count > 0) {
                        // The new slot starts one hour after the end hour of the last slot in the
                        // list. For example, a last slot ending at 12:30 gives 13:00 to 14:00.
                        // With an empty list it is 8:00 to 9:00.
                        initTime = slots[barbiere].Last().To.Hour + 1;
                    }
                    try {
                        // Every slot uses the same fixed calendar day, so only the time of day
                        // matters in comparisons. When initTime reaches 23, the end hour becomes
                        // 24 and the DateTime constructor throws. The empty catch then drops the
                        // click and no slot is added.
                        DateTime from = new DateTime(2020, 7, 16, initTime, 0, 0);
                        DateTime to = new DateTime(2020, 7, 16, initTime + 1, 0, 0);
                        DateFromTo tesoro = new DateFromTo {
                            From = from,
                            To = to
                        };
                        slots[barbiere].Add(tesoro);
                        RefreshGridSlots();
                    }
                    catch (Exception) {

                    }
                };
                //Label barbiere
                string identificativo = barbiere;
                // On a miss TryGetValue sets identificativo to null, which is why it is reset to
                // the raw key here.
                if (!nomebarbieri.TryGetValue(barbiere, out identificativo)) {
                    identificativo = barbiere;
                }
                Label labelBarbiere = new Label() {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "📄",
                    FontSize = 22,
                };
                //Attacco evento per copiare gli orari a tutti gli operatori
                TapGestureRecognizer tapcopia = new TapGestureRecognizer();
                // After confirmation, every other key's list is replaced with new DateFromTo
                // objects copied from this barber. Because they are copies, a later picker edit on
                // one barber does not change the others.
                tapcopia.Tapped += async (object o, EventArgs e) => {
                    bool risposta = await DisplayAlert("Attenzione", "Sei sicuro di voler copiare questi orari per tutti gli altri operatori?", "Si", "No");
                    if (risposta) {
                        //Ciclo tutti gli slots di lavoro
                        foreach (string altroBarbiere in slots.Keys) {
                            //Controllo per non eliminare slots del barbiere in questione
                            if (altroBarbiere != barbiere) {
                                //Ripulisco slot
                                slots[altroBarbiere].Clear();
                                //Aggiungo orari ad altro barbiere
                                foreach (DateFromTo orariNEL in slots[barbiere]) {
                                    slots[altroBarbiere].Add(new DateFromTo { From = orariNEL.From, To = orariNEL.To });
                                }
                            }
                        }
                        RefreshGridSlots();
                    }
                };
                // The copy icon is a label with a tap recognizer, not a button, so it has no
                // pressed state of its own.
                labelBarbiere.GestureRecognizers.Add(tapcopia);
                //Contenitore slots
                Frame frame_Slots = new Frame {
                    CornerRadius = 30,
                    Padding = new Thickness(30),
                    BackgroundColor = Color.Orange,
                    Content = new StackLayout() {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new StackLayout {
                                Orientation = StackOrientation.Vertical,
                                Children = {
                                    new Label {
                                        TextColor = Color.Black,
                                        FontAttributes = FontAttributes.Bold,
                                        VerticalOptions = LayoutOptions.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        Text = identificativo,
                                        FontSize = 22,
                                    },
                                    labelBarbiere
                                }
                            },
                            grid_Orari,
                            addorario,
                        },
                    },
                };
                //Aggiungo frame contenitore slots
                grid_Slots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The frame spans column 0 only, in row j, which was added just above.
                grid_Slots.Children.Add(frame_Slots, 0, 1, j, j + 1);
                int i = 0;
                foreach (DateFromTo orari in orariBarbiere) {
                    grid_Orari.RowDefinitions.Add(new RowDefinition {
                        Height = GridLength.Auto
                    });
                    // Time is set in the initializer before the PropertyChanged handler is
                    // attached, so filling the picker does not write back to the slot.
                    TimePicker timepicker_da = new TimePicker {
                        Format = "HH:mm",
                        Time = new TimeSpan(orari.From.Hour, orari.From.Minute, orari.From.Second),
                        BackgroundColor = Color.Transparent,
                        FontAttributes = FontAttributes.Bold
                    };
                    // Each edit overwrites From on the same object held in slots, with seconds set
                    // to 0, and does not rebuild the grid. The new value is checked only when
                    // saving.
                    timepicker_da.PropertyChanged += (object s, System.ComponentModel.PropertyChangedEventArgs e) => {
                        if (e.PropertyName == "Time") {
                            DateTime from = new DateTime(2020, 7, 16, timepicker_da.Time.Hours, timepicker_da.Time.Minutes, 0);
                            orari.From = from;
                        }
                    };
                    grid_Orari.Children.Add(timepicker_da, 0, 1, i, i + 1);
                    //Label separatore
                    grid_Orari.Children.Add(new Label {
                        Text = "a",
                        TextColor = Color.Black,
                        FontSize = 16,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    }, 1, 2, i, i + 1);
                    TimePicker timepicker_a = new TimePicker {
                        Format = "HH:mm",
                        Time = new TimeSpan(orari.To.Hour, orari.To.Minute, orari.To.Second),
                        BackgroundColor = Color.Transparent,
                        FontAttributes = FontAttributes.Bold,
                    };
                    // Same as the start picker but writes To. For example, picking 18:30 stores
                    // 18:30:00 on the fixed day.
                    timepicker_a.PropertyChanged += (object s, System.ComponentModel.PropertyChangedEventArgs e) => {
                        if (e.PropertyName == "Time") {
                            DateTime from = new DateTime(2020, 7, 16, timepicker_a.Time.Hours, timepicker_a.Time.Minutes, 0);
                            orari.To = from;
                        }
                    };
                    grid_Orari.Children.Add(timepicker_a, 2, 3, i, i + 1);
                    //Eliminino scheda corrente
                    Label labelErrore = new Label {
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.End,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "🗑️",
                        FontSize = 22,
                    };
                    TapGestureRecognizer eliminaOrari = new TapGestureRecognizer();
                    // Removes this range from every barber's list. List.Remove drops only the
                    // first element that matches by Equals and does nothing on lists that have no
                    // match.
                    eliminaOrari.Tapped += (object o, EventArgs e) => {
                        //Elimino da nel caso in cui è in altri operatori
                        foreach (List<DateFromTo> tesoro in slots.Values) {
                            tesoro.Remove(orari);
                        }
                        RefreshGridSlots();
                    };
                    labelErrore.GestureRecognizers.Add(eliminaOrari);
                    grid_Orari.Children.Add(labelErrore, 3, 4, i, i + 1);
                    i++;
                }
                j++;
            }
        }

        //Salvataggio modifica
        private async void Button_Invia(object sender, EventArgs e) {
            //Chiedo conferma prima di proseguire
            bool conferma = await DisplayAlert("Creazione nuovi giorni lavorativi!", "Sei sicuro di voler aggiungere questi slots ai giorni di lavoro?", "Si", "No");
            // With "No" the method ends and nothing is sent or changed.
            if (conferma) {
                //Ulteriore blocco di sicurezza
                if (CheckAccavallamentoSlotsBarbieri()) {
                    ActivitySpinner.IsVisible = true;
                    bool successo = false;
                    bool rispostaUtente = false;
                    switch (tipologia) {
                        case Tipologia.SettimanaTipica:
                            //Richiesta
                            TypicalDayOfWeek nuovagiornoSt = new TypicalDayOfWeek { Aperto = true, Orari = slots };
                            // Retries as long as the user answers "Si" after a failed status. "No"
                            // leaves successo false.
                            do {
                                var response = await App.RestService.EditSettimanaTipica(new EditSettimanaTipicaModel() {
                                    DayOfWeek = new HashSet<DayOfWeek>(giorniSettimana),
                                    GiornoTipico = nuovagiornoSt
                                });
                                if (response.IsSuccessStatusCode) {
                                    successo = true;
                                    rispostaUtente = false;
                                    foreach (DayOfWeek day in giorniSettimana) {
                                        // Keys are DayOfWeek names such as "Monday"; existing days
                                        // are overwritten and missing ones are added.
                                        if (App.Bottega.SettimanaTipica.ContainsKey(day.ToString())) {
                                            App.Bottega.SettimanaTipica[day.ToString()] = nuovagiornoSt;
                                        }
                                        else {
                                            App.Bottega.SettimanaTipica.Add(day.ToString(), nuovagiornoSt);
                                        }
                                    }
                                }
                                else {
                                    rispostaUtente = await DisplayAlert("Errore invio richiesta!", "La richiesta ha causato un errore. Riprovare?", "Si", "No");
                                }
                            } while (rispostaUtente);
                            break;
                        case Tipologia.GiorniAtipici:
                            do {
                                //Richiesta modifica giorni atipici
                                var response = await App.RestService.AddEditGiorniAtipici(new AddEditGiorniAtipiciModel { Giorni = giorni, Orari = slots });
                                if (response.IsSuccessStatusCode) {
                                    successo = true;
                                    rispostaUtente = false;
                                }
                                else {
                                    rispostaUtente = await DisplayAlert("Errore invio richiesta!", "La richiesta ha causato un errore. Riprovare?", "Si", "No");
                                }
                            } while (rispostaUtente);
                            // There is no case for extra service hours. On that page successo
                            // would stay false, but its save button is hidden.
                            break;
                    }
                    if (successo) {
                        await DisplayAlert("Successo", "La modifica è stata effettuata!", "Ok");
                        await DisplayAlert("Attenzione", "Le modifiche agli orari non hanno in alcun modo eliminato prenotazioni. Si prega dunque di controllare manualmente le prenotazioni nel caso vi sia necessità di eliminare qualche prenotazione.", "Ok");
                        // The page is closed only after both alerts have been dismissed.
                        await Navigation.PopAsync(true);
                    }
                    else {
                        await DisplayAlert("Attenzione", "A causa di un errore la richiesta non è stata elaborata!", "Ok");
                    }
                    // Runs after the page has been popped too, since PopAsync does not stop this
                    // method.
                    ActivitySpinner.IsVisible = false;
                }
                else {
                    await DisplayAlert("Attenzione", "Gli orari causano conflitti con slot precedenti. Si prega di controllare.", "Ok");
                }
            }
        }

        //Chiusura bottega
        private async void ToolBarChiudi(object sender, EventArgs e) {
            bool conferma = await DisplayAlert("Chiusura nei giorni selezionati", "Sei sicuro di voler chiudere nei giorni della settimana selezionati?", "Si", "No");
            if (conferma) {
                // Detaching the handler keeps a second tap from starting another close request
                // while this one is running.
                Chiudi_ToolBarItem.Clicked -= ToolBarChiudi;
                ActivitySpinner.IsVisible = true;
                bool rispostaUtente = false;
                do {
                    PopupWarning popupWarning = new PopupWarning("", true);
                    // A dismissed popup yields null, and like a result without Ok it breaks out of
                    // the loop with nothing sent.
                    PopupWarning.WarningResult result = await Navigation.ShowPopupAsync(popupWarning) as PopupWarning.WarningResult;
                    if (result != null && result.Ok) {
                        //Richiesta chiusura
                        TypicalDayOfWeek nuovagiornoSt = new TypicalDayOfWeek {
                            Aperto = false,
                            Orari = new Dictionary<string, List<DateFromTo>>() { }
                        };
                        // The prompt's text is sent as Notifica; if it is cancelled, whatever
                        // value DisplayPromptAsync returns is sent unchanged.
                        string notifica = await DisplayPromptAsync("Attenzione!", "Inserisci un messaggio da inviare al cliente per informarlo:" + Environment.NewLine, "Invia", "Cancel");
                        var response = await App.RestService.EditSettimanaTipica(new EditSettimanaTipicaModel() {
                            DayOfWeek = new HashSet<DayOfWeek>(giorniSettimana),
                            GiornoTipico = nuovagiornoSt,
                            Notifica = notifica
                        });
                        if (response.IsSuccessStatusCode) {
                            rispostaUtente = false;
                            foreach (DayOfWeek day in giorniSettimana) {
                                // Every selected weekday then shares this one closed instance, as
                                // in Button_Invia.
                                if (App.Bottega.SettimanaTipica.ContainsKey(day.ToString())) {
                                    App.Bottega.SettimanaTipica[day.ToString()] = nuovagiornoSt;
                                }
                                else {
                                    App.Bottega.SettimanaTipica.Add(day.ToString(), nuovagiornoSt);
                                }
                            }
                            await DisplayAlert("Successo", "La modifica è stata effettuata!", "Ok");
                            await Navigation.PopAsync(true);
                        }
                        else {
                            // A "Si" answer shows the warning popup again before retrying, not
                            // just the request.
                            rispostaUtente = await DisplayAlert("Errore invio richiesta!", "La richiesta ha causato un errore. Riprovare?", "Si", "No");
                        }
                    }
                    else
                        break;
                } while (rispostaUtente);
                // Reached after success, after "No" and after the break alike, so the handler and
                // spinner are always restored.
                Chiudi_ToolBarItem.Clicked += ToolBarChiudi;
                ActivitySpinner.IsVisible = false;
            }
        }

        //Effettuo il controllo del concatenamento degli slot tra sè per evitare conflitti
        private bool CheckAccavallamentoSlotsBarbieri() {
            // Each barber is checked on its own; precedente starts one day before the fixed slot
            // day, so the first range of each list always passes the overlap test.
            foreach (string barbiere in slots.Keys) {
                List<DateFromTo> orariBarbiere = slots[barbiere];
                DateTime precedente = new DateTime(2020, 7, 15, 0, 0, 0);
                // The order in the list matters, not just overlap. For example, 9-12 then 12-13
                // passes because touching ends are allowed, 9-12 then 11-13 fails, and 14-15 then
                // 9-10 fails although they do not overlap.
                foreach (DateFromTo orario in orariBarbiere) {
                    //orario iniziale devono essere sempre minori dei finali!!
                    if (DateTime.Compare(orario.From, orario.To) >= 0) {
                        return false;
                    }
                    //Controllo se gli orari dei barbiere collidano con l'orario precedente
                    if (orario.From.CompareTo(precedente) < 0) {
                        return false;
                    }
                    precedente = orario.To;
                }
            }
            // An empty dictionary, or lists with no ranges, return true.
            return true;
        }

        //In caso di torna indietro mostro un avviso
        protected override bool OnBackButtonPressed() {
            // For extra service hours the base handling runs with no prompt, and the edits stay in
            // the caller's list.
            if (tipologia == Tipologia.OrariServizioExtra) {
                return base.OnBackButtonPressed();
            }
            else {
                //Assegnazione propria di backpress
                Device.BeginInvokeOnMainThread(async () => {
                    bool risposta = await DisplayAlert("Attenzione", "Sei sicuro di voler tornare indietro senza salvare?", "Si", "No");
                    if (risposta) {
                        //Ripristino settimana lavorativa
                        var pathResponse = await App.RestService.GetMyBottega(App.Utente.Username);
                        if (pathResponse.IsSuccessStatusCode) {
                            App.Bottega = Utili.DeserializeJSON<Bottega>(await pathResponse.Content.ReadAsStringAsync());
                        }
                        await Navigation.PopAsync();
                    }
                });
                return true;
            }
        }
    }
}
