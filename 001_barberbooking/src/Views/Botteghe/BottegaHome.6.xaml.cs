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
		/// One WebService instance per page, shared by the Servito, Disdici and Sposta handlers.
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

            // BindingContext is only set when the device has internet access; with no connection,
            // or with access limited to a local network, the page keeps whatever context it had
            // before.
            if (netStatus == NetworkAccess.Internet)
            {
                // Remote database connection possible
                BindingContext = Users.user;
            }
        }

        /// <summary>
        /// Builds the appointment card as a ViewCell; every binding path is a property name on
        /// Prenotazioni, so renaming one of those properties silently blanks the matching label or
        /// icon instead of failing to compile.
        /// </summary>
        ViewCell CreaCellaPrenotazione()
        {
            double small = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var labelCliente = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            labelCliente.SetBinding(Label.TextProperty, "ClienteNomeCompleto");
            labelCliente.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            var tapCliente = new TapGestureRecognizer();
            tapCliente.Tapped += LabelCliente_Tapped;
            // The username is passed as the command parameter, but LabelCliente_Tapped reads the
            // appointment from the label's BindingContext instead, so this parameter is never
            // consulted there.
            tapCliente.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ClienteUsername");
            labelCliente.GestureRecognizers.Add(tapCliente);

            var labelServizi = new Label
            {
                FontSize = small,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            labelServizi.SetBinding(Label.TextProperty, "ServiziPrenotatiString", stringFormat: "Servizi: {0}");
            labelServizi.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);

            var labelOperatore = new Label { FontAttributes = FontAttributes.Bold };
            labelOperatore.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            var spanOperatore = new Span { Text = "Operatore: ", FontSize = small };
            var spanBarbiere = new Span { FontSize = small };
            spanBarbiere.SetBinding(Span.TextProperty, "Barbiere");
            var testoOperatore = new FormattedString();
            testoOperatore.Spans.Add(spanOperatore);
            testoOperatore.Spans.Add(spanBarbiere);
            labelOperatore.FormattedText = testoOperatore;

            var labelDescrizione = new Label
            {
                FontSize = small,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            labelDescrizione.SetBinding(Label.TextProperty, "Descrizione", stringFormat: "Descrizione: {0}");
            labelDescrizione.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);

            var stackCliente = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            stackCliente.Children.Add(labelCliente);
            stackCliente.Children.Add(labelServizi);
            stackCliente.Children.Add(labelOperatore);
            stackCliente.Children.Add(labelDescrizione);

            var imageSpostati = new Image { WidthRequest = 30, HeightRequest = 30, Source = "warning.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imageSpostati.SetBinding(VisualElement.IsVisibleProperty, "HasAppuntamentiSpostati");

            var imagePeriodico = new Image { WidthRequest = 30, HeightRequest = 30, Source = "periodiche100.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imagePeriodico.SetBinding(VisualElement.IsVisibleProperty, "Periodico");
            imagePeriodico.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);

            var imageCompleanno = new Image { WidthRequest = 30, HeightRequest = 30, Source = "cake.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imageCompleanno.SetBinding(VisualElement.IsVisibleProperty, "CompleannoCliente");
            imageCompleanno.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);

            // The messages icon and its count label share this single 30x30 cell, so the red count
            // is drawn centred on top of the icon.
            var gridMessaggi = new Grid { WidthRequest = 30, HeightRequest = 30 };
            gridMessaggi.SetBinding(VisualElement.IsVisibleProperty, "ThereAreMexPrenotazione");
            gridMessaggi.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridMessaggi.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });

            var imageMessaggi = new Image { WidthRequest = 30, HeightRequest = 30, Source = "book.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            imageMessaggi.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Color.White, Color.Black);
            var tapMessaggi = new TapGestureRecognizer();
            tapMessaggi.Tapped += ButtonMexPrenotazione_Clicked;
            // The appointment Id becomes the tap parameter; ButtonMexPrenotazione_Clicked uses it
            // as the key to look the item up in ds.
            tapMessaggi.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            imageMessaggi.GestureRecognizers.Add(tapMessaggi);
            gridMessaggi.Children.Add(imageMessaggi);

            var labelMessaggi = new Label
            {
                TextColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold
            };
            labelMessaggi.SetBinding(Label.TextProperty, "MessaggiPrenotazioneString");
            gridMessaggi.Children.Add(labelMessaggi);

            var labelOraInizio = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                FontAttributes = FontAttributes.Bold
            };
            labelOraInizio.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            labelOraInizio.SetBinding(Label.TextProperty, "OraInizio", stringFormat: "{0:HH:mm}");

            var labelOraFine = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                FontAttributes = FontAttributes.Bold
            };
            labelOraFine.SetAppThemeColor(Label.TextColorProperty, Color.White, Color.Black);
            labelOraFine.SetBinding(Label.TextProperty, "OraFine", stringFormat: "{0:HH:mm}");

            var stackInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // Column 1 is the Auto-width column added below, so the icons and times stay at their
            // natural width while the client details take the remaining space.
            Grid.SetColumn(stackInfo, 1);
            stackInfo.Children.Add(imageSpostati);
            stackInfo.Children.Add(imagePeriodico);
            stackInfo.Children.Add(imageCompleanno);
            stackInfo.Children.Add(gridMessaggi);
            stackInfo.Children.Add(labelOraInizio);
            stackInfo.Children.Add(labelOraFine);

            var gridIntestazione = new Grid();
            gridIntestazione.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridIntestazione.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridIntestazione.Children.Add(stackCliente);
            gridIntestazione.Children.Add(stackInfo);

            // Every action button carries the appointment Id as CommandParameter; the handlers
            // depend on that to find their Prenotazioni in ds.
            Button CreaPulsante(string testo, EventHandler onClicked)
            {
                var pulsante = new Button { Text = testo, CornerRadius = 15, TextColor = Color.Black };
                pulsante.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Orange);
                pulsante.Clicked += onClicked;
                pulsante.SetBinding(Button.CommandParameterProperty, "Id");
                return pulsante;
            }

            var gridPulsanti = new Grid();
            gridPulsanti.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridPulsanti.RowDefinitions.Add(new RowDefinition { Height = 30 });

            // No column is set, so Chiama sits in column 0 of the first row; Servito and Disdici
            // fill columns 1 and 2.
            var buttonChiama = CreaPulsante("Chiama", OnChiama);
            gridPulsanti.Children.Add(buttonChiama);

            var buttonServito = CreaPulsante("Servito", OnServito);
            Grid.SetColumn(buttonServito, 1);
            gridPulsanti.Children.Add(buttonServito);

            var buttonDisdici = CreaPulsante("Disdici", OnEliminato);
            Grid.SetColumn(buttonDisdici, 2);
            gridPulsanti.Children.Add(buttonDisdici);

            var buttonSposta = CreaPulsante("Sposta", OnSpostato);
            buttonSposta.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetRow(buttonSposta, 1);
            // Sposta spans all three columns of the second row, so the three buttons above set the
            // width of the grid.
            Grid.SetColumnSpan(buttonSposta, 3);
            gridPulsanti.Children.Add(buttonSposta);

            var stackPrincipale = new StackLayout { Orientation = StackOrientation.Vertical };
            stackPrincipale.Children.Add(gridIntestazione);
            stackPrincipale.Children.Add(gridPulsanti);

            var frame = new Frame
            {
                Margin = new Thickness(10, 0, 10, 10),
                Padding = 20,
                HasShadow = true,
                Content = stackPrincipale
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#1C3473"), Color.White);
            frame.SetAppThemeColor(ShadowEffect.ColorProperty, Color.Black, Color.White);
            frame.SetValue(ShadowEffect.RadiusProperty, 5d);
            // Opacity comes from the item, so each appointment can be dimmed on its own.
            frame.SetBinding(VisualElement.OpacityProperty, "Opacita");

            return new ViewCell { View = frame };
        }

        void OnSpostato(object sender, System.EventArgs e)
        {
            // The alert is queued and not awaited, so the notice is sent and the navigation below
            // starts while the alert is still showing.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Spostato", "Invio dell'avviso al cliente riguardo lo spostamento dell'appuntamento", "OK");

            });
            Button button = (Button)sender;

            // The lookup uses the button's CommandParameter, which is the appointment Id. If no
            // node in ds has that key, or the item is not a Prenotazioni, the lines that follow
            // cannot reach the appointment.
            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;
            // Notifies the client of the move before the rescheduling calendar opens; the call is
            // not awaited here.
            WebService.SendSpostato(item.Id, item.Feedback);

            // The calendar page is wrapped in its own NavigationPage so it shows a bar with these
            // colours.
            NavigationPage root = new NavigationPage(new Botteghe.CalendarioSposta(item.ClienteIdString, item.Id));
            root.BarBackgroundColor = Color.FromHex("#12204B");
            root.BarTextColor = Color.White;

            Shell.Current.Navigation.PushAsync(root);

            // This blocks the calling thread for 100 ms. Right after it, MainPage is replaced by
            // BottegaSposta, which swaps out the Shell that the push above went through.
            Thread.Sleep(100);
            App.Current.MainPage = new Botteghe.BottegaSposta();
        }

        void OnServito(object sender, System.EventArgs e)
		{
            // Queued rather than awaited, so the send below does not wait for the user to dismiss
            // the alert.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Servito", "Invio recensione al cliente", "OK");

            });

            Button button = (Button)sender;

            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;
            // The shown code sends the served notice right away, and the review request goes to
            // the client with it; it does not wait for any confirmation.
            WebService.SendServito(item.Id, item.Feedback);
		}

		void OnEliminato(object sender, System.EventArgs e)
		{

            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Eliminato", "Invio dell'avviso al cliente riguardo la cancellazione dell'appuntamento", "OK");

            });

            Button button = (Button)sender;

            // Looks the item up by Id through the data source in the same way as the other action
            // handlers.
            var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;

            WebService.SendEliminato(item.Id, item.Feedback);

		}

		void ButtonMexPrenotazione_Clicked(object sender, System.EventArgs e)
		{
			// The cast relies on this handler being attached only to the TapGestureRecognizer on
			// the messages icon; any other sender would make it throw.
			TappedEventArgs args = (TappedEventArgs)e;

			var item = ds.FindNodeByKeyValue(args.Parameter).Item as Prenotazioni;

			// Shows the same string that the red count label is bound to.
			DisplayAlert("Info messaggi", item.MessaggiPrenotazioneString, "OK");
		}

		void OnChiama(object sender, System.EventArgs e)
		{
			Button button = (Button)sender;

			var item = ds.FindNodeByKeyValue(button.CommandParameter).Item as Prenotazioni;

            // Opens the dialer with the client's number without a prefix, so the call is placed in
            // the device's own national format.
            Launcher.OpenAsync(new Uri("tel:" + item.RecapitoClienteNoPrefisso));
        }

        async void LabelCliente_Tapped(System.Object sender, System.EventArgs e)
		{

            Label label = (Label)sender;

            var item = label.BindingContext as Prenotazioni;

            // Guest bookings have no profile, so tapping their name does nothing.
            if (item != null && item.ClienteIdString != "guest")
            {
                // The route is absolute ("//"), so it leaves the current navigation stack instead
                // of pushing onto it.
                await Shell.Current.GoToAsync($"//ProfiloClienteBarbiere?Id={item.ClienteIdString}");
            }
        }
	}
}
