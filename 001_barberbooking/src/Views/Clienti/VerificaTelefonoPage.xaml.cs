/*
 * Shows the user's phone number, then ticks once a second to count down toward showing a resend
 * link, and sends a six-digit code to the REST service for checking. The shared fields stato and
 * end tie these together: the timer runs only while stato is CountDown. A successful check stores
 * the deserialized response on the client and swaps the app's main page.
 */
using barberbooking.Models;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificaTelefonoPage : ContentPage
    {
        private enum StatoVerifica
        {
            CountDown, PossibileReinvio, InviatiDue
        }
        /// <summary>
        /// Set when the page is built, so the countdown lasts one minute from construction.
        /// </summary>
        DateTime end = DateTime.Now.AddMinutes(1);
        StatoVerifica stato;
        public VerificaTelefonoPage()
        {
            InitializeComponent();
            spanNumero.Text = "+" + App.Utente.TelefonoConPrefisso;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {

                // Returning false stops the timer once another page is shown or the countdown has
                // ended.
                if (Application.Current.MainPage is VerificaTelefonoPage && stato == StatoVerifica.CountDown)
                {
                    // The cast truncates, so 45.7 seconds left shows as 45.
                    int secondi = (int)end.Subtract(DateTime.Now).TotalSeconds;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (secondi > 0)
                            labelCountdown.Text = "Richiedi un nuovo SMS tra: " + secondi + " secondi.";
                        else
                        {
                            labelCountdown.IsVisible = false;
                            labelReinvia.IsVisible = true;
                            // Set on the main thread, so the next tick sees PossibileReinvio and
                            // stops the timer.
                            stato = StatoVerifica.PossibileReinvio;
                        }
                    });
                    return true;
                }
                else return false;
            });
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Moving to InviatiDue keeps the resend link hidden for the rest of the page's life.
            stato = StatoVerifica.InviatiDue;
            labelReinvia.IsVisible = false;
            await DisplayAlert("SMS inviato", "Abbiamo reinviato l'sms!", "Ok");
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Requires exactly six digits, so text such as "1234567" can enable the button and
            // still be rejected here.
            Regex rgx = new Regex("^[0-9]{6}$");
            string OTP = entryOTP.Text;
            if (!rgx.IsMatch(OTP))
            {
                await DisplayAlert("Attenzione", "Codice non valido", "Ok");
                return;
            }
            else
            {
                HttpResponseMessage esco = await App.RestService.VerificaTelefono(OTP);
                
                if (esco.IsSuccessStatusCode)
                {
                    var esitoUpdate = Utili.DeserializeJSON<string>( await esco.Content.ReadAsStringAsync());
                    App.Cliente.BottegaAssociata = esitoUpdate;
                    Application.Current.MainPage = new TabPageCliente();
                }
                else if (esco.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    await DisplayAlert("Attenzione", "Codice errato!", "Ok");
                    return;
                }
                else
                {
                    await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
                    return;
                }
            }
        }

        private void entryOTP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button is never disabled again here, even if the text is shortened afterwards.
            if(entryOTP.Text.Length >= 6)
            {
                button_Verifica.IsEnabled = true;
                entryOTP.Unfocus();
            }
        }
    }
}
