/*
 * Manages a shop's bookings page and its buttons. When the page appears, it binds to the current
 * user, but only if there is internet access. Each button handler turns the tapped row's key into
 * a Prenotazioni through ds.FindNodeByKeyValue. It then sends a status notice with the booking's
 * Id and Feedback through one shared WebService, and queues an alert. Moving a booking also
 * replaces the app's MainPage and opens a calendar for that client and booking.
 */
using barberbooking.Models;
using barberbooking.Services;
using barberbooking.Statics;
using DevExpress.XamarinForms.CollectionView;
using System;
using System.Net.Http;
using System.Threading;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottegaHome : ContentPage
	{
		/// <summary>
		/// One instance shared by the move, served and delete handlers.
		/// </summary>
		WebService WebService = new WebService();

		public BottegaHome()
		{
			InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NetworkAccess netStatus = Connectivity.NetworkAccess;

            // Without internet the BindingContext is left unchanged, so bindings keep whatever
            // values they had before.
            if (netStatus == NetworkAccess.Internet)
            {
                // Remote database connection possible
                BindingContext = Users.user;
            }
        }

        void OnSpostato(object sender, System.EventArgs e)
        {
            // The alert is queued and not awaited, so the lookup and send below run before the
            // user dismisses it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Spostato", "Invio dell'avviso al cliente riguardo lo spostamento dell'appuntamento", "OK");

            });
            Button button = (Button)sender;

            // CommandParameter holds the row's key; the `as` cast gives null if the node's Item is
            // not a Prenotazioni.
            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;
            WebService.SendSpostato(item.Id, item.Feedback);

            // The calendar page receives the client id string and the booking id, inside its own
            // navigation bar.
            NavigationPage root = new NavigationPage(new Botteghe.CalendarioSposta(item.ClienteIdString, item.Id));
            root.BarBackgroundColor = Color.FromHex("#12204B");
            root.BarTextColor = Color.White;

            // This blocks the calling thread for 100 ms. Right after it, MainPage is replaced by
            // BottegaSposta, and the calendar page is then shown on top of the new MainPage.
            Thread.Sleep(100);
            App.Current.MainPage = new Botteghe.BottegaSposta();
            App.Current.MainPage.Navigation.PushModalAsync(root);
        }

        void OnServito(object sender, System.EventArgs e)
		{
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Servito", "Invio recensione al cliente", "OK");

            });

            Button button = (Button)sender;

            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;
            WebService.SendServito(item.Id, item.Feedback);
		}

		void OnEliminato(object sender, System.EventArgs e)
		{

            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Eliminato", "Invio dell'avviso al cliente riguardo la cancellazione dell'appuntamento", "OK");

            });

            Button button = (Button)sender;

            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;

            WebService.SendEliminato(item.Id, item.Feedback);

		}

		void ButtonMexPrenotazione_Clicked(object sender, System.EventArgs e)
		{
			// Raised by a tap gesture, so the booking key arrives in TappedEventArgs.Parameter
			// instead of a CommandParameter.
			TappedEventArgs args = (TappedEventArgs)e;

			var item = ds.FindNodeByKeyValue(args.Parameter).Item as Prenotazioni;

			DisplayAlert("Info messaggi", item.MessaggiPrenotazioneString, "OK");
		}

		void OnChiama(object sender, System.EventArgs e)
		{
			Button button = (Button)sender;

			var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;

            // Hands a tel: URI to the platform launcher, which opens the phone dialer with the
            // client's number.
            Launcher.OpenAsync(new Uri("tel:" + item.RecapitoClienteNoPrefisso));
        }

        async void LabelCliente_Tapped(System.Object sender, System.EventArgs e)
		{

            Label label = (Label)sender;

            // Here the booking comes from the label's own BindingContext, not from ds.
            var item = label.BindingContext as Prenotazioni;

            // Labels without a Prenotazioni context and bookings whose client id is "guest"
            // navigate nowhere.
            if (item != null && item.ClienteIdString != "guest")
            {
                // The absolute // route passes the client id as the Id query parameter of the
                // profile page.
                await Shell.Current.GoToAsync($"//ProfiloClienteBarbiere?Id={item.ClienteIdString}");
            }
        }
	}
}
