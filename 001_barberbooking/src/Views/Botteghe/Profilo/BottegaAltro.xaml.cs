/*
 * Shows and edits the shop's extra settings, kept in the shared App.Bottega.Settings object, on a
 * page whose controls are all built in code. The constructor builds the controls and copies the
 * current settings into them. Several checkboxes show the opposite of their stored "Non..." or
 * "Rimuovere..." flag. Saving reads every control into a new BottegaSettings and checks the two
 * slot thresholds. It then sends the result through App.RestService and, only if the server
 * accepts it, replaces the shared settings and closes the page. The back button is caught so the
 * user can choose to save first.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaAltro : ContentPage
    {
        /// <summary>
        /// The position in this list is the number stored in GraficaSceltaServizi: 0 means "Lista"
        /// and 1 means "Blocchi", so reordering it changes what saved values mean.
        /// </summary>
        readonly List<string> tipiGraficaSceltaServizi = new List<string> { "Lista", "Blocchi" };

        private ToolbarItem SaveItem;
        private CheckBox checkBox_VisualizzazioneOperatoriInFerie;
        private CheckBox checkBox_OperatoriPossonoDisdire;
        private Picker picker_MinutiVisualizzazioneRigheCalendario;
        private CheckBox checkBox_ServitoConProdotti;
        private CheckBox checkBox_ServitoConPrezzi;
        private CheckBox checkBox_MostraRicercaPrenotazioni;
        private Picker picker_servizioGettonato;
        private CheckBox checkBox_CancellarePrenotazioniServite;
        private Entry entry_NSlotMediamenteAffollato;
        private Entry entry_NSlotAffollato;
        private CheckBox checkBox_AccettaClientiManualmente;
        private CheckBox checkBox_VerificaNumeroTelefonico;
        private CheckBox checkBox_MostrareTelefonoContatti;
        private CheckBox checkBox_MostraDurataAppuntamenti;
        private Entry entry_giorniFuturiPrenotabili;
        private Entry entry_maxPrenotazioniUtente;
        private CheckBox checkBox_MostraSoloOraInizioSlotPrenotazioneCliente;
        private Entry entry_MinutiDelayPrenotazioneGiornaliera;
        private Entry entry_MinutiMaxDisdettaPrenotazione;
        private Picker picker_GraficaSceltaServizi;
        private CheckBox checkBox_RimuovereNotificaCiManchi;
        private ActivityIndicator ActivitySpinner;

        public BottegaAltro()
        {
            // This must run first, because every control field is null until InitializeComponent
            // creates it.
            InitializeComponent();

            // A missing settings object is replaced on the shared App.Bottega, so the reads below
            // never hit null; this default stays in place even if the user leaves without saving.
            if (App.Bottega.Settings == null)
                App.Bottega.Settings = new BarberBooking.Domain.Models.BottegaSettings();

            checkBox_VisualizzazioneOperatoriInFerie.IsChecked = App.Bottega.Settings.VisualizzazioneOperatoriInFerie;
            checkBox_OperatoriPossonoDisdire.IsChecked = App.Bottega.Settings.OperatoriPossonoDisdire;
            // The picker's items are the strings "10" to "60", so the stored minutes are turned
            // into a string to match one of them.
            picker_MinutiVisualizzazioneRigheCalendario.SelectedItem = App.Bottega.Settings.MinutiVisualizzazioneRigheCalendario.ToString();
            checkBox_AccettaClientiManualmente.IsChecked = App.Bottega.Settings.AccettaClientiManualmente;
            checkBox_VerificaNumeroTelefonico.IsChecked = App.Bottega.Settings.VerificaNumeroTelefonico;
            // The checkbox shows the positive meaning while the setting stores the negative flag,
            // so the value is inverted here and inverted back on save.
            checkBox_MostrareTelefonoContatti.IsChecked = !App.Bottega.Settings.NonMostrareTelefonoContatti;
            checkBox_MostraDurataAppuntamenti.IsChecked = !App.Bottega.Settings.NonMostraDurataAppuntamenti;
            entry_giorniFuturiPrenotabili.Text = App.Bottega.Settings.GiorniFuturiPrenotabili.ToString();
            entry_maxPrenotazioniUtente.Text = App.Bottega.Settings.MaxPrenotazioniUtente.ToString();
            checkBox_ServitoConProdotti.IsChecked = App.Bottega.Settings.ServitoConProdotti;
            checkBox_ServitoConPrezzi.IsChecked = App.Bottega.Settings.ServitoConPrezzi;
            checkBox_MostraSoloOraInizioSlotPrenotazioneCliente.IsChecked = App.Bottega.Settings.MostraSoloOraInizioSlotPrenotazioneCliente;
            entry_MinutiDelayPrenotazioneGiornaliera.Text = App.Bottega.Settings.MinutiDelayPrenotazioneGiornaliera.ToString();
            entry_MinutiMaxDisdettaPrenotazione.Text = App.Bottega.Settings.MinutiMaxDisdettaPrenotazione.ToString();
            checkBox_MostraRicercaPrenotazioni.IsChecked = App.Bottega.Settings.MostraRicercaPrenotazioni;
            checkBox_CancellarePrenotazioniServite.IsChecked = !App.Bottega.Settings.NonCancellarePrenotazioniServite;
            // This one is also inverted: checked means RimuovereNotificaCiManchi is false, so the
            // "Hey ci manchi" message stays enabled.
            checkBox_RimuovereNotificaCiManchi.IsChecked = !App.Bottega.Settings.RimuovereNotificaCiManchi;
            entry_NSlotMediamenteAffollato.Text = App.Bottega.Settings.NSlotMediamenteAffollato.ToString();
            entry_NSlotAffollato.Text = App.Bottega.Settings.NSlotAffollato.ToString();

            // The leading empty string lets the user choose no service at all; bundles and extra
            // services are left out of the list.
            List<string> servizi = new System.Collections.Generic.List<string> { "" };
            foreach (var servizio in App.Bottega.ServiziTempi.Keys)
            {
                if (!App.Bottega.ServiziTempi[servizio].IsBundle && !App.Bottega.ServiziTempi[servizio].IsServizioExtra)
                {
                    servizi.Add(servizio);
                }
            }
            picker_servizioGettonato.ItemsSource = servizi;
            // Any exception from selecting the stored name is ignored, so the page still opens and
            // the picker is simply left without a selection.
            try
            {
                picker_servizioGettonato.SelectedItem = App.Bottega.Settings.NomeServizioGettonato;
            }
            catch (Exception) { }

            picker_GraficaSceltaServizi.ItemsSource = tipiGraficaSceltaServizi;
            // The stored number is used directly as the index into tipiGraficaSceltaServizi.
            picker_GraficaSceltaServizi.SelectedIndex = App.Bottega.Settings.GraficaSceltaServizi;
        }

        /// <summary>
        /// Handles the toolbar tap and is also called with null arguments from the back-button
        /// dialog; it uses neither argument.
        /// </summary>
        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // A fresh object is filled in, so any numeric field that fails to parse keeps the
            // BottegaSettings default rather than the value shown when the page opened.
            BarberBooking.Domain.Models.BottegaSettings settings = new BarberBooking.Domain.Models.BottegaSettings();

            settings.VisualizzazioneOperatoriInFerie = checkBox_VisualizzazioneOperatoriInFerie.IsChecked;
            settings.OperatoriPossonoDisdire = checkBox_OperatoriPossonoDisdire.IsChecked;
            // SelectedItem is null when nothing is picked; the cast then yields null, TryParse
            // fails, and the minutes keep their default.
            if (int.TryParse(picker_MinutiVisualizzazioneRigheCalendario.SelectedItem as string, out int minuti))
            {
                settings.MinutiVisualizzazioneRigheCalendario = minuti;
            }
            settings.AccettaClientiManualmente = checkBox_AccettaClientiManualmente.IsChecked;
            settings.VerificaNumeroTelefonico = checkBox_VerificaNumeroTelefonico.IsChecked;
            settings.NonMostrareTelefonoContatti = !checkBox_MostrareTelefonoContatti.IsChecked;
            settings.NonMostraDurataAppuntamenti = !checkBox_MostraDurataAppuntamenti.IsChecked;
            if (int.TryParse(entry_giorniFuturiPrenotabili.Text, out int giorniFuturi))
            {
                settings.GiorniFuturiPrenotabili = giorniFuturi;
            }
            if (int.TryParse(entry_maxPrenotazioniUtente.Text, out int maxPrenotazioni))
            {
                settings.MaxPrenotazioniUtente = maxPrenotazioni;
            }
            settings.ServitoConProdotti = checkBox_ServitoConProdotti.IsChecked;
            settings.ServitoConPrezzi = checkBox_ServitoConPrezzi.IsChecked;
            settings.MostraSoloOraInizioSlotPrenotazioneCliente = checkBox_MostraSoloOraInizioSlotPrenotazioneCliente.IsChecked;
            if (int.TryParse(entry_MinutiDelayPrenotazioneGiornaliera.Text, out int minutiDelayPrenotazioneGiornalieral))
            {
                settings.MinutiDelayPrenotazioneGiornaliera = minutiDelayPrenotazioneGiornalieral;
            }
            if (int.TryParse(entry_MinutiMaxDisdettaPrenotazione.Text, out int minutiMaxDisdetta))
            {
                settings.MinutiMaxDisdettaPrenotazione = minutiMaxDisdetta;
            }
            settings.MostraRicercaPrenotazioni = checkBox_MostraRicercaPrenotazioni.IsChecked;
            // Choosing the leading empty entry stores an empty string, while having no selection
            // stores null.
            settings.NomeServizioGettonato = picker_servizioGettonato.SelectedItem as string;
            // SelectedIndex is -1 when nothing is selected, and that case is skipped so an
            // out-of-range index is never saved.
            if (picker_GraficaSceltaServizi.SelectedIndex >= 0 && picker_GraficaSceltaServizi.SelectedIndex < tipiGraficaSceltaServizi.Count)
            {
                settings.GraficaSceltaServizi = picker_GraficaSceltaServizi.SelectedIndex;
            }
            settings.NonCancellarePrenotazioniServite = !checkBox_CancellarePrenotazioniServite.IsChecked;
            settings.RimuovereNotificaCiManchi = !checkBox_RimuovereNotificaCiManchi.IsChecked;
            // The slot checks run after all other fields are read but before any network call, so
            // returning early leaves App.Bottega.Settings unchanged and the spinner was never
            // shown.
            if (int.TryParse(entry_NSlotMediamenteAffollato.Text, out int nSlotMedio) && nSlotMedio >= 0)
            {
                settings.NSlotMediamenteAffollato = nSlotMedio;
            }
            else
            {
                await DisplayAlert("Attenzione", "Il numero di slot per giorno 'mediamente affollato' deve essere un numero non negativo!", "Ok");
                return;
            }
            // The "affollato" count must lie between 0 and the "mediamente affollato" count: with
            // medio 5, a value of 3 or 5 is accepted, while 7 or -1 shows the alert and stops the
            // save.
            if (int.TryParse(entry_NSlotAffollato.Text, out int nSlotMolto) && nSlotMolto >= 0 && nSlotMolto <= nSlotMedio)
            {
                settings.NSlotAffollato = nSlotMolto;
            }
            else
            {
                await DisplayAlert("Attenzione", "Il numero di slot per giorno 'affollato' deve essere un numero non negativo e maggiore o uguale al numero di slot per la dicitura 'mediamente affollato'!", "Ok");
                return;
            }

            // Disabling the save button while the request runs stops a second tap from sending a
            // second request.
            OnWaitingNetwork();
            var res = await App.RestService.SetBottegaSettings(settings);
            if (res.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo", "Impostazioni settate con successo.", "Ok");

                // The shared settings are replaced only after the server has accepted them, so a
                // failed request leaves the app using the old values.
                App.Bottega.Settings = settings;

                // After the page is popped, OnEndWaitingNetwork below still runs on the page that
                // has been removed.
                await Navigation.PopAsync(true);
            }
            else
            {
                // On failure the page stays open with the user's edits, so the user can try the
                // save again.
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
            OnEndWaitingNetwork();
        }

        /// <summary>
        /// OnWaitingNetwork and OnEndWaitingNetwork are used as a pair around the REST call; the
        /// spinner lies over the scroll view in the same grid cell.
        /// </summary>
        private void OnWaitingNetwork()
        {
            SaveItem.IsEnabled = false;
            ActivitySpinner.IsVisible = true;
        }

        private void OnEndWaitingNetwork()
        {
            SaveItem.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// Returning true cancels the default back navigation at once, while the question is shown
        /// asynchronously on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var confirm = await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No");
                if (confirm == true)
                {
                    // The save pops the page itself on success; otherwise the page stays open
                    // so its alerts are shown and the changes are kept.
                    SaveToolbarItem_Clicked(null, null);
                }
                else
                {
                    // Leaving without saving drops the edits, because the controls were never
                    // written back into App.Bottega.Settings.
                    await Navigation.PopAsync();
                }
            });
            return true;
        }

        /// <summary>
        /// Builds the whole layout in code, in three titled sections, and sets every control field
        /// that the constructor and the save handler read.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Altre impostazioni";
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            SaveItem = new ToolbarItem { IconImageSource = "save_black_48dp" };
            SaveItem.Clicked += SaveToolbarItem_Clicked;
            ToolbarItems.Add(SaveItem);

            checkBox_VisualizzazioneOperatoriInFerie = CreaCheckBox();
            checkBox_OperatoriPossonoDisdire = CreaCheckBox();
            picker_MinutiVisualizzazioneRigheCalendario = new Picker
            {
                WidthRequest = 70,
                HorizontalTextAlignment = TextAlignment.Center
            };
            picker_MinutiVisualizzazioneRigheCalendario.Items.Add("10");
            picker_MinutiVisualizzazioneRigheCalendario.Items.Add("15");
            picker_MinutiVisualizzazioneRigheCalendario.Items.Add("20");
            picker_MinutiVisualizzazioneRigheCalendario.Items.Add("30");
            picker_MinutiVisualizzazioneRigheCalendario.Items.Add("60");

            checkBox_ServitoConProdotti = CreaCheckBox();
            checkBox_ServitoConPrezzi = CreaCheckBox();
            checkBox_MostraRicercaPrenotazioni = CreaCheckBox();
            picker_servizioGettonato = new Picker();
            checkBox_CancellarePrenotazioniServite = CreaCheckBox();
            entry_NSlotMediamenteAffollato = CreaEntryNumerica();
            entry_NSlotAffollato = CreaEntryNumerica();

            checkBox_AccettaClientiManualmente = CreaCheckBox();
            checkBox_VerificaNumeroTelefonico = CreaCheckBox();
            checkBox_MostrareTelefonoContatti = CreaCheckBox();
            checkBox_MostraDurataAppuntamenti = CreaCheckBox();
            entry_giorniFuturiPrenotabili = CreaEntryNumerica();
            entry_maxPrenotazioniUtente = CreaEntryNumerica();
            checkBox_MostraSoloOraInizioSlotPrenotazioneCliente = CreaCheckBox();
            entry_MinutiDelayPrenotazioneGiornaliera = CreaEntryNumerica();
            entry_MinutiMaxDisdettaPrenotazione = CreaEntryNumerica();
            picker_GraficaSceltaServizi = new Picker();
            checkBox_RimuovereNotificaCiManchi = CreaCheckBox();

            var sezioneOperatori = CreaSezione(
                CreaRigaControllo(checkBox_VisualizzazioneOperatoriInFerie, "Visualizza operatori in ferie"),
                CreaRigaControllo(checkBox_OperatoriPossonoDisdire, "Gli operatori possono disdire le prenotazioni"),
                CreaRigaControllo(picker_MinutiVisualizzazioneRigheCalendario, "Minuti visualizzati nel calendario"));

            var sezioneSalone = CreaSezione(
                CreaRigaControllo(checkBox_ServitoConProdotti, "Aggiungere informazioni sui prodotti acquistati dal cliente dopo aver servito una prenotazione"),
                CreaRigaControllo(checkBox_ServitoConPrezzi, "Aggiungere informazioni sui prezzi dei servizi dopo aver servito una prenotazione"),
                CreaRigaControllo(checkBox_MostraRicercaPrenotazioni, "Mostra ricerca prenotazione"),
                CreaRigaPicker(picker_servizioGettonato, "Servizio più gettonato\nAiuta l'algoritmo di Cutapp a riempire tutta la giornata lavorativa"),
                CreaRigaControllo(checkBox_CancellarePrenotazioniServite, "Cancellare le prenotazioni servite"),
                CreaRigaControllo(entry_NSlotMediamenteAffollato, "Numero di slot sotto il quale il cliente vedrà la dicitura 'Mediamente affollato' come giorno."),
                CreaRigaControllo(entry_NSlotAffollato, "Numero di slot sotto il quale il cliente vedrà la dicitura 'Affollato' come giorno."));

            var sezioneClienti = CreaSezione(
                CreaRigaControllo(checkBox_AccettaClientiManualmente, "Accettare i clienti manualmente"),
                CreaRigaControllo(checkBox_VerificaNumeroTelefonico, "Verifica numero telefonico con SMS e OTP"),
                CreaRigaControllo(checkBox_MostrareTelefonoContatti, "Mostrare i contatti telefonici nell'app"),
                CreaRigaControllo(checkBox_MostraDurataAppuntamenti, "Mostrare la durata della prenotazione"),
                CreaRigaControllo(entry_giorniFuturiPrenotabili, "Giorni visibili nel calendario del cliente"),
                CreaRigaControllo(entry_maxPrenotazioniUtente, "Numero massimo di prenotazioni attive per utente"),
                CreaRigaControllo(checkBox_MostraSoloOraInizioSlotPrenotazioneCliente, "Mostra solo orario di inizio nelle prenotazioni del cliente"),
                CreaRigaControllo(entry_MinutiDelayPrenotazioneGiornaliera, "Numero di minuti minimo entro cui non far prendere al cliente una prenotazione per lo stesso giorno"),
                CreaRigaControllo(entry_MinutiMaxDisdettaPrenotazione, "Numero di minuti massimo entro cui un cliente può disdire l'appuntamento"),
                CreaRigaPicker(picker_GraficaSceltaServizi, "Grafica scelta servizio"),
                CreaRigaControllo(checkBox_RimuovereNotificaCiManchi, "Invio del messaggio 'Hey ci manchi' dopo un mese al cliente"));

            var contenuto = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10
            };
            contenuto.Children.Add(CreaTitolo("Operatori"));
            contenuto.Children.Add(sezioneOperatori);
            contenuto.Children.Add(CreaTitolo("Salone"));
            contenuto.Children.Add(sezioneSalone);
            contenuto.Children.Add(CreaTitolo("Clienti"));
            contenuto.Children.Add(sezioneClienti);

            ActivitySpinner = new ActivityIndicator
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                IsRunning = true,
                Color = Color.Red
            };

            var griglia = new Grid();
            griglia.Children.Add(new ScrollView { Content = contenuto });
            griglia.Children.Add(ActivitySpinner);

            Content = griglia;
        }

        private static CheckBox CreaCheckBox()
        {
            return new CheckBox { Color = Color.Gray };
        }

        private static Entry CreaEntryNumerica()
        {
            return new Entry
            {
                WidthRequest = 70,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric
            };
        }

        private static Label CreaTitolo(string testo)
        {
            return new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = testo
            };
        }

        private static Label CreaEtichetta(string testo)
        {
            return new Label
            {
                Text = testo,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private static StackLayout CreaSezione(params View[] righe)
        {
            // The left margin of 20 indents every row of a section under its bold title.
            var sezione = new StackLayout { Margin = new Thickness(20, 0, 0, 0) };
            foreach (var riga in righe)
            {
                sezione.Children.Add(riga);
            }
            return sezione;
        }

        /// <summary>
        /// The control sits in an auto-width column on the left, and the label fills the remaining
        /// width on its right.
        /// </summary>
        private static Grid CreaRigaControllo(View controllo, string testo)
        {
            var riga = new Grid();
            riga.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            riga.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            riga.Children.Add(controllo, 0, 0);
            riga.Children.Add(CreaEtichetta(testo), 1, 0);
            return riga;
        }

        /// <summary>
        /// Unlike CreaRigaControllo, the label goes in the top row and the picker in the row below
        /// it; this also changes the picker's own margin and text alignment.
        /// </summary>
        private static Grid CreaRigaPicker(Picker picker, string testo)
        {
            picker.Margin = new Thickness(20, 0);
            picker.HorizontalTextAlignment = TextAlignment.Center;

            var riga = new Grid();
            riga.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riga.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riga.Children.Add(picker, 0, 1);
            riga.Children.Add(CreaEtichetta(testo), 0, 0);
            return riga;
        }
    }
}
