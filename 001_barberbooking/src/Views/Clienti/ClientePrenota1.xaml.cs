/*
 * A booking calendar page for one shop. On construction it fetches the shop's working days, with
 * free-slot counts for the chosen services, and then its promotion days. It shows a strip of
 * months and a grid of day cells for the selected month. Each cell's colours give its state: past,
 * closed, open, promotion, or a crowding level taken from slot thresholds in the shop settings.
 * Every month change goes through ModificaData, which rebuilds the strip, marks the selected month
 * and redraws the grid; strip buttons and swipes feed it. Tapping a bookable day opens
 * ClientePrenota2, and one legend entry cycles through the crowding colours on a timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using static barberbooking.Views.Botteghe.BottegaHome;
using BarberBooking.Domain.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenota1 : ContentPage
    {
        /// <summary>
        /// Shop being booked: its Username keys both REST requests and its Settings supply the
        /// crowding thresholds used when colouring days.
        /// </summary>
        private readonly Bottega _bottega;

        /// <summary>
        /// Chosen services; only the keys are sent to the server, while the whole dictionary is
        /// passed on to ClientePrenota2.
        /// </summary>
        private readonly Dictionary<string, ServizioTempi> _servizi;

        /// <summary>
        /// Legend swatch of the Aperto row, captured by CreateLegenda and recoloured by
        /// AnimazioniLegenda; it is null until the legend is built.
        /// </summary>
        private Frame frameLegendaAffollamento;

        private Label labelLegendaAffollamento;

        /// <summary>
        /// Order matters: CreateLegenda skips every value greater than Aperto, so the three
        /// crowding levels must stay after Aperto to remain out of the static legend.
        /// </summary>
        public enum TipoGiorno
        {
            Promozione = 0,
            Chiuso = 1,
            Passato = 2,
            Aperto = 3,
            Libero = 4,
            MedioAffollato = 5,
            Affollato = 6,
        }

        /// <summary>
        /// Day-state colours for cell backgrounds and legend swatches; crowding colours live in a
        /// separate dictionary. The Passato colour and coloreBordoOggi read the theme once, when
        /// the page instance is created.
        /// </summary>
        private readonly Dictionary<TipoGiorno, Xamarin.Forms.Color> dictionaryTipoColore = new Dictionary<TipoGiorno, Xamarin.Forms.Color>()
        {
            {
                TipoGiorno.Aperto,  Xamarin.Forms.Color.White
            },
            {
                TipoGiorno.Promozione,  Xamarin.Forms.Color.Gold
            },
            {
                TipoGiorno.Chiuso,  Color.FromHex("#e85e54")
            },
            {
                TipoGiorno.Passato,  Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Xamarin.Forms.Color.White : new Xamarin.Forms.Color(0,0,0,0.5)
            }
        };

        /// <summary>
        /// Ring colours for crowding levels, applied only to the outer frame of a working day, and
        /// cycled through by the legend animation.
        /// </summary>
        private static readonly Dictionary<TipoGiorno, Xamarin.Forms.Color> dictionaryTipoColoreAffollato = new Dictionary<TipoGiorno, Xamarin.Forms.Color>()
        {
            {
                TipoGiorno.Libero,  Xamarin.Forms.Color.LightGreen
            },
            {
                TipoGiorno.MedioAffollato,  Xamarin.Forms.Color.Orange
            },
            {
                TipoGiorno.Affollato,  Color.FromHex("#e85e54")
            }
        };

        /// <summary>
        /// Legend captions; its key set drives CreateLegenda, while the three crowding captions are
        /// shown only by the animation. Passato has no entry, so past days get no legend row.
        /// </summary>
        private readonly Dictionary<TipoGiorno, string> LegendaGiorno = new Dictionary<TipoGiorno, string>()
        {
            {
                TipoGiorno.Aperto, "Salone aperto"
            },
            {
                TipoGiorno.Libero, "Libero"
            },
            {
                TipoGiorno.MedioAffollato, "Mediamente affollato"
            },
            {
                TipoGiorno.Affollato, "Affollato"
            },
            {
                TipoGiorno.Chiuso, "Salone chiuso"
            },
            {
                TipoGiorno.Promozione, "Promozione"
            }
        };


        private readonly Xamarin.Forms.Color coloreBordoOggi = Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Xamarin.Forms.Color.Black : Xamarin.Forms.Color.White;

        /// <summary>
        /// Working days and slot counts from the server; the default instance remains if the
        /// request throws before deserialization finishes.
        /// </summary>
        private GetGiorniLavoroModelResponse giorniWithInfo = new GetGiorniLavoroModelResponse();

        /// <summary>
        /// Latest working day known; it limits how far the month strip extends and separates closed
        /// days from days beyond the known schedule. It stays MinValue if loading fails.
        /// </summary>
        private DateTime lastDate = DateTime.MinValue;

        private List<DateTime> giorniPromozione = new List<DateTime>();

        /// <summary>
        /// Month currently shown, set only by ModificaData; PrintingCalendario walks forward from
        /// it until the month changes, so it is expected to be the first day of a month.
        /// </summary>
        private DateTime dataMese;
        /// <summary>
        /// Month-strip items rebuilt by CreazioneDateGrafica; Selezionata marks the entry for
        /// dataMese.
        /// </summary>
        private TrulyObservableCollection<DataBottegaHome> date = new TrulyObservableCollection<DataBottegaHome>();

        /// <summary>
        /// Guard that makes a call to ModificaData arriving while another is still running return
        /// without doing anything.
        /// </summary>
        private bool dataModificazioneInAtto = false;

        /// <summary>
        /// Set when the page disappears; the legend timer checks it to stop repeating.
        /// </summary>
        private bool scomparso = false;

        public ClientePrenota1(Bottega bottega, Dictionary<string, ServizioTempi> servizi)
        {
            _bottega = bottega;
            _servizi = servizi;
            // Inizializzazione is async void and not awaited, so the constructor returns before
            // any data has arrived.
            Inizializzazione();
        }

        /// <summary>
        /// InitializeComponent must run first because every later step uses named XAML controls.
        /// The two requests run in sequence, and any exception is swallowed, so the page is drawn
        /// with whatever loaded before the failure.
        /// </summary>
        private async void Inizializzazione()
        {
            InitializeComponent();
            ActivitySpinner.IsVisible = true;
            try
            {
                HttpResponseMessage responseGior = await App.RestService.GetGiorniLavoroClienteWithInfo(new GetGiorniLavoroModel { UsernameBottega = _bottega.Username, Servizi = _servizi.Keys.ToList() });
                string content = await responseGior.Content.ReadAsStringAsync();
                giorniWithInfo = Utili.DeserializeJSON<GetGiorniLavoroModelResponse>(content);
                // The days are sorted and the last one taken; an empty list makes Last throw,
                // which skips the promotion request and leaves lastDate at MinValue.
                lastDate = giorniWithInfo.Giorni.OrderBy(x => x).Last();
                HttpResponseMessage responseProm = await App.RestService.GetGiorniPromozione(_bottega.Username);
                content = await responseProm.Content.ReadAsStringAsync();
                giorniPromozione = Utili.DeserializeJSON<List<DateTime>>(content);
            }
            catch (Exception e)
            {
            }

            // Bound before ModificaData fills the collection, so additions appear through the
            // observable collection.
            collectionData.ItemsSource = date;

            // Starts on the first day of the current month.
            ModificaData(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
            // Runs after loading because it checks how many promotion days were fetched.
            CreateLegenda();
            ActivitySpinner.IsVisible = false;
        }

        /// <summary>
        /// Builds one legend row of swatch and caption per kept state. riga advances only for added
        /// rows, so skipped states leave no gaps. With no promotions this gives rows for Aperto and
        /// Chiuso.
        /// </summary>
        private async void CreateLegenda()
        {
            int riga = 0;
            foreach (TipoGiorno tipoGiorno in LegendaGiorno.Keys)
            {
                if (tipoGiorno == TipoGiorno.Promozione && giorniPromozione.Count == 0)
                {
                    continue;
                }
                // Drops the crowding levels; the Aperto row stands in for them through the
                // animation.
                if (tipoGiorno > TipoGiorno.Aperto)
                {
                    continue;
                }
                // Outer and inner frame share one colour here; in day cells the outer ring can
                // differ to show crowding.
                Frame frameColore = new Frame
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 24,
                    HeightRequest = 24,
                    CornerRadius = 15,
                    Padding = new Thickness(3),
                    BackgroundColor = dictionaryTipoColore[tipoGiorno],
                    Content = new Frame
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        WidthRequest = 24,
                        HeightRequest = 24,
                        CornerRadius = 12,
                        BackgroundColor = dictionaryTipoColore[tipoGiorno],
                    },
                };
                Label labelLegenda = new Label
                {
                    Margin = new Thickness(3),
                    Text = LegendaGiorno[tipoGiorno],
                    TextColor = Xamarin.Forms.Color.White
                };
                // The Aperto row is kept so the timer can recolour and recaption it.
                if (tipoGiorno == TipoGiorno.Aperto)
                {
                    frameLegendaAffollamento = frameColore;
                    labelLegendaAffollamento = labelLegenda;
                }
                grid_legenda.Children.Add(frameColore, 0, riga);
                grid_legenda.Children.Add(labelLegenda, 1, riga);
                riga++;
            }

            // Device.StartTimer keeps calling AnimazioniLegenda every two seconds for as long as
            // it returns true.
            Device.StartTimer(new TimeSpan(0,0,2), AnimazioniLegenda);
        }

        protected override void OnDisappearing()
        {
            scomparso = true;
            base.OnDisappearing();
        }

        private int fase = 0;
        /// <summary>
        /// Each tick queues a main-thread update that restores full opacity, applies the colour and
        /// caption for the current phase, then fades to 0.5 over 2000 ms, matching the timer
        /// period. fase cycles 0, 1, 2, 3, giving Aperto, Libero, MedioAffollato, Affollato, and
        /// then starts again. Returning false, on disappearance or on any exception, ends the
        /// timer.
        /// </summary>
        private bool AnimazioniLegenda()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    frameLegendaAffollamento.Opacity = 1;
                    switch (fase)
                    {
                        case 0:
                            frameLegendaAffollamento.BackgroundColor = dictionaryTipoColore[TipoGiorno.Aperto];
                            labelLegendaAffollamento.Text = LegendaGiorno[TipoGiorno.Aperto];
                            break;
                        case 1:
                            frameLegendaAffollamento.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.Libero];
                            labelLegendaAffollamento.Text = LegendaGiorno[TipoGiorno.Libero];
                            break;
                        case 2:
                            frameLegendaAffollamento.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.MedioAffollato];
                            labelLegendaAffollamento.Text = LegendaGiorno[TipoGiorno.MedioAffollato];
                            break;
                        case 3:
                            frameLegendaAffollamento.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.Affollato];
                            labelLegendaAffollamento.Text = LegendaGiorno[TipoGiorno.Affollato];
                            break;
                    }
                    frameLegendaAffollamento.FadeTo(0.5, 2000);
                });
                fase++;
                // Wraps phase 4 back to 0.
                fase = fase % 4;
                if (scomparso)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the strip around the new month, selects its entry and redraws the grid. Only
        /// the month number is compared, which is enough because the strip spans at most seven
        /// consecutive months, so no two entries share a month number.
        /// </summary>
        private void ModificaData(DateTime nuovaData)
        {
            if (dataModificazioneInAtto)
            {
                return;
            }
            dataModificazioneInAtto = true;
            dataMese = nuovaData;
            CreazioneDateGrafica(dataMese);
            foreach (DataBottegaHome dataBottegaHome in date)
            {
                if (dataBottegaHome.Data.Month == dataMese.Month)
                {
                    dataBottegaHome.Selezionata = true;
                }
                else
                {
                    dataBottegaHome.Selezionata = false;
                }
            }
            PrintingCalendario();
            dataModificazioneInAtto = false;
        }

        /// <summary>
        /// Redraws the day grid for dataMese, with Monday in column 0 and one row per week starting
        /// at row 1.
        /// </summary>
        private void PrintingCalendario()
        {
            // Walks backwards so removing a child does not shift the indices still to be visited;
            // only children with no BindingContext are removed.
            for (int i = viewCalendario.Children.Count - 1; i >= 0; i--)
            {
                View vista = viewCalendario.Children[i];
                if (vista.BindingContext == null)
                {
                    viewCalendario.Children.Remove(vista);
                }
            }
            DateTime dataFittizia = dataMese;
            // The loop ends once the date rolls into the next month.
            for (int outRow = 1; dataFittizia.Month == dataMese.Month;)
            {
                // Maps DayOfWeek so Monday is 0 and Sunday, whose value is 0, becomes 6. For
                // example, if the first of the month is a Wednesday it lands in column 2 of row 1,
                // and the following Monday starts row 2.
                int outColumn = (int) dataFittizia.DayOfWeek - 1;
                if (outColumn == -1)
                {
                    outColumn = 6;
                }

                Frame frame = new Frame
                {
                    HeightRequest = 34,
                    WidthRequest = 34,
                    CornerRadius = 20,
                    Padding = new Thickness(3),
                    BackgroundColor = Xamarin.Forms.Color.Transparent
                };
                Frame frameInside = new Frame
                {
                    HeightRequest = 34,
                    WidthRequest = 34,
                    CornerRadius = 17,
                    Padding = new Thickness(0),
                };
                frame.Content = frameInside;
                Label labelData = new Label
                {
                    Text = dataFittizia.Day.ToString(),
                    TextColor = Xamarin.Forms.Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Every cell starts in the past style, half-transparent with no tap handler; later
                // branches replace this only for today and future days.
                frameInside.BackgroundColor =  dictionaryTipoColore[TipoGiorno.Passato];
                frameInside.Opacity = 0.5;
                frameInside.Content = labelData;
                // Comparing formatted strings matches by day regardless of the time of day, and
                // marks today with a border.
                if (dataFittizia.ToString("dd MM yyyy") == DateTime.Today.ToString("dd MM yyyy"))
                {
                    frameInside.BorderColor = coloreBordoOggi;
                }
                // Today counts as future, so it can be booked when it is a working day.
                if (DateTime.Compare(dataFittizia, DateTime.Today) >= 0)
                {
                    // A working day gets its inner colour from the promotion list, Promozione
                    // winning over Aperto, and becomes tappable.
                    if (giorniWithInfo.Giorni.Any(x => x.Date.CompareTo(dataFittizia) == 0))
                    {
                        if (giorniPromozione.Any(x => x.Date.CompareTo(dataFittizia) == 0))
                        {
                            frameInside.BackgroundColor = dictionaryTipoColore[TipoGiorno.Promozione];
                            frame.BackgroundColor = dictionaryTipoColore[TipoGiorno.Promozione];
                        }
                        else
                        {
                            frameInside.BackgroundColor = dictionaryTipoColore[TipoGiorno.Aperto];
                            frame.BackgroundColor = dictionaryTipoColore[TipoGiorno.Aperto];
                        }
                        // Slot counts are matched after converting the server date to UTC. With no
                        // matching entry, the ring keeps the open or promotion colour.
                        GiornoNSlot giorno = giorniWithInfo.GiorniNSlotDisponibili.Where(x => x.Giorno.ToUniversalTime().CompareTo(dataFittizia) == 0).FirstOrDefault();
                        if (null != giorno)
                        {
                            int nSlot = giorno.NSlot;
                            // Thresholds are strict: with NSlotMediamenteAffollato 5 and
                            // NSlotAffollato 2, six or more slots give green, three to five give
                            // orange, and two or fewer give red.
                            if (nSlot > _bottega.Settings.NSlotMediamenteAffollato)
                            {
                                frame.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.Libero];
                            }
                            else if (nSlot > _bottega.Settings.NSlotAffollato)
                            {
                                frame.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.MedioAffollato];
                            }
                            else
                            {
                                frame.BackgroundColor = dictionaryTipoColoreAffollato[TipoGiorno.Affollato];
                            }
                        }
                        
                        frameInside.Opacity = 1;
                        // The tap handler reads the date back from this BindingContext, so the
                        // label carries it instead of a separate field.
                        labelData.BindingContext = dataFittizia;
                        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += OnTappedCalendarioContinua;
                        labelData.GestureRecognizers.Add(tapGestureRecognizer);
                    }
                    else
                    {
                        // Non-working days before the last known working day show as closed. Days
                        // after it keep the past look, because the schedule does not reach them,
                        // and only get readable text in the dark theme.
                        if (DateTime.Compare(dataFittizia, lastDate) < 0)
                        {
                            frameInside.BackgroundColor = dictionaryTipoColore[TipoGiorno.Chiuso];
                            frame.BackgroundColor = dictionaryTipoColore[TipoGiorno.Chiuso];
                            frameInside.Opacity = 1;
                        }
                        else
                        {
                            if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
                            {
                                labelData.TextColor = Xamarin.Forms.Color.White;
                            }
                        }
                    }
                }
                else
                {
                    if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
                    {
                        labelData.TextColor = Xamarin.Forms.Color.White;
                    }
                }
                viewCalendario.Children.Add(frame, outColumn, outRow);
                dataFittizia = dataFittizia.AddDays(1);
                // The row advances after Sunday, so the next Monday starts a new line.
                if (outColumn == 6)
                {
                    outRow++;
                }
            }

        }

        async void OnTappedCalendarioContinua(object sender, EventArgs e)
        {
            // The sender is the tapped day label, whose BindingContext holds the date set in
            // PrintingCalendario; the fetched working-day info is handed to the next page before
            // it is pushed.
            ClientePrenota2 clientePrenota2 = new ClientePrenota2(_bottega, (DateTime)((View)sender).BindingContext, _servizi);
            clientePrenota2.PassaInfoGiorniWithInfo(giorniWithInfo);
            await Navigation.PushAsync(clientePrenota2);
        }

        /// <summary>
        /// Builds the month strip from three months before dataCentrale to three after. It skips
        /// months earlier than the current month and stops at the first month past lastDate's
        /// month. For example, if today is in month 5 and dataCentrale is month 5 of this year,
        /// months 2 to 4 are skipped and months 5 to 8 are added unless they fall beyond lastDate.
        /// </summary>
        private void CreazioneDateGrafica(DateTime dataCentrale)
        {
            date.Clear();

            int posizione = 0;

            DateTime dataFittizia = dataCentrale.AddMonths(-3);

            for (;posizione < 7; posizione++, dataFittizia = dataFittizia.AddMonths(1))
            {
                if (dataFittizia.Year <= DateTime.Today.Year)
                {
                    if (dataFittizia.Month < DateTime.Today.Month)
                    {
                        continue;
                    }
                    if (dataFittizia.Year != DateTime.Today.Year)
                    {
                        continue;
                    }
                }
                // With lastDate at MinValue, after a failed load, the first month not skipped
                // breaks the loop.
                if (dataFittizia.Year > lastDate.Year || (dataFittizia.Month > lastDate.Month && dataFittizia.Year == lastDate.Year))
                {
                    break;
                }
                date.Add(new DataBottegaHome(dataFittizia));
            }
            // Skipped months still advance posizione, so this fallback fires only when the loop
            // breaks on its very first pass.
            if (posizione == 0)
            {
                date.Add(new DataBottegaHome(dataCentrale));
            }

            // The one-shot timer, which returns false, lets the view load the new items first,
            // then centres the entry whose month matches dataMese.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                                              {
                                                                  int posiz; 
                                                                  for (posiz = 0;posiz < date.Count; posiz++)
                                                                  {
                                                                      if (date[posiz].Data.Month == dataMese.Month)
                                                                      {
                                                                          break;
                                                                      }
                                                                  }
                                                                  Console.WriteLine("Posizione: " + posiz);
                                                                  collectionData.ScrollTo(posiz, position: ScrollToPosition.Center, animate: true);
                                                                  return false;
                                                              });
        }
        private async void ButtonFrameData_Tapped(object sender, EventArgs e)
        {
            // Each strip button carries its month's DateTime as CommandParameter.
            DateTime dataButton = (DateTime)((Button) sender).CommandParameter;
            ModificaData(dataButton);
        }

        void RightSwipe(System.Object sender, SwipedEventArgs e)
        {
            // Picks the entry just before the first selected one; when the first entry is selected
            // it stays on it, and an empty carousel is ignored.
            if (date.Count == 0)
            {
                return;
            }
            DataBottegaHome dataPrecedente = date[0];
            foreach (DataBottegaHome data in date)
            {
                if (data.Selezionata)
                {
                    break;
                }
                dataPrecedente = data;
            }
            // Going through ModificaData keeps the reentrancy guard and the redraw in one place.
            ModificaData(dataPrecedente.Data);
        }

        private void LeftSwipe(object sender, SwipedEventArgs e)
        {
            // Mirror of RightSwipe from the end: picks the entry just after the last selected one,
            // or the last entry if that is selected. An empty carousel is ignored.
            if (date.Count == 0)
            {
                return;
            }
            DataBottegaHome dataSuccessiva = date[date.Count - 1];
            for (int posiz = date.Count - 1; posiz >= 0; posiz--)
            {
                DataBottegaHome data = date[posiz];
                if (data.Selezionata)
                {
                    break;
                }
                dataSuccessiva = data;
            }
            // Like RightSwipe, with the same guard and redraw.
            ModificaData(dataSuccessiva.Data);
        }
    }
}
