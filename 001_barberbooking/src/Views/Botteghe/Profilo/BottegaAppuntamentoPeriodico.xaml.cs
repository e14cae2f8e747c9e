/*
 * Shows a page where the shop (App.Bottega) creates or edits a recurring appointment. Each
 * constructor sets the mode, the barber list and the frequency table before the controls are
 * built, then runs the shared setup and then the setup for its mode. The form writes straight into
 * appuntamentoPeriodico: service taps change its Servizi at once, and saving checks the inputs,
 * copies the remaining fields across and sends the object to the Add or Edit REST call. The client
 * is either a registered user picked from a popup (clienteSelezionatoDaBottega) or a free-text
 * name typed into Entry_Name.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaAppuntamentoPeriodico : ContentPage
    {
        /// <summary>
        /// Created only in edit mode and otherwise left null, which is why the waiting helpers
        /// check it before touching it.
        /// </summary>
        private ToolbarItem deleteItem;
        /// <summary>
        /// Decides whether saving calls EditAppuntamentiPeriodici or AddAppuntamentiPeriodici.
        /// </summary>
        private readonly bool edit;
        /// <summary>
        /// In edit mode this is the caller's instance, so field assignments and service taps change
        /// it in place before any save reaches the server.
        /// </summary>
        private readonly AppuntamentoPeriodico appuntamentoPeriodico;
        /// <summary>
        /// Picker_Barbiere indexes into this list, and saving reads barbieri[SelectedIndex] back
        /// out of it.
        /// </summary>
        private readonly List<string> barbieri;
        /// <summary>
        /// Picker_Frequenza's index maps onto this array when saving and when restoring a saved
        /// value, so the picker's entries must follow this order.
        /// </summary>
        private readonly int[] frequenze;
        /// <summary>
        /// Null means the client is the free-text name in Entry_Name, not a registered user.
        /// </summary>
        private Models.UtenteClient clienteSelezionatoDaBottega;

        public BottegaAppuntamentoPeriodico(AppuntamentoPeriodico appuntamentoPeriodico)
        {
            this.edit = true;
            this.appuntamentoPeriodico = appuntamentoPeriodico;
            this.barbieri = new List<string>(App.Bottega.Barbieri);
            // The fields have to be set before Inizializzazione, because it binds barbieri and
            // reads appuntamentoPeriodico.Servizi to highlight the chosen services.
            frequenze = new int[] { 1, 7, 14, 21, 28 };
            InitializeComponent();
            Inizializzazione();
            InizializzazioneModifica();
        }

        public BottegaAppuntamentoPeriodico()
        {
            this.edit = false;
            this.appuntamentoPeriodico = new AppuntamentoPeriodico();
            this.barbieri = new List<string>(App.Bottega.Barbieri);
            frequenze = new int[] { 1, 7, 14, 21, 28 };
            InitializeComponent();
            Inizializzazione();
            InizializzazioneAggiungi();
        }

        private void Inizializzazione()
        {
            // Leaving the date picker moves focus to the time picker, so the start time is picked
            // next.
            DatePicker_DataInizio.Unfocused += (object o, FocusEventArgs e) =>
            {
                TimePicker_DataInizio.Focus();
            };
            Picker_Barbiere.ItemsSource = barbieri;
            // Must run after appuntamentoPeriodico is assigned, since the service frames are
            // coloured from its Servizi.
            RefreshStackLayoutServizi();
        }

        /// <summary>
        /// Being async void and called from the constructor, it returns at the first await. When a
        /// username is present, the fields below are filled only after GetUtente completes.
        /// </summary>
        private async void InizializzazioneModifica()
        {
            Title = "Modifica Appuntamento Periodico";
            Entry_Name.Text = appuntamentoPeriodico.ClienteNomeCompleto;
            if (!string.IsNullOrEmpty(appuntamentoPeriodico.ClienteUsername))
            {
                // If the lookup fails, the stored name stays in Entry_Name and
                // clienteSelezionatoDaBottega stays null, so a later save writes the client back
                // as free text with a null username.
                HttpResponseMessage responseMessage = await App.RestService.GetUtente(appuntamentoPeriodico.ClienteUsername);
                if (responseMessage.IsSuccessStatusCode)
                {
                    clienteSelezionatoDaBottega = Models.Utili.DeserializeJSON<Models.UtenteClient>(await responseMessage.Content.ReadAsStringAsync());
                    label_NomeCliente.Text = clienteSelezionatoDaBottega.NomeCompleto;
                    image_cliente.Source = clienteSelezionatoDaBottega.ImageSource;
                    stack_BottegaInfoCliente.IsVisible = true;
                    stack_BottegaInfoNomeCompleto.IsVisible = false;
                }
            }

            Entry_Descrizione.Text = appuntamentoPeriodico.Descrizione;
            DatePicker_DataInizio.Date = appuntamentoPeriodico.DataInizio;
            // Only hours and minutes are carried over, so a stored 09:30:45 shows as 09:30.
            TimePicker_DataInizio.Time = new TimeSpan(appuntamentoPeriodico.DataInizio.Hour, appuntamentoPeriodico.DataInizio.Minute, 0);
            Entry_Durata.Text = appuntamentoPeriodico.MinutiDurata.ToString();
            this.checkBoxAttivo.IsChecked = appuntamentoPeriodico.Attivo;

            // Reverse lookup of the saved frequency. If the value is not in frequenze, no item is
            // selected and saving is blocked until one is chosen.
            for (int i = 0; i < frequenze.Length; i++)
            {
                if (frequenze[i] == appuntamentoPeriodico.FrequenzaDiRipetizione)
                {
                    this.Picker_Frequenza.SelectedIndex = i;
                }
            }

            // Same lookup for the barber. A username no longer in App.Bottega.Barbieri leaves the
            // picker empty.
            for (int i = 0; i < barbieri.Count; i++)
            {
                if (barbieri[i] == appuntamentoPeriodico.UsernameBarbiere)
                {
                    this.Picker_Barbiere.SelectedIndex = i;
                }
            }

            // The delete action exists only in edit mode, so DeleteToolbarItem_Clicked is never
            // reachable while adding.
            deleteItem = new ToolbarItem
            {
                IconImageSource = "delete_forever_black_48dp"
            };
            deleteItem.Clicked += DeleteToolbarItem_Clicked;
            ToolbarItems.Add(deleteItem);
        }

        private void InizializzazioneAggiungi()
        {
            Title = "Aggiunta Appuntamento Periodico";
            Entry_Name.Text = "";
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The name is required only when no registered client is selected.
            if (string.IsNullOrEmpty(Entry_Name.Text) && clienteSelezionatoDaBottega == null)
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo NOME del cliente.", "Ok");
                return;
            }

            // Duration must parse as a positive integer: "45" passes, while "0", "-5" or "abc"
            // show the alert.
            if (!int.TryParse(Entry_Durata.Text, out int result) || result <= 0)
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo DURATA dell'appuntamento.", "Ok");
                return;
            }

            if (Picker_Barbiere.SelectedIndex < 0)
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo OPERATORE dell'appuntamento.", "Ok");
                return;
            }

            if (Picker_Frequenza.SelectedIndex < 0)
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo FREQUENZA di ripetizione dell'appuntamento.", "Ok");
                return;
            }

            appuntamentoPeriodico.Attivo = checkBoxAttivo.IsChecked;

            // Only one client source is stored. Free text clears any earlier username, and a
            // registered user replaces the typed name with their own full name.
            if (clienteSelezionatoDaBottega == null)
            {
                appuntamentoPeriodico.ClienteNomeCompleto = Entry_Name.Text;
                appuntamentoPeriodico.ClienteUsername = null;
            } else
            {
                appuntamentoPeriodico.ClienteUsername = clienteSelezionatoDaBottega.Username;
                appuntamentoPeriodico.ClienteNomeCompleto = clienteSelezionatoDaBottega.NomeCompleto;
            }

            appuntamentoPeriodico.UsernameBottega = App.Bottega.Username;
            appuntamentoPeriodico.Descrizione = Entry_Descrizione.Text;
            // Combines the day from the date picker with the hours and minutes from the time
            // picker, with seconds at zero. For example, time 14:05 gives 14:05:00 on the chosen
            // day.
            appuntamentoPeriodico.DataInizio = new DateTime(DatePicker_DataInizio.Date.Year, DatePicker_DataInizio.Date.Month, DatePicker_DataInizio.Date.Day, TimePicker_DataInizio.Time.Hours, TimePicker_DataInizio.Time.Minutes, 0);
            appuntamentoPeriodico.MinutiDurata = result;

            // Both indexes are at least 0 here, because the checks above return on -1.
            appuntamentoPeriodico.FrequenzaDiRipetizione = frequenze[Picker_Frequenza.SelectedIndex];
            appuntamentoPeriodico.UsernameBarbiere = barbieri[Picker_Barbiere.SelectedIndex];


            // Disables save and delete while the request is pending, so repeated taps cannot send
            // the call twice.
            this.OnWaitingNetwork();
            HttpResponseMessage responseMessage;
            if (edit)
            {
                responseMessage = await App.RestService.EditAppuntamentiPeriodici(appuntamentoPeriodico);
            }
            else
            {
                responseMessage = await App.RestService.AddAppuntamentiPeriodici(appuntamentoPeriodico);
            }
            // The success branch pops the page, and OnEndWaitingNetwork still runs after the pop.
            if (responseMessage.IsSuccessStatusCode)
            {
                if (edit)
                {
                    await DisplayAlert("Successo", "Appuntamento modificato con successo." + Environment.NewLine + "L'app non ha risolto eventuali conflitti con prenotazioni già presenti! Si prega di risolverli manualmente.", "Ok");
                }
                else
                {
                    await DisplayAlert("Successo", "Appuntamento aggiunto con successo." + Environment.NewLine + "L'app non ha risolto eventuali conflitti con prenotazioni già presenti! Si prega di risolverli manualmente.", "Ok");
                }
                await Navigation.PopAsync();

            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
            this.OnEndWaitingNetwork();
        }

        /// <summary>
        /// Asks for confirmation first; answering "No" returns before any network call.
        /// </summary>
        private async void DeleteToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler cancellare questa prenotazione periodica?", "Si", "No"))
            {
                return;
            }

            OnWaitingNetwork();
            if ((await App.RestService.DeleteAppuntamentiPeriodici(appuntamentoPeriodico)).IsSuccessStatusCode)
            {
                await DisplayAlert("Successo!", "Prenotazione eliminata con succeso!", "Ok");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
            OnEndWaitingNetwork();
        }

        /// <summary>
        /// Paired with OnEndWaitingNetwork around every REST call made by save and delete.
        /// </summary>
        private void OnWaitingNetwork()
        {
            this.SaveItem.IsEnabled = false;
            if (this.deleteItem != null)
            {
                this.deleteItem.IsEnabled = false;
            }
            this.ActivitySpinner.IsVisible = true;
        }

        private void OnEndWaitingNetwork()
        {
            this.SaveItem.IsEnabled = true;
            if (this.deleteItem != null)
            {
                this.deleteItem.IsEnabled = true;
            }
            this.ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// Returning true suppresses the default back navigation. Answering no pops the page inside
        /// the dispatched lambda. Answering yes runs the save, which pops the page only on success.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the awaited dialog runs in a dispatched
            // lambda after true has already been returned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No"))
                {
                    // If validation or the request fails, the save only shows an alert, so the
                    // page stays open.
                    SaveToolbarItem_Clicked(null, null);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }

        /// <summary>
        /// Rebuilds one tappable frame per service from App.Bottega.ServiziTempi; bundle services
        /// are skipped and cannot be chosen on this page.
        /// </summary>
        private void RefreshStackLayoutServizi()
        {
            this.stackLayout_Servizi.Children.Clear();

            foreach (string nomeServizio in App.Bottega.ServiziTempi.Keys)
            {
                ServizioTempi servizioTempi = App.Bottega.ServiziTempi[nomeServizio];
                if (servizioTempi.IsBundle)
                {
                    continue;
                }
                // BindingContext carries the service name so Servizio_Tapped can tell which
                // service was tapped.
                var frame = new Frame
                {
                    BindingContext = nomeServizio,
                    BackgroundColor = Models.Constant.backGroundColor,
                    BorderColor = Color.Gray,
                    CornerRadius = 20,
                    HeightRequest = 40,
                    Padding = new Thickness(0, 0, 0, 0),
                    Content = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label {
                                Margin = new Thickness(10, 0, 0, 0),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Text = nomeServizio,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                            },
                            new Label {
                                Margin = new Thickness(0, 0, 10, 0),
                                HorizontalOptions = LayoutOptions.End,
                                Text = "Prezzo: " + servizioTempi.Prezzo.ToString() + "€",
                                VerticalTextAlignment = TextAlignment.Center,
                            }
                        }
                    }
                };

                // Orange marks a service already in appuntamentoPeriodico.Servizi; Servizio_Tapped
                // switches this colour on each tap.
                if (appuntamentoPeriodico.Servizi.Any((Servizio x) => { return x.Nome == nomeServizio; }))
                {
                    frame.BackgroundColor = Color.Orange;
                }

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += Servizio_Tapped;
                frame.GestureRecognizers.Add(gesture);

                stackLayout_Servizi.Children.Add(frame);
            }
        }

        /// <summary>
        /// If the popup returns nothing or something other than a UtenteClient, the current client
        /// choice is left as it was.
        /// </summary>
        public async void OnPrenotaClienteClicked(object sender, EventArgs e)
        {
            if ((await this.Navigation.ShowPopupAsync(new Popup.PopupSelezionaCliente())) is not Models.UtenteClient utente)
            {
                return;
            }
            this.clienteSelezionatoDaBottega = utente;
            this.label_NomeCliente.Text = utente.NomeCompleto;
            this.image_cliente.Source = utente.ImageSource;
            this.stack_BottegaInfoCliente.IsVisible = true;
            this.stack_BottegaInfoNomeCompleto.IsVisible = false;
        }

        /// <summary>
        /// Drops the registered client and shows the free-text field again. Entry_Name keeps
        /// whatever text it held, which is then used on save.
        /// </summary>
        public void OnAnnullaClienteClicked(object sender, EventArgs e)
        {
            this.clienteSelezionatoDaBottega = null;
            this.stack_BottegaInfoCliente.IsVisible = false;
            this.stack_BottegaInfoNomeCompleto.IsVisible = true;
        }

        /// <summary>
        /// Toggles a service on each tap. Removing rebuilds Servizi without any entry of that name.
        /// Adding records the price from ServiziTempi at the moment of the tap.
        /// </summary>
        private void Servizio_Tapped(object sender, EventArgs e)
        {
            Frame frame = (Frame)sender;
            string nomeServizio = frame.BindingContext as string;

            if (appuntamentoPeriodico.Servizi.Any((Servizio x) => { return x.Nome == nomeServizio; }))
            {
                frame.BackgroundColor = Models.Constant.backGroundColor;
                appuntamentoPeriodico.Servizi = appuntamentoPeriodico.Servizi.Where((Servizio x) => { return x.Nome != nomeServizio; }).ToList();
            }
            else
            {
                frame.BackgroundColor = Color.Orange;
                appuntamentoPeriodico.Servizi.Add(new Servizio { Nome = nomeServizio, Prezzo = App.Bottega.ServiziTempi[nomeServizio].Prezzo });
            }
        }
    }
}
