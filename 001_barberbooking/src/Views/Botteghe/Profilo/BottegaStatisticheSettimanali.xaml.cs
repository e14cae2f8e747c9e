/*
 * Shows a shop's statistics for a two-week window ending on a Sunday, lets the user page through
 * weeks and filters them by operator. The constructor fills the operator picker and sets the
 * shared field data to a Monday. DownloadStatistiche fetches the window around data, and the arrow
 * handlers move data by a week before fetching again. The downloaded list is kept so the picker
 * can re-filter it without another request.
 */
using BarberBooking.Domain.Models;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.ViewModel.Bottega;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static barberbooking.Models.Utili;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaStatisticheSettimanali : ContentPage
    {
        /// <summary>
        /// Monday of the later week shown; the requested window runs from data-7 to data+6.
        /// </summary>
        private DateTime data;
        private bool operazioneInAtto = false;
        private List<Statistica> statistiche;
        private ViewModelBottegaStatistiche view = new ViewModelBottegaStatistiche();
        private List<string> operatori = new List<string>();
        public BottegaStatisticheSettimanali()
        {
            InitializeComponent();

            // Index 0 means no operator filter, so each barber sits one index after its position
            // in App.Bottega.Barbieri.
            operatori.Add("Tutti");
            foreach (var item in App.Bottega.Barbieri)
            {
                operatori.Add(item);
            }
            pickerOperatore.ItemsSource = operatori;
            pickerOperatore.SelectedIndex = 0;      

            data = DateTime.Today;

            // Steps back to this week's Monday: on Wednesday the 10th, data becomes Monday the 8th
            // and the label spans Monday the 1st to Sunday the 14th.
            while (data.DayOfWeek != DayOfWeek.Monday)
            {
                data = data.AddDays(-1);
            }
            label_giorni.Text = data.AddDays(-7).ToString("d") + "-" + data.AddDays(6).ToString("d");
            DownloadStatistiche();
        }

        private async Task DownloadStatistiche()
        {

            StatisticheModel model = new StatisticheModel()
            {
                dataInizio = data.AddDays(-7),
                dataFine = data.AddDays(+6)
            };

            var response = await App.RestService.GetStatisticheGiorni(model);
            if (response.IsSuccessStatusCode)
            {

                var content = await response.Content.ReadAsStringAsync();
                statistiche = content.DeserializeJSON<List<Statistica>>();

                // Clearing the context first makes reassigning the same view instance refresh the
                // bindings.
                BindingContext = null;
                view.ResetStatistiche(statistiche, data, pickerOperatore.SelectedIndex == 0 ? null : operatori[pickerOperatore.SelectedIndex]);
                BindingContext = view;
            }
            else
            {
                // On any non-success status the user is warned and the page is popped.
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
                await Navigation.PopAsync();
            }

        }

        private async void ImageButtonLeft_Clicked(object sender, EventArgs e)
        {
            // Both arrows stay disabled until the download finishes, so a second tap can't move
            // data while a request is pending.
            frecciaSinistra.IsEnabled = false;
            frecciaDestra.IsEnabled = false;
            data = data.AddDays(-7);
            label_giorni.Text = data.AddDays(-7).ToString("d") + "-" + data.AddDays(6).ToString("d");
            await DownloadStatistiche();
            frecciaSinistra.IsEnabled = true;
            frecciaDestra.IsEnabled = true;
        }

        private async void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            frecciaSinistra.IsEnabled = false;
            frecciaDestra.IsEnabled = false;
            data = data.AddDays(7);
            label_giorni.Text = data.AddDays(-7).ToString("d") + "-" + data.AddDays(6).ToString("d");
            await DownloadStatistiche();
            frecciaSinistra.IsEnabled = true;
            frecciaDestra.IsEnabled = true;
        }

        private void pickerOperatore_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before the first download completes there is nothing to filter; that download reads
            // the picker's current index itself.
            if (statistiche != null)
            {
                BindingContext = null;
                view.ResetStatistiche(statistiche, data, pickerOperatore.SelectedIndex == 0 ? null : operatori[pickerOperatore.SelectedIndex]);
                BindingContext = view;
            }
        }
    }
}
