/*
 * Popup that lets a shop pick products from its catalogue and then either records them as a
 * product statistic for a customer on a chosen day, or marks a booking slot as served with those
 * products. The constructor that is used sets the mode, and it then starts an asynchronous
 * download that fills the product list. Each tap toggles a product in a selected set and
 * highlights it, and the add button sends that set to the endpoint for the current mode. Each
 * outcome closes the popup with a TipoRitorno value that the caller gets as its result.
 */
using BarberBooking;
using BarberBooking.Domain.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using barberbooking.Models;
using Xamarin.Forms;
using barberbooking.DomainStandard.JSONModel;
using System.Linq;
using System.Net.Http;

namespace barberbooking.Popup
{
   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddStatisticaProdotti : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        private string _usernameBottega;
        private string _usernameCliente;
        private SlotPrenotazione _slot;
        private List<Prodotto> prodotti;
        private Tipo tipo;
        /// <summary>
        /// Products the user has tapped. As a HashSet it holds each product at most once, by
        /// Prodotto's own equality.
        /// </summary>
        private HashSet<Prodotto> prodottiSelezionati = new HashSet<Prodotto>();

        public PopupAddStatisticaProdotti(string usernameBottega, string usernameCliente)
        {
            _usernameBottega = usernameBottega;
            _usernameCliente = usernameCliente;
            tipo = Tipo.AggiuntaBasic;

            InitializeComponent();

            // Only the basic mode shows this stack. It presumably holds the date picker that is
            // read on add, and _slot stays null in this mode.
            stackAggiuntaBasic.IsVisible = true;
            ScaricaProdotti();
        }

        public PopupAddStatisticaProdotti(string usernameBottega, SlotPrenotazione slot)
        {
            this.prodottiSelezionati = new HashSet<Prodotto>();
            _usernameBottega = usernameBottega;
            _slot = slot;
            tipo = Tipo.ServitaPrenotazione;

            InitializeComponent();

            // Adds a star column so that the extra button, placed at column 2 of row 0, has room
            // in the grid.
            gridButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var button = new Button
            {
                Text = "Servi senza",
                BackgroundColor = Color.Gray,
                TextColor = Color.White,
            };
           
            // This button closes the popup with ContinuaSenzaProdotti, so the slot can be served
            // without any products.
            button.Clicked += OnContinuaSenza;

            gridButtons.Children.Add(button,2,0);

            ScaricaProdotti();
        }

        /// <summary>
        /// This is async void because constructors can't await. The list fills whenever the
        /// response arrives, and exceptions thrown here are not caught.
        /// </summary>
        private async void ScaricaProdotti()
        {

            HttpResponseMessage response = await App.RestService.GetProdotti(_usernameBottega);

            if (response.IsSuccessStatusCode)
            {
                prodotti = Utili.DeserializeJSON <List<Prodotto>>(await response.Content.ReadAsStringAsync());
                listaProdotti.ItemsSource = prodotti;
            }
            else
            {
                Dismiss(TipoRitorno.ErroreScaricaProdotti);
            }
        }

        public void ProdottoTapped(object sender, System.EventArgs e)
        {
            Frame frame = (Frame)sender;
            // The tapped product comes from the CommandParameter of the frame's first gesture
            // recognizer, so the item template must put its tap recognizer first.
            var prod = (sender as Frame).GestureRecognizers[0] as TapGestureRecognizer;
            var prodotto = (Prodotto)prod.CommandParameter;
            // A second tap undoes the first: tapping product A turns it light green and adds it,
            // and tapping it again removes it and makes it transparent.
            if (prodottiSelezionati.Contains(prodotto))
            {
                prodottiSelezionati.Remove(prodotto);
                frame.BackgroundColor = Color.Transparent;
            }
            else
            {
                prodottiSelezionati.Add(prodotto);
                frame.BackgroundColor = Color.LightGreen;
            }
        }

        public async void OnAggiungiClicked(object sender, System.EventArgs e)
        {
            // With nothing selected the button does nothing and the popup stays open.
            if (this.prodottiSelezionati.Count == 0)
                return;

            if (tipo == Tipo.AggiuntaBasic)
            {
                // The day is rebuilt from year, month and day alone, so the time of day is
                // dropped.
                var response = await App.RestService.AddStatisticaProdotti(new AddStatisticaProdottiModel() { Prodotti = this.prodottiSelezionati.ToList(), Giorno = new System.DateTime(pickerData.Date.Year, pickerData.Date.Month, pickerData.Date.Day), UsernameCliente = _usernameCliente});

                if (response.IsSuccessStatusCode)
                {
                    Dismiss(TipoRitorno.ProdottoInserito);
                }
                else
                {
                    Dismiss(TipoRitorno.Errore);
                }
            }
            else //ServitaPrenotazione
            {
                // _slot is set only by the slot constructor, which is the only one that selects
                // this mode.
                var response = await App.RestService.ServitaPrenotazioneConProdotti(new AddStatisticaConProdotti() { Prodotti= this.prodottiSelezionati.ToList(), SlotPrenotazioneID = _slot.Id });
                if (response.IsSuccessStatusCode)
                {
                    Dismiss(TipoRitorno.ProdottoInserito);
                }
                else
                {
                    Dismiss(TipoRitorno.Errore);
                }
            }

        }

        public async void OnBackClicked(object sender, System.EventArgs e)
        {
            // Closes with Back, and nothing is sent.
            Dismiss(TipoRitorno.Back);
        }

        public async void OnContinuaSenza(object sender, System.EventArgs e)
        {
            Dismiss(TipoRitorno.ContinuaSenzaProdotti);
        }

        private enum Tipo
        {
            AggiuntaBasic,ServitaPrenotazione
        }
        public enum TipoRitorno
        {
            ErroreScaricaProdotti,Back,ContinuaSenzaProdotti,ProdottoInserito,Errore
        }
    
    }
}
