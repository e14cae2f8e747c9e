/*
 * Shows the shop's statistics controls: a switch that turns statistics on or off through the REST
 * service, date pickers that set the range sent to the server, and buttons that open further
 * statistics pages. A successful download is deserialized into one view model, which becomes the
 * BindingContext of every page passed to the constructor, so those pages show the same data.
 * Construction sets the range to one month back through now and starts a download. A hidden
 * seven-tap gesture flips a static flag on StatisticheModel.
 */
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using barberbooking.ViewModel.Bottega;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaStatisticheCentro : ContentPage
    {
        /// <summary>
        /// Tap counter for the hidden gesture; a gap of more than five seconds since the last tap
        /// restarts the count.
        /// </summary>
        DateTime lastTapped = DateTime.MinValue;
        int nTapped = 0;

        /// <summary>
        /// Range sent to the server; it is copied from the pickers only when the search button is
        /// pressed.
        /// </summary>
        private DateTime dataInizio, dataFine;
        private TabbedPage tabPageStatistiche;
        private List<Page> pagine;

        /// <summary>
        /// The tabbed page needs at least two children, since a search switches to index 1.
        /// </summary>
        public BottegaStatisticheCentro(TabbedPage tabPageStatistiche, params Page[] pagine)
        {
            this.tabPageStatistiche = tabPageStatistiche;
            this.pagine = pagine.ToList();
            InitializeComponent ();
            Inizializzazione();
        }

        public void Inizializzazione()
        {
            // The toggle handler returns when the switch equals the stored state, so this
            // assignment sends no request.
            Switch_Attiva.IsToggled = App.Bottega.StatisticheAttive;
            // Example: on 15 March the range runs from 15 February at midnight to the current
            // time.
            dataInizio = DateTime.Today.AddMonths(-1);
            dataFine = DateTime.Now;
            Picker_DataInizio.Date = dataInizio;
            Picker_DataFine.Date = dataFine;
            DownloadStatistiche();
        }

        //Attiva o disattiva Statistiche
        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if(Switch_Attiva.IsToggled == App.Bottega.StatisticheAttive)
            {
                return;
            }
            // Disabling the switch keeps a second toggle from starting while the request is
            // pending.
            Switch_Attiva.IsEnabled = false;
            ActivitySpinner.IsVisible = true;
            await ChangeStatusStatisticheAttive(Switch_Attiva.IsToggled);
            ActivitySpinner.IsVisible = false;
            Switch_Attiva.IsEnabled = true;
        }

        //Scarica le nuovo statistiche e le mostra
        private async void Button_Clicked(object sender, EventArgs e)
        {
            dataInizio = Picker_DataInizio.Date;
            dataFine = Picker_DataFine.Date;
            ButtonCerca.IsEnabled = false;
            ActivitySpinner.IsVisible = true;
            await DownloadStatistiche();
            ActivitySpinner.IsVisible = false;
            tabPageStatistiche.CurrentPage = tabPageStatistiche.Children[1];
            ButtonCerca.IsEnabled = true;
        }

        //Scarico le statistiche dal server
        public async Task DownloadStatistiche()
        {
            HttpResponseMessage response = await App.RestService.GetStatistiche(
                new StatisticheModel()
                {
                    dataInizio = this.dataInizio,
                    dataFine = this.dataFine,
                });
            // On a failed status the pages keep their previous BindingContext.
            if (response.IsSuccessStatusCode)
            {
                string json = await response.Content.ReadAsStringAsync();
                StatisticheReturnModel model = Utili.DeserializeJSON<StatisticheReturnModel>(json);
                ViewModelBottegaStatistiche viewModel = new ViewModelBottegaStatistiche(model);
                foreach (Page a in pagine)
                    a.BindingContext = viewModel;
            }
        }

        //Cambio lo stato delle statistiche
        public async Task ChangeStatusStatisticheAttive(bool attivo)
        {
            HttpResponseMessage response = await App.RestService.ChangeStatusStatistiche(attivo);
            if (response.IsSuccessStatusCode)
            {
                // The stored flag changes only on success, so later toggles compare against the
                // state the server accepted.
                App.Bottega.StatisticheAttive = attivo;
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto!", "Ok");
            }
        }

        //Statistiche giornaliere
        private async void Button_Giornaliere(object sender, EventArgs e)
        {
        }

        private async void Button_Settimanali(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BottegaStatisticheSettimanali());
        }

        private async void TapGestureRecognizerBN_Tapped(object sender, EventArgs e)
        {
            var timeCheck = DateTime.Now;
            timeCheck = timeCheck.AddSeconds(-5);
            // The result is positive when the last tap is more than five seconds old. Example:
            // taps at 0, 2 and 4 seconds count 1, 2 and 3, and a tap at 10 seconds restarts at 1.
            var comparedTimes = timeCheck.CompareTo(lastTapped);
            if (comparedTimes > 0)
            {
                nTapped = 0;
            }
            nTapped++;
            lastTapped = DateTime.Now;
            if (nTapped == 7)
            {
                // Resetting means another seven quick taps are needed to flip the flag back.
                nTapped = 0;
                StatisticheModel.bUnlocked = !StatisticheModel.bUnlocked;
                if (StatisticheModel.bUnlocked)
                    await DisplayAlert("Attivo", "Attivato!", "Ok");
                else
                    await DisplayAlert("Disattivo", "Disattivato!", "Ok");
            }

        }

        private async void Button_Clienti(object sender, EventArgs e)
        {
            // Uses the pickers' current dates, not the range of the last search.
            Navigation.PushAsync(new BottegaStatisticheClienti(Picker_DataInizio.Date, Picker_DataFine.Date));
        }
    }
}
