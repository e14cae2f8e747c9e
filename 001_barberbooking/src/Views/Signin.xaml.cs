/*
 * Registers a new account: the page collects the user's details and validates them one check at a
 * time, stopping with an alert at the first one that fails. It then sends a new user record to the
 * REST service and branches on the HTTP status. On the accepted statuses it stores the credentials
 * locally and refreshes the notification token. It then reloads the user and client records from
 * the server and replaces the app's main page with the next screen. The chosen sex is held in a
 * field that the picker handler updates and that the user record reads when it is built.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using barberbooking.Services;
using barberbooking.Views.Clienti;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Signin : ContentPage
    {
        /// <summary>
        /// Written only by Picker_Selected as a cast of the picker index, so until a selection
        /// event fires it keeps the enum's default value.
        /// </summary>
        private Sesso sesso;
        public Signin()
        {
            InitializeComponent();
            imageBackground.Source = InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Login, true);
            labelSesso.TextColor = Color.White;
            labelCheckBoxDataNascita.TextColor = Color.White;
            labelDataNascita.TextColor = Color.White;
            labelTerminiCondizioni.TextColor = Color.White;
            // The Return key moves focus through the form in order: username, password, confirm,
            // name, email, then the sex picker; city then jumps to phone.
            Entry_Username.Completed += (s, e) => Entry_Password.Focus();
            Entry_Password.Completed += (s, e) => Entry_ConfirmPassword.Focus();
            Entry_ConfirmPassword.Completed += (s, e) => Entry_Nome.Focus();
            Entry_Nome.Completed += (s, e) => Entry_Email.Focus();
            Entry_Email.Completed += (s, e) => Picker_sesso.Focus();
            Entry_Citta.Completed += (s, e) => Entry_Telefono.Focus();
            // The date starts at 1 Jan 2000, and MaximumDate stops a future birth date from being
            // picked.
            Picker_dataNascita.Date = new DateTime(2000, 1, 1);
            Picker_dataNascita.MaximumDate = DateTime.Today;
            Entry_Citta.Focused += (s, e) => SetLayoutPosition(true);
            Entry_Citta.Unfocused += (s, e) => SetLayoutPosition(false);
            Entry_Telefono.Focused += (s, e) => SetLayoutPosition(true);
            Entry_Telefono.Unfocused += (s, e) => SetLayoutPosition(false);
            // The item order must match the numeric values of Sesso, because Picker_Selected casts
            // SelectedIndex straight to the enum: 0, 1 and 2 map to the three entries in this
            // order.
            Picker_sesso.ItemsSource = new List<string> {
                "Non specificato", "Maschio", "Femmina"
            };
            Picker_sesso.SelectedIndex = 0;
        }

        /// <summary>
        /// On iOS the data stack slides up 100 units in 50 ms when city or phone gets focus and
        /// slides back to 0 when it loses focus; on other platforms the layout does not move.
        /// </summary>
        private void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                if (Device.RuntimePlatform == Device.iOS)
                    DatiStack.TranslateTo(0, -100, 50);
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                    DatiStack.TranslateTo(0, 0, 50);
            }
        }

        private async void Button_Signin_Clicked(object sender, EventArgs e)
        {
            // City and birth date are optional and are not checked here.
            if (string.IsNullOrEmpty(Entry_Username.Text) ||
               string.IsNullOrEmpty(Entry_Password.Text) ||
               string.IsNullOrEmpty(Entry_Email.Text) ||
               string.IsNullOrEmpty(Entry_Nome.Text) ||
               string.IsNullOrEmpty(Entry_Telefono.Text) ||
               string.IsNullOrEmpty(Entry_Prefisso.Text))
            {
                await DisplayAlert("Attenzione", "Nessun campo non opzionale deve essere vuoto", "Ok");
                return;
            }
            // Example: "mario_1" passes; "mario.r" fails on the dot; a 31-character name fails on
            // length.
            var usernameRegex = new Regex("^[a-zA-Z0-9_]{1,30}$");
            if (!usernameRegex.IsMatch(Entry_Username.Text))
            {
                await DisplayAlert("Attenzione", "Il campo Username può contenere solo caratteri alfanumerici e underscore, per un massimo di 30 caratteri.", "Ok");
                return;
            }
            // The comparison uses trimmed values, so "abc " and "abc" count as a match; the
            // password that is sent is only trimmed at the end.
            if (Entry_Password.Text.Trim() != Entry_ConfirmPassword.Text.Trim())
            {
                await DisplayAlert("Attenzione", "I campi 'password' e 'conferma password' non corrispondono", "Ok");
                return;
            }
            if (!ChcekBox_termini.IsChecked)
            {
                await DisplayAlert("Termini e condizioni", "Devi accettare i termini e le condizioni", "Ok");
                ChcekBox_termini.Color = Color.Red;
                return;
            }
            // TrimEnd removes trailing whitespace only, so leading spaces stay in the username,
            // password and email.
            var Username = Entry_Username.Text.TrimEnd();
            var Password = Entry_Password.Text.TrimEnd();
            var Email = Entry_Email.Text.TrimEnd();
            bool emailValida = true;
            // The MailAddress constructor throws on a malformed address; any exception marks the
            // email as invalid.
            try
            {
                new MailAddress(Email);
            }
            catch
            {
                emailValida = false;
            }
            if (!emailValida)
            {
                await DisplayAlert("Attenzione", "Inserisci un indirizzo mail valido!", "Ok");
                return;
            }
            // Accepts 1 to 4 digits with no plus sign: "39" passes and "+39" fails.
            if (!Regex.IsMatch(Entry_Prefisso.Text.Trim(), "^[0-9]{1,4}$"))
            {
                await DisplayAlert("Attenzione", "Il prefisso telefonico deve essere valido!", "Ok");
                return;
            }
            Entry_Telefono.Text = Entry_Telefono.Text?.Trim();
            // While the request runs, the spinner shows and the button is disabled so it cannot be
            // pressed twice; both are restored at the end of the method.
            ActivitySpinner.IsVisible = true;
            Button_Signin.IsEnabled = false;
            App.Utente = new Utente
            {
                Username = Username,
                PasswordHash = Password,
                Sesso = sesso,
                AllowInfoDataNascita = checkboxDataNascita.IsChecked,
                DataNascita = Picker_dataNascita.Date,
                CodiceProprietario = "jalnera",
                Citta = Entry_Citta.Text,
                EMail = Email,
                NomeCompleto = Entry_Nome.Text,
                Telefono = Entry_Telefono.Text,
                Prefisso = Entry_Prefisso.Text.Trim()
            };
            App.Utente.CodiceProprietario = "jalnera";
            HttpResponseMessage response;

            // 409 means the username is taken, 400 is a generic failure, and 2xx, 412 and 410
            // count as a created account.
            response = await App.RestService.SigninPersonalizzate(App.Utente);

            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                await DisplayAlert("Attenzione", "Username già usato!", "Ok");
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
            }
            else if ((response.IsSuccessStatusCode
                || response.StatusCode == HttpStatusCode.PreconditionFailed
                || response.StatusCode == HttpStatusCode.Gone))
            {
                // Saves the username and password in the local database, using the same trimmed
                // values that were sent.
                App.DBService.PostUtente(new UtenteLDB { Username = Username, Password = Password });
                // An error while fetching or sending the push token is swallowed so the rest of
                // the sign-up can still go on.
                try
                {
                    //Aggiornamento del token di notifica alla fine della registrazione
                    App.RestService.ChangeNotificationToken(await CrossFirebasePushNotification.Current.GetTokenAsync());
                }
                catch (Exception)
                {

                }
                // Replaces the locally built user with the record deserialized from the sign-up
                // response body.
                App.Utente = Utili.DeserializeJSON<Utente>(response.Content.ReadAsStringAsync().Result);
                var responseCliente = await App.RestService.GetMyCliente(App.Utente.Username);
                if (responseCliente.IsSuccessStatusCode != false)
                {
                    App.Cliente = Utili.DeserializeJSON<Cliente>(await responseCliente.Content.ReadAsStringAsync());
                    // If the client has no associated shop, the next page depends on the sign-up
                    // status: 200 opens shop search, 412 opens phone verification, and 410 shows
                    // an SMS alert and then opens verification. Any other 2xx code, such as 201,
                    // leaves the page unchanged.
                    if (string.IsNullOrEmpty(App.Cliente.BottegaAssociata))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                            Application.Current.MainPage = new SearchBottega();
                        else if (response.StatusCode == HttpStatusCode.PreconditionFailed)
                            Application.Current.MainPage = new VerificaTelefonoPage();
                        else if (response.StatusCode == HttpStatusCode.Gone)
                        {
                            await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto con l'invio dell'SMS di verifica!", "Ok");
                            Application.Current.MainPage = new VerificaTelefonoPage();
                        }
                    }
                    else
                    {
                        // A client who already has a shop goes straight to the client tab page.
                        Application.Current.MainPage = new TabPageCliente();
                    }

                }
                else
                {
                    await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto!", "Ok");
                }
            }
            // Runs after every branch, including 409, 400 and unhandled statuses, so the form can
            // be used again.
            ActivitySpinner.IsVisible = false;
            Button_Signin.IsEnabled = true;
        }

        private void Picker_Selected(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            sesso = (Sesso)picker.SelectedIndex;
        }

        private void CheckBoxDataNascita_CheckedChanged(object sender, EventArgs e)
        {
            // The birth-date picker is shown only while the checkbox is ticked.
            stackDataNascita.IsVisible = checkboxDataNascita.IsChecked;
        }
        private void LabelDataNascita_CheckedChanged(object sender, EventArgs e)
        {
            // Tapping the label toggles the checkbox, which in turn raises
            // CheckBoxDataNascita_CheckedChanged.
            checkboxDataNascita.IsChecked = !checkboxDataNascita.IsChecked;
        }
        private async void SpanSitoTermini_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Opens the privacy-policy page in the platform's preferred browser; if that
                // fails, an alert is shown instead of crashing.
                await Browser.OpenAsync("https://www.salone-prenota.example/privacy-policy/", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
            }
        }
        private void LabelTerminiCondizioni_CheckedChanged(object sender, EventArgs e)
        {
            // Tapping the terms label toggles the acceptance checkbox that Button_Signin_Clicked
            // requires.
            ChcekBox_termini.IsChecked = !ChcekBox_termini.IsChecked;
        }


    }
}
