using barberbooking.Data;
using barberbooking.Views.Botteghe.Menu;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace barberbooking.Views.Botteghe
{
	public partial class BottegaHome : ContentPage
	{
        private static bool firstTimeModificaData = true;

        private bool DetectTabPageBottega() {
            // Only when the app's main page is the shop tab page is the shop data reloaded; the
            // reload is queued on the UI thread and this method returns before it finishes.
            if (Application.Current.MainPage is TabPageBottega) {
                Device.BeginInvokeOnMainThread(async () => {
                    await GetMyBottega();
                });
                return true;
            }
            return false;
        }

        public partial class DataBottegaHome : BindableObject
        {
            public DateTime Data { get; set; }
            private bool selezionata;
            public bool Selezionata
            {
                get {
                    return this.selezionata;
                }
                set {
                    this.selezionata = value;
                    OnPropertyChanged(nameof(Selezionata)); //Notifico l'utilizzatore di questa classe che ho modificato un attributo
                    // Colore is computed from Selezionata, so both names are raised to make
                    // bindings re-read the colour when the selection changes.
                    OnPropertyChanged(nameof(Colore));
                }
            }
            /// <summary>
            /// Selected days are orange; otherwise the colour follows the theme at the time it is
            /// read, using the MyBlue resource in dark mode.
            /// </summary>
            public Color Colore { get {
                    if (this.Selezionata)
                        return Color.Orange;
                    else
                        return Application.Current.RequestedTheme == OSAppTheme.Dark ? 
                            (Color)Application.Current.Resources["MyBlue"] : Color.White;
                }
            }
            public bool IsColoreAssociato { get; }

            public DataBottegaHome(DateTime data)
            {
                this.Data = data;
                IsColoreAssociato = false;
            }

            public DataBottegaHome(DateTime data, Color coloreDaAssociare) {
                this.Data = data;
                IsColoreAssociato = true;
                this.ColoreAssociato = coloreDaAssociare;
            }
        }

        private class PointTupleComparatore<T> : IEqualityComparer<T> where T : Tuple<int, int>
        {
            public bool Equals(T x, T y)
            {
                // Two tuples match when both items are equal, regardless of reference.
                if (x.Item1 == y.Item1 && x.Item2 == y.Item2)
                    return true;
                return false;
            }

            public int GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Questa classe serve per creare un Frame per ogni campo
        /// per poter inserire il colore in base alla disponibilità
        /// </summary>
        private class FrameWithInfo : Frame
        {
            public object Info { get; set; }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The status bar service may not be registered on a platform; the null-conditional
            // calls below then skip the colour change instead of throwing.
            var setColor = DependencyService.Get<IStatusBarChangeColor>();
            //Nel caso si abbia un tema Dark di Android bisogna modificare il colore nella StatusBar sia di android che di IOS
            switch (Application.Current.RequestedTheme)
            {
                case OSAppTheme.Dark:
                    setColor?.SetStatusBarColor(Color.FromHex("212121"), false);
                    break;
                default:
                    setColor?.SetStatusBarColor(Color.LightGray, true);
                    break;
            }

            //Inizializzo la griglia calendario una prima volta per aggiungere le date
            CreazioneDateGrafica(data);
            // Runs after CreazioneDateGrafica so the calendar dates exist before the booking list
            // is built; async void means exceptions here are not observed by the caller.
            await ModificaData(data); //Creo la lista prenotazioni
        }
    }
}
