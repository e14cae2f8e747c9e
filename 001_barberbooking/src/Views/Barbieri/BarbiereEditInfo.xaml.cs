/*
 * Lets a signed-in barber edit phone number and full name, request a verification email, and
 * change the password for the user held in App.Utente. Each handler checks its input, disables its
 * button, shows the shared spinner, calls the matching App.RestService method and reports the HTTP
 * result in an alert. New values are copied back only on a success status: contact details into
 * App.Utente, and the new password into the stored local user record when one exists.
 */
using barberbooking.Models;
using barberbooking.Services;
using BarberBooking.Domain.JSONModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarbiereEditInfo : ContentPage
    {
        /// <summary>
        /// Fills the editors from App.Utente, which must be set before this page is built. The
        /// email is shown read-only, and the verify button is hidden if the address is already
        /// verified.
        /// </summary>
        public BarbiereEditInfo()
        {
            InitializeComponent();

            var utente = App.Utente;

            email_Editor.Text = utente.EMail;
            email_Editor.IsEnabled = false;
            telefono_Editor.Text = utente.Telefono;
            nomeCompleto_Editor.Text = utente.NomeCompleto;

            if (App.Utente.EmailVerificata) Button_Valida.IsVisible = false;
        }

        private async void Salva_Clicked(object sender, System.EventArgs e)
        {
            // Input is trimmed before the check, so " 3331234567 " passes as ten characters. A
            // null, empty or nine-digit entry shows a warning and sends nothing.
            telefono_Editor.Text = telefono_Editor.Text?.Trim();
            if (string.IsNullOrEmpty(telefono_Editor.Text) || telefono_Editor.Text.Length != 10)
            {
                await DisplayAlert("Attenzione", "Il numero di telefono deve essere valido!", "Ok");
                return;
            }

            // The button is disabled so a second submit can't start while the request runs. It is
            // enabled again after either outcome.
            Button_Salva.IsEnabled = false;
            ActivitySpinner.IsVisible = true;

            EditInfoUtentiModel editing = new EditInfoUtentiModel
            {
                Username = App.Utente.Username,
                Telefono = telefono_Editor.Text,
                NomeCompleto = nomeCompleto_Editor.Text
            };
            // Username identifies the account, and only phone and name are sent as new values.
            var response = await App.RestService.EditInfoUtente(editing);
            if (response.IsSuccessStatusCode)
            {
                // Modifica il locale
                App.Utente.Telefono = editing.Telefono;
                App.Utente.NomeCompleto = editing.NomeCompleto;

                await DisplayAlert("Successo", "Le info sono state modificate con successo!", "Ok");

            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            Button_Salva.IsEnabled = true;
            ActivitySpinner.IsVisible = false;

        }


        /// <summary>
        /// A 409 Conflict reply means the server already sees the address as verified. In that case
        /// the local flag is set and the button is hidden, and no mail is sent.
        /// </summary>
        public async void OnClickedValidaMail(object sender, System.EventArgs e)
        {
            System.Net.Http.HttpResponseMessage resp = await App.RestService.SendValidaEmail(App.Utente.Username);
            if (resp.IsSuccessStatusCode)
            {
                Button_Valida.IsVisible = false;
                await DisplayAlert("Conferma email!", "Abbiamo inviato un'email all'indirizzo " + App.Utente.EMail + " per verificare l'account.", "Ok");
            }
            else if (resp.StatusCode == System.Net.HttpStatusCode.Conflict)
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

        private async void ChangePassword_Clicked(object sender, System.EventArgs e)
        {
            string newPassword = Password_Entry.Text;
            // This compares only the two new-password entries. The old password is checked by the
            // server, which answers 401 Unauthorized when it is wrong.
            if(newPassword != ConfirmPassword_Entry.Text)
            {
                await DisplayAlert("Attenzione", "Le due password non coincidono!", "Ok");
                return;
            }

            Button_Change.IsEnabled = false;
            ActivitySpinner.IsVisible = true;


            ChangePasswordModel changePassword = new ChangePasswordModel()
            {
                Username = App.Utente.Username,
                OldPassword = OldPassword_Entry.Text,
                NewPassword = newPassword,
            };

            var response = await App.RestService.ChangePassword(changePassword);

            if(response.IsSuccessStatusCode)
            {
                await DisplayAlert("Successo", "La password è stata modificata con successo!", "Ok");
            }
            else if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                await DisplayAlert("Attenzione", "La vecchia password è errata", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            // After a successful change, the locally stored user gets the new password, so later
            // reads from App.DBService return the current value. If there is no stored user,
            // nothing is written.
            UtenteLDB utenteLDB = App.DBService.GetUtente();
            if(response.IsSuccessStatusCode && utenteLDB != null)
            {
                utenteLDB.Password = newPassword;

                App.DBService.PostUtente(utenteLDB);
            }

            Button_Change.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }
    }
}
