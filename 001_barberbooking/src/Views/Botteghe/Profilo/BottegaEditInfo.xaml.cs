/*
 * Lets the signed-in shop owner edit shop and contact details, ask for email verification, change
 * password and upload custom pictures. The constructor fills the editors from the shared
 * App.Utente and App.Bottega objects. The save and password handlers send requests through
 * App.RestService. Shared state is written back only when the server answers with success. The
 * three pictures share one tap handler, which tells them apart by a string tag.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using System;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaEditInfo : ContentPage
    {
        public BottegaEditInfo()
        {
            InitializeComponent();
            // Both shared objects are dereferenced right away, so App.Bottega and App.Utente must
            // be set before this page is built.
            Bottega bottega = App.Bottega;
            Utente user = App.Utente;

            nomeNegozio_Editor.Text = user.NomeCompleto;
            descrizione_Editor.Text = bottega.Descrizione;

            email_Editor.Text = user.EMail;
            // The email is shown read-only; Salva_Clicked never sends it, so a change here would
            // have no effect anyway.
            email_Editor.IsEnabled = false;

            telefono_Editor.Text = user.Telefono;
            
            citta_Editor.Text = user.Citta;
            indirizzo_Editor.Text = user.Indirizzo;

            if (App.Utente.EmailVerificata)
            {
                Button_Valida.IsVisible = false;
            }

            // Eventi delle Foto Personalizzate
            TapGestureRecognizer tap = new TapGestureRecognizer();
            // One recognizer instance serves all three images; the handler reads the tapped
            // image's BindingContext to know which picture is meant.
            tap.Tapped += fotoPersonalizzata_Clicked;

            iLogo.Source = Models.InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Logo, false);
            // This tag string must match the case labels in fotoPersonalizzata_Clicked; "logo" has
            // no case and relies on the handler's default of Logo.
            iLogo.BindingContext = "logo";
            lLogo.Text = "Logo";
            iLogo.GestureRecognizers.Add(tap);

            iLogin.Source = Models.InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Login, false);
            iLogin.BindingContext = "login";
            lLogin.Text = "Login";
            iLogin.GestureRecognizers.Add(tap);

            iPage0.Source = Models.InfoPersonalizzata.GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo.Page0, false);
            iPage0.BindingContext = "page0";
            lPage0.Text = "Prenota";
            iPage0.GestureRecognizers.Add(tap);
        }


        async void Salva_Clicked(object sender, EventArgs e)
        {
            // The trimmed value is written back to the editor, so the check and the payload both
            // use it. " 3331234567 " becomes ten characters and passes; "333 123 4567" is twelve
            // and fails. Only length is checked, not digits.
            telefono_Editor.Text = telefono_Editor.Text?.Trim();

            if (String.IsNullOrEmpty(telefono_Editor.Text) || telefono_Editor.Text.Length != 10)
            {
                await DisplayAlert("Attenzione", "Il numero di telefono deve essere valido!", "Ok");
                return;
            }

            // The button stays disabled and the spinner visible until the response is handled, and
            // both are reset after either outcome.
            Button_Salva.IsEnabled = false;
            ActivitySpinner.IsVisible = true;

            // Username goes into both the outer model and the nested user model.
            EditInfoBottegaModel info = new EditInfoBottegaModel
            {
                Username = App.Utente.Username,
                Descrizione = descrizione_Editor.Text,
                InfoUtente = new EditInfoUtentiModel
                {
                    Username = App.Utente.Username,
                    Citta = citta_Editor.Text,
                    Indirizzo = indirizzo_Editor.Text,
                    Telefono = telefono_Editor.Text,
                    NomeCompleto = nomeNegozio_Editor.Text,
                }
            };

            HttpResponseMessage response = await App.RestService.EditInfoBottega(info);

            if (response.IsSuccessStatusCode)
            {
                // Shared state is copied from the sent payload only after success. On failure
                // App.Utente keeps its old values while the editors keep what was typed.
                App.Utente.Telefono = info.InfoUtente.Telefono;
                App.Utente.NomeCompleto = info.InfoUtente.NomeCompleto;
                App.Bottega.Descrizione = info.Descrizione;
                App.Utente.Citta = info.InfoUtente.Citta;
                App.Utente.Indirizzo = info.InfoUtente.Indirizzo;


                await DisplayAlert("Successo", "Le info sono state modificate con successo!", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            Button_Salva.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        public async void OnClickedValidaMail(object sender, EventArgs e)
        {
            HttpResponseMessage response = await App.RestService.SendValidaEmail(App.Utente.Username);

            if (response.IsSuccessStatusCode)
            {
                Button_Valida.IsVisible = false;
                await DisplayAlert("Conferma email!", "Abbiamo inviato un'email all'indirizzo " + App.Utente.EMail + " per verificare l'account.", "Ok");
            }
            else if(response.StatusCode == HttpStatusCode.Conflict)
            {
                App.Utente.EmailVerificata = true;
                Button_Valida.IsVisible = false;
                await DisplayAlert("Attenzione!", "Email già verificata!", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto!", "Ok");
            }
        }


        async void ChangePassword_Clicked(object sender, EventArgs e)
        {
            string newPassword = Password_Entry.Text;

            // Only equality is checked here; any matching pair, even two empty values, goes on to
            // the server.
            if (newPassword != ConfirmPassword_Entry.Text)
            {
                await DisplayAlert("Attenzione", "Le due password non coincidono!", "Ok");
                return;
            }

            Button_Change.IsEnabled = false;
            ActivitySpinner.IsVisible = true;
            HttpResponseMessage response = await App.RestService.ChangePassword(new ChangePasswordModel { Username = App.Utente.Username, OldPassword = OldPassword_Entry.Text, NewPassword = newPassword });

            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo", "La password è stata modificata con successo!", "Ok");
            }
            else if(response.StatusCode == HttpStatusCode.Unauthorized)
            {
                await DisplayAlert("Attenzione", "La vecchia password è errata", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            // Cambia la password anche nel database locale
            barberbooking.Models.UtenteLDB utenteLDB = App.DBService.GetUtente();
            // The locally stored user copy is updated only after a server-side success, and only
            // when one exists, so the stored password stays in step with the server.
            if (response.IsSuccessStatusCode && utenteLDB != null)
            {
                utenteLDB.Password = newPassword;
                App.DBService.PostUtente(utenteLDB);
            }

            Button_Change.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        async void fotoPersonalizzata_Clicked(object sender, EventArgs e)
        {
            var image = sender as Image;

            // Logo is the fallback for any tag that is not "login" or "page0".
            FotoPersonalizzataModel.Tipo tipo = FotoPersonalizzataModel.Tipo.Logo;

            switch (image.BindingContext as string)
            {
                case "login":
                    tipo = FotoPersonalizzataModel.Tipo.Login;
                    break;
                case "page0":
                    tipo = FotoPersonalizzataModel.Tipo.Page0;
                    break;
            }

            try
            {
                // The upload returns a string that is parsed as the new image address; a malformed
                // value would throw in the Uri constructor and land in the general catch.
                var img = await Data.UploadFoto.DoFotoPersonalizzata(tipo);

                // Caching is off so the freshly uploaded picture shows instead of an older cached
                // copy at the same address.
                image.Source = new UriImageSource
                {
                    Uri = new Uri(img),
                    CachingEnabled = false
                };


                await DisplayAlert("Caricata!", "L'immagine è stata carica, ma potrebbe richiedere qaulche ora prima che gli utenti possano vedere la modifica!", "Ok");
            }
            catch (ArgumentOutOfRangeException)
            {
                await DisplayAlert("Attenzione!", "L'immagine è troppo grande!", "Ok");
            }
            catch (InvalidOperationException)
            {
                await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andata storto!", "Ok");
            }
            catch (Exception)
            {
                await DisplayAlert("Attenzione!", "Sembra che il file selezionato non è in un formato gestito dall'applicazione!", "Ok");
            }
        }

    }
}
