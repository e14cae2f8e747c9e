/*
 * Shows the user's notifications: the page fetches them from the REST service when built, lists
 * them newest first, and shows an empty-state label if none come back. Tapping a notification asks
 * the server to mark it read before flagging it locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BarberBooking.Domain.Models;
using barberbooking.Models;
using static Xamarin.Essentials.Permissions;
using Xamarin.Essentials;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using barberbooking.Views;

namespace barberbooking.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotifichePage : ContentPage
    {
        public NotifichePage()
        {
            InitializeComponent();
            // This async method runs without being awaited, so the constructor returns before the
            // list has loaded.
            Inizializzazione();
        }
        private async void Inizializzazione()
        {
            listview_Notifiche.SelectionMode = ListViewSelectionMode.None;
            ActivitySpinner.IsVisible = true;

            var risposta = await App.RestService.GetNotifiche();

            if (risposta.IsSuccessStatusCode)
            {
                var listaNotifiche = Utili.DeserializeJSON<List<Notifica>>(await risposta.Content.ReadAsStringAsync());
                // Descending order by Data puts the most recent notification at the top.
                var listaOrdinata = listaNotifiche.OrderByDescending(x => x.Data);
                var n = new ObservableCollection<Notifica>(listaOrdinata);
                listview_Notifiche.ItemsSource = n;

                // The label appears only when a successful response holds zero items. A failed
                // response leaves the list unset and the label hidden.
                if (n.Count == 0)
                {
                    labelNoNotifiche.IsVisible = true;
                }
            }

            listview_Notifiche.ItemTapped += async (sender, e) =>
            {
                try
                {
                    var n = e.Item as Notifica;
                    
                    risposta = await App.RestService.ReadNotifica(n.Id);
                    if (risposta.IsSuccessStatusCode)
                    {
                        // Letto is set only after the server confirms the read. Any exception in
                        // the tap is caught and ignored.
                        n.Letto = true;
                    }
                }
                catch (Exception)
                {

                }
            };

            listview_Notifiche.EndRefresh();
            ActivitySpinner.IsVisible = false;
        }
    }
}
