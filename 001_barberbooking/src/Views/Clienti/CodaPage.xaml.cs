/*
 * Lets a client ask to be queued for a barber within a chosen time band on a given day, when no
 * slot is picked directly. The band buttons call ButtonFascia_Clicked, which records the selected
 * Fascia, highlights the button and shows the custom time pickers only for Personalizzato.
 * buttonAvanti_Clicked turns that band into start and end times offset from data. It rejects bands
 * shorter than minutiDurata and then posts a Coda through App.RestService.AddCoda. On success it
 * returns to the navigation root.
 */
using barberbooking.Models;
using BarberBooking.Domain.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodaPage : ContentPage
    {
        /// <summary>
        /// Member order matters: each band button's BindingContext string is parsed as an integer
        /// and cast to this enum, so "0" is Mattina and "4" is Personalizzato.
        /// </summary>
        private enum Fascia
        {
            Mattina,
            Pomeriggio,
            Sera,
            TuttoIlGiorno,
            Personalizzato
        }

        String barbiere;
        Int32 minutiDurata;
        DateTime data;
        Fascia fascia;
        /// <summary>
        /// Remembers the highlighted band button so its colour can be reset to
        /// Constant.backGroundColor when another band is chosen.
        /// </summary>
        View lastClicked;
        /// <summary>
        /// Set while the POST is in flight so repeated taps on Avanti are ignored until the
        /// response is handled.
        /// </summary>
        bool operazioneInAtto;

        public CodaPage(String barbiere, Int32 minutiDurata, DateTime data)
        {
            this.barbiere = barbiere;
            this.minutiDurata = minutiDurata;
            this.data = data;

            InitializeComponent();

            Inizializzazione();
        }



        private void Inizializzazione()
        {
            timePicker_Inizio.Format = "HH:mm";
            timePicker_Fine.Format = "HH:mm";
        }


        private async void buttonAvanti_Clicked(object sender, EventArgs e)
        {
            if (operazioneInAtto)
                return;

            //Determino le informazioni sulle fasce orarie
            DateTime fasciaInizio = data;
            DateTime fasciaFine = data;

            // Fixed bands are hour offsets from data; for example Sera yields data+17h to
            // data+21h.
            switch (fascia)
            {
                case Fascia.Mattina:
                    fasciaInizio = fasciaInizio.AddHours(8);
                    fasciaFine = fasciaFine.AddHours(13);
                    break;
                case Fascia.Pomeriggio:
                    fasciaInizio = fasciaInizio.AddHours(13);
                    fasciaFine = fasciaFine.AddHours(17);
                    break;
                case Fascia.Sera:
                    fasciaInizio = fasciaInizio.AddHours(17);
                    fasciaFine = fasciaFine.AddHours(21);
                    break;
                case Fascia.TuttoIlGiorno:
                    // The whole day keeps the start at data and puts the end 24 hours later.
                    fasciaFine = fasciaFine.AddHours(24);
                    break;
                case Fascia.Personalizzato:
                    // Custom bands add the picker's hours and minutes to data, so 09:30 becomes
                    // data+9h30m.
                    fasciaInizio = fasciaInizio.AddHours(timePicker_Inizio.Time.Hours).AddMinutes(timePicker_Inizio.Time.Minutes);
                    fasciaFine = fasciaFine.AddHours(timePicker_Fine.Time.Hours).AddMinutes(timePicker_Fine.Time.Minutes);
                    break;
            }

            // Example: with minutiDurata 45 and a custom band from 09:00 to 09:30, the end (09:30)
            // is earlier than start+45 (09:45), so the alert is shown and nothing is sent.
            if (fasciaFine.CompareTo(fasciaInizio.AddMinutes(minutiDurata)) < 0) //La fascia d'orario deve durare almeno quanto i servizi richiesti
            {
                await DisplayAlert("Attenzione", "La fascia oraria finale deve essere successiva a quella iniziale almeno di " + minutiDurata + " minuti (tempo dei servizi selezionati)", "Ok");
                return;
            }

            operazioneInAtto = true;
            ActivitySpinner.IsVisible = true;

            // The queue entry combines the logged-in user, the barber passed to the constructor,
            // the client's associated shop and the computed band.
            HttpResponseMessage responsePOST = await App.RestService.AddCoda(
                new Coda
                {
                    UsernameCliente = App.Utente.Username,
                    UsernameBarbiere = barbiere,
                    UsernameBottega = App.Cliente.BottegaAssociata,
                    MinutiDurata = minutiDurata,
                    FasciaOrariaInizio = fasciaInizio,
                    FasciaOrariaFine = fasciaFine
                });

                if (responsePOST.IsSuccessStatusCode)
                {
                    await DisplayAlert("Successo", "Inserito in coda con successo!" + Environment.NewLine + "Una notifica ti arriverà non appena si libererà un posto!", "Ok");
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await DisplayAlert("Attenzione", "Sembra che qualcosa è andato storto!", "Ok");
                }

            // Reset on both success and failure so the page can be used again if the request was
            // rejected.
            operazioneInAtto = false;
            ActivitySpinner.IsVisible = false;
        }

        private void ButtonFascia_Clicked(System.Object sender, System.EventArgs e)
        {
            //Se lastClikced != null dobbiamo reimpostare il colore al button precedente
            if (lastClicked != null)
                lastClicked.BackgroundColor = Constant.backGroundColor;

            View buttonClicked = sender as View;
            buttonClicked.BackgroundColor = Color.Orange;

            // Throws if BindingContext is not a numeric string.
            fascia = (Fascia)int.Parse(buttonClicked.BindingContext as String);//Assegno la fascia corrente in base all'int del button cliccato

            if (fascia == Fascia.Personalizzato)//Se risulta personalizzato allora aggiungiamo i timepicker
            {
                framePeronalizzato.IsVisible = true;
            }
            else
            {
                framePeronalizzato.IsVisible = false;
            }

            lastClicked = sender as View;
            // Avanti becomes usable once a band has been selected.
            buttonAvanti.IsEnabled = true;
        }


    }
}
