/*
 * Popup for moving an existing booking. The constructor stores the slot and the operator names,
 * then fills the controls from the slot. A recurring slot shows only the recurring-date picker;
 * any other slot shows the available-times section and the free date/time controls. Each move
 * button calls App.RestService and closes the popup with false on success. On failure it shows an
 * error label and the popup stays open. The remaining button closes the popup with true.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSpostaPrenotazione : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        SlotPrenotazione prenotazione;
        List<string> barbieri;

        public PopupSpostaPrenotazione(SlotPrenotazione prenotazione, List<string> barbieri)
        {
            this.prenotazione = prenotazione;
            this.barbieri = barbieri;
            InitializeComponent();
            Inizializzazione();
        }

        private void Inizializzazione()
        {
            pickerOperatore.ItemsSource = barbieri;
            pickerOperatore.SelectedItem = prenotazione.Barbiere;
            pickerData.Date = prenotazione.OraInizio.Date;
            pickerDataPeriodico.Date = prenotazione.OraInizio.Date;
            pickerOrario.Time = new TimeSpan(prenotazione.OraInizio.Hour, prenotazione.OraInizio.Minute, 0);
            // The duration is shown in whole minutes from end minus start, so 9:00 to 9:45 shows
            // "45". A non-integer value would later fail the int.TryParse in buttonSposta_Clicked.
            entryDurata.Text = prenotazione.OraFine.Subtract(prenotazione.OraInizio).TotalMinutes.ToString();
            // Visibility is toggled both ways because which move path the user can reach depends
            // on it.
            if (prenotazione.Periodico) //Variante se appuntamento periodico
            { 
                orariDisponibili.IsVisible = false;
                stackGiornoPeriodico.IsVisible = true;
                stackGiornoForzato.IsVisible = false;
            }
            else
            {
                orariDisponibili.IsVisible = true;
                stackGiornoPeriodico.IsVisible = false;
                stackGiornoForzato.IsVisible = true;
            }
        }

        void ButtonClientePrenota_Clicked(object sender, EventArgs e)
        {
            Dismiss(true);
        }

        async void ButtonSpostaPeriodico_Clicked(object sender, EventArgs e)
        {
            // Only the slot id and the chosen day are sent; .Date drops any time part.
            var response = await App.RestService.SpostaOCancellaAppuntamentoPeriodico(
                new SpostaOCancellaAppuntamentoPeriodicoModel(){ IdAppuntamentoPeriodico = prenotazione.Id , DataSpostamento = pickerDataPeriodico.Date.Date});

            if (response.IsSuccessStatusCode)
                Dismiss(false);
            else
            {
                labelErrore.Text = "Qualcosa è andato storto!";
                labelErrore.IsVisible = true;
            }
        }

        async void buttonSposta_Clicked(object sender, EventArgs e)
        {
            var barbiereSelezionato = pickerOperatore.SelectedItem as string;
            // The selection must be one of the names passed in; otherwise no request is made.
            if (!barbieri.Contains(barbiereSelezionato))
            {
                labelErrore.Text = "Selezionare un operatore!";
                labelErrore.IsVisible = true;
                return;
            }

            int durata;
            if (!int.TryParse(entryDurata.Text, out durata))
            {
                labelErrore.Text = "Indicare una durata in minuti valida!";
                labelErrore.IsVisible = true;
                return;
            }

            // These assignments change the caller's slot object before the request, so it stays
            // changed even if the request fails.
            prenotazione.Barbiere = barbiereSelezionato;
            // The date comes from pickerData and the hour and minute from pickerOrario, with
            // seconds zeroed; 14:30 with a duration of 40 gives an end of 15:10.
            prenotazione.OraInizio = new DateTime(pickerData.Date.Year, pickerData.Date.Month, pickerData.Date.Day, pickerOrario.Time.Hours, pickerOrario.Time.Minutes, 0);
            prenotazione.OraFine = prenotazione.OraInizio.AddMinutes(durata);

            var response = await App.RestService.SpostaPrenotazioneForzata(prenotazione);
            if (response.IsSuccessStatusCode)
                Dismiss(false);
            else
            {
                labelErrore.Text = "Qualcosa è andato storto!";
                labelErrore.IsVisible = true;
            }
        }
    }
}
