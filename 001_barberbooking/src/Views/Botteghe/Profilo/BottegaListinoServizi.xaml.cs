/*
 * Lists the shop's services as key and price rows built from App.Bottega.ServiziTempi, and lets
 * the user open, add or save them. Tapping a row opens BottegaServizio for that key, and the add
 * button opens an empty one. Saving walks the shown list, rebuilds a dictionary from App.Bottega's
 * entries, sends it through OrdinaServizi and, on success, stores it back on App.Bottega.
 */
using BarberBooking;
using BarberBooking.Domain.Models;
using DevExpress.XamarinForms.CollectionView;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaListinoServizi : ContentPage
    {
        public BottegaListinoServizi()
        {
            InitializeComponent();
            Inizializzazione();
        }

        void Inizializzazione()
        {

        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, so edits made on a pushed BottegaServizio page show
            // up on return.
            listview_Prodotti.ItemsSource = ServizioVisualizzazione.GetFromDic(App.Bottega.ServiziTempi);
        }

        void ProdottoTapped(System.Object sender, System.EventArgs e)
        {
            // The tapped Frame's first gesture recognizer must be a TapGestureRecognizer carrying
            // the row item; otherwise the cast throws.
            ServizioVisualizzazione servizio = (ServizioVisualizzazione)(((Frame)sender).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter;
            Navigation.PushAsync(new BottegaServizio(servizio.Key));

        }

        void ButtonAddProdotto_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BottegaServizio());
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            Dictionary<string, ServizioTempi> servizioTempi = new Dictionary<string, ServizioTempi>();
            // The IList cast holds because OnAppearing assigns a List.
            foreach (ServizioVisualizzazione servizioVisualizzazione in (IList)listview_Prodotti.ItemsSource)
            {
                servizioTempi.Add(servizioVisualizzazione.Key, App.Bottega.ServiziTempi[servizioVisualizzazione.Key]);
            }
            if ((await App.RestService.OrdinaServizi(servizioTempi)).IsSuccessStatusCode)
            {
                // Shared state is replaced only after the server reports success.
                App.Bottega.ServiziTempi = servizioTempi;
                await DisplayAlert("Successo", "Ordine inviato con successo!", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");

            }
        }

        class ServizioVisualizzazione
        {

            public string Key { get; set; }

            public float Prezzo { get; set; }

            public ServizioVisualizzazione(string key, float prezzo)
            {
                Key = key;
                Prezzo = prezzo;
            }

            public static List<ServizioVisualizzazione> GetFromDic(Dictionary<string, ServizioTempi> dic)
            {
                List<ServizioVisualizzazione> ret = new List<ServizioVisualizzazione>();
                foreach (string item in dic.Keys)
                {
                    // Only the price is kept; saving reads the full ServizioTempi back by key.
                    ret.Add(new ServizioVisualizzazione(item, dic[item].Prezzo));
                }
                return ret;
            }
        }
    }
}
