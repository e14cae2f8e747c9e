/*
 * Lets the signed-in user edit their profile, verify their email, change their password and delete
 * their account. It reads and updates the shared App.Utente object and calls App.RestService for
 * each change. Each handler sends its request first. It touches App.Utente, the local database or
 * navigation only after a success response; a failure only shows an alert. The constructor reads
 * App.Utente, so App.Utente must be set before this page is created.
 */
using BarberBooking.Domain.JSONModel;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditInfoCliente : ContentPage {
        public AddEditInfoCliente() {
            InitializeComponent();
            Title = "Modifica informazioni";
            email_Editor.Text = App.Utente.EMail;
            // The email is shown but locked, and the save request never includes it.
            email_Editor.IsEnabled = false;
            nomeCompleto_Editor.Text = App.Utente.NomeCompleto;
            Entry_Citta.Text = App.Utente.Citta;
            // If the address is already verified, the button that requests a verification mail is
            // hidden.
            if (App.Utente.EmailVerificata) {
                Button_Valida.IsVisible = false;
            }

            // The birth date picker starts at 1 January 2000 instead of the stored DataNascita,
            // and it cannot go past today.
            Picker_dataNascita.Date = new DateTime(2000, 1, 1);
            Picker_dataNascita.MaximumDate = DateTime.Today;
            // The consent row with the birth date checkbox is made visible only for users who have
            // not yet allowed birth date info.
            if (!App.Utente.AllowInfoDataNascita) {
                stackCheckBoxDataNascita.IsVisible = true;
            }
        }

        /// <summary>
        /// Shows the birth date picker only while the consent box is ticked.
        /// </summary>
        private void CheckBoxDataNascita_CheckedChanged(object sender, EventArgs e) {
            stackDataNascita.IsVisible = checkboxDataNascita.IsChecked;
        }
        /// <summary>
        /// A tap on the label flips the checkbox, so the label works like the box itself.
        /// </summary>
        private void LabelDataNascita_CheckedChanged(object sender, EventArgs e) {
            checkboxDataNascita.IsChecked = !checkboxDataNascita.IsChecked;
        }

        public async void OnClickedButtonSave(System.Object sender, EventArgs e) {
            // The spinner is shown and Save is disabled while the request runs. Both are restored
            // at the end on either outcome.
            ActivitySpinner.IsVisible = true;
            Button_Send.IsEnabled = false;
            // The picker date and the checkbox state are sent on every save, even when the box is
            // unticked.
            EditInfoUtentiModel editing = new EditInfoUtentiModel {
                Username = App.Utente.Username,
                Citta = Entry_Citta.Text,
                NomeCompleto = nomeCompleto_Editor.Text,
                AllowInfoDataNascita = checkboxDataNascita.IsChecked,
                DataNascita = Picker_dataNascita.Date
            };
            System.Net.Http.HttpResponseMessage response = await App.RestService.EditInfoUtente(editing);
            if (response.IsSuccessStatusCode) {
                App.Utente.NomeCompleto = editing.NomeCompleto;
                App.Utente.Citta = editing.Citta;
                // The cached birth date and consent flag change only when the box is ticked. An
                // unticked save leaves the cached values as they were.
                if (checkboxDataNascita.IsChecked) {
                    App.Utente.AllowInfoDataNascita = checkboxDataNascita.IsChecked;
                    App.Utente.DataNascita = Picker_dataNascita.Date;
                }
                await DisplayAlert("Successo", "Le info sono state modificate con successo!", "Ok");
                // The page is popped only on success. On failure the user stays here with the form
                // still filled in.
                await Navigation.PopAsync();
            } else {
                await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto!", "Ok");
            }
            ActivitySpinner.IsVisible = false;
            Button_Send.IsEnabled = true;
        }

        public async void OnClickedValidaMail(System.Object sender, EventArgs e) {
            System.Net.Http.HttpResponseMessage response = await App.RestService.SendValidaEmail(App.Utente.Username);
            if (response.IsSuccessStatusCode) {
                Button_Valida.IsVisible = false;
                await DisplayAlert("Conferma email!", @"Abbiamo inviato un'email all'indirizzo " + App.Utente.EMail + " per verificare l'account.", "Ok");
            } else if (response.StatusCode == HttpStatusCode.Conflict) {
                // A 409 Conflict means the server already treats the address as verified. The
                // local flag is set to match and the button is hidden.
                App.Utente.EmailVerificata = true;
                Button_Valida.IsVisible = false;
                await DisplayAlert("Attenzione!", "Email già verificata!", "Ok");
            } else {
                await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andato storto!", "Ok");
            }
        }

        async void ChangePassword_Clicked(System.Object sender, EventArgs e) {
            string newPassword = Password_Entry.Text;
            // If the two entries differ, the handler stops before any request, so the button and
            // spinner are not changed.
            if (newPassword != ConfirmPassword_Entry.Text) {
                await DisplayAlert("Attenzione", "Le due password non coincidono!", "Ok");
                return;
            }
            Button_Change.IsEnabled = false;
            ActivitySpinner.IsVisible = true;

            var httpResponse = await App.RestService.ChangePassword(new ChangePasswordModel {
                Username = App.Utente.Username,
                OldPassword = OldPassword_Entry.Text,
                NewPassword = newPassword
            });
            if (httpResponse.IsSuccessStatusCode) {
                await DisplayAlert("Successo", "La password è stata modificata con successo!", "Ok");
            } else if(httpResponse.StatusCode == HttpStatusCode.Unauthorized) {
                // A 401 Unauthorized response is reported as a wrong old password.
                await DisplayAlert("Attenzione", "La vecchia password è errata", "Ok");
            } else {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            // The local user record gets the new password only after a successful change and only
            // if a record exists. The record is then saved back through PostUtente.
            var modificaDatabaseLocale = App.DBService.GetUtente();
            if (httpResponse.IsSuccessStatusCode && modificaDatabaseLocale != null) {
                modificaDatabaseLocale.Password = newPassword;
                App.DBService.PostUtente(modificaDatabaseLocale);
            }
            Button_Change.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        async void DeleteUtente(object sender, EventArgs e) {
            string risposta = await DisplayPromptAsync("Attenzione!", "Sei sicuro di voler eliminare l'account." + Environment.NewLine + "Digita qui sotto 'ELIMINA' tutto maiuscolo.", 
                "Ok", "Annulla");
            // If the prompt is cancelled or left empty, the handler stops without any message.
            if (string.IsNullOrEmpty(risposta))
                return;

            // Only trailing whitespace is ignored, and the match is case-sensitive, so 'elimina'
            // is rejected.
            if (risposta.TrimEnd() != "ELIMINA") {
                await DisplayAlert("Attenzione", "Devi digitare 'ELIMINA' tutto maiuscolo per procedere", "Ok");
                return;
            }

            System.Net.Http.HttpResponseMessage response = await App.RestService.DeleteUtente();
            if (response.IsSuccessStatusCode) {
                // After the server confirms deletion, the local record is removed and App.Utente
                // and App.Cliente are cleared.
                App.DBService.DeleteUtente(App.Utente.Username);
                App.Utente = null;
                App.Cliente = null;
                await DisplayAlert("Eliminazione effettuata", "Grazie per aver utilizzato CutApp!", "Ok");
                // The main page is replaced with a new navigation stack rooted at Login, so no
                // earlier page of the deleted account can be reached with Back.
                Application.Current.MainPage = new NavigationPage(new Login());
            } else {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
        }
    }
}
