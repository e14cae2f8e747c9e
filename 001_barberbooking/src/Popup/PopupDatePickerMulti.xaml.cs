/*
 * Shows a one-month calendar popup in which the user toggles days from today onward and confirms
 * them as a set of dates. The arrow buttons move the displayed month through ModificaData, which
 * stores the month and redraws the grid with PrintingCalendario. Each tappable day label carries
 * its date as BindingContext, and OnTappedCalendarioEdit adds or removes it in tappedDay.
 * tappedDay drives the label highlights, the count label and whether the confirm button is
 * enabled, and it is the result passed to Dismiss.
 */
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDatePickerMulti : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// Selected days, stored as they were when tapped or as given to the constructor.
        /// </summary>
        private HashSet<DateTime> tappedDay;
        private Color coloreSelezionato;
        private Color coloreNonSelezionato;
        
        /// <summary>
        /// First day of the displayed month, always at midnight with day 1.
        /// </summary>
        private DateTime dataMese;
        public string labelMeseText
        {
            get
            {
                return "Mese: " + this.dataMese.ToString("MMMM yyyy");
            }
        }
        public string labelTappedText
        {
            get
            {
                return "Giorni selezionati: " + tappedDay.Count.ToString();
            }
        }
        public PopupDatePickerMulti()
        {
            tappedDay = new HashSet<DateTime>();
            this.coloreSelezionato = Constant.backGroundColor;
            this.coloreNonSelezionato = Color.Gray;
            InitializeComponent();
            Inizializzazione();
        }
        /// <summary>
        /// Starts with a copy of the given dates, so later toggles do not change the caller's set.
        /// </summary>
        public PopupDatePickerMulti(HashSet<DateTime> date)
        {
            tappedDay = new HashSet<DateTime>();
            this.coloreSelezionato = Constant.backGroundColor;
            this.coloreNonSelezionato = Color.Gray;
            InitializeComponent();
            this.tappedDay = new HashSet<DateTime>(date);
            Inizializzazione();
            if(tappedDay.Count > 0)
            {
                buttonConferma.IsEnabled = true;
            }
        }
        public void Inizializzazione()
        {
            // Always opens on the current month, even when the preset dates fall in other months.
            dataMese = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            labelTapped.Text = labelTappedText;
            ModificaData(dataMese);
        }

       

        private void ImageButtonLeft_Clicked(object sender, EventArgs e)
        {
            ModificaData(dataMese.AddMonths(-1));
        }

        private void ImageButtonRight_Clicked(object sender, EventArgs e)
        {
            ModificaData(dataMese.AddMonths(1));
        }
        private void ModificaData(DateTime nuovaData)
        {
            this.dataMese = nuovaData;
            this.labelMese.Text = labelMeseText;
            
            PrintingCalendario();
        }
        /// <summary>
        /// Rebuilds the grid of day frames for dataMese, with Monday in column 0 and Sunday in
        /// column 6.
        /// </summary>
        private void PrintingCalendario()
        {
            //rimozione vecchie date
            for(int i = viewCalendario.Children.Count - 1; i >= 0; i--)
            {
                View view = viewCalendario.Children[i];
                if(view.BindingContext == null)
                {
                    viewCalendario.Children.Remove(view);
                }
            }
            var dataFittizia = dataMese;
            int row = 1;
            while(dataFittizia.Month == this.dataMese.Month)
            {
                Frame frem = new Frame
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    CornerRadius = 20,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0.0)
                };
                Label labelFittizia = new Label()
                {
                    Text = dataFittizia.Day.ToString(),
                };
                labelFittizia.TextColor = Color.Black;
                labelFittizia.VerticalTextAlignment = TextAlignment.Center;
                labelFittizia.HorizontalTextAlignment = TextAlignment.Center;
                frem.Content = labelFittizia;
                // Today is found by comparing formatted day, month and year, so the time of day
                // plays no part.
                if (dataFittizia.ToString("dd MM yyyy") == DateTime.Today.ToString("dd MM yyyy"))
                {
                    frem.BorderColor = Xamarin.Forms.Color.White;
                }

                // Both values are midnight, so today itself counts and gets a tap recognizer;
                // earlier days stay plain and cannot be tapped.
                if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                {
                    frem.BackgroundColor = this.coloreNonSelezionato;
                    labelFittizia.BindingContext = dataFittizia;
                    TapGestureRecognizer rec = new TapGestureRecognizer();
                    rec.Tapped += OnTappedCalendarioEdit;
                    labelFittizia.GestureRecognizers.Add(rec);
                }
                // A selected day is shown through the label's background, over the frame's gray.
                if (tappedDay.Any(x => x.CompareTo(dataFittizia) == 0))
                {
                    labelFittizia.BackgroundColor = this.coloreSelezionato;
                }
                // DayOfWeek counts from Sunday as 0, so Sunday gives -1 and is moved to 6. For
                // example, a Wednesday (3) lands in column 2.
                int column = (int)dataFittizia.DayOfWeek - 1;
                if (column == -1) column = 6;
                this.viewCalendario.Children.Add(frem, column, row);
                dataFittizia = dataFittizia.AddDays(1);
                // A new row starts only after a Sunday has been placed.
                if (column == 6) row++;
            }
        }
        private void ButtonConferma_Clicked(object sender, EventArgs e)
        {
            if (this.tappedDay.Count > 0)
            {
                // The popup's result is the tappedDay set itself.
                Dismiss(this.tappedDay);
            }
        }

        private void OnTappedCalendarioEdit(object sender, EventArgs e)
        {
            Label labelTemp = (Label)sender;
            int day = int.Parse(labelTemp.Text);
            // The tapped date is rebuilt from the label text and the displayed month, with no
            // DateTimeKind. CompareTo ignores Kind, so it still matches the UTC dates stored here.
            DateTime data = new DateTime(dataMese.Year, dataMese.Month, day);
            DateTime tempData = tappedDay.Where(x => x.CompareTo(data) == 0).FirstOrDefault();
            if (tappedDay.Any(x => x.CompareTo(data) == 0))
            {
                labelTemp.BackgroundColor = Xamarin.Forms.Color.Transparent;
                // Removes the stored instance that was found, not the rebuilt date.
                tappedDay.Remove(tempData);
            }
            else
            {
                labelTemp.BackgroundColor = this.coloreSelezionato;
                tappedDay.Add((DateTime)labelTemp.BindingContext);
            }
            if(tappedDay.Count > 0)
            {
                buttonConferma.IsEnabled = true;
            }
            else
            {
                buttonConferma.IsEnabled = false;
            }
            labelTapped.Text = labelTappedText;
        }
    }
}
