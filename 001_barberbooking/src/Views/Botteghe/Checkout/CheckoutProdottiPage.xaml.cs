/*
 * Shows the products of the shop named in the checkout request and lets the user set a quantity
 * and an edited price for each one, then passes the chosen items to the prices page. The
 * constructor stores the shared request and starts the download. If the shop returns no products,
 * this page skips itself by pushing the prices page with an empty product list. On confirm, the
 * rows are checked in order and the first invalid field stops the step with an alert.
 */
using BarberBooking.Domain.Models;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutProdottiPage : ContentPage
    {
        private CheckoutPrenotazioneModel request;
        private List<ProdottoViewModel> prodotti;

        public CheckoutProdottiPage(CheckoutPrenotazioneModel request)
        {
            this.request = request;
            InitializeComponent();

            prodotti = new List<ProdottoViewModel>();

            // ScaricaProdotti is async void, so the constructor returns before the download ends.
            // On a non-success status nothing is shown and prodotti stays empty.
            ScaricaProdotti();
        }

        private async void ScaricaProdotti()
        {
            HttpResponseMessage response = await App.RestService.GetProdotti(request.UsernameBottega);
            if(response.IsSuccessStatusCode)
            {
                prodotti = ProdottoViewModel.GetFromProdotti(Utili.DeserializeJSON<List<Prodotto>>(await response.Content.ReadAsStringAsync()));
                if(prodotti.Count == 0)
                {
                    // Gives the next page a non-null, empty Prodotti list when there is nothing to
                    // pick.
                    request.Prodotti = new List<ProdottoQuantita>();
                    await Navigation.PushAsync(new CheckoutPrezziPage(request));
                }
                else listaProdotti.ItemsSource = prodotti;
            }
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void OnAggiungiClicked(object sender, EventArgs e)
        {
            // Rebuilt on every tap, so the items from an earlier confirm are replaced rather than
            // added to.
            request.Prodotti = new List<ProdottoQuantita>();
            foreach (ProdottoViewModel p in prodotti)
            {
                
                int quantita;
                if (int.TryParse(p.Quantita, out quantita))
                {
                    if (quantita >= 0)
                    {
                        // A quantity of 0 leaves the product out without checking its price, so a
                        // bad price on an unwanted row never blocks checkout.
                        if (quantita > 0)
                        {
                            float prezzo;
                            // Removes the euro sign and surrounding spaces, then parses with the
                            // current culture. For example, "12.5€" becomes "12.5".
                            if (float.TryParse(p.PrezzoString.Trim().Replace("€",string.Empty), out prezzo))
                            {
                                // Writes the edited price back into the shared Prodotto,
                                // overriding the downloaded price for the rest of the checkout.
                                p.Prodotto.Prezzo = prezzo;
                                request.Prodotti.Add(new ProdottoQuantita
                                {
                                    Prodotto = p.Prodotto,
                                    Quantita = quantita
                                });
                            }
                            else
                            {
                                await DisplayAlert("Attenzione!", "I prezzi non sono in formato numerico!", "Ok");
                                return;
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "La quantità deve essere un valore intero non negativo!", "Ok");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert("Attenzione", "La quantità deve essere un valore intero non negativo!", "Ok");
                    return;
                }

                    
            }
            await Navigation.PushAsync(new CheckoutPrezziPage(request));
        }

        private class ProdottoViewModel
        {
            public Prodotto Prodotto { get; set; }
            /// <summary>
            /// Uses image 12 from Utili when the URL is empty or when the Uri constructor throws on
            /// a malformed address.
            /// </summary>
            public ImageSource ImageSource 
            { 
                get
                {
                    if (string.IsNullOrEmpty(Prodotto.ImageURL))
                        return Utili.getImageSourceServizio(12);
                    try
                    {
                        return new UriImageSource()
                        {
                            Uri = new Uri(Prodotto.ImageURL),
                            CachingEnabled = true,
                        };
                    }
                    catch (Exception ex)
                    {
                        return Utili.getImageSourceServizio(12);
                    }
                }
            }
            public string Nome { get; set; }
            public string PrezzoString { get; set; }
            public string Quantita { get; set; }
            public ProdottoViewModel(Prodotto prodotto)
            {
                this.Prodotto = prodotto;
                this.Nome = prodotto.Nome;
                // Formatted with the current culture, the same culture the confirm handler parses
                // with.
                this.PrezzoString = this.Prodotto.Prezzo.ToString();
                // Starts at "0" so rows the user never edits are skipped on confirm.
                this.Quantita = "0";
            }
            public static List<ProdottoViewModel> GetFromProdotti(List<Prodotto> list)
            {
                var returnList = new List<ProdottoViewModel>();
                foreach(var prodotto in list)
                {
                    returnList.Add(new ProdottoViewModel(prodotto));
                }
                return returnList;
            }
        }
    }
}
