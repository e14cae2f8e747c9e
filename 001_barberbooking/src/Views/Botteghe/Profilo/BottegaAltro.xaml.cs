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
        /// Order matters: the position in this list is what gets saved as GraficaSceltaServizi.
        /// </summary>
        readonly List<string> tipiGraficaSceltaServizi = new List<string> { "Lista", "Blocchi" };

        public BottegaAltro()
        {
            InitializeComponent();

            if (App.Bottega.Settings == null)
                App.Bottega.Settings = new BarberBooking.Domain.Models.BottegaSettings();

            checkBox_VisualizzazioneOperatoriInFerie.IsChecked = App.Bottega.Settings.VisualizzazioneOperatoriInFerie;
            checkBox_OperatoriPossonoDisdire.IsChecked = App.Bottega.Settings.OperatoriPossonoDisdire;
            picker_MinutiVisualizzazioneRigheCalendario.SelectedItem = App.Bottega.Settings.MinutiVisualizzazioneRigheCalendario.ToString();
            checkBox_AccettaClientiManualmente.IsChecked = App.Bottega.Settings.AccettaClientiManualmente;
            checkBox_VerificaNumeroTelefonico.IsChecked = App.Bottega.Settings.VerificaNumeroTelefonico;
            // Several stored flags are negative ("Non..."), so their check boxes show the inverse;
            // saving inverts them back, and both sides must change together.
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
            // Inverted like the "Non..." flags even though the stored name is positive; the save
            // at the matching line inverts it again.
            checkBox_RimuovereNotificaCiManchi.IsChecked = !App.Bottega.Settings.RimuovereNotificaCiManchi;
            entry_NSlotMediamenteAffollato.Text = App.Bottega.Settings.NSlotMediamenteAffollato.ToString();
            entry_NSlotAffollato.Text = App.Bottega.Settings.NSlotAffollato.ToString();

            // The leading empty entry lets the owner choose no featured service; bundles and extra
            // services are never offered.
            List<string> servizi = new System.Collections.Generic.List<string> { "" };
            foreach (var servizio in App.Bottega.ServiziTempi.Keys)
            {
                if (!App.Bottega.ServiziTempi[servizio].IsBundle && !App.Bottega.ServiziTempi[servizio].IsServizioExtra)
                {
                    servizi.Add(servizio);
                }
            }
            picker_servizioGettonato.ItemsSource = servizi;
            // The stored name may no longer be among the listed services, so a failed selection is
            // ignored and the picker stays unselected.
            try
            {
                picker_servizioGettonato.SelectedItem = App.Bottega.Settings.NomeServizioGettonato;
            }
            catch (Exception) { }

            picker_GraficaSceltaServizi.ItemsSource = tipiGraficaSceltaServizi;
            // The stored value is an index into tipiGraficaSceltaServizi, so 0 is "Lista" and 1 is
            // "Blocchi"; reordering the list changes the meaning of saved data.
            picker_GraficaSceltaServizi.SelectedIndex = App.Bottega.Settings.GraficaSceltaServizi;
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // A new object is filled and sent, and App.Bottega.Settings is replaced only after the
            // server accepts it; on failure the in-memory settings stay as they were.
            BarberBooking.Domain.Models.BottegaSettings settings = new BarberBooking.Domain.Models.BottegaSettings();

            settings.VisualizzazioneOperatoriInFerie = checkBox_VisualizzazioneOperatoriInFerie.IsChecked;
            settings.OperatoriPossonoDisdire = checkBox_OperatoriPossonoDisdire.IsChecked;
            if (int.TryParse(picker_MinutiVisualizzazioneRigheCalendario.SelectedItem as string, out int minuti))
            {
                settings.MinutiVisualizzazioneRigheCalendario = minuti;
            }
            settings.AccettaClientiManualmente = checkBox_AccettaClientiManualmente.IsChecked;
            settings.VerificaNumeroTelefonico = checkBox_VerificaNumeroTelefonico.IsChecked;
            settings.NonMostrareTelefonoContatti = !checkBox_MostrareTelefonoContatti.IsChecked;
            settings.NonMostraDurataAppuntamenti = !checkBox_MostraDurataAppuntamenti.IsChecked;
            // Text that does not parse leaves the value of the fresh settings object rather than
            // the one shown at load, so clearing the field and saving sends that default to the
            // server.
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
            settings.NomeServizioGettonato = picker_servizioGettonato.SelectedItem as string;
            // An index outside the list, such as -1 when nothing is selected, keeps the default of
            // the new settings object.
            if (picker_GraficaSceltaServizi.SelectedIndex >= 0 && picker_GraficaSceltaServizi.SelectedIndex < tipiGraficaSceltaServizi.Count)
            {
                settings.GraficaSceltaServizi = picker_GraficaSceltaServizi.SelectedIndex;
            }
            settings.NonCancellarePrenotazioniServite = !checkBox_CancellarePrenotazioniServite.IsChecked;
            settings.RimuovereNotificaCiManchi = !checkBox_RimuovereNotificaCiManchi.IsChecked;
            // Unlike the other numeric fields, the crowding thresholds block the save when
            // invalid, and they are checked only after every other field has been read, so nothing
            // is sent until both pass.
            if (int.TryParse(entry_NSlotMediamenteAffollato.Text, out int nSlotMedio) && nSlotMedio >= 0)
            {
                settings.NSlotMediamenteAffollato = nSlotMedio;
            }
            else
            {
                await DisplayAlert("Attenzione", "Il numero di slot per giorno 'mediamente affollato' deve essere un numero non negativo!", "Ok");
                return;
            }
            // The second threshold may not exceed the first, so a slot count of 8 for "mediamente
            // affollato" allows 0 to 8 here; the alert text says the opposite, but this condition
            // is what is enforced.
            if (int.TryParse(entry_NSlotAffollato.Text, out int nSlotMolto) && nSlotMolto >= 0 && nSlotMolto <= nSlotMedio)
            {
                settings.NSlotAffollato = nSlotMolto;
            }
            else
            {
                await DisplayAlert("Attenzione", "Il numero di slot per giorno 'affollato' deve essere un numero non negativo e maggiore o uguale al numero di slot per la dicitura 'mediamente affollato'!", "Ok");
                return;
            }

            OnWaitingNetwork();
            var res = await App.RestService.SetBottegaSettings(settings);
            if (res.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo", "Impostazioni settate con successo.", "Ok");

                // Assigned after the success alert, so the shared settings change only once the
                // user has dismissed it.
                App.Bottega.Settings = settings;

                await Navigation.PopAsync(true);
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
            OnEndWaitingNetwork();
        }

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

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var confirm = await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No");
                if (confirm == true)
                {
                    // Not awaited: the save runs while the pop below proceeds, so the page may
                    // close before validation alerts or the server reply are shown.
                    SaveToolbarItem_Clicked(null, null);
                }
                await Navigation.PopAsync();
            });
            // Returning true always suppresses the default back navigation; the page is popped
            // from the dispatched callback instead.
            return true;
        }
    }
}
