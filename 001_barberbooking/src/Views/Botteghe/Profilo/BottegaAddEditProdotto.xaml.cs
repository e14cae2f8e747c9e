/*
 * A form page for one shop product that works in one of three modes, chosen by which constructor
 * runs: read-only viewing, editing an existing product, or adding a new one. Each constructor
 * loads the product image, then fills the form fields for its mode and records the mode in
 * tipoPage, which the back button checks. The save handler validates the fields, copies them into
 * the shared prodotto instance and sends it through App.RestService. A new photo is handled
 * differently by mode: when editing it is uploaded at once, and when adding it is held in memory
 * and sent with the save.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BarberBooking.Domain.Models;
using barberbooking.Data;
using System.Net;
using BarberBooking.Domain.JSONModel;
using barberbooking.Models;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaAddEditProdotto : ContentPage
    {
        /// <summary>
        /// Set by each mode initializer; OnBackButtonPressed uses it to skip the unsaved-changes
        /// prompt in view mode.
        /// </summary>
        private TipoPage tipoPage;
        /// <summary>
        /// Created only in edit mode, so it stays null when adding or viewing; the waiting helpers
        /// check for null before touching it.
        /// </summary>
        private ToolbarItem deleteItem;
        private readonly bool edit;
        private readonly Prodotto prodotto;

        /// <summary>
        /// Photo chosen while adding a product, kept until save attaches it to the product; it
        /// stays null if no photo was picked.
        /// </summary>
        private byte[] bytesFotoProdotto;

        private enum TipoPage
        {
            Modifica,
            Aggiungi,
            Visualizza
        };

        /// <summary>
        /// Read-only constructor; edit is never assigned here, so it keeps its default of false.
        /// </summary>
        public BottegaAddEditProdotto(Prodotto prodotto, bool cliente)
        {
            this.prodotto = prodotto;
            InitializeComponent();
            Inizializzazione();
            InizializzazioneVisualizza();
        }

        public BottegaAddEditProdotto(Prodotto prodotto)
        {
            edit = true;
            this.prodotto = prodotto;
            InitializeComponent();
            Inizializzazione();
            InizializzazioneModifica();
        }

        public BottegaAddEditProdotto()
        {
            edit = false;
            prodotto = new Prodotto();
            InitializeComponent();
            Inizializzazione();
            InizializzazioneAggiungi();
        }

        /// <summary>
        /// Shows the default image when the product has no URL, otherwise loads the URL with
        /// caching turned off so a replaced photo is fetched again; a malformed URL makes the Uri
        /// constructor throw, the exception is swallowed, and the current image stays.
        /// </summary>
        private void Inizializzazione()
        {
            if (String.IsNullOrEmpty(prodotto.ImageURL))
            {
                fotoProdotto.Source = Utili.getImageSourceServizio(12);
                return;
            }

            try
            {
                fotoProdotto.Source = new UriImageSource { Uri = new Uri(prodotto.ImageURL), CachingEnabled = false };
            }
            catch (Exception) { }
        }

        private void InizializzazioneVisualizza()
        {
            tipoPage = TipoPage.Visualizza;

            Title = "Prodotto";

            Entry_Name.Text = prodotto.Nome;
            Entry_Name.IsReadOnly = true;

            Entry_Descrizione.Text = prodotto.Descrizione;
            Entry_Descrizione.IsReadOnly = true;

            Entry_Prezzo.Text = prodotto.Prezzo.ToString();
            Entry_Prezzo.IsReadOnly = true;

            stackInfoBottega.IsVisible = false;
            // Removing the tap recognizers stops the photo-upload handler from being reached in
            // view mode.
            fotoProdotto.GestureRecognizers.Clear();
        }

        private void InizializzazioneModifica()
        {
            tipoPage = TipoPage.Modifica;

            Title = "Modifica Prodotto";

            Entry_Name.Text = prodotto.Nome;

            Entry_Descrizione.Text = prodotto.Descrizione;

            Entry_Prezzo.Text = prodotto.Prezzo.ToString();

            Switch_Visibile.IsToggled = prodotto.VisibileInNegozio;

            // The switch shows "limited", the inverse of Illimitato, so an unlimited product shows
            // the switch off.
            Switch_Limitato.IsToggled = !prodotto.Illimitato;

            Entry_Giacenza.Text = prodotto.PezziRestanti.ToString();

            Entry_Soglia.Text = prodotto.Soglia.ToString();

            deleteItem = new ToolbarItem { IconImageSource = "delete_forever_black_48dp" };
            deleteItem.Clicked += DeleteToolbarItem_Clicked;
            ToolbarItems.Add(deleteItem);
        }

        private void InizializzazioneAggiungi()
        {
            tipoPage = TipoPage.Aggiungi;

            Title = "Aggiunta Prodotto";

            // A new product is tied to the logged-in user's shop before any field is filled in.
            prodotto.UsernameBottega = App.Utente.Username;

            Entry_Name.Text = "";

            Entry_Descrizione.Text = "";

            Entry_Prezzo.Text = "";

            Switch_Visibile.IsToggled = true;

            Switch_Limitato.IsToggled = false;

            Entry_Giacenza.Text = "0";

            Entry_Soglia.Text = "10";
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. Prezzo uses float.TryParse with the
        /// current culture, so with an Italian culture "12,50" parses to 12.5. Giacenza accepts 0
        /// but rejects -1, and Soglia rejects 0 but accepts 1.
        /// </summary>
        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Entry_Name.Text))
            {
                await DisplayAlert("Attenzione", "Non è possibile lasciare vuoto il campo NOME del prodotto.", "Ok");
                return;
            }

            if (!float.TryParse(Entry_Prezzo.Text, out float _float))
            {
                await DisplayAlert("Attenzione", "Il campo PREZZO del prodotto deve avere solamente un valore numerico.", "Ok");
                return;
            }

            if (!int.TryParse(Entry_Giacenza.Text, out int _giacenza) || _giacenza < 0)
            {
                await DisplayAlert("Attenzione", "Il campo GIACENZA del prodotto deve avere solamente un valore numerico non negativo", "Ok");
                return;
            }

            if (!int.TryParse(Entry_Soglia.Text, out int _soglia) || _soglia <= 0)
            {
                await DisplayAlert("Attenzione", "Il campo SOGLIA del prodotto deve avere solamente un valore numerico positivo", "Ok");
                return;
            }

            prodotto.Nome = Entry_Name.Text;
            prodotto.Descrizione = Entry_Descrizione.Text;
            prodotto.Prezzo = _float;
            prodotto.VisibileInNegozio = Switch_Visibile.IsToggled;
            prodotto.Illimitato = !Switch_Limitato.IsToggled;
            prodotto.PezziRestanti = _giacenza;
            prodotto.Soglia = _soglia;

            OnWaitingNetwork();

            // Only new products carry the photo bytes, because in edit mode the photo has already
            // been uploaded separately by fotoProdotto_Clicked.
            if (!edit)
            {
                prodotto.FotoBytes = bytesFotoProdotto;
            }

                // The same service call is used for both adding and editing, with the filled-in
                // prodotto; only a success status shows the confirmation and closes the page.
                var result = await App.RestService.AddEditProdotto(prodotto);
            if (result.IsSuccessStatusCode)
            {
                if (edit)
                    await DisplayAlert("Riuscito", "Prodotto editato con successo.", "Ok");
                else
                    await DisplayAlert("Riuscito", "Prodotto aggiunto con successo.", "Ok");

                await Navigation.PopAsync(true);
            }
            else
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");

            // Runs after both success and failure, turning the toolbar back on and hiding the
            // spinner.
            OnEndWaitingNetwork();
        }

        private async void DeleteToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The dialog returns true only for "Si"; any other answer leaves the product
            // untouched.
            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler eliminare questo prodotto?", "Si", "No"))
                return;

            OnWaitingNetwork();

                var result = await App.RestService.DeleteProdotto(prodotto.Id);
            if (result.IsSuccessStatusCode)
            {
                await DisplayAlert("Riuscito", "Prodotto eliminato con successo.", "Ok");
                await Navigation.PopAsync(true);
            }
            else
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");

            OnEndWaitingNetwork();
        }

        /// <summary>
        /// Turns off the toolbar items while a request is running, so the same request cannot be
        /// sent twice, and shows the spinner.
        /// </summary>
        private void OnWaitingNetwork()
        {
            SaveItem.IsEnabled = false;
            if(deleteItem != null)
                deleteItem.IsEnabled = false;

            ActivitySpinner.IsVisible = true;
        }
        private void OnEndWaitingNetwork()
        {
            SaveItem.IsEnabled = true;
            if (deleteItem != null)
                deleteItem.IsEnabled = true;
            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// In add and edit modes this returns true to cancel the normal back navigation. It then
        /// asks the question on the main thread: "Si" runs the save handler, which closes the page
        /// only if the save succeeds, and "No" closes the page without saving.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (tipoPage == TipoPage.Visualizza)
                return base.OnBackButtonPressed();

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Attenzione", "Vuoi salvare le modifiche effettuate?", "Si", "No"))
                    SaveToolbarItem_Clicked(null, null);
                else
                    await Navigation.PopAsync();
            });

            return true;
        }

        /// <summary>
        /// When editing, the chosen photo is uploaded right away and the response body becomes the
        /// new ImageURL. A 413 status is turned into ArgumentOutOfRangeException and any other
        /// failure into InvalidOperationException, so the catch blocks below can show the right
        /// message.
        /// </summary>
        private async void fotoProdotto_Clicked(object sender, EventArgs e)
        {
            try
            {
                byte[] foto = await UploadFoto.DoFotoProdottiServizi();

                if (edit)
                {
                    var response = await App.RestService.ChangeFotoProdotto(new FotoProdottoModel { IdProdotto = prodotto.Id, fotoProdotto = foto });

                    if (response.IsSuccessStatusCode)
                        prodotto.ImageURL = await response.Content.ReadAsStringAsync();

                    else if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                        throw new ArgumentOutOfRangeException();

                    else
                        throw new InvalidOperationException();

                    try
                    {
                        fotoProdotto.Source = new UriImageSource { Uri = new Uri(prodotto.ImageURL), CachingEnabled = false };
                    }
                    catch (Exception) { }

                    await DisplayAlert("Successo!", "Immagine modificata con successo.", "Ok");

                    return;
                }

                // When adding, the bytes are only kept and previewed; the stream factory reads
                // from this field when it builds the preview.
                bytesFotoProdotto = foto;
                try
                {
                    fotoProdotto.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(bytesFotoProdotto));
                }
                catch (Exception) { /*Se non si riesce a caricare*/ }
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
                // Any other exception, including one thrown while picking the photo, is shown as
                // an unsupported file format.
                await DisplayAlert("Attenzione!", "Sembra che il file selezionato non è in un formato gestito dall'applicazione!", "Ok");
            }
        }
    }
}
