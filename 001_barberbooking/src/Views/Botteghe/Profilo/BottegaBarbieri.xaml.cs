/*
 * Shows the shop's barbers in a DevExpress collection view and opens a barber's holiday page from
 * a button. Saving sends the list's current order to the server. The order is stored back on
 * App.Bottega only when the request succeeds.
 */
using System;
using System.Collections.Generic;
using DevExpress.XamarinForms.CollectionView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaBarbieri : ContentPage
    {
        DXCollectionView listView;

        public BottegaBarbieri()
        {
            InitializeComponent();
            Inizializzazione();
        }

        private void Inizializzazione()
        {
            // The page's Content must itself be the DXCollectionView, otherwise this cast throws.
            listView = (DXCollectionView)this.Content;
            listView.ItemsSource = App.Bottega.Barbieri;
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // The button's CommandParameter carries the barber id, passed as a string.
            string id = (sender as Button).CommandParameter as string;
            await Navigation.PushAsync(new BottegaFerieBarbiere(id));
        }

        async void SaveToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // This reads back the list assigned in Inizializzazione. If ItemsSource is not a
            // List<string>, `as` yields null.
            List<string> barbieri = (listView.ItemsSource as List<string>);

            var statusCode = await App.RestService.OrdinaBarbieri(barbieri);
            if (statusCode.IsSuccessStatusCode)
            {
                App.Bottega.Barbieri = barbieri;
                await DisplayAlert("Successo", "Ordine inviato con successo!", "Ok");
            }
            else
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
        }
    }
}
