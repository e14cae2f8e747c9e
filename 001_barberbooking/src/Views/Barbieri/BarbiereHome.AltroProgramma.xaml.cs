/*
 * Builds the barber's home page entirely in code and keeps it in step with the barber's
 * appointments and chats. The constructor builds the view tree and then checks the session; an
 * invalid session shows an alert, clears notifications, the user and the local stores, and returns
 * to AntiquityHome. getAppuntamenti and setDateForDay fetch or filter the cached appuntamenti for
 * selectedDate and show them in listView, and deleteAppuntamento marks one as read before asking
 * the server to delete it. getCoda and loadBadgeCoda request monthly schedules once per month,
 * while loadBadgeGior writes appointment and chat counts into the day cells. The fields below are
 * shared by all of these methods.
 */
using barberbooking.Comunication;
using barberbooking.Models;
using barberbooking.Services;
using barberbooking.Utils;
using barberbooking.Views.Login;
using DevExpress.XamarinForms.Charts;
using Plugin.FirebasePushNotification;
using Plugin.LocalNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarbiereHome : ContentPage
    {
        /// <summary>
        /// Starts at today with no time part; setDateForDay replaces it, and getAppuntamenti,
        /// getCoda and deleteAppuntamento read it.
        /// </summary>
        DateTime selectedDate = DateTime.Now.Date;
        /// <summary>
        /// Starts at the first day of the current month; in this code only setDateForMonth changes
        /// it.
        /// </summary>
        DateTime selectedMonthFirstDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        /// <summary>
        /// Read by loadBadgeGior inside its try, so a null list leaves the chat badges unset
        /// instead of stopping the loop.
        /// </summary>
        List<ChatAppuntamento> chatList;
        /// <summary>
        /// Cached appointments of the loaded days; setDateForDay and deleteAppuntamento filter it
        /// by selectedDate.Date, and deleteAppuntamento calls FindIndex on it with no null check,
        /// so it must be set first.
        /// </summary>
        List<Appuntamento> appuntamenti;

        /// <summary>
        /// Header text written by setDateForDay; tapping it opens datePickerData.
        /// </summary>
        Label label_giorno;
        /// <summary>
        /// Horizontal day strip; loadBadgeGior reaches its template through a cast to
        /// CalendarCollectionView.
        /// </summary>
        CollectionView collectionData;
        ListView listView;
        DatePicker datePickerSpostamento;
        DatePicker datePickerData;
        /// <summary>
        /// Queue badge, hidden until showCoda makes it and its parent visible.
        /// </summary>
        Frame frameCode;
        /// <summary>
        /// Assigned inside the badge's object initializer so the queue count can be written later.
        /// </summary>
        Label labelUtentiCoda;

        /// <summary>
        /// The layout is built before the session check, so the fields exist before any alert or
        /// logout work is scheduled.
        /// </summary>
        public BarbiereHome()
        {
            InitializeComponent();

            ceckUserConnected();

        }

        /// <summary>
        /// Fills every view field above and assigns Content last, so the other methods need it to
        /// have run first. rootGrid has a single cell where contentStack, frameCode and buttonSlots
        /// overlap, and End alignment puts the badge and the button bottom-right: the button is 60
        /// high with a 10 margin (70 in all), so the badge's bottom margin of 75 leaves a gap of 5
        /// above it. Each day cell reads Utils.operatoreManagementUser.Model.User.Icon when the
        /// cell is created, so the user model must exist at that point.
        /// </summary>
        void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            Padding = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 45 : 0, 0, 0);

            Grid rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };


            Frame frameHeader = new Frame
            {
                Padding = new Thickness(0, 10, 0, 10),
                Margin = new Thickness(0, -10, 0, 0),
                CornerRadius = 0
            };
            frameHeader.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#ebecf0"), Color.FromHex("#212121"));

            Grid viewDate = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 5),
                ColumnSpacing = 10,
                RowDefinitions =
                 {
                     new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                 },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                    }
            };


            label_giorno = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label_giorno.FontSize = Convert.ToDouble("28");

            TapGestureRecognizer dateTap = new TapGestureRecognizer();
            dateTap.Tapped += TapGestureRecognizerLabelGiorno_Tapped;
            label_giorno.GestureRecognizers.Add(dateTap);


            viewDate.Children.Add(label_giorno);


            Button imageButtonLeft = new Button
            {
                Text = "<",
                FontSize = Convert.ToDouble("28"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                BackgroundColor = Color.Transparent
            };
            imageButtonLeft.SetAppThemeColor(Button.TextColorProperty, Color.Black, Color.White);
            imageButtonLeft.Clicked += ImageButtonLeft_Clicked;

            viewDate.Children.Add(imageButtonLeft, 1, 0);

            Button imageButtonRight = new Button
            {
                Text = ">",
                FontSize = Convert.ToDouble("28"),
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                BackgroundColor = Color.Transparent
            };
            imageButtonRight.SetAppThemeColor(Button.TextColorProperty, Color.Black, Color.White);
            imageButtonRight.Clicked += ImageButtonRight_Clicked;

            viewDate.Children.Add(imageButtonRight, 2, 0);


            StackLayout headerStack = new StackLayout
            {
            };

            headerStack.Children.Add(viewDate);

            collectionData = new CollectionView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = LinearItemsLayout.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 110,
                ItemTemplate = new DataTemplate(() =>
                {

                    Label label = new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        Padding = 10,
                        Text = "",
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        WidthRequest = 90
                    };

                    label.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1,
                        Command = new Command(onStateTodayClicked),
                        CommandParameter = label
                    });

                    label.SetBinding(Label.TextProperty, "Day");

                    Frame frame = new Frame
                    {
                        CornerRadius = 0,
                        BackgroundColor = Color.White,
                        IsClippedToBounds = true
                    };

                    StackLayout stackLayout = new StackLayout
                    {
                        Margin = new Thickness(0, 0, 0, 10),
                        WidthRequest = 130
                    };

                    stackLayout.Orientation = StackOrientation.Horizontal;
                    stackLayout.Spacing = 0;

                    stackLayout.Children.Add(label);

                    stackLayout.Children.Add(frame);


                    Image iconImage = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        WidthRequest = 26,
                        HeightRequest = 26,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Source = ImageSource.FromFile(Utils.operatoreManagementUser.Model.User.Icon)
                    };
                    iconImage.SetValue(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, Color.White);

                    Frame frameView = new Frame
                    {
                        IsVisible = false,
                        IsClippedToBounds = false,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.End,
                        Margin = new Thickness(0, 0, 10, 75),
                        Padding = new Thickness(5),
                        BackgroundColor = Color.Green,
                        CornerRadius = 20,
                        WidthRequest = 30,
                        HeightRequest = 30,

                        Content = new Grid
                        {
                            Children =
                            {
                                new Grid()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    Children =
                                    {
                                        iconImage,
                                    }
                                },

                                new Frame
                                {
                                    VerticalOptions = LayoutOptions.Start,
                                    HorizontalOptions = LayoutOptions.Start,
                                    BackgroundColor = Color.Red,
                                    WidthRequest = 18,
                                    HeightRequest = 18,
                                    CornerRadius = 9,
                                    IsVisible = true,
                                    Padding = new Thickness(0),
                                    Margin = new Thickness(-5,-5,0,0),
                                    Content = new Label
                                    {
                                        TextColor = Color.White,
                                        FontSize = Convert.ToDouble("12"),
                                    }
                                }
                            }
                        }
                    };

                    frameView.SetBinding(Label.TextProperty, "Day");

                    stackLayout.Children.Add(frameView);

                    return stackLayout;
                })
            };

            headerStack.Children.Add(collectionData);
            frameHeader.Content = headerStack;

            StackLayout contentStack = new StackLayout
            {
            };

            contentStack.Children.Add(frameHeader);

            this.listView = new ListView
            {
                Margin = new Thickness(20, 0, 20, 0),
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(() =>
                {
                    Frame layoutForCell = new Frame
                    {
                        IsClippedToBounds = true,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        BackgroundColor = Color.Red,
                        WidthRequest = 18,
                        HeightRequest = 18,
                        CornerRadius = 9,
                        IsVisible = true,
                        Padding = new Thickness(0),
                        Margin = new Thickness(-5,-5,0,0),
                        Content = new Label
                        {
                            TextColor = Color.White,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                        }
                    };

                    Label labelData = new Label
                    {
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    };

                    Grid grid = new Grid
                    {
                        Children =
                    {
                        labelData,
                        layoutForCell
                    }
                    };

                    Image chipImage = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        WidthRequest = 26,
                        HeightRequest = 26,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,

                        Source = ImageSource.FromFile(Utils.operatoreManagementUser.Model.User.Icon)
                    };
                    chipImage.SetValue(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, Color.White);

                    Frame chip = new Frame()
                    {
                        IsClippedToBounds = false,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.End,
                        Margin = new Thickness(0, 0, 10, 75),
                        Padding = new Thickness(5),
                        BackgroundColor = Color.Green,
                        CornerRadius = 20,
                        WidthRequest = 30,
                        HeightRequest = 30,
                        Content = new Grid
                        {
                            Children =
                            {
                                new Grid()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    Children =
                                    {
                                        chipImage,
                                    }
                                },

                                new Frame
                                {
                                    VerticalOptions = LayoutOptions.Start,
                                    HorizontalOptions = LayoutOptions.Start,
                                    BackgroundColor = Color.Red,
                                    WidthRequest = 12,
                                    HeightRequest = 12,
                                    CornerRadius = 9,
                                    IsVisible = true,
                                    Padding = new Thickness(0),
                                    Margin = new Thickness(-5,-5,0,0),
                                    Content = new Label
                                    {
                                        TextColor = Color.White,
                                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                                    }
                                }
                            }
                        }
                    };

                    ((Label)((Frame)((Grid)chip.Content).Children[1]).Content).SetBinding(Label.TextProperty, "Day");

                    ((Label)layoutForCell.Content).SetBinding(Label.TextProperty, "DayOfChat");
                    labelData.SetBinding(Label.TextProperty, "DayText");

                    Grid gridItem = new Grid
                    {
                        Children =
                        {
                            grid,
                            chip
                        }
                    };



                    return new ViewCell
                    {
                        View = gridItem
                    };

                })
            };

            contentStack.Children.Add(listView);

            datePickerSpostamento = new DatePicker()
            {
                IsVisible = false,
            };

            contentStack.Children.Add(datePickerSpostamento);

            datePickerData = new DatePicker()
            {
                IsVisible = false,
            };

            contentStack.Children.Add(datePickerData);

            rootGrid.Children.Add(contentStack);

            frameCode = new Frame()
            {
                IsVisible = false,
                IsClippedToBounds = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 75),
                Padding = new Thickness(5),
                BackgroundColor = Color.Green,
                CornerRadius = 20,
                WidthRequest = 30,
                HeightRequest = 30,

            };

            TapGestureRecognizer tapCodeTap = new TapGestureRecognizer();
            tapCodeTap.Tapped += ButtonCode_Clicked;

            frameCode.GestureRecognizers.Add(tapCodeTap);

            Image imageOperatori = new Image
            {
                Source = "operatori100.png",
                WidthRequest = 26,
                HeightRequest = 26,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            imageOperatori.SetValue(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, Color.White);

            Grid codeGrid = new Grid
            {
                Children =
                {
                    imageOperatori,

                    new Frame
                    {
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        BackgroundColor = Color.Red,
                        WidthRequest = 18,
                        HeightRequest = 18,
                        CornerRadius = 9,
                        IsVisible = true,
                        Padding = new Thickness(0),
                        Margin = new Thickness(-5,-5,0,0),
                        Content = (labelUtentiCoda = new Label
                        {
                            TextColor = Color.White,
                            FontSize = Convert.ToDouble("12"),
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                        })
                    }
                }
            };

            frameCode.Content = codeGrid;
            rootGrid.Children.Add(frameCode);

            Button buttonSlots = new Button
            {
                Text = "+",
                BackgroundColor = Color.Orange,
                CornerRadius = 30,
                Padding = new Thickness(10),
                Margin = new Thickness(0, 0, 10, 10),
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.White,
                FontSize = Convert.ToDouble("30")
            };

            buttonSlots.Clicked += ButtonSlots_Clicked;

            rootGrid.Children.Add(buttonSlots);

            Content = rootGrid;
        }


        /// <summary>
        /// Holds the dates whose month schedule has been requested. loadBadgeCoda compares exact
        /// dates, setDateForDay adds the first of a month, and getAppuntamenti empties it.
        /// </summary>
        List<DateTime> prenotazioniControllate = new List<DateTime>();
        void loadBadgeCoda()
        {
            // prenotazioniControllate keeps a month's schedule from being requested twice; only
            // dates in the current month and year are fetched.
            foreach(DateTime data in datesAppuntamenti)
            {
                if(!prenotazioniControllate.Contains(data) && data.Month == CurrentMonth && data.Year == CurrentYear)
                {
                    FirebaseComunication.getPrenotazioniSheduleByMonth(data);
                    // Recorded right after the request, so the same date is not requested again
                    // until the list is cleared.
                    prenotazioniControllate.Add(data);
                }
            }
        }

        /// <summary>
        /// Example: item Day "5" with CurrentMonth 3 gives "5 3" followed by the year, which parses
        /// as the 5th of March at midnight. The appointment badge uses child index 3 of the cell,
        /// and the chat badge uses index 1.
        /// </summary>
        void loadBadgeGior()
        {
            // Declared outside the loop; each Where below runs at once through Count, before the
            // next item reassigns it.
            DateTime date;

            foreach (MultiSelectionCollection<CalendarCollectionControl.CalendarCollectionDataSource> item in ((CalendarCollectionControl.CalendarCollectionLayout)calendarCollectionLayout).DataTemplateSelector.dataSource)
            {
                // A try for each item, so a failing item skips only itself.
                try
                {
                    // Builds the date from the item's Day text and the current month and year. A
                    // day the month lacks fails ParseExact, and the catch below skips that item.
                    date = DateTime.ParseExact(item.Day + " " + CurrentMonth.ToString() + " " + CurrentYear, "d M yyyy", null);

                    // ParseExact gives midnight, so the match needs datesAppuntamenti to hold
                    // dates with no time part.
                    if (datesAppuntamenti.Contains(date))
                    {
                        // Reaches the day cell's badge frame by fixed child indexes; any change to
                        // the order of children in the day template breaks this cast chain, and
                        // the surrounding catch then hides the failure.
                        Frame frameAppo = ((Frame)(((StackLayout)((Grid)((StackLayout)((Grid)((ViewCell)((CalendarCollectionView)crntDayView).ItemTemplate).View).Children[0]).Children[0]).Children[3]).Children[0]));
                        // Counts only appointments on this day with no CanceledFrom; the badge is
                        // shown only when there are at least two.
                        int count = appuntamenti.Where(x => x.DateTime.Date.Equals(date.Date) && x.CanceledFrom == null).Count();
                        if (count > 1)
                        {
                            frameAppo.IsVisible = true;
                            ((Label)(((Grid)frameAppo.Content).Children[1])).Text = count.ToString();
                        }

                        Frame frameCod = ((Frame)(((StackLayout)((Grid)((StackLayout)((Grid)((ViewCell)((CalendarCollectionView)crntDayView).ItemTemplate).View).Children[0]).Children[0]).Children[1]).Children[0]));
                        // The chat badge appears when there is at least one chat for a
                        // non-cancelled appointment on this day, but its number counts every chat
                        // on that day, cancelled ones included.
                        if (chatList.Where(x => x.DateAppointment.Date.Equals(date.Date) && x.AppointmentCanceledFrom == null).Count() > 0)
                        {
                            frameCod.IsVisible = true;
                            ((Label)(frameCod.Content)).Text = chatList.Where(x => x.DateAppointment.Date.Equals(date.Date)).Count().ToString();
                        }
                    }

                    // The cell view is switched only after the item whose Day equals "30"; items
                    // after it read from the new view.
                    if (item.Day.Equals("30"))
                        crntDayView = (CalendarCollectionView)((StackLayout)((Grid)((StackLayout)((Grid)((ViewCell)((CalendarCollectionView)collectionData).ItemTemplate).View).Children[0]).Children[0]).Children[1]).Children[1];
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Runs synchronously from the constructor; when the session is valid it does nothing.
        /// </summary>
        public void ceckUserConnected()
        {
            // The session counts as invalid when the user model is missing, or when a Barbieri
            // record exists and is not Abilitato. A null Barbieri passes.
            if ((Utils.operatoreManagementUser == null || Utils.operatoreManagementUser.Model == null || Utils.operatoreManagementUser.Model.User == null) || (Utils.operatoreManagementUser.Model.Barbieri != null && !Utils.operatoreManagementUser.Model.Barbieri.Abilitato))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android this blocks the calling thread for two seconds before the alert
                    // is scheduled. Because it runs from the constructor, the page takes that long
                    // to build.
                    System.Threading.Thread.Sleep(2000);
                    // The alert is posted to the main thread, so the constructor returns before
                    // the user answers.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The answer is not read, so OK and Annulla both lead to the logout steps
                        // below.
                        var answer = await Shell.Current.DisplayAlert("Informazione", "E' stato rilevato un problema, effettua di nuovo il login. Se il problema persiste contatta l'assistenza", "OK", "Annulla");
                        {
                            // The channel id is set before pending local notifications are read
                            // and cancelled.
                            FirebasePushNotificationManager.DefaultNotificationChannelId = "barberbooking";
                            var notificationList = LocalNotificationCenter.Current.GetPendingNotificationList();

                            // CancelAll runs only when the pending list exists and is not empty.
                            if (notificationList != null && notificationList.Count > 0)
                            {
                                LocalNotificationCenter.Current.CancelAll();
                            }

                            // Push is initialized again and a token is requested before the user
                            // and local stores are cleared. The token is not used afterwards.
                            FirebasePushNotificationManager.Initialize(Globals.firebasePushConfig, true);
                            var dataDeviceId = await FirebasePushNotificationManager.GetTokenAsync();

                            // The user reference is cleared before the databases are deleted, and
                            // navigation runs last so the login page starts with no stored data.
                            Utils.operatoreManagementUser = null;

                            new DBManager().deleteAllDatabase();

                            DataStoreLocal.Instance.DeleteAll();

                            // A route starting with "//" is absolute in Shell and replaces the
                            // navigation stack, so the user cannot go back to this page.
                            await Shell.Current.GoToAsync("//" + nameof(AntiquityHome));
                        };
                    });
                }
                else
                {
                    // The same logout steps as on Android, with no delay and slightly different
                    // alert text.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var answer = await Shell.Current.DisplayAlert("Informazione", "E' stato rilevato un problema, effettua di nuovo il login in APP. Se il problema persiste contatta l'assistenza", "OK", "Annulla");
                        {
                            FirebasePushNotificationManager.DefaultNotificationChannelId = "barberbooking";
                            var notificationList = LocalNotificationCenter.Current.GetPendingNotificationList();

                            if (notificationList != null && notificationList.Count > 0)
                            {
                                LocalNotificationCenter.Current.CancelAll();
                            }
                            FirebasePushNotificationManager.Initialize(Globals.firebasePushConfig, true);
                            var dataDeviceId = await FirebasePushNotificationManager.GetTokenAsync();

                            Utils.operatoreManagementUser = null;

                            new DBManager().deleteAllDatabase();

                            DataStoreLocal.Instance.DeleteAll();

                            await Shell.Current.GoToAsync("//" + nameof(AntiquityHome));
                        };
                    });
                }

                return;
            }
        }
        public void getAppuntamenti()
        {
            // Clearing the checked dates here lets loadBadgeCoda request every month again after
            // the day's appointments are reloaded.
            prenotazioniControllate.Clear();
            // Nothing is returned here; the day is only requested for selectedDate.
            FirebaseComunication.getBarberAppointmentByDay(selectedDate);
        }

        /// <summary>
        /// The badge requests run only after the awaited month status call completes.
        /// </summary>
        public async void getCoda()
        {
            await FirebaseComunication.getStatoBarberiaByMonth(selectedDate);
            loadBadgeCoda();
        }

        /// <summary>
        /// The list is updated locally before the server call. Example: three appointments left on
        /// the day give a HeightRequest of 3 × 140 = 420. The appointment stays in the list, marked
        /// BarbiereLetto.
        /// </summary>
        public async void deleteAppuntamento(Appuntamento appuntamento)
        {

            // The indicator covers the local update and the awaited server call, and stops only
            // after both.
            Utils.loading();

            // FindIndex returns -1 when the AppoId is missing, and the list then keeps what it has.
            int position = appuntamenti.FindIndex(x => x.AppoId == appuntamento.AppoId);
            // Set on the passed object before it replaces the list entry, so the list holds the
            // marked copy.
            appuntamento.BarbiereLetto = true;
            if (position >= 0)
                appuntamenti[position] = appuntamento;
            // Shows only the appointments of the chosen day, as setDateForDay does.
            List<Appuntamento> appuntamentiGiorno = appuntamenti.Where(x => x.DateTime.Date == selectedDate.Date).ToList();
            this.listView.ItemsSource = appuntamentiGiorno;
            this.listView.IsVisible = true;
            // The list height is fixed at 140 per row, so the height always follows the number of
            // items shown.
            this.listView.HeightRequest = appuntamentiGiorno.Count * 140;

            await FirebaseComunication.deleteBarberAppointment(appuntamento);

            Utils.stopLoading();

        }

        /// <summary>
        /// Posted to the main thread so it can be called from any thread; the parent is made
        /// visible too.
        /// </summary>
        public void showCoda()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                frameCode.IsVisible = true;
                ((View)frameCode.Parent).IsVisible = true;
            });
        }

        /// <summary>
        /// The parameter shares the field's name; the field is set at once, before the UI work is
        /// queued.
        /// </summary>
        public async void setDateForDay(DateTime selectedDate, bool spostamento)
        {
            this.selectedDate = selectedDate;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Cleared first so the previous day's rows do not stay when the list is hidden or
                // the day is fetched.
                listView.ItemsSource = null;

                // Builds the header from the first three letters of the culture's day name and the
                // full month name. Utils maps these to display text, so they depend on the device
                // culture.
                label_giorno.Text = Utils.GiornoEsteso(selectedDate.ToString("dddd").Substring(0, 3)) + " " + selectedDate.Day + " " + Utils.MesiBreve(selectedDate.ToString("MMMM")) + " " + selectedDate.Year;


                // Shows only the appointments of the chosen day. A fresh list is assigned so the
                // ListView sees a new ItemsSource.
                if (appuntamenti != null && appuntamenti.Count > 0 && appuntamenti.Where(x => x.DateTime.Date == selectedDate.Date).Count() > 0)
                {
                    // Example: two appointments on the day give a HeightRequest of 2 × 140 = 280.
                    List < Appuntamento > lastAppo = new List<Appuntamento>(); 
                    
                    lastAppo.AddRange( appuntamenti.Where(x => x.DateTime.Date == selectedDate.Date).ToList());
                    
                    
                    this.listView.ItemsSource = lastAppo;
                    this.listView.IsVisible = true;
                    this.listView.HeightRequest = lastAppo.Count * 140;
                }
                else if (!spostamento)
                {
                    // Not moving and no cached appointments: the list is hidden with zero height
                    // and spostamentoVisibility is set.
                    spostamentoVisibility = true;
                    this.listView.IsVisible = false;
                    this.listView.HeightRequest = 0;
                }
                else
                {
                    // When moving to a day with no cached appointments, the first day of its month
                    // is marked as checked before the day is fetched, so loadBadgeCoda will not
                    // request that month again.
                    prenotazioniControllate
                        .Add(new DateTime(selectedDate.Year, selectedDate.Month, 1));
                    // Requests the day's appointments for the new date.
                    FirebaseComunication.getBarberAppointmentByDay(selectedDate);
                }
            });
        }

        private async void TapGestureRecognizerLabelGiorno_Tapped(object sender, EventArgs e)
        {
            // The date picker stays hidden and is opened through Focus. The move picker is hidden
            // so that only the date picker is in use.
            datePickerData.Focus();
            datePickerSpostamento.IsVisible = false;
        }

        /// <summary>
        /// Only stores the month's first day; nothing is reloaded here.
        /// </summary>
        public async void setDateForMonth(DateTime DayOfMonth)
        {
            this.selectedMonthFirstDay = DayOfMonth;
        }
    }
}
