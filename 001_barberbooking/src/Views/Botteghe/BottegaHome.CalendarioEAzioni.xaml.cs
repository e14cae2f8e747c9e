/*
 * Draws the shop's day calendar into gridCalendario and handles actions on its bookings.
 * PrintCalendario reads the day's time ranges and builds one 20-pixel row per five minutes, from
 * the earliest start to the latest end. It then draws one column separator per operator and places
 * a tappable frame for each booking in slotsPrenotazione. Tapping a booking opens a popup, and its
 * answer is routed to OnServito, OnEliminato or other handlers. Those two send a checkout or
 * delete request, guarded by the shared operazioneInAtto flag, and then call ModificaData(data) to
 * reload. ViewPrenotazioniCalendario holds the views added per booking so the next draw can remove
 * them without rebuilding the grid.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace barberbooking.Views.Botteghe;

public partial class BottegaHome : ContentPage
{
    /// <summary>
    /// Rebuilds the calendar for the date in data. The row skeleton (time labels, tap frames,
    /// separators) is kept between calls unless the time range changes. Booking frames and the
    /// current-time line are removed and re-added on every call that reaches them.
    /// </summary>
    private void PrintCalendario()
    {
        // Removes only the booking frames and the now-line added on the previous call; the time
        // rows stay in place for reuse.
        foreach (var cell in ViewPrenotazioniCalendario)
        {
            gridCalendario.Children.Remove(cell);
        }

        ViewPrenotazioniCalendario.Clear();

        // GetOrari gives a dictionary of time-range lists for the day, keyed by string, or null
        // when nothing is returned for that date.
        var orari = App.Bottega.GetOrari(data.Date);

        // Both footer frames start hidden and are shown further down only for a day that is
        // already over.
        frameServiTutto.IsVisible = false;
        frameGuardaStatistiche.IsVisible = false;

        // No ranges at all: clear the whole grid and reset lastDraw, so the next day with ranges
        // forces a full rebuild of the rows.
        if (orari == null)
        {
            gridCalendario.RowDefinitions.Clear();
            gridCalendario.Children.Clear();
            lastDraw = false;
            return;
        }

        foreach (var servizioTempo in App.Bottega.ServiziTempi.Keys)
        {
            var opzioni = App.Bottega.ServiziTempi[servizioTempo];

            // Extra services carry their own availability. Each one is merged under a key prefixed
            // with SERVIZIO:, unless a list already exists under that key, so its hours also widen
            // the visible range.
            if (opzioni.IsServizioExtra && !orari.ContainsKey("SERVIZIO:" + servizioTempo))
            {
                orari.Add("SERVIZIO:" + servizioTempo, opzioni.OrariExtra); /*aggiungo anche disponibilita dei servizi extra*/
            }
        }


        // The earliest time starts at 23:55 and the latest at 00:00, so the first non-empty list
        // narrows both. Only the hour and minute of these values are compared, never the date.
        var primoOrario = new DateTime(2023, 7, 16, 23, 55, 0);
        var ultimoOrario = new DateTime(2023, 7, 16, 0, 0, 0);

        bool hasAppointment = false;
        foreach (var list in orari.Values)
        {
            if (list.Count > 0)
            {
                hasAppointment = true;
                // Sorting by From gives the list's first start. The end taken is the To of the
                // range that starts last. Example: lists 09:00-12:00 and 14:00-19:00 plus one
                // starting 08:30 give a range of 08:30 to 19:00.
                var list_ = list.OrderBy(x => x.From).ToList();
                if (primoOrario.Hour > list_.First().From.Hour ||
                    (primoOrario.Hour == list_.First().From.Hour && primoOrario.Minute > list_.First().From.Minute))
                    primoOrario = list_.First().From;

                if (ultimoOrario.Hour < list_.Last().To.Hour ||
                    (ultimoOrario.Hour == list_.Last().To.Hour && ultimoOrario.Minute < list_.Last().To.Minute))
                    ultimoOrario = list_.Last().To;
            }

        }

        // The day counts as finished when data is before today, or when it is today and the
        // current time is past the latest end. In that case the serve-all frame shows if any
        // bookings are loaded, otherwise the statistics frame shows if statistics are enabled.
        // This runs before the empty check below, so it applies even when every list is empty.
        if (DateTime.Today.CompareTo(data) > 0 ||
            (DateTime.Today.CompareTo(data) == 0 && (DateTime.Now.Hour > ultimoOrario.Hour ||
            (DateTime.Now.Hour == ultimoOrario.Hour && DateTime.Now.Minute > ultimoOrario.Minute))))
        {
            if (slotsPrenotazione.Count > 0)
                frameServiTutto.IsVisible = true;
            else
                if (App.Bottega.StatisticheAttive)
                frameGuardaStatistiche.IsVisible = true;
        }

        // Every list is empty: clear the grid the same way as the null case.
        if (hasAppointment == false)
        {
            gridCalendario.RowDefinitions.Clear();
            gridCalendario.Children.Clear();
            lastDraw = false;
            return;
        }


        // The grid skeleton is rebuilt only on the first draw or when the earliest or latest time
        // differs from the last draw. lastPrimoOrario and lastUltimoOrario keep the range the
        // current rows were built for.
        if (lastDraw == false ||
            primoOrario.Hour != lastPrimoOrario.Hour || primoOrario.Minute != lastPrimoOrario.Minute ||
            ultimoOrario.Hour != lastUltimoOrario.Hour || ultimoOrario.Minute != lastUltimoOrario.Minute)
        {
            lastDraw = true;
            lastPrimoOrario = primoOrario;
            lastUltimoOrario = ultimoOrario;

            gridCalendario.RowDefinitions.Clear();
            gridCalendario.Children.Clear();
            int q = 0;
            // One row per five minutes from primoOrario up to, but not including, ultimoOrario,
            // comparing hour and minute only. Example: 08:30 to 12:00 gives 42 rows, with q
            // running from 0 to 41.
            for (var d = primoOrario; (d.Hour < ultimoOrario.Hour || (d.Hour == ultimoOrario.Hour && d.Minute < ultimoOrario.Minute)); d = d.AddMinutes(5))
            {

                var row = new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) };
                gridCalendario.RowDefinitions.Add(row);

                // A time label and a transparent tap frame are added only on minutes divisible by
                // the setting. With 15, labels fall at :00, :15, :30 and :45, counting from the
                // minutes reached by stepping five at a time from primoOrario.
                if (d.Minute % App.Bottega.Settings.MinutiVisualizzazioneRigheCalendario == 0)
                {
                    var lbl = new Label() { Text = d.ToString("HH:mm"), VerticalOptions = LayoutOptions.Start, FontSize = 14 };
                    gridCalendario.Children.Add(lbl, 0, 1, q, q + 1);


                    // Info stores this row's time and its row index q for TapFrameCellaInGriglia,
                    // which receives this frame as the sender.
                    FrameWithInfo f = new FrameWithInfo()
                    {
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Info = new Tuple<DateTime, int>(d, q),
                        Padding = 0
                    };

                    var tap = new TapGestureRecognizer();

                    tap.Tapped += TapFrameCellaInGriglia;
                    f.GestureRecognizers.Add(tap);


                    // The one-pixel gray line at the top of the frame draws the grid line for this
                    // label's time.
                    f.Content = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, HeightRequest = 1, MinimumHeightRequest = 1, BackgroundColor = Color.Gray };

                    // The frame spans every column and setting/5 rows (3 rows for 15 minutes), so
                    // a tap anywhere in that block reaches it.
                    gridCalendario.Children.Add(f, 0, gridCalendario.ColumnDefinitions.Count, q, q + App.Bottega.Settings.MinutiVisualizzazioneRigheCalendario / 5);
                }
                q++; //increase row
            }

            // One gray vertical line per entry in ColumnIndexOperatori, placed in column i*2+1 and
            // spanning every row.
            for (int i = 0; i < ColumnIndexOperatori.Count; i++)
            {
                var vertical = new BoxView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start, WidthRequest = 1, MinimumWidthRequest = 1, BackgroundColor = Color.Gray };
                gridCalendario.Children.Add(vertical, i * 2 + 1, i * 2 + 2, 0, gridCalendario.RowDefinitions.Count);
            }
        }

        // Rebuilt on each draw with every (column, row) cell covered by a placed booking frame.
        hashSetPosXPosY.Clear();

        if (slotsPrenotazione.Count != 0)
            foreach (var slot in slotsPrenotazione)
            {
                int columnIndex = 0;
                // A booking whose Barbiere has no entry in ColumnIndexOperatori is not drawn.
                if (ColumnIndexOperatori.TryGetValue(slot.Barbiere, out columnIndex))
                {
                    // Row offset in five-minute steps from primoOrario. Example: primoOrario 08:30
                    // and a start at 09:15 give (9-8)*12 + (15-30)/5 = 12 - 3 = 9, and 08:30 plus
                    // 9 rows of 5 minutes is 09:15.
                    int rowIndex = (int)(((slot.OraInizio.Hour - primoOrario.Hour) * 12 + (slot.OraInizio.Minute - primoOrario.Minute) / 5)); //idx riga
                    // Duration divided by five minutes, truncated, with a minimum of one cell. A
                    // 45-minute booking covers 9 rows; a 3-minute one covers 1.
                    int numeroCelleInTabella = (int)(slot.OraFine.Subtract(slot.OraInizio).TotalMinutes / 5);

                    if (numeroCelleInTabella < 1)
                        numeroCelleInTabella = 1;

                    float opaque = 1;
                    Color color = Models.Constant.backGroundColor;
                    // Bookings created by the salon get their own color. Served bookings override
                    // either color with semi-transparent gray.
                    if (slot.PrenotazioneCreataDalSalone)
                        color = Color.FromHex("E65BDC");

                    if (slot.Servita)
                    {
                        opaque = 0.7f;
                        color = Color.Gray;
                    }

                    Frame frame = new Frame()
                    {
                        Opacity = opaque,
                        BackgroundColor = color,
                        BorderColor = Color.White,
                        Padding = 5,
                    };

                    var gridFrame = new Grid() { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand };
                    gridFrame.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gridFrame.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    // Name and service labels are hidden for one-cell bookings, leaving only the
                    // start time. The description label shows only when Descrizione has text.
                    gridFrame.Children.Add(new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.Fill,
                        Spacing = 5,
                        Children =
                    {
                        new Label(){Text = slot.OraInizio.ToString("HH:mm"), HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.Start},
                        new Label(){Text = slot.ClienteNomeCompleto.ToUpper(), HorizontalOptions = LayoutOptions.Start,HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, IsVisible = !(numeroCelleInTabella == 1)},
                        new Label(){Text = slot.ServiziPrenotatiString.ToUpper(), HorizontalOptions = LayoutOptions.Start,HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, IsVisible = !(numeroCelleInTabella == 1) },
                        new Label(){Text = "DESCRIZIONE:" + slot.Descrizione, HorizontalOptions = LayoutOptions.Start,HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, FontSize = 11, IsVisible = !string.IsNullOrEmpty(slot.Descrizione) },
                    }
                    }, 0, 0);

                    // Icon row that shares cell (0,0) with the text stack: repeating booking,
                    // moved appointments, client's birthday and booking messages, each added only
                    // when its flag is set.
                    var flexLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };

                    if (slot.Periodico)
                    {
                        flexLayout.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("periodiche100.png"),
                            WidthRequest = 15,
                            HeightRequest = 15,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        });
                    }

                    if (slot.HasAppuntamentiSpostati)
                    {
                        flexLayout.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("warning.png"),
                            WidthRequest = 15,
                            HeightRequest = 15,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        });
                    }

                    if (slot.CompleannoCliente)
                    {
                        flexLayout.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("cake.png"),
                            WidthRequest = 15,
                            HeightRequest = 15,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        });
                    }

                    if (slot.ThereAreMexPrenotazione)
                    {
                        flexLayout.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("book.png"),
                            WidthRequest = 15,
                            HeightRequest = 15,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        });
                    }


                    gridFrame.Children.Add(flexLayout, 0, 0);
                    frame.Content = gridFrame;

                    var tap = new TapGestureRecognizer();
                    // The lambda captures this iteration's slot, so each frame opens the popup for
                    // its own booking. A null result means the popup closed without a choice.
                    tap.Tapped += async (o, e) =>
                      {
                          var x = await Navigation.ShowPopupAsync(new Popup.PopupPrenotazioni(slot));

                          if (x == null)
                              return;

                          // Item1 is passed on as the sender. OnServito and OnEliminato cast it to
                          // Button and read the booking id from CommandParameter, so they find the
                          // booking only when Item1 is such a Button carrying that id.
                          var result = (Tuple<object, Popup.PopupPrenotazioni.Risposte>)x;

                          switch (result.Item2)
                          {
                              case Popup.PopupPrenotazioni.Risposte.Sposta:
                                  {
                                      OnSpostato(result.Item1, e);
                                      break;
                                  }
                              case Popup.PopupPrenotazioni.Risposte.Elimina:
                                  {
                                      OnEliminato(result.Item1, e);
                                      break;
                                  }
                              case Popup.PopupPrenotazioni.Risposte.Servi:
                                  {
                                      OnServito(result.Item1, e);
                                      break;
                                  }
                              case Popup.PopupPrenotazioni.Risposte.Chiama:
                                  {
                                      OnChiama(result.Item1, e);
                                      break;
                                  }
                              case Popup.PopupPrenotazioni.Risposte.ProfiloCliente:
                                  {
                                      LabelCliente_Tapped(result.Item1, e);
                                      break;
                                  }
                              case Popup.PopupPrenotazioni.Risposte.MexPrenotazione:
                                  {
                                      ButtonMexPrenotazione_Clicked(result.Item1, e);
                                      break;
                                  }
                              default:
                                  {
                                      break;
                                  }
                          }
                      };
                    frame.GestureRecognizers.Add(tap);

                    try
                    {
                        // Frames starting at or past the last row are skipped. Any exception
                        // thrown while adding is swallowed, which leaves that booking undrawn and
                        // unrecorded.
                        if (rowIndex < gridCalendario.RowDefinitions.Count)
                        {
                            gridCalendario.Children.Add(frame, columnIndex, columnIndex + 1, rowIndex, rowIndex + numeroCelleInTabella);


                            for(var h = rowIndex; h < rowIndex + numeroCelleInTabella; h++)
                            {
                                var pos = new Tuple<int, int>(columnIndex, h);
                                hashSetPosXPosY.Add(pos);
                            }

                            // Tracked so the next call removes it at the top of this method.
                            ViewPrenotazioniCalendario.Add(frame);
                        }
                    }
                    catch (Exception) { }
                }
            }

        // Red line for the current time, placed with the same row formula as the bookings. It is
        // tracked like a booking frame so the next draw removes it, and any exception from adding
        // it is swallowed.
        if (data == DateTime.Today)
        {
            int rowIndex = (int)(((DateTime.Now.Hour - primoOrario.Hour) * 12 + (DateTime.Now.Minute - primoOrario.Minute) / 5)); //idx riga
            var horizzontal = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, HeightRequest = 1, MinimumHeightRequest = 1, BackgroundColor = Color.Red };
            try
            {
                gridCalendario.Children.Add(horizzontal, 0, gridCalendario.ColumnDefinitions.Count, rowIndex, rowIndex + 1);
                ViewPrenotazioniCalendario.Add(horizzontal);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Opens the detail page of the first booking whose Id matches the button's CommandParameter;
    /// with no match nothing happens.
    /// </summary>
    async void OnInfo(object sender, EventArgs e)
    {
        var id = (sender as Button).CommandParameter as string;

        foreach (var slot in slotsPrenotazione)
        {
            if (slot.Id == id)
            {
                await Navigation.PushAsync(new PrenotazionePage(slot));
                break;
            }
        }
    }

    /// <summary>
    /// Marks a booking as served. The steps run in this order: find the slot, stop if another
    /// operation is running, refuse bookings already served, ask for confirmation, and only then
    /// set operazioneInAtto. Every later path that completes clears that flag before reloading the
    /// day.
    /// </summary>
    async void OnServito(object sender, EventArgs e)
    {
        var id = (sender as Button).CommandParameter as string;

        SlotPrenotazione slotPrenotazione = null;

        foreach (var slotbottega in slotsPrenotazione)
        {
            if (slotbottega.Id == id)
            {
                slotPrenotazione = slotbottega;
                break;
            }
        }

        if (slotPrenotazione == null)
            return;

        if (operazioneInAtto)
            return;

        if (slotPrenotazione.Servita)
        {
            await DisplayAlert("Attenzione", "Appuntamento già servito!", "Ok");
            return;
        }

        if (!await DisplayAlert("Attenzione", "Sei sicuro di aver servito questa prenotazione?", "Si", "No"))
        {
            return;
        }
        operazioneInAtto = true;

        // Both card and cash payments start at zero. DataPeriodico is the booking's own start
        // date.
        barberbooking.DomainStandard.JSONModel.CheckoutPrenotazioneModel checkoutItem = new barberbooking.DomainStandard.JSONModel.CheckoutPrenotazioneModel()
        {
            Id = id,
            UsernameBottega = slotPrenotazione.Bottega,
            Periodico = slotPrenotazione.Periodico,
            DataPeriodico = slotPrenotazione.OraInizio.Date,
            CifrePagamenti = new barberbooking.DomainStandard.JSONModel.CifrePagamento() { Carta = 0, Contanti = 0 }
        };

        // With priced checkout, the checkout page receives the model, the slot, barbieriAccount
        // and ServiziTempi. PushAsync completes once the page is shown, so the flag reset and the
        // reload happen right away rather than after checkout.
        if (App.Bottega.Settings.ServitoConPrezzi)
        {
            await Navigation.PushAsync(new Checkout.CheckoutServiziPage(checkoutItem, slotPrenotazione, barbieriAccount, App.Bottega.ServiziTempi));
            operazioneInAtto = false;
            await ModificaData(data);
            return;
        }
        else
        {
            // Without prices, every booked service is recorded as done by the booking's own
            // barber.
            checkoutItem.Servizi = slotPrenotazione.ServiziPrenotati.Select(x => new barberbooking.DomainStandard.JSONModel.ServizioOperatore()
            {
                Servizio = x,
                Operatore = slotPrenotazione.Barbiere
            }).ToList();
        }

        // This products step is reached only when prices are off. It hands the model, services
        // already filled, to the products page and returns the same way as the priced path.
        if (App.Bottega.Settings.ServitoConProdotti)
        {
            await Navigation.PushAsync(new Checkout.CheckoutProdottiPage(checkoutItem));
            operazioneInAtto = false;
            await ModificaData(data);
            return;
        }
        {
            checkoutItem.Prodotti = new List<barberbooking.DomainStandard.JSONModel.ProdottoQuantita>();
        }

        // Direct checkout request, used only when neither pricing nor products are enabled.
        var result = await App.RestService.CheckoutPrenotazione(checkoutItem);

        switch (result.StatusCode)
        {
            // Unauthorized and PaymentRequired show nothing here. Status codes not listed also end
            // up at the reset and reload below.
            case HttpStatusCode.Unauthorized:
            case HttpStatusCode.PaymentRequired:
                break;
            case HttpStatusCode.OK:
                {
                    // The third booking served in a session asks a shop that has not answered yet
                    // to rate the app.
                    if (++contatoreRecensisci == 3 && !App.DBService.GetRecensito())
                        Navigation.ShowPopup(new Popup.PopupRecensione());

                    // The OK body may flag that the client reached a points threshold and may list
                    // stock items below their threshold. Each adds one line, and the warning popup
                    // appears only if at least one line was built.
                    var responseObject = Models.Utili.DeserializeJSON<barberbooking.DomainStandard.JSONModel.CheckoutPrenotazioneResponseModel>(await result.Content.ReadAsStringAsync());

                    string text = "";

                    if (responseObject.AlertSogliaPunti)
                    {
                        text += "Il cliente ha raggiunto: " + responseObject.PuntiCliente.ToString() + " punti." + Environment.NewLine;
                    }

                    if(responseObject.AlertSogliaMagazzino != null)
                    foreach(var alertMagazzino in responseObject.AlertSogliaMagazzino)
                        {
                            text += alertMagazzino + " sotto soglia!" + Environment.NewLine;
                        }

                    if (string.IsNullOrEmpty(text))
                        break;


                    Navigation.ShowPopup(new Popup.PopupWarning(text, true));
                }
                break;
            case HttpStatusCode.NotFound:
                await DisplayAlert("Attenzione", "La prenotazione è stata eliminata o il cliente è già stato servito!", "Ok");
                break;
            case HttpStatusCode.Forbidden:
                await DisplayAlert("Attenzione", "Non hai i permessi per effettuare questa operazione!", "Ok");
                break;
            case HttpStatusCode.BadRequest:
                await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                break;
            case HttpStatusCode.Gone:
                await DisplayAlert("Attenzione", "Prenotazione già servita!", "Ok");
                break;
        }
        // Reset and reload after every response, so the calendar shows the server's current state.
        operazioneInAtto = false;
        await ModificaData(data);
    }

    /// <summary>
    /// Deletes a booking after confirmation, using the same lookup and operazioneInAtto guard as
    /// OnServito.
    /// </summary>
    async void OnEliminato(object sender, EventArgs e)
    {
        var id = (sender as Button).CommandParameter as string;

        SlotPrenotazione slotPrenotazione = null;

        foreach (var slot in slotsPrenotazione)
        {
            if (slot.Id == id)
            {
                slotPrenotazione = slot;
                break;
            }
        }

        if (slotPrenotazione == null)
            return;

        if (operazioneInAtto)
            return;

        if (!await DisplayAlert("Attenzione", "Sei sicuro di voler eliminare questa prenotazione?", "Si", "No"))
        {
            return;
        }

        // The text typed here is sent to the client as Notifica. The delete goes ahead even if the
        // prompt is cancelled.
        string text = await DisplayPromptAsync("Attenzione!", "Inserisci un messaggio da inviare al cliente per informarlo:" + Environment.NewLine, "Invia", "Cancel");

        operazioneInAtto = true;

        // DataPeriodico here is the calendar's current day, not the slot's start date as in
        // OnServito.
        var result = await App.RestService.DeletePrenotazioneBottega(new DeletePrenotazioneBottegaModel()
        {
            IdSlot = id,
            UsernameBottega = slotPrenotazione.Bottega,
            Periodico = slotPrenotazione.Periodico,
            DataPeriodico = data,
            Notifica = text
        });

        // OK, Unauthorized and PaymentRequired show no alert. In every case the flag is cleared
        // and the day reloaded.
        switch (result.StatusCode)
        {
            case HttpStatusCode.NotFound:
                await DisplayAlert("Attenzione", "La prenotazione sembra non esistere nel database.", "Ok");
                break;
            case HttpStatusCode.Forbidden:
                await DisplayAlert("Attenzione", "Non hai i permessi per effettuare questa operazione!", "Ok");
                break;
            case HttpStatusCode.BadRequest:
                await DisplayAlert("Attenzione", "Qualcosa è andata storto!", "Ok");
                break;
            case HttpStatusCode.OK:
            case HttpStatusCode.Unauthorized:
            case HttpStatusCode.PaymentRequired:
                break;
        }
        operazioneInAtto = false;

        await ModificaData(data);
    }
}
