/*
 * Lets the user write a communication with a title and a body, choose whether to save it, whether
 * to send it, and an SMS option, then submits it through the app's REST service. The nested view
 * model holds the form fields and raises change notifications for the XAML bindings. The
 * constructor fills the SMS picker and makes the view model the binding context. The click handler
 * validates the input, blocks repeated taps with a flag while the request runs, and goes back to
 * the previous page on success.
 */
using barberbooking.DomainStandard;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.JSONModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using barberbooking.Services;
using barberbooking.Models;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaComunicazione : ContentPage
    {
        public class BottegaComunicazioneViewModel:INotifyPropertyChanged
        {
            private string titolo;
            private string corpo;
            /// <summary>
            /// Both flags start true, so a new communication is saved and sent unless the user
            /// changes them.
            /// </summary>
            private bool daSalvare = true;
            private bool daInviare = true;            

            public string Titolo
            {
                get { return titolo; }
                set { titolo = value; NotifyPropertyChanged("Titolo"); }
            }

            public string Corpo
            {
                get { return corpo; }
                set { corpo = value; NotifyPropertyChanged("Corpo"); }
            }

            public bool DaSalvare
            {
                get { return daSalvare; }
                set { daSalvare = value; NotifyPropertyChanged("DaSalvare"); }
            }

            public bool DaInviare
            {
                get { return daInviare; }
                set { daInviare = value; NotifyPropertyChanged("DaInviare"); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Set while a request is pending so that further taps are ignored. It is cleared only on
        /// failure, because on success the page is popped.
        /// </summary>
        private bool operazioneInAtto = false;

        private BottegaComunicazioneViewModel viewModel;
        public BottegaComunicazione()
        {
            InitializeComponent();
            picker_SMSBehaviour.ItemsSource = SMSBehaviourString;
            // Index 0 is "Non inviare", so no SMS is the default choice.
            picker_SMSBehaviour.SelectedIndex = 0;
            icona.Source = InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Logo, true);
            operazioneInAtto = false;
            viewModel = new BottegaComunicazioneViewModel();
            BindingContext = viewModel;
        }

        /// <summary>
        /// The selected index is cast straight to the SMS enum when sending, so the order of these
        /// entries decides which value goes to the server.
        /// </summary>
        readonly List<string> SMSBehaviourString = new List<string>() { "Non inviare", "Invia a tutti i clienti", "Invia solo ai numeri verificati" };

        async void Button_Clicked(object sender, EventArgs e)
        {
            // This check runs before the flag is set, so empty input never leaves the button
            // locked.
            if (String.IsNullOrEmpty(viewModel.Titolo) || String.IsNullOrEmpty(viewModel.Corpo))
            {
                await DisplayAlert("Attenzione", "Scrivi qualcosa nel titolo e nella descrizione!", "Ok");
                return;
            }

            if (operazioneInAtto) return;
            operazioneInAtto = true;
            // The view model's DaInviare is inverted here to fill DaNonInviare.
            System.Net.Http.HttpResponseMessage response = await App.RestService.AddComunicazione(new AddComunicazioneModel() { Titolo = viewModel.Titolo, Corpo = viewModel.Corpo, DaSalvare = viewModel.DaSalvare, DaNonInviare = !viewModel.DaInviare, InviareSms = (AddComunicazioneModel.ComunicazioneSMSBehaviour)picker_SMSBehaviour.SelectedIndex });
            if (response.IsSuccessStatusCode)
            {
                    await DisplayAlert("Fatto", "Comunicazione inviata con successo!", "Ok");
                    await Navigation.PopAsync();
            }
            else
            {
                operazioneInAtto = false;
                // An HTTP 402 Payment Required response is reported to the user as insufficient
                // SMS credit.
                if(response.StatusCode==System.Net.HttpStatusCode.PaymentRequired)
                    await DisplayAlert("Attenzione", "Credito SMS insufficiente!", "Ok");
                else
                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
            }
        }
    }
}
