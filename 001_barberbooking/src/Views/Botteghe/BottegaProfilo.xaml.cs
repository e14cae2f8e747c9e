/*
 * Shows a shop profile page built from the Utente and Bottega passed to the constructor, and
 * rebuilds it each time the page appears. Inizializzazione compares the shown user with
 * App.Utente. Another user's page gets a title, a message button and, for a barber whose
 * App.Barbiere.Botteghe contains that username, a "Licenziati" toolbar item that calls the REST
 * service and reloads App.Barbiere. The owner's own page gets notifications, logout and edit
 * controls, and a new profile photo can be uploaded there. Logging out clears the shared App state
 * and replaces the main page with Login.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using barberbooking.Popup;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaProfilo : ContentPage
    {
        readonly Utente _utente;
        readonly Bottega _bottega;
        /// <summary>
        /// Guards the resignation handler against re-entry. It is set only after both confirmations
        /// and cleared once the REST calls finish.
        /// </summary>
        bool operazioneInAtto = false;

        public BottegaProfilo(Utente utente, Bottega bottega)
        {
            _utente = utente;
            _bottega = bottega;

            InitializeComponent();
        }

        private void Inizializzazione()
        {
            // If either object is null, nothing is set up and the page keeps its XAML defaults.
            if (_utente == null || _bottega == null) return;

            // OnAppearing calls this on every appearance, so the toolbar is emptied first to avoid
            // adding a second "Licenziati" item each time the page comes back.
            this.ToolbarItems.Clear();

            // A username match with the logged-in user marks this as the viewer's own profile,
            // which selects the owner controls in the else branch.
            if (_utente.Username != App.Utente.Username)
            {
                labelTitolo.Text = _utente.Username;
                labelSottotitolo.Text = _utente.NomeCompleto;

                if (App.Utente.TipoUtente == TipoUtente.Barbiere && App.Barbiere.Botteghe.Contains(_utente.Username))
                {
                    var licenziaToolbar = new ToolbarItem
                    {
                        Text = "Licenziati",
                        Order = ToolbarItemOrder.Secondary
                    };

                    // The flag is checked before any dialog, so a tap while a resignation request
                    // is running does nothing.
                    licenziaToolbar.Clicked += async (sender, e) =>
                    {
                        if (operazioneInAtto) return;
                        else
                        {
                            if (await DisplayAlert("Attenzione", $"Sei sicuro di voler licenziarti?{Environment.NewLine}Ciò potrebbe causare perdite di prenotazioni.", "Si", "No"))
                            {
                                // A second confirmation comes from PopupWarning. A null result,
                                // such as a dismissed popup, or a result with Ok false aborts
                                // before the flag is set.
                                PopupWarning.WarningResult result = await Navigation.ShowPopupAsync(new PopupWarning("", true)) as PopupWarning.WarningResult;

                                if (result == null || !result.Ok) return;

                                operazioneInAtto = true;

                                var response = await App.RestService.Licenziati(new RichiestaBarbiereModel()
                                {
                                    UsernameBottega = _utente.Username,
                                    UsernameBarbiere = App.Barbiere.Username
                                });

                                if (response.IsSuccessStatusCode)
                                {
                                    // The barber is fetched again so App.Barbiere.Botteghe no
                                    // longer holds this shop. If this call fails, the old
                                    // App.Barbiere stays in place, yet the success alert is still
                                    // shown.
                                    response = await App.RestService.GetMyBarbiere(App.Utente.Username);
                                    if (response.IsSuccessStatusCode)
                                        App.Barbiere = Utili.DeserializeJSON<Barbiere>(await response.Content.ReadAsStringAsync());

                                    await DisplayAlert("Fatto", "Ti sei licenziato", "Ok");
                                    // Removing the item here hides it at once, without waiting for
                                    // the next OnAppearing.
                                    this.ToolbarItems.Clear();
                                }
                                else await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");

                                // The flag is reset after both the success and the error alert.
                                operazioneInAtto = false;
                            }
                        }
                    };

                    this.ToolbarItems.Add(licenziaToolbar);
                }

                Messaggio.IsVisible = true;
            }
            else
            {
                buttonNotifiche.IsVisible = true;
                buttonDisconnettiti.IsVisible = true;

                // The owner's page is shown without a navigation bar.
                NavigationPage.SetHasNavigationBar(this, false);
                Modifica.IsVisible = true;
            }

            // Booking is offered only to clients whose username is not in the shop's banned list.
            if (App.Utente.TipoUtente == TipoUtente.Cliente && !_bottega.UtentiBannati.Contains(App.Utente.Username))
            {
                Prenota.IsVisible = true;
            }

            //foto
            if (string.IsNullOrEmpty(_utente.FotoProfiloUrl))
            {
                // A null or empty URL falls back to the bundled image named "fotoProfilo".
                fotoProfilo.Source = ImageSource.FromFile("fotoProfilo");
            }
            else
            {
                // The Uri constructor throws on a malformed address. That exception is swallowed,
                // so the image keeps its previous source. Caching is off so a replaced photo is
                // fetched again.
                try
                {
                    fotoProfilo.Source = new UriImageSource
                    {
                        Uri = new Uri(_utente.FotoProfiloUrl),
                        CachingEnabled = false
                    };
                }
                catch (Exception) { }
            }


            //labels
            nomeNegozio_Label.Text = _utente.NomeCompleto;
            email_label.Text = _utente.EMail;
            descrizione_Label.Text = _bottega.Descrizione;
            citta_Label.Text = _utente.Citta;
            indirizzo_Label.Text = _utente.Indirizzo;
            nTelefono_Label.Text = _utente.Telefono;
        }

        protected override void OnAppearing()
        {
            Inizializzazione();
        }

        public void ModificaInfoButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The edit page is created without the user or shop shown here.
            Navigation.PushAsync(new Botteghe.Profilo.BottegaEditInfo());
        }
        public void InviaMessaggioButton_Clicked(System.Object sender, System.EventArgs e)
        {
            DisplayAlert("Work in progress", "La messaggistica istantanea è in sviluppo", "Ok");
        }
        public async void PrenotaButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Clienti.ClientePrenota(_bottega));
        }

        private async void DisconnettiItem_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Attenzione", "Sei sicuro di voler disconnetterti?", "Si", "No"))
            {
                try
                {
                    // Push token removal is skipped on UWP. Any failure is ignored so that logout
                    // always goes on.
                    if (Device.RuntimePlatform != "UWP")
                    {
                        string token = await CrossFirebasePushNotification.Current.GetTokenAsync();

                        await App.RestService.DeleteNotificationToken(token);
                    }
                }
                catch (Exception) { }

                // The local record and the static session state are cleared. The new
                // NavigationPage rooted at Login means back navigation cannot return here.
                App.DBService.DeleteUtente(App.Utente.Username);
                App.Utente = null;
                App.Bottega = null;
                App.Token = null;
                Application.Current.MainPage = new NavigationPage(new Login());
            }
        }

        private async void Notifiche_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NotifichePage());
        }

        private async void fotoProfilo_Clicked(object sender, EventArgs e)
        {
            // Only the owner can change the photo, and taps on other profiles are ignored.
            if (_utente.Username == App.Utente.Username)
            {
                // Status maps the caught exception to a message: 0 means success, 1 is
                // ArgumentOutOfRangeException (image too large), 2 is InvalidOperationException,
                // and 3 is any other exception. The general catch must stay last or it would take
                // every case.
                int status = 0;
                string http;

                try
                {
                    http = await Data.UploadFoto.DoFotoProfilo();

                    // Updating _utente keeps the new URL when Inizializzazione runs again on the
                    // next appearance.
                    _utente.FotoProfiloUrl = http;

                    try
                    {
                        fotoProfilo.Source = new UriImageSource
                        {
                            Uri = new Uri(_utente.FotoProfiloUrl),
                            CachingEnabled = false
                        };
                    }
                    catch (Exception) { }

                    await DisplayAlert("Successo!", "Immagine modificata con successo.", "Ok");
                }
                catch (ArgumentOutOfRangeException) { status = 1; }
                catch (InvalidOperationException) { status = 2; }
                catch (Exception) { status = 3; }

                switch (status)
                {
                    case 1:
                        await DisplayAlert("Attenzione!", "L'immagine è troppo grande!", "Ok");
                        break;
                    case 2:
                        await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andata storto!", "Ok");
                        break;
                    case 3:
                        await DisplayAlert("Attenzione!", "Sembra che il file selezionato non è in un formato gestito dall'applicazione!", "Ok");
                        break;
                }
            }
        }
    }
}
