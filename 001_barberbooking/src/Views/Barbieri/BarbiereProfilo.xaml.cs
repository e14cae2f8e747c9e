/*
 * Shows a user's profile page, and what it offers depends on who is viewing. When the shown user
 * is the logged-in one, it reveals the notification, logout and edit controls and builds a list of
 * shop proposals or shops from `App.Barbiere`. When the viewer is a shop, one button sends a
 * hiring request, cancels it or fires the barber, depending on `App.Bottega`'s lists. Each
 * successful REST call first updates those in-memory lists and then calls `Inizializzazione`
 * again, so the button is rebuilt from the new state. The `operazioneInAtto` flag and the `App`
 * globals are shared by all handlers on the page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using barberbooking.Data;
using barberbooking.Models;
using barberbooking.Popup;
using barberbooking.Services;
using barberbooking.Views.Botteghe;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Plugin.FirebasePushNotification;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarbiereProfilo : ContentPage
    {
        /// <summary>
        /// The profile being displayed. Comparing its `Username` with `App.Utente.Username` decides
        /// whether the page is in owner mode.
        /// </summary>
        readonly Utente _utente;
        /// <summary>
        /// Re-entry guard for the request button: it is set before a REST call is awaited and
        /// cleared after, so taps during a pending call return at once.
        /// </summary>
        Boolean operazioneInAtto;
        /// <summary>
        /// Remembers the handler currently attached to `Richiesta` so it can be detached before a
        /// new one is attached. Without this, every `OnAppearing` would add another handler and one
        /// tap would send several requests.
        /// </summary>
        EventHandler gestoreRichiesta;
        public BarbiereProfilo(Utente utente,Barbiere barbiere)
        {
            _utente = utente;
            InitializeComponent();
        }
        /// <summary>
        /// Runs every time the page becomes visible, so coming back from the edit, notification or
        /// shop pages redraws the profile from the current state.
        /// </summary>
        protected override void OnAppearing()
        {
            Inizializzazione();
        }

        private void Inizializzazione()
        {
            ToolbarItems.Clear();
            // Owner mode: the viewer is looking at their own profile.
            if (_utente.Username == App.Utente.Username)
            {
                buttonNotifiche.IsVisible = true;
                buttonDisconnettiti.IsVisible = true;
                NavigationPage.SetHasNavigationBar(this, false);
                Modifica.IsVisible = true;       
                // `CreateStackLavoro` is `async void` and is not awaited, so the labels below are
                // filled while the shop list is still loading.
                CreateStackLavoro();         
            }                
            else if(App.Utente.TipoUtente == TipoUtente.Bottega)
            {
                labelTitolo.Text = _utente.Username;
                labelSottotitolo.Text = _utente.NomeCompleto;
                Richiesta.IsVisible = true;
                // Detach the previous handler before choosing a new one. On the first run the
                // field is null and nothing is removed.
                if (gestoreRichiesta != null)
                {
                    Richiesta.Clicked -= gestoreRichiesta;
                }
                // Three states, checked in order: already employed gives "fire"; otherwise a
                // pending request gives "cancel"; otherwise "send".
                if (!App.Bottega.Barbieri.Contains(_utente.Username))
                {
                    if (App.Bottega.RichiesteBarbieri.Contains(_utente.Username))
                    {
                        Richiesta.Text = "Cancella richiesta assunzione";
                        Richiesta.BackgroundColor = Color.Gray;
                        gestoreRichiesta = async (object sender, EventArgs e) =>
                        {
                            if (operazioneInAtto)
                            {
                                return;
                            }
                            // The flag is cleared only at the end of this handler. If the awaited
                            // call throws, it stays true and later taps are ignored.
                            operazioneInAtto = true;
                            HttpResponseMessage risposta= await App.RestService.DeleteRichiestaBarbiere(new RichiestaBarbiereModel { UsernameBottega = App.Bottega.Username, UsernameBarbiere = _utente.Username });                         
                            if(risposta.IsSuccessStatusCode)
                            {
                                // The local list is changed before `Inizializzazione` so its state
                                // check sees the new list, e.g. after removal the button switches
                                // to the orange "send" state.
                                App.Bottega.RichiesteBarbieri.Remove(_utente.Username);
                                Inizializzazione();
                                await DisplayAlert("Successo", "La richiesta è stata annullata!", "Ok");
                            }
                            else
                            {
                                await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                            }
                            operazioneInAtto = false;
                        };
                    }
                    else
                    {
                        Richiesta.Text = "Invia richiesta assunzione";
                        Richiesta.BackgroundColor = Color.Orange;
                        gestoreRichiesta = async (object sender, EventArgs e) =>
                        {
                            if (operazioneInAtto)
                            {
                                return;
                            }
                            operazioneInAtto = true;
                            // On success the username is added to `RichiesteBarbieri`, so the
                            // rebuild shows the grey "cancel" state.
                            HttpResponseMessage risposta =await App.RestService.AddRichiestaBarbiere(new RichiestaBarbiereModel { UsernameBottega = App.Bottega.Username, UsernameBarbiere = _utente.Username });
                            if(risposta.IsSuccessStatusCode)
                            {
                                App.Bottega.RichiesteBarbieri.Add(_utente.Username);
                                Inizializzazione();
                                await DisplayAlert("Successo", "Richiesta inviata con successo", "Ok");
                            }
                            else if (risposta.StatusCode == System.Net.HttpStatusCode.Conflict)
                            {
                                await DisplayAlert("Attenzione", "Questo barbiere è già occupato con un'altra bottega!", "Ok");
                            }
                            else
                            {

                                await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                            }
                            operazioneInAtto = false;
                        };
                    }
                }
                else
                {
                    Richiesta.Text = "Licenzia";
                    Richiesta.BackgroundColor = Color.Red;
                    gestoreRichiesta = async (object sender, EventArgs e) =>
                    {
                        // Unlike the other branches, the flag is not set while the two
                        // confirmation dialogs are open, so it does not block taps during them.
                        if (operazioneInAtto)
                        {
                            return;
                        }
                        // First confirmation: a yes/no alert. Only "Si" continues to the popup.
                        if (await DisplayAlert("Attenzione", "Sei sicuro di volerlo licenziare?" +Environment.NewLine +"Ciò potrebbe causare perdite di prenotazioni.", "Si", "No"))
                        {
                            // The `as` cast yields null when the popup returns nothing or another
                            // type, and the null check treats that as a cancel.
                            PopupWarning.WarningResult risultato = await Navigation.ShowPopupAsync(new PopupWarning("", true)) as PopupWarning.WarningResult;
                            if (risultato != null && risultato.Ok)
                            {
                                operazioneInAtto = true;
                                HttpResponseMessage risposta = await App.RestService.Licenzia(new RichiestaBarbiereModel { UsernameBottega = App.Bottega.Username, UsernameBarbiere = _utente.Username });
                                if (risposta.IsSuccessStatusCode)
                                {
                                    // Removing the username from `Barbieri` makes the rebuild fall
                                    // into the request branches, showing "send" unless a request
                                    // is still listed.
                                    App.Bottega.Barbieri.Remove(_utente.Username);
                                    Inizializzazione();
                                    await DisplayAlert("Successo", "L'operatore è stato licenziato", "Ok");
                                }
                                else
                                {
                                    await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                                }
                                operazioneInAtto = false;
                            }
                        }
                    };
                }
                // Exactly one handler is attached per run, matching the detach above.
                Richiesta.Clicked += gestoreRichiesta;
            }
            // With no photo URL, the bundled `fotoProfilo` image is used.
            if (string.IsNullOrEmpty(_utente.FotoProfiloUrl))
            {
                fotoProfilo.Source = ImageSource.FromFile("fotoProfilo");
            }
            else
            {
                try
                {
                    // `new Uri` throws on a malformed string; the exception is swallowed and the
                    // previous image stays. Caching is off, so the image is fetched from the URL
                    // each time.
                    fotoProfilo.Source = new UriImageSource { Uri = new Uri(_utente.FotoProfiloUrl), CachingEnabled = false };
                }
                catch (Exception) { }
            }            
            username_Label.Text = _utente.Username;
            email_label.Text = _utente.EMail;
            nTelefono_Label.Text = _utente.Telefono;
        }
        /// <summary>
        /// Fills `StackBotteghe` for the logged-in barber. Proposals are listed only while the
        /// barber has no shop, and shops only when there is at least one, so at most one section
        /// appears.
        /// </summary>
        async void CreateStackLavoro()
        {
            // Cleared first so that rebuilding after accept or refuse does not duplicate entries.
            StackBotteghe.Children.Clear();
            if (App.Barbiere.ProposteBotteghe.Count > 0 && App.Barbiere.Botteghe.Count == 0)
            {
                Label proposteLabel = new Label { Text = "Proposte dalle botteghe", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
                StackBotteghe.Children.Add(proposteLabel);
                // Fetches the user records for the proposing usernames. On a non-success status
                // only the header label remains.
                HttpResponseMessage risposta = await App.RestService.GetUtenti(App.Barbiere.ProposteBotteghe);
                if (risposta.IsSuccessStatusCode)
                {
                    foreach (var utente in Utili.DeserializeJSON<IEnumerable<Utente>>(await risposta.Content.ReadAsStringAsync()))
                    {
                        // Records whose type is not `Bottega` are skipped.
                        if (utente.TipoUtente == TipoUtente.Bottega)
                        {
                            // Each row holds a label, then "Accetta" at index 1 and "Rifiuta" at
                            // index 2. Both buttons carry the shop username in `BindingContext`,
                            // which the handlers read back from `sender`.
                            Frame frameBott = new Frame
                            {
                                Content = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        new Label{Text=utente.Username, HorizontalOptions = LayoutOptions.StartAndExpand,VerticalOptions = LayoutOptions.CenterAndExpand},
                                        new Button{BackgroundColor = Color.Orange,Text="Accetta",HorizontalOptions = LayoutOptions.End,BindingContext = utente.Username},
                                        new Button{BackgroundColor = Color.Red,Text="Rifiuta",HorizontalOptions = LayoutOptions.End,BindingContext = utente.Username}
                                    }
                                },
                            };
                            ((Button)((StackLayout)frameBott.Content).Children[1]).Clicked += async (object sender, EventArgs e) =>
                            {
                                // Accepting sends the shop username from the tapped button
                                // together with the barber's own username.
                                HttpResponseMessage rispostaProposta = await App.RestService.AcceptProposta(new RichiestaBarbiereModel { UsernameBottega = (sender as Button).BindingContext as string, UsernameBarbiere = App.Barbiere.Username });
                                if (rispostaProposta.IsSuccessStatusCode)
                                {
                                    // After acceptance the barber record is reloaded from the
                                    // server so `Botteghe` and `ProposteBotteghe` match it. If the
                                    // reload fails, the old record is kept and the rebuild shows
                                    // the proposals again.
                                    rispostaProposta = await App.RestService.GetMyBarbiere(App.Utente.Username);
                                    if (rispostaProposta.IsSuccessStatusCode)
                                    {
                                        App.Barbiere = Utili.DeserializeJSON<Barbiere>(await rispostaProposta.Content.ReadAsStringAsync());
                                    }
                                    await DisplayAlert("Fatto!", "Hai accettato la richiesta", "Ok");                                  
                                    CreateStackLavoro();
                                }
                                else if(rispostaProposta.StatusCode == System.Net.HttpStatusCode.Conflict)
                                {
                                    // Conflict is reported as the barber already working for
                                    // another shop.
                                    await DisplayAlert("Attenzione", "Stai già lavorando per un'altra bottega!", "Ok");
                                }
                                else
                                {
                                    await DisplayAlert("Attenzione!", "Qualcosa è andata storta!", "Ok");
                                }
                            };
                            ((Button)((StackLayout)frameBott.Content).Children[2]).Clicked += async (object sender, EventArgs e) =>
                            {
                                HttpResponseMessage rispostaRifiuto = await App.RestService.RefuseProposta(new RichiestaBarbiereModel { UsernameBottega = (sender as Button).BindingContext as string, UsernameBarbiere = App.Barbiere.Username });
                                if (rispostaRifiuto.IsSuccessStatusCode)
                                {
                                    await DisplayAlert("Fatto!", "Hai rifiutato la richiesta", "Ok");
                                    // Refusal updates the local list instead of reloading, so the
                                    // rebuild drops this shop's row.
                                    App.Barbiere.ProposteBotteghe.Remove((sender as Button).BindingContext as string);
                                    CreateStackLavoro();
                                }
                                else
                                {
                                    await DisplayAlert("Attenzione!", "Qualcosa è andata storta!", "Ok");
                                }
                            };
                            StackBotteghe.Children.Add(frameBott);
                        }
                    }                    
                }
            }
            // Lists the shops the barber works for, one orange button per shop.
            if (App.Barbiere.Botteghe.Count > 0)
            {
                Label botteghelabel = new Label { Text = "Botteghe", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center,TextColor=Color.White };
                StackBotteghe.Children.Add(botteghelabel);
                HttpResponseMessage risposta = await App.RestService.GetUtenti(App.Barbiere.Botteghe);
                if (risposta.IsSuccessStatusCode)
                {
                    foreach (var utente in Utili.DeserializeJSON<IEnumerable<Utente>>(await risposta.Content.ReadAsStringAsync()))
                    {
                        if (utente.TipoUtente == TipoUtente.Bottega)
                        {
                            Frame frameBott = new Frame
                            {
                                Content = new Button { BackgroundColor = Color.Orange, Text = utente.Username, HorizontalOptions = LayoutOptions.Fill, TextColor = Color.White, BindingContext= utente.Username },
                            };
                            (frameBott.Content as Button).Clicked += async (object sender, EventArgs e) =>
                            {
                                // `utente` is the foreach variable, which C# captures per
                                // iteration, so each button opens its own shop.
                                HttpResponseMessage rispostaBottega = await App.RestService.GetMyBottega(utente.Username);
                                if (rispostaBottega.IsSuccessStatusCode)
                                {                                    
                                    Bottega bottega = Utili.DeserializeJSON<Bottega>(await rispostaBottega.Content.ReadAsStringAsync());
                                    // The shop's user record and its `Bottega` details are both
                                    // passed to the shop profile page.
                                    await Navigation.PushAsync(new BottegaProfilo(utente,bottega));
                                }
                                else
                                {
                                    await DisplayAlert("Attenzione", "Qualcosa è andato storto nella richiesta.", "Ok");
                                }
                            };
                            StackBotteghe.Children.Add(frameBott);
                        }
                    }                    
                }
            }
        }
        public void ModificaInfoButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The push is not awaited; the edit page opens and the profile is refreshed by
            // `OnAppearing` on return.
            Navigation.PushAsync(new BarbiereEditInfo());
        }

        /// <summary>
        /// Logout after confirmation. Removing the push token is skipped on UWP, and any failure
        /// there is ignored so logout still completes offline.
        /// </summary>
        private async void DisconnettiItem_Clicked(object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Attenzione","Sei sicuro di voler disconnetterti?","Si","No"))
            {
                try
                {
                    if (Device.RuntimePlatform != "UWP")
                    {                        
                        await App.RestService.DeleteNotificationToken(await CrossFirebasePushNotification.Current.GetTokenAsync());
                    }
                }
                catch (Exception)
                {
                }                
                // Removes the stored local record, then clears the session globals.
                App.DBService.DeleteUtente(App.Utente.Username);
                App.Token = null;
                App.Utente = null;
                App.Barbiere = null;
                // Replacing `MainPage` with a new navigation stack discards this page and all
                // pages behind it.
                Application.Current.MainPage = new NavigationPage(new Login());
            }
        }

        private async void Notifiche_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NotifichePage());
        }

        /// <summary>
        /// Only the profile owner can change the photo; for others the tap does nothing.
        /// </summary>
        private async void fotoProfilo_Clicked(object sender, EventArgs e)
        {
            if (_utente.Username == App.Utente.Username)
            {
                // Error code: 0 means success and no further alert; 1, 2 and 3 map caught
                // exception types to the messages in the switch below.
                int errore = 0;
                try
                {
                    string url = await UploadFoto.DoFotoProfilo();
                    // The new URL is stored on `_utente`, so a later `Inizializzazione` shows the
                    // uploaded image.
                    _utente.FotoProfiloUrl = url;
                    try
                    {
                        // A malformed URL is ignored here, so the success alert still appears.
                        fotoProfilo.Source = new UriImageSource { Uri = new Uri(_utente.FotoProfiloUrl), CachingEnabled = false};
                    }
                    catch (Exception) { }
                    await DisplayAlert("Successo!","Immagine modificata con successo.","Ok");
                }
                catch (ArgumentOutOfRangeException)
                {
                    errore = 1;
                }
                catch (InvalidOperationException)
                {
                    errore = 2;
                }
                catch (Exception)
                {
                    errore = 3;
                }
                switch (errore)
                {
                    case 1:
                        await DisplayAlert("Attenzione!","L'immagine è troppo grande!","Ok");
                        break;
                    case 2:
                        await DisplayAlert("Attenzione!","Sembra che qualcosa sia andata storto!","Ok");
                        break;
                    case 3:
                        await DisplayAlert("Attenzione!","Sembra che il file selezionato non è in un formato gestito dall'applicazione!","Ok");
                        break;
                }
            }
        }
    }
}
