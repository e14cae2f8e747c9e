/*
 * Boots the app: it builds the first page, wires push-notification and theme handlers, and on
 * start checks the server version, then restores a saved login from the local database. Static
 * properties hold the REST and database services plus the session objects (Utente, and one of
 * Bottega, Barbiere or Cliente) that the login path fills. OnStart runs first the version check,
 * then automatic login with the first stored user, then SwitchPageAfterLogin, which loads the
 * profile for the user's type and replaces MainPage with the matching page. With no stored user,
 * or when the server no longer knows it, the Login page is shown.
 */
using System;
using System.Globalization;
using barberbooking.Data;
using BarberBooking.Domain.Models;
using Plugin.FirebasePushNotification;
using barberbooking.Services;
using barberbooking.Views;
using barberbooking.Views.Botteghe.Menu;
using barberbooking.Views.Barbieri;
using barberbooking.Views.Clienti;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using System.Net;
using Xamarin.Essentials;
using Plugin.LocalNotification;

namespace barberbooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Shared by every page through App; created once when the type is first used, so all
        /// callers reuse the same instance.
        /// </summary>
        public static RestService RestService { get; } = new RestService();
        public static DBService DBService { get; } = new DBService();
        /// <summary>
        /// Set by SwitchPageAfterLogin; CurrentOnTokenRefresh checks it for null to decide whether
        /// a user is logged in.
        /// </summary>
        public static Utente Utente { get; set; }
        /// <summary>
        /// Only one of Bottega, Barbiere or Cliente is filled per login, chosen by
        /// Utente.TipoUtente.
        /// </summary>
        public static Bottega Bottega { get; set; }
        public static Barbiere Barbiere { get; set; }
        public static Cliente Cliente { get; set; }
        public static string Token { get; set; }
        /// <summary>
        /// Owner code of this personalised app (store link of PopupRecensione).
        /// </summary>
        public static string P_Codice => InfoPersonalizzata.CodiceProprietario;

    

        /// <summary>
        /// MainPage starts as FirstPage and is only replaced once OnStart finishes its version
        /// check and login.
        /// </summary>
        public App()
        {
            // The DevExpress initializers run before InitializeComponent, which loads the XAML.
            DevExpress.XamarinForms.Editors.Initializer.Init();
            DevExpress.XamarinForms.Charts.Initializer.Init();
            InitializeComponent();

            MainPage = new NavigationPage(new FirstPage());
            // Push handlers are registered on every platform except UWP.
            if (Device.RuntimePlatform != Device.UWP)
            {
                CrossFirebasePushNotification.Current.OnTokenRefresh += CurrentOnTokenRefresh;
                // Each incoming push is turned into a local notification; the payload must carry
                // "corpo" and "titolo" keys, or the indexer throws.
                CrossFirebasePushNotification.Current.OnNotificationReceived += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var notificationManager = new NotificationRequest
                        {
                            BadgeNumber = 1,
                            Description = e.Data["corpo"].ToString(),
                            Title = e.Data["titolo"].ToString(),
                            NotificationId = e.Data["corpo"].ToString().GetHashCode() % 10000,
                            Schedule =
                            {
                                NotifyTime = DateTime.Now,
                            }
                        };
                        NotificationCenter.Current.Show(notificationManager);
                    });
                };
            }
        
        // Applied once at startup and again on each theme change, so the bar follows the system
        // theme.
        StatusBarColor();
        Current.RequestedThemeChanged += (o, e) =>
        {
            StatusBarColor();
        };
        }

        /// <summary>
        /// The platform service may be absent, in which case DependencyService.Get returns null and
        /// the ?. calls do nothing.
        /// </summary>
        private void StatusBarColor()
        {
            var statusBarColorChanger = DependencyService.Get<IStatusBarChangeColor>();
            if (Current.RequestedTheme == OSAppTheme.Dark)
            {
                statusBarColorChanger?.SetStatusBarColor(Color.Black, false);
            }
            else
            {
                statusBarColorChanger?.SetStatusBarColor(Color.White, true);
            }
        }

        /// <summary>
        /// Fired when Firebase issues a new device token; it is sent to the server only while a
        /// user is logged in.
        /// </summary>
        private async void CurrentOnTokenRefresh(object sender, FirebasePushNotificationTokenEventArgs e)
        {
            Console.WriteLine("Token: " + e.Token);
            if (Utente != null)
                await RestService.ChangeNotificationToken(e.Token);
        }

        /// <summary>
        /// The outer loop repeats only while the version request fails, showing an alert before
        /// each retry; once the version is read, one pass decides the page.
        /// </summary>
        protected override async void OnStart()
        {
            HttpResponseMessage risposta;
            do
            {
                risposta = await RestService.Versione();

                if (!risposta.IsSuccessStatusCode) await MainPage.DisplayAlert("Errore", "Verifica la connessione a internet e riprova", "Ok");
                else
                {
                    // The body is parsed as a plain number with invariant culture, so "0.30"
                    // parses regardless of the device's decimal separator.
                    var versione = float.Parse(await risposta.Content.ReadAsStringAsync(),
                        CultureInfo.InvariantCulture);

                    // For example, a server value of 0.35 exceeds 0.31, so the user is told to
                    // update and the store link opens; no login is attempted.
                    if (versione > 0.31f)
                    {
                        await MainPage.DisplayAlert("Nuova versione", "La tua app non è più supportata. Aggiornala sugli store",
                            "Ok");
                        await Browser.OpenAsync("http://salonapp.example");
                    }
                    else
                    {
                        // For example, 0.28 + 0.01 = 0.29 is below 0.3, so Constant.baseurl is
                        // switched to proveAppleUrl before any login request.
                        if (versione + 0.01f < 0.3f)
                        {
                            Constant.baseurl = Constant.proveAppleUrl;
                        }

                        // Only the first stored user is used for automatic login.
                        var primoUtenteDB = App.DBService.GetUtente();

                        if (primoUtenteDB != null)
                        {
                            HttpResponseMessage messaggio;
                            // Retries login until it succeeds; in the alert, "Chiudi" returns true
                            // and ends the loop, while "Riprova" returns false and retries.
                            do
                            {
                                messaggio = await RestService.Login(primoUtenteDB.Username, primoUtenteDB.Password);
                                if (!messaggio.IsSuccessStatusCode)
                                {
                                    if (await MainPage.DisplayAlert("Attenzione!", "Problemi di collegamento in corso! Riprova tra qualche minuto!", "Chiudi", "Riprova"))
                                    {
                                        break;
                                    }
                                }
                            } while (!messaggio.IsSuccessStatusCode);

                            if (messaggio.IsSuccessStatusCode)
                            {
                                // The HTTP call succeeded, but the JSON body carries its own
                                // StatusCode that selects the outcome.
                                var loginJson = Utili.DeserializeJSON<LoginResponseModel>(await messaggio.Content.ReadAsStringAsync());

                                switch (loginJson.StatusCode)
                                {
                                    case HttpStatusCode.OK:
                                        {
                                            SwitchPageAfterLogin(loginJson.ContenutoUtente);
                                            break;
                                        }
                                    // The server does not recognise the saved user, so the local
                                    // copy is removed and the user must log in again.
                                    case HttpStatusCode.NotFound:
                                        {
                                            App.DBService.DeleteUtente(primoUtenteDB.Username);
                                            MainPage = new NavigationPage(new Login());
                                            break;
                                        }
                                    // Gone means the salon has its own app: the store page for its
                                    // owner code opens, then the local user is removed and Login
                                    // is shown.
                                    case HttpStatusCode.Gone:
                                        {
                                            var codiceProprietario = loginJson.ContenutoCodiceProprietario;
                                            await MainPage.DisplayAlert("Attenzione", "L'app del tuo salone è ora personalizzata. Scaricala adesso!", "Ok");
                                            int flag = 0;
                                            try
                                            {
                                                await Browser.OpenAsync("https://app.salonapp.example/apps?cod=" + codiceProprietario);
                                                App.DBService.DeleteUtente(primoUtenteDB.Username);
                                                MainPage = new NavigationPage(new Login());
                                            }
                                            catch (Exception)
                                            {
                                                // If the browser could not open, the stored user and
                                                // the current page are left as they were and an
                                                // alert follows.
                                                flag = 1;
                                            }

                                            if (flag == 1)
                                                await MainPage.DisplayAlert("Attenzione!", "Qualcosa è andata storto!", "Ok");
                                            break;
                                        }
                                }
                            }
                            else if (messaggio.StatusCode == HttpStatusCode.ServiceUnavailable)
                            {
                                await MainPage.DisplayAlert("Errore", "Verifica la connessione a internet e riprova.", "Ok");
                                OnStartCalling();

                            }
                            else
                            {
                                while (true) { await MainPage.DisplayAlert("Errore", "Stiamo avendo qualche problema con l'app. Riprova tra un po'.", "Ok"); }
                            }
                        }
                        else
                        {
                            // No saved user, so the Login page is shown.
                            MainPage = new NavigationPage(new Login());
                        }
                    }
                }
            } while (!risposta.IsSuccessStatusCode);

        }

        /// <summary>
        /// Lets OnStart be run again from inside the start sequence.
        /// </summary>
        public void OnStartCalling()
        {
            OnStart();
        }
        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Stores the user before fetching its profile, so Utente stays set even when the profile
        /// request fails and the page is not changed.
        /// </summary>
        public async void SwitchPageAfterLogin(Utente utente)
        {
            Utente = utente;

            // A TipoUtente value other than Bottega, Barbiere or Cliente changes nothing.
            switch (utente.TipoUtente)
            {
                case TipoUtente.Bottega:
                    {
                        var risposta = await App.RestService.GetMyBottega(Utente.Username);

                        if (risposta.IsSuccessStatusCode)
                        {
                            // The profile is stored in the static property before the tab page is
                            // created.
                            Bottega = Utili.DeserializeJSON<Bottega>(await risposta.Content.ReadAsStringAsync());
                            MainPage = new TabPageBottega();
                        }
                        else
                        {
                            await MainPage.DisplayAlert("Errore", "Qualcosa è andato storto nel login!", "Ok");
                        }

                        break;
                    }
                case TipoUtente.Barbiere:
                    {
                        // On UWP only shop accounts are supported; barber and client accounts stop
                        // here with an alert.
                        if (Device.RuntimePlatform == Device.UWP)
                        {
                            await MainPage.DisplayAlert("Errore", "Questo utente non è supportato!", "Ok");
                            return;
                        }

                        var risposta = await App.RestService.GetMyBarbiere(Utente.Username);

                        if (risposta.IsSuccessStatusCode)
                        {
                            Barbiere = Utili.DeserializeJSON<Barbiere>(await risposta.Content.ReadAsStringAsync());
                            MainPage = new TabPageBarbiere();
                        }
                        else
                        {
                            await MainPage.DisplayAlert("Errore", "Qualcosa è andato storto nel login!", "Ok");
                        }


                        break;
                    }
                case TipoUtente.Cliente:
                    {
                        if (Device.RuntimePlatform == Device.UWP)
                        {
                            await MainPage.DisplayAlert("Errore", "Questo utente non è supportato!", "Ok");
                            return;
                        }

                        var risposta = await App.RestService.GetMyCliente(Utente.Username);

                        if (risposta.IsSuccessStatusCode)
                        {
                            Cliente = Utili.DeserializeJSON<Cliente>(await risposta.Content.ReadAsStringAsync());

                            // A client with no associated shop is sent to SearchBottega to pick
                            // one; otherwise the client tab page opens.
                            if (string.IsNullOrEmpty(Cliente.BottegaAssociata))
                            {
                                MainPage = new SearchBottega();
                            }
                            else
                            {
                                MainPage = new TabPageCliente();
                            }
                        }
                        else
                        {
                            await MainPage.DisplayAlert("Errore", "Qualcosa è andato storto nel login!", "Ok");
                        }

                        break;
                    }
            }
        }
    }
}
