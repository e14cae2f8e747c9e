/*
 * Shows a popup asking the user to review the app and closes it with a Risposta value. Ok opens
 * the platform rating through DependencyService, and both Ok and Never call SetRecensito on
 * DBService before closing with Never; NonOra closes without recording anything.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using barberbooking.Data;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRecensione : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        private string url;

        /// <summary>
        /// Value handed to Dismiss; Ok also returns Never, so callers cannot tell a rating from a
        /// refusal.
        /// </summary>
        public enum Risposta
        {
            Never,
            NonOra
        }

        public PopupRecensione()
        {
            InitializeComponent();   

            url = "https://cysaren.example/apps?cod=" + $"{(String.IsNullOrEmpty(App.P_Codice) == true ? "cysaren" : App.P_Codice)}";
        }

        private void Button_ClickedNever(object sender, EventArgs e)
        {
            App.DBService.SetRecensito();
            Dismiss(Risposta.Never);
        }
        
        private void Button_ClickedNonOra(object sender, EventArgs e)
        {
            // Unlike the other two buttons, this skips SetRecensito.
            Dismiss(Risposta.NonOra);
        }

        private async void Button_ClickedOk(object sender, EventArgs e)
        {
            DependencyService.Get<IAppRating>().RateApp();

            // Runs after RateApp returns and before the popup closes.
            App.DBService.SetRecensito();
            Dismiss(Risposta.Never);
        }
    }
}
