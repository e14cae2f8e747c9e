/*
 * Shows a shop's typical week as seven day rows, each marked open or closed from
 * App.Bottega.SettimanaTipica, and lets the user pick several days to edit together. OnAppearing
 * rebuilds the rows and clears the selection, OnTapped toggles each tapped day in tappedDay and
 * enables the modify button while any day is picked, and button_modify_Clicked opens
 * BottegaModifyOrario with those days. ViewCell_Tapped separately toggles a cell's highlight
 * colour on each tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using barberbooking.Models;
using barberbooking.Services;
namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottegaSettimanaTipica : ContentPage
    {
      
        public BottegaSettimanaTipica ()
		{
			InitializeComponent ();
            // Built-in selection is off so that taps only toggle days through OnTapped, which
            // allows picking many days.
            listview_Preferiti.SelectionMode = ListViewSelectionMode.None;
            listview_Preferiti.ItemTapped += OnTapped;
		}


       
		private class SettimanaTipicaView {
            public DayOfWeek DayOfWeek { get; set; }
            public string NomeItaliano { get; set; }
            public bool Aperto { get; set; }
            public bool Chiuso { get { return !Aperto; } }

            public SettimanaTipicaView(DayOfWeek dayOfWeek) {
                DayOfWeek = dayOfWeek;
                Aperto = false;
                switch (dayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        NomeItaliano = "Domenica";
                        break;
                    case DayOfWeek.Monday:
                        NomeItaliano = "Lunedì";
                        break;
                    case DayOfWeek.Tuesday:
                        NomeItaliano = "Martedì";
                        break;
                    case DayOfWeek.Wednesday:
                        NomeItaliano = "Mercoledì";
                        break;
                    case DayOfWeek.Thursday:
                        NomeItaliano = "Giovedì";
                        break;
                    case DayOfWeek.Friday:
                        NomeItaliano = "Venerdì";
                        break;
                    case DayOfWeek.Saturday:
                        NomeItaliano = "Sabato";
                        break;
                }
            }
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning from the editor starts with no days picked.
            tappedDay = new List<DayOfWeek>();
            button_modify.IsEnabled = false;
            listview_Preferiti.BeginRefresh();
            Dictionary<string, SettimanaTipicaView> dayToSettimanaTipicaViews = new Dictionary<string, SettimanaTipicaView>();
            listview_Preferiti.ItemsSource = new List<string>();
            // The casts run from Sunday (0) to Saturday (6), and the keys are the English enum
            // names, such as "Monday".
            for (int i = 0; i < 7; i++)
            {
                dayToSettimanaTipicaViews.Add(((DayOfWeek)i).ToString(), new SettimanaTipicaView((DayOfWeek)i));
            }

            foreach (string key in App.Bottega.SettimanaTipica.Keys)
            {
                // The indexer throws if a stored key is not one of those seven names; stored days
                // default to closed when absent.
                dayToSettimanaTipicaViews[key].Aperto = App.Bottega.SettimanaTipica[key].Aperto;
            }
            // The dictionary itself is bound, so each row item is a KeyValuePair, which OnTapped
            // casts back.
            listview_Preferiti.ItemsSource = dayToSettimanaTipicaViews;
            listview_Preferiti.EndRefresh();
        }

        List<DayOfWeek> tappedDay;
        private void OnTapped(object sender, ItemTappedEventArgs e) {
            DayOfWeek dayOfWeek = ((KeyValuePair<string, SettimanaTipicaView>)e.Item).Value.DayOfWeek;
            // A second tap on the same day removes it from the selection.
            if (tappedDay.Contains(dayOfWeek))
            {
                tappedDay.Remove(dayOfWeek);
            }
            else {
                tappedDay.Add(dayOfWeek);
            }

            if (tappedDay.Count > 0)
            {
                button_modify.IsEnabled = true;
            }
            else {
                button_modify.IsEnabled = false;
            }
        }

        async void button_modify_Clicked(System.Object sender, System.EventArgs e)
        {
            if (tappedDay.Count == 0)
                return;
            Dictionary<string, List<DateFromTo>> orari = new Dictionary<string, List<DateFromTo>>();
            // Only the first picked day's hours seed the editor; if it has no stored entry, an
            // empty dictionary is passed. The editor receives this same tappedDay list object.
            if (App.Bottega.SettimanaTipica.TryGetValue(tappedDay[0].ToString(), out TypicalDayOfWeek typicalDayOfWeek))
            {
                orari = typicalDayOfWeek.Orari;
            }
            await Navigation.PushAsync(new BottegaModifyOrario(tappedDay, orari));
        }

        void ViewCell_Tapped(System.Object sender, System.EventArgs e)
        {
            Xamarin.Forms.ViewCell cell = (ViewCell)sender;
            // The highlight is tracked only by the cell's colour, not by tappedDay.
            if (cell.View.BackgroundColor == Constant.backGroundColor)
            {
                cell.View.BackgroundColor = Color.Transparent;
            }
            else {
                cell.View.BackgroundColor = Constant.backGroundColor;
            }
        }
    }
}
