/*
 * Shows and saves the shop-wide settings of the shared BottegaSelected object. The constructor
 * copies its current values into checkboxes, text entries and pickers. SaveToolbarItem_Clicked
 * reads the controls back, replaces bad numbers with fallbacks and writes the results onto the
 * same object. It then sends the object to the server with NegoziAPIManager.EditNegozioAsync,
 * stores the local HeyCiManchi flag and updates the saved favourite-shops list. The handler
 * depends on the pickers the constructor filled and selected, so the constructor must run first.
 */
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
        /// <summary>
        /// Fills every control from the shop's current values so that saving without edits writes
        /// the same values back. InitializeComponent must come first because the named controls
        /// exist only after it runs.
        /// </summary>
        public BottegaAltro()
        {
            InitializeComponent();

            // Each checkbox mirrors one boolean property of the shop, and the save handler writes
            // each one back to the same property.
            checkBox_AccettaClientiManualmente.IsChecked = BottegaSelected.AccettaClientiManualmente;
            checkBox_VerificaNumeroTelefonico.IsChecked = BottegaSelected.ImpostazioneVerificaNumeroTelefonico;
            checkBox_MostrareTelefonoContatti.IsChecked = BottegaSelected.ImpostazioneMostraTelefonoContatti;
            checkBox_MostraDurataAppuntamenti.IsChecked = BottegaSelected.ImpostazioneMostraDurataAppuntamenti;
            checkBox_VisualizzazioneOperatoriInFerie.IsChecked = BottegaSelected.VisualizzaOperatoriInFerie;
            checkBox_OperatoriPossonoDisdire.IsChecked = BottegaSelected.OperatoriPossonoDisdirePrenotazioni;
            checkBox_MostraRicercaPrenotazioni.IsChecked = BottegaSelected.ImpostazioneVisibilitaCercaPrenotazioniCliente;
            checkBox_ServitoConProdotti.IsChecked = BottegaSelected.AggiungereInformazioniProdottiAcquistati;
            checkBox_ServitoConPrezzi.IsChecked = BottegaSelected.AggiungereInformazioniPrezziServizi;
            // Numeric settings are shown as text, so the save handler has to parse them and deal
            // with invalid input.
            entry_giorniFuturiPrenotabili.Text = BottegaSelected.GiorniFuturiPrenotabilieNelCalendarioDelCliente.ToString();
            entry_maxPrenotazioniUtente.Text = BottegaSelected.MaxPrenotazioniAttiveUtente.ToString();
            checkBox_MostraSoloOraInizioSlotPrenotazioneCliente.IsChecked = BottegaSelected.MostraSoloOraInizioInPrenotazioniCliente;
            entry_MinutiDelayPrenotazioneGiornaliera.Text = BottegaSelected.MinutiDelayPrenotazioneGiornaliera.ToString();
            checkBox_CancellarePrenotazioniServite.IsChecked = BottegaSelected.CancellaPrenotazioniServite;
            entry_NSlotMediamenteAffollato.Text = BottegaSelected.NumeroSlotMediamenteAffollato.ToString();
            entry_NSlotAffollato.Text = BottegaSelected.NumeroSlotAffollato.ToString();
            entry_MinutiMaxDisdettaPrenotazione.Text = BottegaSelected.MinutiMaxDisdettaPrenotazione.ToString();
            // Unlike the other controls, this value comes from local app settings rather than from
            // the shop object, and it defaults to false when no key is stored.
            checkBox_RimuovereNotificaCiManchi.IsChecked = Impostazioni.GetKey(Impostazioni.ImpostazioneValue.HeyCiManchi, false);

            int selectedIndex = 0;
            // Maps the stored minutes to a picker row by searching for the row's text. For
            // example, 30 selects the row "30", and any value not listed, such as 45, selects
            // "10". IndexOf returns -1 if that text is not among the picker items.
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

            // Adds the enum names to the picker in declaration order. The selection below uses
            // index 0 for DEFAULT and 1 for CLASSICA, so it matches only while the enum declares
            // them in that order.
            var graficaSceltaServizi = Enum.GetValues(typeof(BustaModel.GraficaSceltaServizi));
            for (int i = 0; i < graficaSceltaServizi.Length; i++)
            {
                picker_GraficaSceltaServizi.Items.Add(graficaSceltaServizi.GetValue(i).ToString());
            }

            // Any enum value other than DEFAULT or CLASSICA shows as index 0.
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
            // A placeholder entry goes first so the picker can mean "no service". The save handler
            // recognises it by its display name, not by its Id.
            temp.Add(new NomeServizio()
            {
                nome = AppResources.nessunServizioGettonato,
                durata = "-"
            });
            temp.AddRange(BarbiereUnicaSelected.listaservizi);

            picker_servizioGettonato.ItemsSource = temp;
            // Selects the service whose Id equals the stored id. If none matches, for example
            // because no such service is in the list, the placeholder at index 0 is selected.
            picker_servizioGettonato.SelectedItem = temp.FirstOrDefault(s => s.Id == BottegaSelected.ServizioPiuGettonatoId) ?? temp[0];
        }

        /// <summary>
        /// async void event handler. It shows the spinner, parses the inputs and copies every
        /// control onto the shop. It then awaits the server update, updates the local settings and
        /// favourites, hides the spinner and closes the page.
        /// </summary>
        public async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            ActivitySpinner.IsVisible = true;
            ActivitySpinner.IsRunning = true;

            // Text that is not a number, or is zero or negative, becomes 15. For example, "abc" or
            // "0" gives 15, while "30" stays 30.
            bool GiorniFuturiPrenotabilieNelCalendarioDelClienteParse = Int32.TryParse(entry_giorniFuturiPrenotabili.Text, out int GiorniFuturiPrenotabilieNelCalendarioDelCliente);
            if (!GiorniFuturiPrenotabilieNelCalendarioDelClienteParse || GiorniFuturiPrenotabilieNelCalendarioDelCliente <= 0)
            {
                GiorniFuturiPrenotabilieNelCalendarioDelCliente = 15;
            }

            // The same value is assigned again further down together with the other fields.
            BottegaSelected.GiorniFuturiPrenotabilieNelCalendarioDelCliente = GiorniFuturiPrenotabilieNelCalendarioDelCliente;

            // Same rule with a fallback of 99: for example, "" or "-2" gives 99.
            bool MaxPrenotazioniAttiveUtenteParse = Int32.TryParse(entry_maxPrenotazioniUtente.Text, out int MaxPrenotazioniAttiveUtente);
            if (!MaxPrenotazioniAttiveUtenteParse || MaxPrenotazioniAttiveUtente <= 0)
            {
                MaxPrenotazioniAttiveUtente = 99;
            }

            // The selected row's text is parsed back to minutes, and 10 is used if the text is not
            // an integer.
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
            // These four fields keep their current value when the text is not a valid number.
            if (Int32.TryParse(entry_MinutiDelayPrenotazioneGiornaliera.Text, out int minutiDelayParsed))
                BottegaSelected.MinutiDelayPrenotazioneGiornaliera = minutiDelayParsed;
            BottegaSelected.CancellaPrenotazioniServite = checkBox_CancellarePrenotazioniServite.IsChecked;
            if (Int32.TryParse(entry_NSlotMediamenteAffollato.Text, out int nSlotMediamenteAffollatoParsed))
                BottegaSelected.NumeroSlotMediamenteAffollato = nSlotMediamenteAffollatoParsed;
            if (Int32.TryParse(entry_NSlotAffollato.Text, out int nSlotAffollatoParsed))
                BottegaSelected.NumeroSlotAffollato = nSlotAffollatoParsed;
            if (Int32.TryParse(entry_MinutiMaxDisdettaPrenotazione.Text, out int minutiMaxDisdettaParsed))
                BottegaSelected.MinutiMaxDisdettaPrenotazione = minutiMaxDisdettaParsed;

            // Compares the selected text with the enum names. Anything other than "DEFAULT" or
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
            // The placeholder is detected by name and stored as id "0" with a null name. A real
            // service whose name equals the placeholder text would be stored the same way.
            BottegaSelected.ServizioPiuGettonatoId = valueSelectedServizioGettonato.nome == AppResources.nessunServizioGettonato ? "0" : valueSelectedServizioGettonato.Id;
            BottegaSelected.ServizioPiuGettonatoNome = valueSelectedServizioGettonato.nome == AppResources.nessunServizioGettonato ? null : valueSelectedServizioGettonato.nome;

            // Awaited before any local settings change. If the call throws, the steps below,
            // including hiding the spinner and closing the page, do not run.
            await NegoziAPIManager.EditNegozioAsync(BottegaSelected);

            Impostazioni.SetKey(Impostazioni.ImpostazioneValue.HeyCiManchi, checkBox_RimuovereNotificaCiManchi.IsChecked);
            // The stored copy of this shop is taken out of the favourites list, found by Id. When
            // no match exists, First throws, and the catch uses the current shop object instead.
            // When a match is found, the old stored copy, not BottegaSelected, is the one that may
            // be re-added.
            var Negoziondb = Impostazioni.GetListKey<NegoziModel>(Impostazioni.ImpostazioneValue.listaNegoziPreferiti);
            NegoziModel negozioda;
            try
            {
                negozioda = Negoziondb.First(n => n.Id == BottegaSelected.Id);
                Negoziondb.Remove(negozioda);
            }
            catch
            {
                //if negozio doesnt exist build it 
                negozioda = BottegaSelected;
            }
            // When checked, the shop stays out of the favourites list and queued HeyCiManchi
            // notifications are deleted. When unchecked, the entry removed above is added back
            // once.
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

            // The list is written back in both cases so the removal or re-insertion above is
            // persisted.
            Impostazioni.List_SetKey<NegoziModel>(Impostazioni.ImpostazioneValue.listaNegoziPreferiti, Negoziondb);
            NotificheManager.sendAsyncServerPhoneToken();

            // The spinner is hidden before the page is popped, so it is reset even though the page
            // is about to close.
            ActivitySpinner.IsVisible = false;
            ActivitySpinner.IsRunning = false;

            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
