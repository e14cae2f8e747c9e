/*
 * Lets the user create a new shop service or edit an existing one, and sends it to the server
 * through App.RestService, updating App.Bottega.ServiziTempi after a successful reply. Each
 * constructor picks the mode, fills the controls from the ServizioTempi record, then starts the
 * async Inizializzazione, which loads barber display names and builds one card per barber.
 * dictionaryInfoBarbieri links each barber identifier to its card's checkbox and stepper, so
 * saving can read the durations back. Saving copies every control into servizio before the network
 * call. In edit mode, photo changes go to the server at once; in add mode the photo bytes are held
 * and sent with the save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.Popup;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaServizio : ContentPage
    {
        /// <summary>
        /// Padded text shown as the extra "add a wait" choice in the bundle action sheet. The
        /// choice is recognised by exact equality, so a service key with this exact text would also
        /// be handled as a wait.
        /// </summary>
        private const string nomeServizioAttesa = " Aggiungi attesa  ";

        /// <summary>
        /// tipoPage carries the same mode as edit; CreateGrid reads it to decide each barber
        /// checkbox's default state.
        /// </summary>
        private enum TipoPage { Modifica, Aggiungi };

        private TipoPage tipoPage;

        /// <summary>
        /// Created only in edit mode and null when adding, which is why the waiting helpers check
        /// it for null.
        /// </summary>
        private ToolbarItem deleteItem;
        private readonly bool edit;

        /// <summary>
        /// Key of the service in App.Bottega.ServiziTempi and its name on the server. It is fixed
        /// in edit mode, where the name entry is read-only, and set from Entry_Name on save when
        /// adding.
        /// </summary>
        private string nomeServizio;
        private readonly ServizioTempi servizio;

        /// <summary>
        /// Filled by CreateGrid and read by SaveToolbarItem_Clicked; the key is the barber
        /// identifier from App.Bottega.Barbieri, not the display name.
        /// </summary>
        private Dictionary<string, Tuple<CheckBox, Stepper>> dictionaryInfoBarbieri = new Dictionary<string, Tuple<CheckBox, Stepper>>();

        /// <summary>
        /// Same order and count as App.Bottega.Barbieri, because CreateGrid reads it by the running
        /// index of that list.
        /// </summary>
        private List<string> nomeBarbieri;
        /// <summary>
        /// Set only in add mode, where it holds the chosen photo until the service is saved
        /// together with it; in edit mode it stays null.
        /// </summary>
        private byte[] bytesFotoServizio;

        /// <summary>
        /// Ordered phases of a bundle service, bound to listview_ServiziBundle. Entries that start
        /// with "%%Attesa%%" followed by a minute count are waits, not service names.
        /// </summary>
        private ObservableCollection<string> serviziBundles = new ObservableCollection<string>();

        /// <summary>
        /// Edit mode: the indexer throws if nomeServizio is not a key of App.Bottega.ServiziTempi.
        /// InitializeComponent has to run before the fill methods, because they set the named XAML
        /// controls.
        /// </summary>
        public BottegaServizio(string nomeServizio)
        {
            edit = true;

            this.nomeServizio = nomeServizio;
            servizio = App.Bottega.ServiziTempi[nomeServizio];

            InitializeComponent();
            InizializzazioneModifica();
            Inizializzazione();
        }

        public BottegaServizio()
        {
            edit = false;

            servizio = new ServizioTempi();

            InitializeComponent();
            InizializzazioneAggiungi();
            Inizializzazione();
        }

        /// <summary>
        /// async void started from the constructors, so everything after the first await runs after
        /// the constructor has returned. The spinner stays visible until names are loaded and the
        /// grid is built.
        /// </summary>
        private async void Inizializzazione()
        {
            ActivitySpinner.IsVisible = true;

            picker_AlgoritmoBundle.ItemsSource = new List<string>() { "Minor tempo possibile", "Stesso operatore per quanto possibile" };

            // The picker index is the enum's integer value; if the assignment throws, the picker
            // keeps its earlier selection.
            try
            {
                picker_AlgoritmoBundle.SelectedIndex = (int)servizio.AlgoritmoBundle;
            }
            catch (Exception) { }

            if (string.IsNullOrEmpty(servizio.ImageURL))
            {
                fotoServizio.Source = "nofoto.png";
            }
            else
            {
                try
                {
                    fotoServizio.Source = new UriImageSource { Uri = new Uri(servizio.ImageURL), CachingEnabled = false };
                }
                catch (Exception) { }
            }

            // Must finish before CreateGrid, which takes the card titles from nomeBarbieri by
            // position.
            await DownloadNomiBarbieri();
            CreateGrid();

            listview_ServiziBundle.ItemsSource = serviziBundles;

            // Shows the bundle or normal section to match the checkbox once the page is built;
            // when adding, the checkbox is false, so the normal section shows.
            CheckCheckbox_Bundle();

            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// Copies the stored record into the controls. The name cannot be edited because it is the
        /// dictionary and server key. An empty or null PrezzoString becomes an empty entry, and the
        /// extra-hours button shows only for extra services.
        /// </summary>
        private void InizializzazioneModifica()
        {
            tipoPage = TipoPage.Modifica;

            Title = "Modifica Servizio";

            Image.Source = Utili.getImageSourceServizio(servizio.ImageNumber);

            Entry_Name.Text = nomeServizio;
            Entry_Name.IsReadOnly = true;
            Entry_Descrizione.Text = servizio.Descrizione;
            Entry_Prezzo.Text = servizio.Prezzo.ToString();
            if(string.IsNullOrEmpty(servizio.PrezzoString))
            {
                Entry_PrezzoString.Text = "";
            }
            else
            {
                Entry_PrezzoString.Text = servizio.PrezzoString;
            }
            Checkbox_Visibile.IsChecked = !servizio.NonVisibile;
            Checkbox_Prenotabile.IsChecked = !servizio.NonEffettuato;
            Checkbox_Novita.IsChecked = servizio.IsNovita;
            Checkbox_Promo.IsChecked = servizio.IsPromo;
            Checkbox_Bundle.IsChecked = servizio.IsBundle;
            Checkbox_Extra.IsChecked = servizio.IsServizioExtra;
            if(servizio.IsServizioExtra)
            {
                Button_OrariExtra.IsVisible = true;
            }
            Entry_MinutiStacco.Text = servizio.MaxMinutiStacco.ToString();

            // Copies the stored phases into the bound collection, so edits to the list change the
            // stored record only when they are saved.
            if (servizio.NomeServiziBundle != null)
            {
                foreach (var item in servizio.NomeServiziBundle)
                {
                    serviziBundles.Add(item);
                }
            }

            deleteItem = new ToolbarItem
            {
                IconImageSource = "delete_forever_black_48dp"
            };
            deleteItem.Clicked += this.DeleteToolbarItem_Clicked;

            ToolbarItems.Add(deleteItem);
        }

        /// <summary>
        /// Defaults for a new service: visible and bookable, no flags set, zero break minutes, icon
        /// number 0.
        /// </summary>
        private void InizializzazioneAggiungi()
        {
            tipoPage = TipoPage.Aggiungi;

            Title = "Aggiunta Servizio";

            Image.Source = Utili.getImageSourceServizio(0);

            Entry_Name.Text = "";
            Entry_Descrizione.Text = "";
            Entry_Prezzo.Text = "";
            Entry_PrezzoString.Text = "";
            Checkbox_Visibile.IsChecked = true;
            Checkbox_Prenotabile.IsChecked = true;
            Checkbox_Novita.IsChecked = false;
            Checkbox_Promo.IsChecked = false;
            Checkbox_Bundle.IsChecked = false;
            Checkbox_Extra.IsChecked = false;
            Entry_MinutiStacco.Text = "0";
        }

        /// <summary>
        /// Sends one request per barber, one after another. The display name starts as the barber
        /// identifier and becomes utente.NomeCompleto only when the request succeeds and the user
        /// has a non-empty FotoProfiloUrl. Exactly one name is added per barber, which keeps the
        /// list aligned with App.Bottega.Barbieri.
        /// </summary>
        private async Task DownloadNomiBarbieri()
        {
            nomeBarbieri = new List<string>();

            foreach (string item in App.Bottega.Barbieri)
            {
                string nome = item;

                HttpResponseMessage response = await App.RestService.GetUtente(item);
                if (response.IsSuccessStatusCode)
                {
                    Utente utente = Utili.DeserializeJSON<Utente>(await response.Content.ReadAsStringAsync());

                    if (!string.IsNullOrEmpty(utente.FotoProfiloUrl))
                    {
                        nome = utente.NomeCompleto;
                    }
                }

                nomeBarbieri.Add(nome);
            }
        }

        /// <summary>
        /// Builds a single-row grid with one 200-pixel column per barber, each holding a card with
        /// name, active checkbox, a stepper from 0 to 240 minutes in steps of 5, and a label. A
        /// barber missing from BarbieriTempoMinuti starts at 30 minutes; one stored with 45 shows a
        /// stepper at 45 and the label "45 minuti".
        /// </summary>
        private void CreateGrid()
        {
            grid_Barbieri.ColumnDefinitions = new ColumnDefinitionCollection();
            grid_Barbieri.RowDefinitions = new RowDefinitionCollection();

            for (int i = 0; i < App.Bottega.Barbieri.Count; i++)
            {
                grid_Barbieri.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Absolute) });
            }

            int count = 0;
            foreach (string item in App.Bottega.Barbieri)
            {
                int tempo = 30;
                if (servizio.BarbieriTempoMinuti.TryGetValue(item, out int t))
                {
                    tempo = t;
                }

                // When adding, every barber starts checked; when editing, only barbers that
                // already have a time for this service are checked.
                CheckBox checkBox = new CheckBox
                {
                    IsChecked = (tipoPage == TipoPage.Aggiungi) || (servizio.BarbieriTempoMinuti.ContainsKey(item)),
                    Color = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                Stepper stepper = new Stepper(0, 240, tempo, 5)
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                Label label = new Label
                {
                    Text = tempo.ToString() + " minuti",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                Frame frame = new Frame
                {
                    BackgroundColor = Color.Orange,
                    Margin = new Thickness(5, 0),
                    IsClippedToBounds = true,
                    CornerRadius = (float)Constant.cornerRadiusSlot,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = nomeBarbieri[count],
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = {
                                    checkBox,
                                    new Label {
                                        Text = "Attivo",
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions = LayoutOptions.Center
                                    }
                                }
                            },
                            stepper,
                            label
                        },
                        Orientation = StackOrientation.Vertical
                    }
                };

                // The handler captures this iteration's stepper and label, so each card updates
                // only its own text.
                stepper.ValueChanged += (sender, e) =>
                {
                    label.Text = stepper.Value.ToString() + " minuti";
                };
                // Dictionary.Add throws if App.Bottega.Barbieri holds the same identifier twice.
                dictionaryInfoBarbieri.Add(item, new Tuple<CheckBox, Stepper>(checkBox, stepper));

                // Column index is the barber's position in the list; the row is always 0.
                grid_Barbieri.Children.Add(frame, count, 0);
                count++;
            }
        }

        /// <summary>
        /// Checks the name and the price, writes every control into servizio, syncs per-barber
        /// times, then sends the record. The price uses float.TryParse with the current culture. If
        /// the break-minutes check fails later, the values already assigned above stay on servizio.
        /// </summary>
        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Entry_Name.Text))
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo NOME del prodotto.", "Ok");
                return;
            }

            if (!float.TryParse(Entry_Prezzo.Text, out float prezzo))
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo PREZZO del servizio.", "Ok");
                return;
            }
            string PrezzoString = Entry_PrezzoString.Text.Trim();

            nomeServizio = Entry_Name.Text;
            servizio.Descrizione = Entry_Descrizione.Text;
            servizio.Prezzo = prezzo;
            // The free-text price is kept only when it adds something: with price 15, text "15" or
            // blank is stored as "", while "da 15" is stored as is.
            if(PrezzoString == prezzo.ToString() || string.IsNullOrEmpty(PrezzoString))
            {
                servizio.PrezzoString = "";
            }
            else
            {
                servizio.PrezzoString = PrezzoString;
            }
            servizio.NonVisibile = !Checkbox_Visibile.IsChecked;
            servizio.NonEffettuato = !Checkbox_Prenotabile.IsChecked;
            servizio.IsNovita = Checkbox_Novita.IsChecked;
            servizio.IsPromo = Checkbox_Promo.IsChecked;
            servizio.IsBundle = Checkbox_Bundle.IsChecked;
            servizio.IsServizioExtra = Checkbox_Extra.IsChecked;

            // Break minutes, algorithm and phase list are read only for bundles; a non-bundle
            // service is saved with an empty phase list.
            if (servizio.IsBundle)
            {
                if (!int.TryParse(Entry_MinutiStacco.Text, out int maxMinutiStacco))
                {
                    await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo MINUTI STACCO del servizio bundle.", "Ok");
                    return;
                }

                servizio.MaxMinutiStacco = maxMinutiStacco;

                // The picker index becomes the enum value, matching the cast used when the picker
                // was filled.
                servizio.AlgoritmoBundle = (AlgoritmoBundle)picker_AlgoritmoBundle.SelectedIndex;

                servizio.NomeServiziBundle = new List<string>(serviziBundles);
            }
            else
            {
                servizio.NomeServiziBundle = new List<string>();
            }

            // Checked barbers get the stepper value, cut to an int, added or overwritten.
            // Unchecked barbers are removed. Identifiers not in the grid are left as they are.
            foreach (string item in dictionaryInfoBarbieri.Keys)
            {
                CheckBox checkBox = dictionaryInfoBarbieri[item].Item1;
                Stepper stepper = dictionaryInfoBarbieri[item].Item2;

                if (checkBox.IsChecked)
                {
                    if(servizio.BarbieriTempoMinuti.ContainsKey(item))
                    {
                        servizio.BarbieriTempoMinuti[item] = (int)stepper.Value;
                    }
                    else
                    {
                        servizio.BarbieriTempoMinuti.Add(item, (int)stepper.Value);
                    }
                }
                else if (servizio.BarbieriTempoMinuti.ContainsKey(item))
                {
                    servizio.BarbieriTempoMinuti.Remove(item);
                }
            }

            OnWaitingNetwork();

            // The local duplicate-name check applies only when adding; the server can also reject
            // a name with 409 Conflict, handled below.
            if (!edit && App.Bottega.ServiziTempi.ContainsKey(nomeServizio))
            {
                await DisplayAlert("Attenzione", "Esiste già un servizio con questo nome!", "Ok");
                OnEndWaitingNetwork();
                return;
            }

            // FotoServizio carries the photo picked while adding; in edit mode it is null, because
            // photo changes were already sent by fotoServizio_Clicked.
            HttpResponseMessage response = await App.RestService.AddEditServizioTempi(
                new AddEditServizioTempiModel()
                {
                    NomeServizio = nomeServizio,
                    ServizioTempi = servizio,
                    FotoServizio = bytesFotoServizio
                });

            if (response.IsSuccessStatusCode)
            {
                // The local cache is updated only after the server accepts the record, then the
                // page closes.
                App.Bottega.ServiziTempi[nomeServizio] = servizio;

                if (edit)
                {
                    await DisplayAlert("Riuscito", "Prodotto editato con successo.", "Ok");
                }
                else
                {
                    await DisplayAlert("Riuscito", "Prodotto aggiunto con successo.", "Ok");
                }

                await Navigation.PopAsync();
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                await DisplayAlert("Attenzione", "Esiste già un servizio con questo nome!", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            OnEndWaitingNetwork();
        }

        /// <summary>
        /// Reachable only in edit mode, because the delete toolbar item is added only by
        /// InizializzazioneModifica. The local entry is removed only after the server confirms.
        /// </summary>
        private async void DeleteToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler eliminare questo servizio?", "Si", "No"))
            {
                return;
            }

            OnWaitingNetwork();

            HttpResponseMessage response = await App.RestService.DeleteServizioTempi(nomeServizio);

            if (response.IsSuccessStatusCode)
            {
                App.Bottega.ServiziTempi.Remove(nomeServizio);

                await DisplayAlert("Riuscito", "Prodotto eliminato con successo.", "Ok");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }

            OnEndWaitingNetwork();
        }

        /// <summary>
        /// Disables save and delete while a request is running, so a second tap cannot start
        /// another request.
        /// </summary>
        private void OnWaitingNetwork()
        {
            SaveItem.IsEnabled = false;

            if (deleteItem != null)
            {
                deleteItem.IsEnabled = false;
            }

            ActivitySpinner.IsVisible = true;
        }

        private void OnEndWaitingNetwork()
        {
            SaveItem.IsEnabled = true;

            if (deleteItem != null)
            {
                deleteItem.IsEnabled = true;
            }

            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// Returning true cancels the default back navigation. The prompt then runs on the main
        /// thread, and "No" closes the page without saving.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No"))
                {
                    // The save pops the page itself on success; otherwise the page stays open.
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
        /// The popup returns a boxed icon number, or null when it is dismissed. The number is
        /// stored only on servizio and reaches the server on the next save.
        /// </summary>
        private async void Image_Clicked(object sender, EventArgs e)
        {
            object resultObject = await Navigation.ShowPopupAsync(new PopupFotoServizi());

            if (resultObject == null)
            {
                return;
            }

            int image = (int)resultObject;
            servizio.ImageNumber = image;

            Image.Source = Utili.getImageSourceServizio(image);
        }

        /// <summary>
        /// When there is no photo, either on the server or held locally, the action sheet is
        /// skipped and the flow goes straight to choosing a new photo.
        /// </summary>
        private async void fotoServizio_Clicked(object sender, EventArgs e)
        {
            string action = "Cambia foto";
            if (!string.IsNullOrEmpty(servizio.ImageURL) || bytesFotoServizio != null)
            {
                action = await DisplayActionSheet("Foto servizio", "Annulla", null, "Cambia foto", "Elimina foto");
            }

            if (string.IsNullOrEmpty(action) || action == "Annulla")
            {
                return;
            }

            // In edit mode the photo is deleted on the server right away; in add mode only the
            // held bytes are cleared.
            if (action == "Elimina foto")
            {
                if (edit)
                {
                    HttpResponseMessage response = await App.RestService.ChangeFotoServizioTempi(new AddEditServizioTempiModel()
                    {
                        NomeServizio = nomeServizio,
                        EliminaFoto = true
                    });

                    if (response.IsSuccessStatusCode)
                    {
                        servizio.ImageURL = "";
                        fotoServizio.Source = "nofoto.png";
                    }
                    else if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                    {
                        await DisplayAlert("Attenzione!", "L'immagine è troppo grande!", "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Attenzione!", "Sembra che qualcosa sia andata storto!", "Ok");
                    }
                }
                else
                {
                    bytesFotoServizio = null;
                    fotoServizio.Source = "nofoto.png";
                }

                return;
            }

            // Server failures are turned into exceptions so the catch blocks below show one
            // message per case: too large, generic failure, or any other error, such as one thrown
            // while picking the file. The general catch has to come last so the specific ones can
            // match first.
            try
            {
                byte[] bytes = await UploadFoto.DoFotoProdottiServizi();

                if (edit)
                {
                    HttpResponseMessage response = await App.RestService.ChangeFotoServizioTempi(new AddEditServizioTempiModel()
                    {
                        NomeServizio = nomeServizio,
                        FotoServizio = bytes
                    });

                    if (response.IsSuccessStatusCode)
                    {
                        // On success the response body is read as the new photo URL.
                        servizio.ImageURL = await response.Content.ReadAsStringAsync();
                    }
                    else if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }

                    try
                    {
                        fotoServizio.Source = new UriImageSource { Uri = new Uri(servizio.ImageURL), CachingEnabled = false };
                    }
                    catch (Exception) { }

                    await DisplayAlert("Successo!", "Immagine modificata con successo.", "Ok");
                }
                else
                {
                    bytesFotoServizio = bytes;

                    try
                    {
                        // The lambda reads the field whenever the image asks for a stream,
                        // creating a fresh MemoryStream each time.
                        fotoServizio.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(bytesFotoServizio));
                    }
                    catch (Exception) { }
                }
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

        /// <summary>
        /// Allows at most 4 real phases; waits do not count toward the limit. The offered services
        /// are all stored services that are neither bundles nor extras, plus the wait choice.
        /// </summary>
        private async void Button_AggiungiServizioBundle(object sender, EventArgs e)
        {
            if (serviziBundles.Where(x => !x.StartsWith("%%Attesa%%")).Count() >= 4)
            {
                await DisplayAlert("Attenzione", "Hai raggiunto il massimo numero di fasi del servizio!", "Ok");
                return;
            }

            List<string> nomiServizi = new List<string>();
            foreach (string item in App.Bottega.ServiziTempi.Keys)
            {
                if (!App.Bottega.ServiziTempi[item].IsBundle && !App.Bottega.ServiziTempi[item].IsServizioExtra)
                {
                    nomiServizi.Add(item);
                }
            }

            nomiServizi.Add(nomeServizioAttesa);

            // With no cancel or destroy button, dismissing the sheet gives an empty or null
            // result, which ends the method.
            string nomeServizio = await DisplayActionSheet("Servizi", null, null, nomiServizi.ToArray());

            if (string.IsNullOrEmpty(nomeServizio))
            {
                return;
            }

            if (nomeServizio == nomeServizioAttesa)
            {
                // Cancelling the prompt makes TryParse fail and nothing is added. Negative values
                // are ignored, and other values are rounded up to a multiple of 5: 12 becomes 12 +
                // (5 - 2) = 15, while 0 stays 0 and is stored as "%%Attesa%%0".
                if (int.TryParse(await DisplayPromptAsync("Attesa", "Inserisci il tempo d'attesa in minuti", "Ok", "Annulla", "10", keyboard: Keyboard.Numeric), out int lunghezzaAttesa))
                {
                    if (lunghezzaAttesa < 0)
                    {
                        return;
                    }

                    if (lunghezzaAttesa % 5 != 0)
                    {
                        lunghezzaAttesa += 5 - (lunghezzaAttesa % 5);
                    }

                    nomeServizio = "%%Attesa%%" + lunghezzaAttesa.ToString();
                }
                else
                {
                    return;
                }
            }

            serviziBundles.Add(nomeServizio);
        }

        /// <summary>
        /// The row's button carries the phase text in CommandParameter. Remove drops only the first
        /// matching entry, so with two equal waits the earlier one goes.
        /// </summary>
        private void Button_DeleteServizioBundle(object sender, EventArgs e)
        {
            var nome = (sender as Button).CommandParameter as string;
            serviziBundles.Remove(nome);
        }

        /// <summary>
        /// Opens the hours editor on the OrariExtra object held by this service record.
        /// </summary>
        private async void Button_OrariExtra_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaModifyOrario(servizio.OrariExtra));
        }

        private void Checkbox_Extra_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if(Checkbox_Extra.IsChecked)
            {
                Button_OrariExtra.IsVisible = true;
            }
            else
            {
                Button_OrariExtra.IsVisible = false;
            }
        }

        private void Checkbox_Bundle_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckCheckbox_Bundle();
        }

        /// <summary>
        /// The normal and bundle sections are never shown together; the checkbox chooses which one
        /// is visible.
        /// </summary>
        private void CheckCheckbox_Bundle()
        {
            if (Checkbox_Bundle.IsChecked)
            {
                stackServizioNormale.IsVisible = false;
                stackServizioBundle.IsVisible = true;
            }
            else
            {
                stackServizioNormale.IsVisible = true;
                stackServizioBundle.IsVisible = false;
            }
        }
    }
}
