/*
 * Registers a new customer from a form page: the constructor chains focus from name to email,
 * city, phone and the sex picker, caps the birth date at today and preloads three sex options.
 * Picker_Selected keeps the chosen option in the sesso field, which the register handler reads
 * later. On submit the email and phone are checked, a Utente is built and sent through
 * App.RestService, and the page closes on success.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistraCliente : ContentPage
    {
        /// <summary>
        /// Picker_Selected is the only code here that writes this field, so it keeps its default
        /// until that handler runs.
        /// </summary>
        Sesso sesso;

        public RegistraCliente()
        {
            InitializeComponent();

            Entry_Nome.Completed += (s, e) =>
            {
                Entry_Email.Focus();
            };

            Entry_Email.Completed += (s, e) =>
            {
                Entry_Citta.Focus();
            };

            Entry_Citta.Completed += (s, e) =>
            {
                Entry_Telefono.Focus();
            };

            Entry_Telefono.Completed += (s, e) =>
            {
                Picker_sesso.Focus();
            };

            Picker_dataNascita.MaximumDate = DateTime.Today;

            Picker_sesso.ItemsSource = new List<string>() { "Non specificato", "Maschio", "Femmina" };
            Picker_sesso.SelectedIndex = 0;
        }

        private async void Button_Registra_Clicked(object sender, EventArgs e)
        {
            string mail = Entry_Email.Text.TrimEnd();

            try
            {
                // This is used only as a format check: the constructor throws on a malformed
                // address, which sends control to the alert below.
                MailAddress ma = new MailAddress(mail);
            }
            catch
            {
                await DisplayAlert("Attenzione", "Inserisci un indirizzo mail valido!", "Ok");
                return;
            }

            Entry_Telefono.Text = Entry_Telefono.Text?.Trim();

            // This checks length only, so any 10 characters pass, for example "3331234567".
            if (string.IsNullOrEmpty(Entry_Telefono.Text) || Entry_Telefono.Text.Length != 10)
            {
                await DisplayAlert("Attenzione", "Il numero di telefono deve essere valido!", "Ok");
                return;
            }

            // The button stays disabled while the request is pending, so it cannot be submitted
            // twice.
            ActivitySpinner.IsVisible = true;
            Button_Registra.IsEnabled = false;

            Utente u = new Utente
            {
                Sesso = sesso,
                AllowInfoDataNascita = checkboxDataNascita.IsChecked,
                DataNascita = Picker_dataNascita.Date,
                Citta = Entry_Citta.Text,
                EMail = mail,
                NomeCompleto = Entry_Nome.Text,
                Telefono = Entry_Telefono.Text.TrimEnd()
            };

            var result = await App.RestService.RegistraCliente(u);

            if (result.IsSuccessStatusCode)
            {
                await DisplayAlert("Cliente inserito", "Cliente inserito con successo!", "Ok");
                // The spinner and button reset below still run after the page is popped.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("Attenzione", "Qualcosa è andato storto. Riprova", "Ok");
            }

            ActivitySpinner.IsVisible = false;
            Button_Registra.IsEnabled = true;
        }

        private void Picker_Selected(object sender, EventArgs e)
        {
            Picker p = (Picker)sender;

            // This cast relies on the list order matching Sesso, so index 0 ("Non specificato")
            // maps to the enum value 0.
            sesso = (Sesso)p.SelectedIndex;
        }

        private void CheckBoxDataNascita_CheckedChanged(object sender, EventArgs e)
        {
            stackDataNascita.IsVisible = checkboxDataNascita.IsChecked;
        }

        private void LabelDataNascita_CheckedChanged(object sender, EventArgs e)
        {
            // Tapping the label flips the checkbox, so the label acts as part of it.
            checkboxDataNascita.IsChecked = !checkboxDataNascita.IsChecked;
        }
    }
}
