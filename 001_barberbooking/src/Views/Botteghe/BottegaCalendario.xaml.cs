/*
 * Shows one month of the user's shop as a calendar, lets the user pick upcoming days, and sends
 * the chosen change for those days through the REST service. OnAppearing loads the shop into
 * App.Bottega, and only then does ModificaData redraw, because PrintingCalendario reads
 * App.Bottega's closures, special days and weekly pattern to give each day a category. Tapping a
 * day adds it to or removes it from tappedDay. The mix of categories in that selection decides
 * which buttons are enabled and what each button's BindingContext says to do. OnSpecialClick,
 * OnReimpostaClick and OnCloseClick act on that selection, and after a successful call they run
 * OnAppearing again to clear the selection and redraw from fresh data.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using barberbooking.Models;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Popup;
using Xamarin.CommunityToolkit.Extensions;
using BarberBooking.Domain;
using System.Net.Http;
using Xamarin.CommunityToolkit.UI.Views;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaCalendario : ContentPage
    {
        /// <summary>
        /// Category of a drawn day: it picks the circle color, and through the selection it picks
        /// which actions are offered.
        /// </summary>
        private enum TipoGiorno
        {
            Chiuso,
            Atipico,
            TipicoAperto,
            TipicoChiuso,
        }
        /// <summary>
        /// Caption for each category; it is read only when building the legend.
        /// </summary>
        private Dictionary<TipoGiorno, string> LegendaGiorno;
        private Dictionary<TipoGiorno, Color> ColoreGiorno;
        /// <summary>
        /// Background given to a day label while its date is in tappedDay.
        /// </summary>
        private Color coloreGiornoSelezionato;
        public BottegaCalendario()
        {
            // The colors are fixed from the app theme once, at construction, so a later theme
            // change does not recolor the calendar or the legend.
            ColoreGiorno = new Dictionary<TipoGiorno, Color>
            {
                { TipoGiorno.Chiuso, Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Red : Color.Orange},
                { TipoGiorno.Atipico, Application.Current.RequestedTheme == OSAppTheme.Light ? Color.LightBlue : Color.Blue},
                { TipoGiorno.TipicoAperto, Color.PaleGreen},
                { TipoGiorno.TipicoChiuso, Application.Current.RequestedTheme == OSAppTheme.Light ? Color.LightGray : Color.White},
            };
            LegendaGiorno = new Dictionary<TipoGiorno, string>
            {
                { TipoGiorno.Chiuso, "Giorno di chiusura"},
                { TipoGiorno.Atipico, "Giorno particolare"},
                { TipoGiorno.TipicoAperto, "Giorno di lavoro tipico settimanale"},
                { TipoGiorno.TipicoChiuso, "Giorno di riposo settimanale"},
            };

            coloreGiornoSelezionato = Color.DarkGray;
            InitializeComponent();
            // Must follow InitializeComponent, because it adds to grid_legenda, which the XAML
            // creates.
            CreateLegenda();

            // First day of the current month; nothing is drawn here, because the first redraw
            // happens in OnAppearing after the shop is loaded.
            dataMese = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        /// <summary>
        /// Builds one legend row per category key: column 0 holds a round swatch in that category's
        /// color and column 1 holds its caption.
        /// </summary>
        private void CreateLegenda()
        {
            int i = 0;
            foreach (var valTipoGiorno in LegendaGiorno.Keys)
            {
                Frame frame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    CornerRadius = 15,
                    BackgroundColor = ColoreGiorno[valTipoGiorno],
                };

                Label labelTesto = new Label
                {
                    Margin = 3,
                    Text = LegendaGiorno[valTipoGiorno],
                };

                grid_legenda.Children.Add(frame, 0, i);
                grid_legenda.Children.Add(labelTesto, 1, i);

                i++;
            }
        }
        /// <summary>
        /// Clears the selection, resets the buttons, reloads the shop and redraws the shown month.
        /// The click handlers also call it after a successful change; as an async void it is not
        /// awaited there, so they go on before the reload finishes.
        /// </summary>
        protected async override void OnAppearing()
        {
            tappedDay = new List<Tuple<DateTime, TipoGiorno>>();
            Button_SpecialDay.IsEnabled = false;
            Button_Close.IsEnabled = false;
            Button_Reimposta.IsVisible = false;

            // If the request fails, App.Bottega keeps whatever it held before, and the month is
            // still drawn from it.
            var httpResponse = await App.RestService.GetMyBottega(App.Utente.Username);
            if (httpResponse.IsSuccessStatusCode)
            {
                App.Bottega = Utili.DeserializeJSON<Bottega>(await httpResponse.Content.ReadAsStringAsync());
            }
            ModificaData(dataMese);
        }

        private void ImageButtonLeft_Clicked(object sender, EventArgs e)
        {
            // dataMese is always the first of a month, so AddMonths stays on day 1 and the
            // calendar starts on the right date.
            ModificaData(dataMese.AddMonths(-1));
        }

        private void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            ModificaData(dataMese.AddMonths(1));
        }


        /// <summary>
        /// Single entry point for changing the shown month: it stores the month, updates the
        /// header, then rebuilds the day cells.
        /// </summary>
        private void ModificaData(DateTime nuovaData)
        {
            dataMese = nuovaData;
            // "MMMM yyyy" gives the full month name in the current culture, followed by the
            // four-digit year.
            label_mese.Text = "Mese: " + dataMese.ToString("MMMM yyyy");

            //Printing i giorni del calendario
            PrintingCalendario();
        }


        /// <summary>
        /// First day of the shown month; PrintingCalendario walks forward from it while the month
        /// stays the same, so it must stay on day 1.
        /// </summary>
        private DateTime dataMese = new DateTime();
        /// <summary>
        /// Current selection as date and category pairs, recorded when the day was drawn. It
        /// survives month changes and is cleared only by OnAppearing.
        /// </summary>
        private List<Tuple<DateTime, TipoGiorno>> tappedDay = new List<Tuple<DateTime, TipoGiorno>>();

        /// <summary>
        /// Rebuilds the grid cells for dataMese, one round frame per day, placed in Monday-first
        /// columns and numbered rows.
        /// </summary>
        private void PrintingCalendario()
        {
            // Remove old griglia components
            for (int i = viewCalendario.Children.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards, so removing a child does not shift the indexes still to
                // be visited.
                View child = viewCalendario.Children[i];

                // Only children with a null BindingContext are removed. The day frames made below
                // never get one set, because it is set on their inner label, so they are cleared
                // while any child that carries a context is kept.
                if (child.BindingContext == null)
                {
                    viewCalendario.Children.Remove(child);
                }
            }

            label_tappedItems.Text = "Giorni selezionati: " + tappedDay.Count.ToString();

            // Working date, moved forward one day per loop turn until it leaves the shown month.
            var dataFittizia = dataMese;

            // Day cells start at row 1; row 0 gets no day cells from this method.
            int riga = 1;
            while (dataFittizia.Month == dataMese.Month)
            {
                //Struttura
                Frame frameDataView = new Frame
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    CornerRadius = 20,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                }; 

                //Numero del giorno
                Label labelDay = new Label
                {
                    Text = dataFittizia.Day.ToString(),
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };

                frameDataView.Content = labelDay;

                // Compares only the formatted day, month and year, so today's cell gets a white
                // border whatever the time parts are.
                if (dataFittizia.ToString("dd MM yyyy") == DateTime.Today.ToString("dd MM yyyy"))
                    frameDataView.BorderColor = Color.White;

                // Only today and later days get a category color, a BindingContext and a tap
                // handler; past days stay plain and can't be selected.
                if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                {
                    // Order of precedence: a closure wins over a special day, and a special day
                    // wins over the weekly pattern. For example, a date listed both as closed and
                    // as special is shown as closed.
                    if (App.Bottega.Chiusure.Contains(dataFittizia))
                    {
                        frameDataView.BackgroundColor = ColoreGiorno[TipoGiorno.Chiuso];
                        if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                        {
                            labelDay.BindingContext = new Tuple<DateTime, TipoGiorno>(dataFittizia, TipoGiorno.Chiuso);
                        }
                    }
                    else if (App.Bottega.GiorniAtipici.Where(x => x.Giorno.Date.CompareTo(dataFittizia) == 0).FirstOrDefault() != null)
                    {
                        frameDataView.BackgroundColor = ColoreGiorno[TipoGiorno.Atipico];
                        if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                        {
                            labelDay.BindingContext = new Tuple<DateTime, TipoGiorno>(dataFittizia, TipoGiorno.Atipico);
                        }
                    }
                    else
                    {
                        // The key is the English DayOfWeek name, such as "Monday". A missing key
                        // or a day marked not open both count as a weekly rest day.
                        if (App.Bottega.SettimanaTipica.TryGetValue(dataFittizia.DayOfWeek.ToString(), out TypicalDayOfWeek tipicoGiorno) && tipicoGiorno.Aperto)
                        {
                            frameDataView.BackgroundColor = ColoreGiorno[TipoGiorno.TipicoAperto];
                            if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                            {
                                labelDay.BindingContext = new Tuple<DateTime, TipoGiorno>(dataFittizia, TipoGiorno.TipicoAperto);
                            }
                        }
                        else
                        {
                            frameDataView.BackgroundColor = ColoreGiorno[TipoGiorno.TipicoChiuso];
                            if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                            {
                                labelDay.BindingContext = new Tuple<DateTime, TipoGiorno>(dataFittizia, TipoGiorno.TipicoChiuso);
                            }
                        }
                    }

                    // The recognizer sits on the label, so the tap handler receives the label as
                    // sender and can read both its number and its BindingContext.
                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += OnTappedCalendarioEdit;
                    labelDay.GestureRecognizers.Add(tapGestureRecognizer);
                }
                else if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                {
                    // Past days have no colored background, so in the dark theme their text is
                    // turned white.
                    labelDay.TextColor = Color.White;
                }

                //Colorazione sfondo se il giorno è stato selezionato
                if (tappedDay.Any(x => x.Item1.CompareTo(dataFittizia) == 0))
                {
                    // The highlight is put back when a month is drawn again, so selections made
                    // earlier still show after moving between months.
                    labelDay.BackgroundColor = coloreGiornoSelezionato;
                }

                // Makes Monday the first column: DayOfWeek counts Sunday as 0, so Sunday becomes
                // -1 and then 6, Monday becomes 0 and Saturday (6) becomes 5.
                int numeroColonna = (int)dataFittizia.DayOfWeek - 1;
                if (numeroColonna == -1)
                {
                    numeroColonna = 6;
                }

                viewCalendario.Children.Add(frameDataView, numeroColonna, riga);

                dataFittizia = dataFittizia.AddDays(1);
                // The row advances after the Sunday column, so the next day, a Monday, starts a
                // new row.
                if (numeroColonna == 6)
                {
                    riga++;
                }
            }
        }

        /// <summary>
        /// Toggles the tapped day in tappedDay, then sets the enabled state, text and action of the
        /// buttons from the categories now selected.
        /// </summary>
        private void OnTappedCalendarioEdit(object sender, EventArgs e)
        {
            var label = (Label)sender;

            int numero = int.Parse(label.Text);
            // The date is rebuilt from the label's number and the shown month; for example, label
            // "7" while March is shown gives the 7th of March of that year.
            DateTime data = new DateTime(dataMese.Year, dataMese.Month, numero);

            // Dates are matched exactly; a day already selected is deselected and its highlight is
            // cleared.
            var presenza = tappedDay.Where(x => x.Item1.CompareTo(data) == 0).FirstOrDefault();
            if (presenza != null)
            {
                label.BackgroundColor = Color.Transparent;
                tappedDay.Remove(presenza);
            }
            else
            {
                label.BackgroundColor = coloreGiornoSelezionato;
                // Adds the pair stored on the label when it was drawn, so the category is the one
                // computed at the last redraw.
                tappedDay.Add(label.BindingContext as Tuple<DateTime, TipoGiorno>);
            }

            label_tappedItems.Text = "Giorni selezionati: " + tappedDay.Count.ToString();

            // Groups the selection into special days, weekly days (open or rest) and closures; the
            // branches below test which groups are non-empty.
            int atipici = tappedDay.Where(x => x.Item2 == TipoGiorno.Atipico).Count();
            int tipici = tappedDay.Where(x => x.Item2 == TipoGiorno.TipicoChiuso || x.Item2 == TipoGiorno.TipicoAperto).Count();
            int chiuso = tappedDay.Where(x => x.Item2 == TipoGiorno.Chiuso).Count();

            // Only special days are selected: they can be customized from their own hours, closed,
            // or reset to the weekly hours.
            if (atipici > 0 && tipici == 0 && chiuso == 0)
            {
                Button_SpecialDay.IsEnabled = true;
                Button_SpecialDay.Text = "Personalizza";
                // OnSpecialClick reads this value to choose where to take the starting hours from.
                Button_SpecialDay.BindingContext = TipoGiorno.Atipico;

                Button_Close.IsEnabled = true;
                Button_Close.Text = "Chiudi";
                // TipicoAperto tells OnCloseClick to add closures; it is used for special days as
                // well as weekly ones.
                Button_Close.BindingContext = TipoGiorno.TipicoAperto;

                Button_Reimposta.IsVisible = true;
            }
            else if (atipici == 0 && tipici > 0 && chiuso == 0)
            {
                // Only weekly days are selected: they can be customized starting from the weekday
                // hours, or closed, but not reset.
                Button_SpecialDay.IsEnabled = true;
                Button_SpecialDay.Text = "Personalizza";
                Button_SpecialDay.BindingContext = TipoGiorno.TipicoAperto;

                Button_Close.IsEnabled = true;
                Button_Close.Text = "Chiudi";
                Button_Close.BindingContext = TipoGiorno.TipicoAperto;
                Button_Reimposta.IsVisible = false;
            }
            else if (atipici == 0 && tipici == 0 && chiuso > 0)
            {
                Button_SpecialDay.IsEnabled = false;

                Button_Close.IsEnabled = true;
                Button_Close.Text = "Riapri";
                Button_Close.BindingContext = TipoGiorno.Chiuso;
                Button_Reimposta.IsVisible = false;
            }
            else if (atipici > 0 && tipici > 0 && chiuso == 0)
            {
                Button_SpecialDay.IsEnabled = false;

                Button_Close.IsEnabled = true;
                Button_Close.Text = "Chiudi";
                Button_Close.BindingContext = TipoGiorno.TipicoAperto;
                Button_Reimposta.IsVisible = false;
            }
            else
            {
                // Any mix that includes closures together with other days, or an empty selection,
                // turns every action off.
                Button_SpecialDay.IsEnabled = false;

                Button_Close.IsEnabled = false;

                Button_Reimposta.IsVisible = false;
            }
        }

        /// <summary>
        /// Re-entry guard shared by OnSpecialClick and OnCloseClick, so a second tap while an
        /// awaited call is running is ignored.
        /// </summary>
        bool operazioneInAtto=false;

        private async void OnSpecialClick(object sender, EventArgs e)
        {
            if (operazioneInAtto)
                return;
            operazioneInAtto = true;
            // The starting hours come from the first selected date only, even when several dates
            // are selected.
            var primaData = tappedDay.FirstOrDefault().Item1;
            // Stays empty when no matching special day or weekday entry is found, so the editor
            // opens with no hours.
            Dictionary<string, List<DateFromTo>> orari = new Dictionary<string, List<DateFromTo>>();

            switch ((TipoGiorno)((Button)sender).BindingContext)
            {
                case TipoGiorno.Atipico:
                    {
                        var giornoAtipico = App.Bottega.GiorniAtipici.Where(x => x.Giorno.CompareTo(primaData) == 0).FirstOrDefault();
                        if (giornoAtipico != null)
                        {
                            orari = giornoAtipico.Orari;
                        }
                        break;
                    }
                case TipoGiorno.TipicoAperto:
                    {
                        if (App.Bottega.SettimanaTipica.TryGetValue(primaData.DayOfWeek.ToString(), out TypicalDayOfWeek giornoTipico))
                        {
                            orari = giornoTipico.Orari;
                        }
                        break;
                    }
            }



            // The editor receives every selected date along with the hours taken from the first
            // one.
            await Navigation.PushAsync(
                new BottegaModifyOrario(
                    tappedDay.Select(x => x.Item1).ToList(), 
                    orari));
            // The guard is released once PushAsync returns, not when the editor page is closed.
            operazioneInAtto = false;
        }

        /// <summary>
        /// After confirmation, deletes the selected special days on the server, so those dates go
        /// back to their weekly hours.
        /// </summary>
        private async void OnReimpostaClick(object sender, EventArgs e)
        {
            bool Ok = await DisplayAlert("Attenzione", "Sei sicuro di voler risettare questi giorni con gli orari dei normali giorni della settimana?", "Si", "No");
            if (Ok)
            {
                string Notifica = "";

                foreach (var data in tappedDay.Select(x => x.Item1))
                {
                    // Checks for any selected date whose weekday is missing or not open in the
                    // weekly pattern. At most one warning popup and one notification prompt are
                    // shown, because of the break, and cancelling the popup aborts the whole
                    // reset.
                    if (!App.Bottega.SettimanaTipica.TryGetValue(data.DayOfWeek.ToString(), out TypicalDayOfWeek tipico) || !tipico.Aperto)
                    {
                        var resultpopup = await Navigation.ShowPopupAsync(new PopupWarning("", buttonAnnullaVisible: true)) as PopupWarning.WarningResult;
                        if (resultpopup != null && resultpopup.Ok)
                        {
                            Notifica = await DisplayPromptAsync("Messaggio", "Inserisci una notifica da inviare ai clienti per le prenotazioni eliminate.");
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }
                }

                // Every selected date is sent, with the notification text, which stays empty when
                // no prompt was shown.
                var giorniModel = new DeleteGiorniAtipiciModel()
                {
                    Giorni = tappedDay.Select(x => x.Item1).ToList(),
                    Notifica = Notifica,
                };
                var httpResponse = await App.RestService.DeleteGiorniAtipici(giorniModel);
                if (httpResponse.IsSuccessStatusCode)
                {
                    await DisplayAlert("Successo", "Giorni settati con successo!", "Ok");
                    // Reloads the shop and clears the selection, so the page matches the server
                    // after the change.
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert("Errore", "Qualcosa è andato storto!", "Ok");
                }
            }
        }

        async private void OnCloseClick(object sender, EventArgs e)
        {
            if (operazioneInAtto)
                return;
            operazioneInAtto = true;
            // The action comes from the context set by OnTappedCalendarioEdit: Chiuso reopens the
            // selected days and TipicoAperto closes them.
            var option = (TipoGiorno)((Button)sender).BindingContext;

            switch (option)
            {
                case TipoGiorno.Chiuso:
                    {
                        // Reopening sends only the selected dates, wrapped in the same model that
                        // is used to add closures.
                        var chiusureModel = new AddFerieModel() { GiorniFerie = tappedDay.Select(x => x.Item1).ToList() };
                        var httpResponse = await App.RestService.DeleteChiusure(chiusureModel);
                        if (httpResponse.IsSuccessStatusCode)
                        {
                            await DisplayAlert("Successo", "Apertura effettuata con successo!", "Ok");
                            OnAppearing();
                        }
                        else
                        {
                            await DisplayAlert("Errore", "Qualcosa è andato storto!", "Ok");
                        }
                        break;
                    }
                case TipoGiorno.TipicoAperto:
                    {
                        bool Ok = await DisplayAlert("Attenzione", "Sei sicuro di voler chiudere la bottega nei giorni selezionati?", "Si", "No");
                        if (Ok)
                        {
                            // Closing needs both the yes/no alert and the warning popup to be
                            // accepted; declining either one sends nothing.
                            var resultpopup = await Navigation.ShowPopupAsync(new PopupWarning("", buttonAnnullaVisible: true)) as PopupWarning.WarningResult;
                            if (resultpopup != null && resultpopup.Ok)
                            {
                                string Messaggio = "";
                                // The notification prompt is shown at most once, and only when
                                // some selected date's weekday is missing or not open in the
                                // weekly pattern; otherwise the message stays empty.
                                foreach (var data in tappedDay.Select(x => x.Item1))
                                {
                                    if (!App.Bottega.SettimanaTipica.TryGetValue(data.DayOfWeek.ToString(), out TypicalDayOfWeek tipicoGiorno) || !tipicoGiorno.Aperto)
                                    {
                                        Messaggio = await DisplayPromptAsync("Messaggio", "Inserisci una notifica da inviare ai clienti per le prenotazioni eliminate.");
                                        break;
                                    }
                                }

                                var chiusureModel = new AddFerieModel()
                                {
                                    GiorniFerie = tappedDay.Select(x => x.Item1).ToList(),
                                    Messaggio = Messaggio,
                                };
                                var httpResponse = await App.RestService.AddChiusure(chiusureModel);
                                if (httpResponse.IsSuccessStatusCode)
                                {
                                    await DisplayAlert("Successo", "Chiusure settate con successo!", "Ok");
                                    OnAppearing();
                                }
                                else
                                {
                                    await DisplayAlert("Errore", "Qualcosa è andato storto!", "Ok");
                                }
                            }
                        }
                        break;
                    }
            }
            // Reached on every normal path, including a declined confirmation, so the other
            // buttons work again afterwards.
            operazioneInAtto = false;
        }
    }

    

}
