/*
 * Drives the login screen: the user enters a username and password, the server is called, and the
 * outcome depends on the status code carried inside the JSON body. On success, the credentials are
 * saved to the local database and the app switches to its post-login pages. A Gone status opens a
 * browser page for the salon's own app, using the owner code from the response. The screen also
 * offers password reset by username or email, navigation to sign-in, service booking for the
 * customized salon, and salon search. A shared spinner and the login button's enabled state show
 * when a request is in progress.
 */
using System;
using System.Net;
using System.Net.Http;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Views.Clienti;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
            // The logo and the background are both taken from the customized image set, selected
            // by the Tipo value.
            Icon.Source = InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Logo, true);
            imageBackground.Source = InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Login, true);
            label_ResetPassword.TextColor = Color.White;
            Button_Signin.TextColor = Color.White;
            labelSaloni.IsVisible = false;

            MasterStack.Padding = new Thickness(5, 20, 5, 0);



            // Pressing return in the username field moves focus to the password field. Pressing
            // return in the password field starts the same login handler as the button.
            Entry_Username.Completed += (s, e) => Entry_Password.Focus();
            Entry_Password.Completed += (s, e) => Button_Login_Clicked(s, e);

            Entry_Username.Focused += InputFocused;
            Entry_Password.Focused += InputFocused;

            Entry_Username.Unfocused += InputUnfocused;
            Entry_Password.Unfocused += InputUnfocused;
        }

        void InputFocused(System.Object sender, System.EventArgs args)
        {
            if (Device.RuntimePlatform == "UWP") return;

            // Slides the whole content 270 units upward over 250 ms. InputUnfocused slides it back
            // to 0, so the two handlers always act as a pair. UWP is skipped in both handlers.
            Content.LayoutTo(new Rectangle(0, -270, this.Content.Bounds.Width, this.Content.Bounds.Height), 250);
        }

        void InputUnfocused(System.Object sender, System.EventArgs args)
        {
            if (Device.RuntimePlatform == "UWP") return;

            Content.LayoutTo(new Rectangle(0, 0, this.Content.Bounds.Width, this.Content.Bounds.Height), 250);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void Button_Login_Clicked(object sender, EventArgs e)
        {
            // Both fields are compared with the empty string before any request is made, so an
            // empty field never reaches the server.
            if (Entry_Username.Text.Equals("") || Entry_Password.Text.Equals(""))
            {
                await DisplayAlert("Attenzione", "I campi username o password sono vuoti!", "Ok");
                return;
            }

            SetLoading(true);

            // The username is trimmed and written back to the field, so the trimmed value is used
            // for the request and also for the stored credentials.
            Entry_Username.Text = Entry_Username.Text.Trim();

            // Becomes true only on a successful login. In that case the page is replaced, so the
            // spinner is left on.
            bool entrato = false;

            HttpResponseMessage response = await App.RestService.Login(Entry_Username.Text, Entry_Password.Text);

            if (response.IsSuccessStatusCode)
            {
                LoginResponseModel loginResponse = Utili.DeserializeJSON<LoginResponseModel>(await response.Content.ReadAsStringAsync());
                // The HTTP call can succeed while the login itself fails. The real outcome is read
                // from StatusCode inside the body, and any code not listed falls to default
                // without showing a message.
                switch (loginResponse.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // The username and password are saved locally before the page switch. This
                        // happens only for the OK case.
                        App.DBService.PostUtente(new UtenteLDB()
                        {
                            Username = Entry_Username.Text,
                            Password = Entry_Password.Text
                        });
                        entrato = true;
                        ((App)Xamarin.Forms.Application.Current).SwitchPageAfterLogin(loginResponse.ContenutoUtente);
                        break;
                    case HttpStatusCode.NotFound:
                        await DisplayAlert("Attenzione", "Nome utente o password errati!", "Ok");
                        break;
                    case HttpStatusCode.Gone:
                        string codiceProprietario = loginResponse.ContenutoCodiceProprietario;
                        await DisplayAlert("Attenzione", "L'app del tuo salone è ora personalizzata. Scaricala adesso!", "Ok");
                        // Records whether opening the browser threw an exception. The error alert
                        // is then shown after the catch block.
                        int errore = 0;
                        try
                        {
                            await Browser.OpenAsync("https://apps.salonbooking.example/apps?cod=" + codiceProprietario, BrowserLaunchMode.SystemPreferred);
                        }
                        catch (Exception)
                        {
                            errore = 1;
                        }
                        if (errore == 1)
                        {
                            await DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
                        }



                        break;
                    default:
                        break;
                }
            }
            else
            {
                await DisplayAlert("Attenzione!", "Problemi di collegamento in corso! Riprova tra qualche minuto!", "Ok");

            }

            // Every path except a successful login ends here, which turns the spinner off and
            // enables the button again.
            if (!entrato) SetLoading(false);
        }

        async void Button_Reset_Clicked(object sender, EventArgs e)
        {
            // If the user cancels or leaves the prompt blank, the check below returns before any
            // request is made.
            string usernameEmail = await DisplayPromptAsync("Recupera password!", "Inserisci l'username o l'email dell'account che vuoi recuperare:", "Invia", "Annulla", null, -1, null, "");

            if (string.IsNullOrEmpty(usernameEmail)) return;

            HttpResponseMessage response = await App.RestService.ResetPassword(usernameEmail);

            if (response.IsSuccessStatusCode)
            {
                // Removes the label's first gesture recognizer after a successful reset, so that
                // gesture no longer reaches the label.
                label_ResetPassword.GestureRecognizers.RemoveAt(0);
                await DisplayAlert("Mail inviata", "Abbiamo inviato una mail con le nuove credenziali dell'account", "Ok");
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                await DisplayAlert("Email non verificata", "Abbiamo inviato una mail per verificare l'email associata. Prima di poter resettare le credenziali, è necessario confermare la mail.", "Ok");
            }
            else
            {
                await DisplayAlert("Account non trovato", "Sembra che non esista alcun account: " + usernameEmail, "Ok");
            }
        }

        async void Button_Signin_Clicked(object sender, EventArgs e)
        {
            // On UWP, sign-in is blocked and the user is shown an alert instead.
            if (Device.RuntimePlatform == "UWP")
            {
                await DisplayAlert("Errore", "Scarica l'app per registrarti!", "Ok");
                return;
            }

            await Navigation.PushAsync(new Signin());
        }

        /// <summary>
        /// Shows the spinner and disables the login button while a login request is running, so a
        /// second tap cannot start another request.
        /// </summary>
        void SetLoading(bool value)
        {
            if (value)
            {
                ActivitySpinner.IsVisible = true;
                Button_Login.IsEnabled = false;
            }
            else
            {
                ActivitySpinner.IsVisible = false;
                Button_Login.IsEnabled = true;
            }
        }

        async void Button_Servizi_Clicked(object sender, EventArgs e)
        {
            ActivitySpinner.IsVisible = true;
            HttpResponseMessage response = await App.RestService.GetBottegaPersonalizzata();
            if (response.IsSuccessStatusCode)
            {
                ActivitySpinner.IsVisible = false;
                Bottega bottega = Utili.DeserializeJSON<Bottega>(await response.Content.ReadAsStringAsync());
                await Navigation.PushAsync(new ClientePrenota(bottega, true));
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
            }
            // Hides the spinner on every path, including the success path, where it was already
            // hidden before navigating.
            ActivitySpinner.IsVisible = false;
        }

        async void Button_Saloni_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchBottega(true));
        }
    }
}
