/*
 * Shows and edits one client's profile, and switches its controls by who is looking: the profile's
 * owner or a shop user. The constructor copies the client's missed-appointment dates and
 * per-service times into two observable collections bound to the lists. Edits change only those
 * collections until a save button sends them through App.RestService, and the Cliente is updated
 * only when that call succeeds. Inizializzazione runs on every appearance, sets visibility, fills
 * the labels and looks up the client's shop once to decide whether the loyalty card shows.
 * CardServizio builds each service card in code and sends its delete button back to the page.
 */
using barberbooking.Data;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti;

/// <summary>
/// A client's profile: the client's own tab (notifications, logout, photo, edit) or, seen by the
/// shop, its management (block, password reset, delete, history, missed appointments, loyalty
/// points and the client's own service times).
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClienteProfilo : ContentPage
{
	/// <summary>
	/// One row of listAppuntamentiSaltati.
	/// </summary>
	private class AppuntamentoSaltato
	{
		/// <summary>
		/// Date of a missed appointment; dates added from the date picker are stored at midnight.
		/// </summary>
		public DateTime Data { get; set; }
		public string DateToString => Data.ToString("dd/MM/yyyy");
		/// <summary>
		/// A midnight time counts as "no hour": a date picked in the page shows an empty hour,
		/// while 14:30 shows "14:30".
		/// </summary>
		public string HourToString => Data.TimeOfDay == TimeSpan.Zero ? "" : Data.ToString("HH:mm");
	}

	/// <summary>
	/// One card of collectionVServizi (template CardServizio); the stepper writes TempoServizio back.
	/// </summary>
	private class ServizioTempoCliente : BindableObject
	{
		/// <summary>
		/// Backing field, so the setter can raise PropertyChanged and the card's minutes label
		/// follows the stepper.
		/// </summary>
		private double tempoServizio;
		public string NomeServizio { get; set; }
		/// <summary>
		/// Double because the stepper binds to it two-way; Button_SalvaTempi casts it back to int
		/// minutes.
		/// </summary>
		public double TempoServizio
		{
			get => tempoServizio;
			set
			{
				tempoServizio = value;
				OnPropertyChanged(nameof(TempoServizio));
			}
		}
	}

	/// <summary>
	/// The account shown; comparing its Username with App.Utente tells the owner apart from other
	/// viewers.
	/// </summary>
	readonly Utente _utente;
	/// <summary>
	/// Its date list and service-time dictionary are copied at construction and replaced only after
	/// a successful save.
	/// </summary>
	readonly Cliente _cliente;
	/// <summary>
	/// Null until resolved; once set it is kept, so a failed fetch is tried again on the next
	/// appearance.
	/// </summary>
	Bottega bottegaCliente;
	/// <summary>
	/// Working copy of the missed dates, edited locally and sent whole by
	/// buttonSalvaGiorniSaltati_Clicked.
	/// </summary>
	readonly ObservableCollection<AppuntamentoSaltato> appuntamentiSaltati = new ObservableCollection<AppuntamentoSaltato>();
	/// <summary>
	/// Working copy of the client's service times, one card each in collectionVServizi.
	/// </summary>
	readonly ObservableCollection<ServizioTempoCliente> serviziTempi = new ObservableCollection<ServizioTempoCliente>();

	public ClienteProfilo(Utente utente, Cliente cliente)
	{
		_utente = utente;
		_cliente = cliente;
		InitializeComponent();

		// Sorted once here; dates added later from the picker go at the end without re-sorting.
		foreach (DateTime data in _cliente.DateAppuntamentiSaltati.OrderBy(x => x))
			appuntamentiSaltati.Add(new AppuntamentoSaltato { Data = data });
		// One card per entry of the client's dictionary, in the dictionary's order.
		foreach (KeyValuePair<string, int> servizio in _cliente.ServizioTempiMinuti)
			serviziTempi.Add(new ServizioTempoCliente { NomeServizio = servizio.Key, TempoServizio = servizio.Value });

		listAppuntamentiSaltati.ItemsSource = appuntamentiSaltati;
		// The XAML item template is a placeholder: the cards are built by CardServizio.
		collectionVServizi.ItemTemplate = new DataTemplate(() => new CardServizio { root = this }.LoadDataTemplate());
		collectionVServizi.ItemsSource = serviziTempi;
		// The block button's handler is attached here rather than in XAML.
		Blocca.Clicked += Blocca_Clicked;
		datePicker_Invisible.DateSelected += DatePicker_Invisible_DateSelected;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		Inizializzazione();
	}

	/// <summary>
	/// Called on every appearance; it only ever sets controls visible, never hides them again.
	/// </summary>
	public async void Inizializzazione()
	{
		// A shop user gets the management buttons, whether or not the profile is their own.
		bool gestitoDallaBottega = App.Utente.TipoUtente == TipoUtente.Bottega;

		// Own profile: notifications, logout and edit are shown and the navigation bar is hidden;
		// otherwise the title shows the other user's name.
		if (_utente.Username == App.Utente.Username)
		{
			buttonNotifiche.IsVisible = true;
			buttonDisconnettiti.IsVisible = true;
			NavigationPage.SetHasNavigationBar(this, false);
			Modifica.IsVisible = true;
		}
		else
		{
			labelTitolo.Text = _utente.Username;
			labelSottotitolo.Text = _utente.NomeCompleto;
		}

		if (gestitoDallaBottega)
		{
			Blocca.IsVisible = true;
			PasswordBottega.IsVisible = true;
			ButtonEliminaCliente.IsVisible = true;
			ButtonStoricoCliente.IsVisible = true;
			ButtonProdottiCliente.IsVisible = true;
			buttonAddGiornoSaltato.IsVisible = true;
			buttonSalvaGiornoSaltato.IsVisible = true;
			buttonModificaPuntiFedelta.IsVisible = true;
			frameServiziTempi.IsVisible = true;
			// Reads App.Bottega, so a shop viewer needs App.Bottega set before this page appears.
			RefreshBlocca();
		}

		if (string.IsNullOrEmpty(_utente.FotoProfiloUrl))
		{
			// No stored URL falls back to the bundled image.
			fotoProfilo.Source = ImageSource.FromFile("fotoProfilo");
		}
		else
		{
			// An invalid URL makes the Uri constructor throw; the error is ignored and the image
			// stays as it was.
			try
			{
				// With caching off, the picture is fetched again from the URL each time it is set.
				fotoProfilo.Source = new UriImageSource { Uri = new Uri(_utente.FotoProfiloUrl), CachingEnabled = false };
			}
			catch (Exception) { }
		}

		username_Label.Text = _utente.Username;
		email_label.Text = _utente.EMail;
		nTelefono_Label.Text = _utente.Telefono;
		citta_Label.Text = _utente.Citta;
		labelPuntiFedelta.Text = _cliente.PuntiFedelta.ToString();
		// Brings the missed-appointment count and card visibility up to date with the current
		// collection.
		RefreshAppuntamentiSaltati();

		// The loyalty card shows only when the client's shop runs one.
		if (bottegaCliente == null)
		{
			if (gestitoDallaBottega)
			{
				// A shop viewer is always looking at a client of its own shop, so its own Bottega
				// is used without a request.
				bottegaCliente = App.Bottega;
			}
			else if (!string.IsNullOrEmpty(_cliente.BottegaAssociata))
			{
				// On a failed response bottegaCliente stays null, the loyalty card stays hidden,
				// and the next appearance retries.
				HttpResponseMessage response = await App.RestService.GetMyBottega(_cliente.BottegaAssociata);
				if (response.IsSuccessStatusCode)
					bottegaCliente = Utili.DeserializeJSON<Bottega>(await response.Content.ReadAsStringAsync());
			}
		}
		frameTesseraPunti.IsVisible = bottegaCliente?.InfoTesseraPunti != null && bottegaCliente.InfoTesseraPunti.TesseraPuntiAttiva;
	}

	private void RefreshAppuntamentiSaltati()
	{
		// Counts the local list, so unsaved added dates are already included.
		labelNAppuntamentiSaltati.Text = appuntamentiSaltati.Count.ToString();
		// The client sees the card only when there is something to show.
		frameAppuntamentiSaltati.IsVisible = App.Utente.TipoUtente == TipoUtente.Bottega || appuntamentiSaltati.Count > 0;
	}

	private void RefreshBlocca()
	{
		// Banned state comes from the shop's local list, which Blocca_Clicked keeps in step with
		// the server.
		bool bannato = App.Bottega.UtentiBannati.Contains(_utente.Username);
		Blocca.Text = bannato ? "Sblocca" : "Blocca";
		Blocca.BackgroundColor = bannato ? Color.Gray : Color.FromHex("#E85E54");
	}

	private async void Notifiche_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new NotifichePage());
	}

	private async void DisconnettiItem_Clicked(object sender, EventArgs e)
	{
		if (await DisplayAlert("Attenzione", "Sei sicuro di voler disconnetterti?", "Si", "No"))
		{
			try
			{
				// Token removal is skipped on UWP, and any failure in it is ignored so that logout
				// still goes ahead.
				if (Device.RuntimePlatform != "UWP")
				{
					await App.RestService.DeleteNotificationToken(await CrossFirebasePushNotification.Current.GetTokenAsync());
				}
			}
			catch (Exception) { }

			// Clears the stored user and the session globals, then replaces the root page with
			// Login so Back cannot return to this profile.
			App.DBService.DeleteUtente(App.Utente.Username);
			App.Token = null;
			App.Utente = null;
			App.Cliente = null;
			Application.Current.MainPage = new NavigationPage(new Login());
		}
	}

	private async void fotoProfilo_Clicked(object sender, EventArgs e)
	{
		// Only the owner of the profile can change the photo.
		if (_utente.Username != App.Utente.Username)
			return;

		// Records which exception occurred (0 none, 1 too large, 2 invalid operation, 3 anything
		// else) so a single alert is shown after the try.
		int errore = 0;
		try
		{
			// The URL changes only if the upload returns; if it throws, the old URL is kept.
			_utente.FotoProfiloUrl = await UploadFoto.DoFotoProfilo();
			try
			{
				fotoProfilo.Source = new UriImageSource { Uri = new Uri(_utente.FotoProfiloUrl), CachingEnabled = false };
			}
			catch (Exception) { }
			// Shown after a successful upload even if the new URL could not be turned into an
			// image source.
			await DisplayAlert("Successo!", "Immagine modificata con successo.", "Ok");
		}
		catch (ArgumentOutOfRangeException) { errore = 1; }
		catch (InvalidOperationException) { errore = 2; }
		catch (Exception) { errore = 3; }

		switch (errore)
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

	public void ModificaInfoButton_Clicked(object sender, EventArgs e)
	{
		// The push is not awaited, so the handler returns before navigation ends.
		Navigation.PushAsync(new AddEditInfoCliente());
	}

	private async void Blocca_Clicked(object sender, EventArgs e)
	{
		// The current banned state picks the action: banned users are unblocked without asking,
		// and others are blocked only after confirmation.
		bool bannato = App.Bottega.UtentiBannati.Contains(_utente.Username);
		if (!bannato && !await DisplayAlert("Attenzione", "Sei sicuro di voler bloccare questo cliente?" + Environment.NewLine + "Non potrà più prenotare presso il tuo salone.", "Si", "No"))
			return;

		BanUtenteModel ban = new BanUtenteModel { UsernameBottega = App.Bottega.Username, UsernameCliente = _utente.Username };
		// The same model goes to both endpoints: DeleteBanUtente when unblocking, AddBanUtente
		// when blocking.
		HttpResponseMessage response = bannato ? await App.RestService.DeleteBanUtente(ban) : await App.RestService.AddBanUtente(ban);
		if (response.IsSuccessStatusCode)
		{
			// The local list is changed only after the server agrees, and RefreshBlocca then swaps
			// the button text and colour.
			if (bannato)
				App.Bottega.UtentiBannati.Remove(_utente.Username);
			else
				App.Bottega.UtentiBannati.Add(_utente.Username);
			RefreshBlocca();
			await DisplayAlert("Fatto!", bannato ? "Il cliente è stato sbloccato" : "Il cliente è stato bloccato", "Ok");
		}
		else
		{
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
		}
	}

	private async void PasswordBottega_Clicked(object sender, EventArgs e)
	{
		if (!await DisplayAlert("Attenzione", "Vuoi reimpostare la password di " + _utente.Username + "?", "Si", "No"))
			return;

		// The server resets the password; the page only reports success or failure.
		HttpResponseMessage response = await App.RestService.ResetPasswordCliente(_utente.Username);
		if (response.IsSuccessStatusCode)
			await DisplayAlert("Fatto!", "La password è stata reimpostata e inviata al cliente.", "Ok");
		else
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
	}

	private async void EliminaCliente_Clicked(object sender, EventArgs e)
	{
		if (!await DisplayAlert("Attenzione", "Sei sicuro di voler eliminare il cliente " + _utente.Username + "?", "Si", "No"))
			return;

		// On success the page pops back; a 403 gets its own message and any other failure gets the
		// generic one.
		HttpResponseMessage response = await App.RestService.DeleteUtente(_utente.Username);
		if (response.IsSuccessStatusCode)
		{
			await DisplayAlert("Fatto!", "Il cliente è stato eliminato.", "Ok");
			await Navigation.PopAsync();
		}
		else if (response.StatusCode == HttpStatusCode.Forbidden)
			await DisplayAlert("Attenzione", "Sembra che non hai i permessi necessari.", "Ok");
		else
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
	}

	private async void StoricoCliente_Clicked(object sender, EventArgs e)
	{
		HttpResponseMessage response = await App.RestService.GetStatisticheCliente(_utente.Username);
		if (!response.IsSuccessStatusCode)
		{
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
			return;
		}

		// Each Statistica gives a date, a service name and a price for one history line.
		List<Statistica> statistiche = Utili.DeserializeJSON<List<Statistica>>(await response.Content.ReadAsStringAsync());
		// Newest first, e.g. "12/03/2024 Taglio 15€".
		string storico = statistiche.Count == 0 ? "Nessun appuntamento servito." : string.Join(Environment.NewLine,
			statistiche.OrderByDescending(x => x.OraInizio).Select(x => x.OraInizio.ToString("dd/MM/yyyy") + " " + x.NomeServizio + " " + x.Prezzo + "€"));
		// The whole history is shown as one alert text, one line per appointment.
		await DisplayAlert("Storico " + _utente.NomeCompleto, storico, "Ok");
	}

	/// <summary>
	/// Products the client bought, on a day of the shop's choice (PopupAddStatisticaProdotti).
	/// </summary>
	private async void ProdottiCliente_Clicked(object sender, EventArgs e)
	{
		// The popup's result picks the message; any other result, such as a plain dismissal, shows
		// nothing.
		object esito = await Navigation.ShowPopupAsync(new Popup.PopupAddStatisticaProdotti(App.Bottega.Username, _utente.Username));
		if (esito is Popup.PopupAddStatisticaProdotti.TipoRitorno.ProdottoInserito)
			await DisplayAlert("Fatto!", "I prodotti acquistati sono stati registrati.", "Ok");
		else if (esito is Popup.PopupAddStatisticaProdotti.TipoRitorno.Errore || esito is Popup.PopupAddStatisticaProdotti.TipoRitorno.ErroreScaricaProdotti)
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
	}

	private async void frameTelefono_Clicked(object sender, EventArgs e)
	{
		// The dialer opens only for someone viewing another user's profile, and only when there is
		// a number.
		if (_utente.Username == App.Utente.Username || string.IsNullOrEmpty(_utente.Telefono))
			return;

		try
		{
			PhoneDialer.Open(_utente.Telefono);
		}
		catch (FeatureNotSupportedException)
		{
			await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
		}
		catch (Exception)
		{
			await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
		}
	}

	private void buttonAddGiornoSaltato_Clicked(object sender, EventArgs e)
	{
		// The hidden picker is shown only long enough to open its dialog.
		datePicker_Invisible.IsVisible = true;
		// Focus opens the picker dialog; hiding the picker right after keeps it off the layout
		// while the dialog stays open.
		datePicker_Invisible.Focus();
		datePicker_Invisible.IsVisible = false;
	}

	private void DatePicker_Invisible_DateSelected(object sender, DateChangedEventArgs e)
	{
		// A date already in the list is ignored, so picking the same day twice adds it once.
		if (appuntamentiSaltati.Any(x => x.Data == e.NewDate.Date))
			return;

		// Changes only the local list; nothing reaches the server until the save button.
		appuntamentiSaltati.Add(new AppuntamentoSaltato { Data = e.NewDate.Date });
		RefreshAppuntamentiSaltati();
	}

	private async void buttonSalvaGiorniSaltati_Clicked(object sender, EventArgs e)
	{
		// The whole list is sent, so dates removed locally are dropped on the server as well.
		List<DateTime> date = appuntamentiSaltati.Select(x => x.Data).ToList();
		HttpResponseMessage response = await App.RestService.SetAppuntamentiSaltati(new SetTempiServiziModel { UsernameCliente = _cliente.Username, DateAppuntamentiSaltati = date });
		if (response.IsSuccessStatusCode)
		{
			// _cliente takes the same list only after the server accepts it.
			_cliente.DateAppuntamentiSaltati = date;
			await DisplayAlert("Fatto!", "Le modifiche sono state salvate.", "Ok");
		}
		else
		{
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
		}
	}

	private async void buttonInfoPolicy_Clicked(object sender, EventArgs e)
	{
		// An empty text is shown when the shop or its loyalty-card info is missing.
		await DisplayAlert("Punti fedeltà", bottegaCliente?.InfoTesseraPunti?.IstruzioniPerClienti ?? "", "Ok");
	}

	private async void buttonModificaPuntiFedelta_Clicked(object sender, EventArgs e)
	{
		// Numeric prompt, prefilled with the current points and with no length limit.
		string valore = await DisplayPromptAsync("Punti fedeltà", "Inserisci i punti del cliente", "Ok", "Annulla", null, -1, Keyboard.Numeric, _cliente.PuntiFedelta.ToString());
		// Null means the prompt was cancelled.
		if (valore == null)
			return;
		// Anything that is not an int, e.g. "12.5", is rejected; a negative value such as "-3" is
		// accepted.
		if (!int.TryParse(valore, out int punti))
		{
			await DisplayAlert("Attenzione", "Inserire un valore intero per i punti!", "Ok");
			return;
		}

		// SetPuntiCliente sends the whole _cliente, so the new value is set first and put back if
		// the call fails.
		int puntiPrecedenti = _cliente.PuntiFedelta;
		_cliente.PuntiFedelta = punti;
		HttpResponseMessage response = await App.RestService.SetPuntiCliente(_cliente);
		if (response.IsSuccessStatusCode)
		{
			labelPuntiFedelta.Text = punti.ToString();
		}
		else
		{
			_cliente.PuntiFedelta = puntiPrecedenti;
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
		}
	}

	/// <summary>
	/// "Altri servizi": adds one of the shop's services not yet listed, starting from the longest
	/// time its operators take.
	/// </summary>
	private async void PiuServizioTapped(object sender, EventArgs e)
	{
		// Only the shop's services that have no card yet, which keeps service names unique in
		// serviziTempi.
		string[] nomi = App.Bottega.ServiziTempi.Keys.Where(x => !serviziTempi.Any(s => s.NomeServizio == x)).ToArray();
		if (nomi.Length == 0)
			return;

		string scelta = await DisplayActionSheet("Aggiungi servizio", "Annulla", null, nomi);
		// Cancel returns "Annulla" (or null), which is not one of the names, so nothing is added.
		if (!nomi.Contains(scelta))
			return;

		serviziTempi.Add(new ServizioTempoCliente
		{
			NomeServizio = scelta,
			TempoServizio = App.Bottega.ServiziTempi[scelta].BarbieriTempoMinuti.Values.DefaultIfEmpty(30).Max()
		});
	}

	private void buttonEliminaServizio_Clicked(object sender, EventArgs e)
	{
		// The button's CommandParameter is bound to the card's NomeServizio, which tells which
		// card was pressed.
		string nomeServizio = (sender as Button).CommandParameter as string;
		ServizioTempoCliente servizio = serviziTempi.FirstOrDefault(x => x.NomeServizio == nomeServizio);
		if (servizio != null)
			serviziTempi.Remove(servizio);
	}

	private async void Button_SalvaTempi(object sender, EventArgs e)
	{
		// Keys are unique because PiuServizioTapped skips names already present; values start as
		// ints and move in steps of 5, so the cast loses nothing.
		Dictionary<string, int> tempi = serviziTempi.ToDictionary(x => x.NomeServizio, x => (int)x.TempoServizio);
		HttpResponseMessage response = await App.RestService.SetTempiServiziCliente(new SetTempiServiziModel { UsernameCliente = _cliente.Username, ClienteServiziTempi = tempi });
		if (response.IsSuccessStatusCode)
		{
			// The client keeps the dictionary that was sent, so a later save starts from it.
			_cliente.ServizioTempiMinuti = tempi;
			await DisplayAlert("Fatto!", "Le tempistiche del cliente sono state salvate.", "Ok");
		}
		else
		{
			await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
		}
	}

	private sealed partial class CardServizio
	{
		/// <summary>
		/// Set by the constructor's DataTemplate factory so each card can wire its delete button to
		/// the page.
		/// </summary>
		internal ClienteProfilo root;

		/// <summary>
		/// Builds the view for one service card; it is called for every item the template creates.
		/// </summary>
		internal object LoadDataTemplate()
		{
			Grid layout = new Grid();
			// One 200-high row, a card column sized to content, then a 5-wide spacer column.
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

			Frame card = new Frame
			{
				BackgroundColor = Color.Orange,
				BorderColor = Color.LightGray,
				VerticalOptions = LayoutOptions.Start,
				CornerRadius = 5f,
				WidthRequest = 200.0,
				Padding = new Thickness(5.0),
				Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
			};

			Grid content = new Grid
			{
				RowSpacing = 1.0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			// Rows, top to bottom: service name, stepper, minutes label, delete button.
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

			Label nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "NomeServizio");
			nameLabel.FontSize = 18.0;
			nameLabel.TextColor = Color.Black;
			nameLabel.FontAttributes = FontAttributes.Bold;
			nameLabel.HorizontalOptions = LayoutOptions.Center;
			content.Children.Add(nameLabel);

			Stepper durationStepper = new Stepper();
			Grid.SetRow(durationStepper, 1);
			// Two-way, so each stepper press writes back into TempoServizio and updates the label.
			durationStepper.SetBinding(Stepper.ValueProperty, "TempoServizio", BindingMode.TwoWay);
			durationStepper.Increment = 5.0;
			// Steps of 5 from a 5-minute floor, e.g. 30 becomes 35, then 40.
			durationStepper.Minimum = 5.0;
			content.Children.Add(durationStepper);

			Label durationLabel = new Label();
			Grid.SetRow(durationLabel, 2);
			// Shows the bound minutes, e.g. 35 as "35 min".
			durationLabel.SetBinding(Label.TextProperty, "TempoServizio", stringFormat: "{0} min");
			durationLabel.FontSize = 18.0;
			durationLabel.TextColor = Color.Black;
			durationLabel.HorizontalOptions = LayoutOptions.Center;
			content.Children.Add(durationLabel);

			Button deleteButton = new Button();
			Grid.SetRow(deleteButton, 3);
			deleteButton.Text = "Elimina";
			deleteButton.TextColor = Color.Red;
			deleteButton.BackgroundColor = Color.Transparent;
			deleteButton.SetBinding(Button.CommandParameterProperty, "NomeServizio");
			// The page removes the card's item by name; the card itself holds no state.
			deleteButton.Clicked += root.buttonEliminaServizio_Clicked;
			content.Children.Add(deleteButton);

			card.Content = content;
			layout.Children.Add(card);

			// Empty frame in column 1 that keeps a gap between cards.
			Frame spacer = new Frame();
			Grid.SetColumn(spacer, 1);
			spacer.HorizontalOptions = LayoutOptions.Fill;
			layout.Children.Add(spacer);

			return layout;
		}
	}
}
