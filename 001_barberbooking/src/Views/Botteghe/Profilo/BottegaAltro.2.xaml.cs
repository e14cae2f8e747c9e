using barberbooking.NotificheModels;
using barberbooking.Resources;
using barberbooking.Service.API;
using barberbooking.ViewModels.Profilo.ImpostazioniNegozio.OpzioniModel;
using barberbooking.Views.AreaPersonale.BarbershopManager.Prenotazioni;
using barberbooking.Views.Orari.BarbershopManager;
using barberbooking.Views.ServiziProdotti.BarbershopManager;
using barberbooking.Views.ServiziProdotti.BarbershopManager.Addon;
using barberbooking.Views.ServiziProdotti.Staff.Prenotazioni;
using DevExpress.XamarinForms.CollectionView;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaAltro : ContentPage
    {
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
            // This builds every control, and the picker items, used below. The field assignments
            // must come after it.
            InitializeComponent();

            checkBox_AccettaClientiManualmente.IsChecked = BottegaSelected.AccettaClientiManualmente;
            checkBox_VerificaNumeroTelefonico.IsChecked = BottegaSelected.ImpostazioneVerificaNumeroTelefonico;
            checkBox_MostrareTelefonoContatti.IsChecked = BottegaSelected.ImpostazioneMostraTelefonoContatti;
            checkBox_MostraDurataAppuntamenti.IsChecked = BottegaSelected.ImpostazioneMostraDurataAppuntamenti;
            checkBox_VisualizzazioneOperatoriInFerie.IsChecked = BottegaSelected.VisualizzaOperatoriInFerie;
            checkBox_OperatoriPossonoDisdire.IsChecked = BottegaSelected.OperatoriPossonoDisdirePrenotazioni;
            checkBox_MostraRicercaPrenotazioni.IsChecked = BottegaSelected.ImpostazioneVisibilitaCercaPrenotazioniCliente;
            checkBox_ServitoConProdotti.IsChecked = BottegaSelected.AggiungereInformazioniProdottiAcquistati;
            checkBox_ServitoConPrezzi.IsChecked = BottegaSelected.AggiungereInformazioniPrezziServizi;
            entry_giorniFuturiPrenotabili.Text = BottegaSelected.GiorniFuturiPrenotabilieNelCalendarioDelCliente.ToString();
            entry_maxPrenotazioniUtente.Text = BottegaSelected.MaxPrenotazioniAttiveUtente.ToString();
            checkBox_MostraSoloOraInizioSlotPrenotazioneCliente.IsChecked = BottegaSelected.MostraSoloOraInizioInPrenotazioniCliente;
            entry_MinutiDelayPrenotazioneGiornaliera.Text = BottegaSelected.MinutiDelayPrenotazioneGiornaliera.ToString();
            checkBox_CancellarePrenotazioniServite.IsChecked = BottegaSelected.CancellaPrenotazioniServite;
            entry_NSlotMediamenteAffollato.Text = BottegaSelected.NumeroSlotMediamenteAffollato.ToString();
            entry_NSlotAffollato.Text = BottegaSelected.NumeroSlotAffollato.ToString();
            entry_MinutiMaxDisdettaPrenotazione.Text = BottegaSelected.MinutiMaxDisdettaPrenotazione.ToString();
            // This checkbox reflects a local device preference, not a field of the shop. It is
            // saved locally with Impostazioni.SetKey, not through the shop API.
            checkBox_RimuovereNotificaCiManchi.IsChecked = Impostazioni.GetKey(Impostazioni.ImpostazioneValue.HeyCiManchi, false);

            int selectedIndex = 0;
            // This maps the stored minutes to a picker index. Any value other than 10, 15, 20, 30
            // or 60, for example 45, is shown as "10" and will be saved as 10.
            switch (BottegaSelected.MinutiVisualizzazioneNegliSlotCalendario)
            {
                case 10:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("10");
                    break;
                case 15:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("15");
                    break;
                case 20:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("20");
                    break;
                case 30:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("30");
                    break;
                case 60:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("60");
                    break;
                default:
                    selectedIndex = picker_MinutiVisualizzazioneRigheCalendario.Items.IndexOf("10");
                    break;
            }
            picker_MinutiVisualizzazioneRigheCalendario.SelectedIndex = selectedIndex;

            // The enum names are added in declaration order. The index choice below assumes
            // DEFAULT is at index 0 and CLASSICA at index 1.
            var graficaSceltaServizi = Enum.GetValues(typeof(BustaModel.GraficaSceltaServizi));
            for (int i = 0; i < graficaSceltaServizi.Length; i++)
            {
                picker_GraficaSceltaServizi.Items.Add(graficaSceltaServizi.GetValue(i).ToString());
            }

            // Any value other than CLASSICA is shown as index 0.
            if (BottegaSelected.GraficaSceltaServizi == BustaModel.GraficaSceltaServizi.DEFAULT)
            {
                picker_GraficaSceltaServizi.SelectedIndex = 0;
            }
            else if (BottegaSelected.GraficaSceltaServizi == BustaModel.GraficaSceltaServizi.CLASSICA)
            {
                picker_GraficaSceltaServizi.SelectedIndex = 1;
            }
            else
            {
                picker_GraficaSceltaServizi.SelectedIndex = 0;
            }

            //servizi
            List<NomeServizio> temp = new List<NomeServizio>();
            // This placeholder goes first so that index 0 always means "no featured service". It
            // has no Id, and on save it is recognised by its display name.
            temp.Add(new NomeServizio()
            {
                nome = AppResources.nessunServizioGettonato,
                durata = "-"
            });
            temp.AddRange(BarbiereUnicaSelected.listaservizi);

            picker_servizioGettonato.ItemsSource = temp;
            // The stored id may match no service in the list. In that case the picker falls back
            // to the "no featured service" entry at index 0, so SelectedItem is never null here.
            picker_servizioGettonato.SelectedItem = temp.FirstOrDefault(s => s.Id == BottegaSelected.ServizioPiuGettonatoId) ?? temp[0];
        }

        /// <summary>
        /// The layout is built in code. Each numeric setting uses a numeric keyboard entry, each
        /// flag a checkbox, and the two pickers get their own full-width row.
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

        /// <summary>
        /// Each section is indented 20 units under its title.
        /// </summary>
        private static StackLayout CreaSezione(params View[] righe)
        {
            var sezione = new StackLayout { Margin = new Thickness(20, 0, 0, 0) };
            foreach (var riga in righe)
            {
                sezione.Children.Add(riga);
            }
            return sezione;
        }

        /// <summary>
        /// The control sits in an auto-sized column and the label fills the rest, so long label
        /// texts wrap beside the control.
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
        /// The label goes in the first row and the picker below it, so wide picker items get the
        /// full row width.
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

        public async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The spinner is shown for the whole save, including the server call, and is hidden
            // just before leaving the page.
            ActivitySpinner.IsVisible = true;
            ActivitySpinner.IsRunning = true;

            bool GiorniFuturiPrenotabilieNelCalendarioDelClienteParse = Int32.TryParse(entry_giorniFuturiPrenotabili.Text, out int GiorniFuturiPrenotabilieNelCalendarioDelCliente);
            // Text that is empty, not numeric, zero or negative becomes 15 days. For example,
            // "abc" or "0" is saved as 15.
            if (!GiorniFuturiPrenotabilieNelCalendarioDelClienteParse || GiorniFuturiPrenotabilieNelCalendarioDelCliente <= 0)
            {
                GiorniFuturiPrenotabilieNelCalendarioDelCliente = 15;
            }

            BottegaSelected.GiorniFuturiPrenotabilieNelCalendarioDelCliente = GiorniFuturiPrenotabilieNelCalendarioDelCliente;

            bool MaxPrenotazioniAttiveUtenteParse = Int32.TryParse(entry_maxPrenotazioniUtente.Text, out int MaxPrenotazioniAttiveUtente);
            // Text that is empty, not numeric, zero or negative becomes 99 active bookings per
            // user. For example, "-3" is saved as 99.
            if (!MaxPrenotazioniAttiveUtenteParse || MaxPrenotazioniAttiveUtente <= 0)
            {
                MaxPrenotazioniAttiveUtente = 99;
            }

            // The picker only holds numeric strings, so the fallback to 10 applies only if a
            // non-numeric item is ever added.
            bool valuePickerMinutiVisualizzazioneRigheCalendario = Int32.TryParse(picker_MinutiVisualizzazioneRigheCalendario.SelectedItem.ToString(), out int minuteSelected);
            if (!valuePickerMinutiVisualizzazioneRigheCalendario)
            {
                minuteSelected = 10;
            }

            BottegaSelected.MaxPrenotazioniAttiveUtente = MaxPrenotazioniAttiveUtente;
            BottegaSelected.MinutiVisualizzazioneNegliSlotCalendario = minuteSelected;
            BottegaSelected.AccettaClientiManualmente = checkBox_AccettaClientiManualmente.IsChecked;
            BottegaSelected.ImpostazioneVerificaNumeroTelefonico = checkBox_VerificaNumeroTelefonico.IsChecked;
            BottegaSelected.ImpostazioneMostraTelefonoContatti = checkBox_MostrareTelefonoContatti.IsChecked;
            BottegaSelected.ImpostazioneMostraDurataAppuntamenti = checkBox_MostraDurataAppuntamenti.IsChecked;
            BottegaSelected.VisualizzaOperatoriInFerie = checkBox_VisualizzazioneOperatoriInFerie.IsChecked;
            BottegaSelected.OperatoriPossonoDisdirePrenotazioni = checkBox_OperatoriPossonoDisdire.IsChecked;
            BottegaSelected.ImpostazioneVisibilitaCercaPrenotazioniCliente = checkBox_MostraRicercaPrenotazioni.IsChecked;
            BottegaSelected.AggiungereInformazioniProdottiAcquistati = checkBox_ServitoConProdotti.IsChecked;
            BottegaSelected.AggiungereInformazioniPrezziServizi = checkBox_ServitoConPrezzi.IsChecked;
            BottegaSelected.GiorniFuturiPrenotabilieNelCalendarioDelCliente = GiorniFuturiPrenotabilieNelCalendarioDelCliente;
            BottegaSelected.MaxPrenotazioniAttiveUtente = MaxPrenotazioniAttiveUtente;
            BottegaSelected.MostraSoloOraInizioInPrenotazioniCliente = checkBox_MostraSoloOraInizioSlotPrenotazioneCliente.IsChecked;
            // These four fields are parsed without a fallback, unlike the two values above.
            BottegaSelected.MinutiDelayPrenotazioneGiornaliera = Int32.Parse(entry_MinutiDelayPrenotazioneGiornaliera.Text);
            BottegaSelected.CancellaPrenotazioniServite = checkBox_CancellarePrenotazioniServite.IsChecked;
            BottegaSelected.NumeroSlotMediamenteAffollato = Int32.Parse(entry_NSlotMediamenteAffollato.Text);
            BottegaSelected.NumeroSlotAffollato = Int32.Parse(entry_NSlotAffollato.Text);
            BottegaSelected.MinutiMaxDisdettaPrenotazione = Int32.Parse(entry_MinutiMaxDisdettaPrenotazione.Text);

            // The selection is matched by its enum name as text. Any name other than "DEFAULT" or
            // "CLASSICA" is stored as DEFAULT.
            if (picker_GraficaSceltaServizi.SelectedItem.ToString() == "DEFAULT")
            {
                BottegaSelected.GraficaSceltaServizi = BustaModel.GraficaSceltaServizi.DEFAULT;
            }
            else if (picker_GraficaSceltaServizi.SelectedItem.ToString() == "CLASSICA")
            {
                BottegaSelected.GraficaSceltaServizi = BustaModel.GraficaSceltaServizi.CLASSICA;
            }
            else
            {
                BottegaSelected.GraficaSceltaServizi = BustaModel.GraficaSceltaServizi.DEFAULT;
            }

            NomeServizio valueSelectedServizioGettonato = (NomeServizio)picker_servizioGettonato.SelectedItem;
            // The placeholder is detected by comparing its localized name, and is saved as id "0"
            // with a null name. A real service whose name equals that text would be saved the same
            // way.
            BottegaSelected.ServizioPiuGettonatoId = valueSelectedServizioGettonato.nome == AppResources.nessunServizioGettonato ? "0" : valueSelectedServizioGettonato.Id;
            BottegaSelected.ServizioPiuGettonatoNome = valueSelectedServizioGettonato.nome == AppResources.nessunServizioGettonato ? null : valueSelectedServizioGettonato.nome;

            // The server save is awaited before any local preference is changed. The local list
            // then holds the values just sent.
            await NegoziAPIManager.EditNegozioAsync(BottegaSelected);

            Impostazioni.SetKey(Impostazioni.ImpostazioneValue.HeyCiManchi, checkBox_RimuovereNotificaCiManchi.IsChecked);
            var Negoziondb = Impostazioni.GetListKey<NegoziModel>(Impostazioni.ImpostazioneValue.listaNegoziPreferiti);
            NegoziModel negozioda;
            // First throws when the shop is not yet in the favourites list. The catch then uses
            // the current shop instead, so negozioda is always set before the branch below.
            try
            {
                negozioda = Negoziondb.First(n => n.Id == BottegaSelected.Id);
                // The old copy is removed so that the list holds at most one entry per shop. The
                // else branch puts it back with the updated data.
                Negoziondb.Remove(negozioda);
            }
            catch
            {
                //if negozio doesnt exist build it 
                negozioda = BottegaSelected;
            }
            // When checked, the shop is left out of the saved list and any queued HeyCiManchi
            // notifications are deleted. When unchecked, the shop is added back to the list.
            if (checkBox_RimuovereNotificaCiManchi.IsChecked == true)
            {
                //if the negozio wants to turn off some strategies we delete them from the Queuelist(sharedpref)
                QueueNotifications.deleteIf(QueueNotifications.PushNotificationType.HeyCiManchi);            
            }
            else
            {
                //insert always,it wont duplicate, if-else is not needed but is for readability
                Negoziondb.Add(negozioda);
            }

            // The list is written back in every case, because the shop's entry was removed above
            // even when it is not re-added.
            Impostazioni.List_SetKey<NegoziModel>(Impostazioni.ImpostazioneValue.listaNegoziPreferiti, Negoziondb);
            // The phone token is sent only after the local list and key are stored, so the server
            // sees the new preference state.
            NotificheManager.sendAsyncServerPhoneToken();

            ActivitySpinner.IsVisible = false;
            ActivitySpinner.IsRunning = false;

            // The page is closed only after both the server and the local saves have completed.
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
