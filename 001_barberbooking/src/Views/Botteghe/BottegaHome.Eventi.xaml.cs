/*
 * Event handlers for the shop owner's home page: they act on the day's booking slots, the day
 * picker, photo posts and the calendar grid. Slot handlers get the slot Id from the tapped
 * control's CommandParameter, look it up in slotsPrenotazione, call App.RestService and report
 * failures with Italian alerts. Several handlers share the operazioneInAtto flag, which blocks a
 * second operation while one is running, and call ModificaData with the current date afterwards.
 * In calendar view, tapping a grid cell adds temporary "+ Prenotazione" frames, kept in
 * framesNuovaPrenotazione, and tapping one of those opens the booking page for that operator and
 * time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Timers;
using BarberBooking;
using barberbooking.Data;
using barberbooking.Models;
using barberbooking.Popup;
using barberbooking.Views.Botteghe.Profilo;
using barberbooking.Views.Clienti;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using DevExpress.XamarinForms.Charts;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FileResult = Xamarin.Essentials.FileResult;

namespace barberbooking.Views.Botteghe
{
    public partial class BottegaHome : ContentPage
    {
        private async void OnChiama(object sender, EventArgs e)
        {
            // The button's CommandParameter carries the slot Id. A linear search follows, and if
            // no slot in slotsPrenotazione matches, the handler returns without any message.
            string idSlot = (sender as Button).CommandParameter as string;
            SlotPrenotazione slot = null;
            foreach(SlotPrenotazione s in slotsPrenotazione)
            {
                if(s.Id == idSlot)
                {
                    slot = s;
                    break;
                }
            }
            if(slot is null) { return; }
            // The slot stores only the customer's username, so the full user record is fetched to
            // get the phone number.
            HttpResponseMessage response1 = await App.RestService.GetUtente(slot.ClienteUsername);
            if (response1.IsSuccessStatusCode)
            {
                string content = await response1.Content.ReadAsStringAsync();
                Utente cliente = Utili.DeserializeJSON<Utente>(content);
                try
                {
                    // FeatureNotSupportedException, raised on devices that cannot dial, gets its
                    // own message. Any other exception gets the generic alert.
                    PhoneDialer.Open(cliente.Telefono);
                }
                catch (FeatureNotSupportedException)
                {
                    await DisplayAlert("Attenzione!", "Il dispositivo in uso non supporta le chiamate", "Ok");
                }
                catch (Exception)
                {
                    await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
                }
            }
            else
            {
                await DisplayAlert("Attenzione!", "Qualcosa è andato storto", "Ok");
            }
        }

        private async void OnSpostato(object sender, EventArgs e)
        {
            string idSlot = (sender as Button).CommandParameter as string;
            SlotPrenotazione slotPrenotazione = null;
            foreach (SlotPrenotazione s in slotsPrenotazione)
            {
                if (s.Id == idSlot)
                {
                    slotPrenotazione = s;
                    break;
                }
            }
            if (slotPrenotazione is null) { return; }
            // The flag is checked here but set only after the user confirms. Cancelling at the
            // prompt therefore leaves it untouched.
            if (operazioneInAtto) { return; }
            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler spostare questa prenotazione?", "Si", "No"))
            {
                return;
            }
            operazioneInAtto = true;
            // Null means the popup was dismissed. True sends the user to choose a new time. False
            // is treated as an edit already done: it shows a success alert and calls ModificaData.
            object result = await Navigation.ShowPopupAsync(new PopupSpostaPrenotazione(slotPrenotazione, App.Bottega.Barbieri));
            if (result is null)
            {
                operazioneInAtto = false;
                return;
            }
            if ((bool)result)
            {
                // The original length is kept for the new booking. For example, 10:00 to 10:45
                // gives 45 minutes, passed as an int.
                TimeSpan t = slotPrenotazione.OraFine.Subtract(slotPrenotazione.OraInizio);
                await Navigation.PushAsync(new ClientePrenota2(App.Bottega, data.Date, (int)t.TotalMinutes, slotPrenotazione));
            }
            else
            {
                await DisplayAlert("Fatto!", "Prenotazione modificata con successo!", "Ok");
                await ModificaData(data);
            }
            operazioneInAtto = false;
        }

        private async void ButtonSlots_Clicked(object sender, EventArgs e)
        {
            // A null result from GetOrari means no slots were created for that day, so the slot
            // page is not opened.
            if (App.Bottega.GetOrari(data) != null)
            {
                await Navigation.PushAsync(new ClientePrenota(App.Bottega, data.Date));
            }
            else
            {
                // The "d" format prints the short date pattern of the current culture.
                await DisplayAlert("Attenzione", "Nel giorno '" + data.ToString("d") + "' non hai creato alcuno slot!", "Ok");
            }
        }

        private void TapGestureRecognizerLabelGiorno_Tapped(object sender, EventArgs e)
        {
            // The picker is normally hidden. It is made visible just long enough for Focus to open
            // its native dialog, then hidden again.
            datePickerData.IsVisible = true;
            datePickerData.Focus();
            datePickerData.IsVisible = false;
        }

        private async void ButtonCode_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CodePage(data));
        }

        private async void ButtonSlotGiorno_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaSlotGiorno(data));
        }

        private async void NewPostClicked(object sender, EventArgs e)
        {
            try
            {
                // PickPhotoAsync returns null when the user cancels, and nothing is uploaded in
                // that case.
                FileResult image = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Aggiungi per il post" });
                if (!(image is null))
                {
                    ImageToJpg imageToJpg = DependencyService.Get<ImageToJpg>();
                    Stream stream = await image.OpenReadAsync();
                    // The photo is re-encoded by the platform-specific ImageToJpg service before
                    // upload.
                    Stream stream0 = imageToJpg.GetStream(stream, 90, 2048);
                    byte[] binaryStream = new byte[stream0.Length];
                    // Position is reset because the returned stream may be positioned at its end.
                    // The bytes are then copied into an array sized to its Length.
                    stream0.Position = 0;
                    stream0.Read(binaryStream, 0, binaryStream.Length);
                    // The Post holds only the shop's username. The image bytes travel beside it in
                    // AddPostModel.
                    Post post = new Post
                    {
                        UsernameBottega = App.Utente.Username,
                    };
                    HttpResponseMessage response = await App.RestService.AddPost(new AddPostModel { Post = post, ContenutoPost = binaryStream });
                    if (response.IsSuccessStatusCode)
                    {
                        await DisplayAlert("Successo", "Post creato con successo!", "Ok");
                    }
                    else
                    {
                        // HTTP 413 becomes ArgumentOutOfRangeException and any other failure
                        // becomes InvalidOperationException. Both land in the general catch below
                        // and show the same alert.
                        if(response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception ex)
            {
                // Feature and permission exceptions are swallowed above with no message.
                // Everything else is written to debug output and shown as a generic alert.
                Debug.WriteLine(ex);
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
            }
        }

        private async void ButtonFrameData_Tapped(object sender, EventArgs e)
        {
            // The date button carries its DateTime boxed in CommandParameter, unboxed here before
            // switching the displayed day.
            DateTime t = (DateTime)((sender as Button).CommandParameter as Object);
            await ModificaData(t);
        }

        private async void FramePaga_Tapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://www.barbershop.example/prezzi/");
        }

        private async void FrameGuardaStatistiche_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BottegaStatisticheSettimanali());
        }

        private async void FrameServiTutto_Tapped(object sender, EventArgs e)
        {
            if (operazioneInAtto) { return; }
            if (!await DisplayAlert("Attenzione", "Sei sicuro di voler servire tutte le prenotazioni del giorno?", "Si", "No"))
            {
                return;
            }
            operazioneInAtto = true;
            // A single server call marks every booking of the displayed day as served.
            HttpResponseMessage response = await App.RestService.ServitePrenotazioniGiorno(data);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Attenzione", "Qualcosa è andato storto!", "Ok");
            }
            // The flag is cleared and the day reloaded whether or not the call succeeded.
            operazioneInAtto = false;
            await ModificaData(data);
        }

        private async void LabelCliente_Tapped(object sender, EventArgs e)
        {
            if (operazioneInAtto) { return; }
            operazioneInAtto = true;
            // The username comes from the first gesture recognizer on the label, so that
            // recognizer must be a TapGestureRecognizer at index 0.
            string usernameCliente = ((sender as Label).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string;
            HttpResponseMessage response = await App.RestService.GetMyCliente(usernameCliente);
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                Cliente cliente = Utili.DeserializeJSON<Cliente>(content);
                // If the customer record deserializes to null, the flag is cleared and no page is
                // opened.
                if(cliente is null) { operazioneInAtto = false; return; }
                response = await App.RestService.GetUtente(usernameCliente);
                if (response.IsSuccessStatusCode)
                {
                    content = await response.Content.ReadAsStringAsync();
                    Utente utente = Utili.DeserializeJSON<Utente>(content);
                    // The flag is cleared before pushing the profile page. The reset below also
                    // covers both failed-response paths.
                    operazioneInAtto = false;
                    await Navigation.PushAsync(new ClienteProfilo(utente, cliente));
                }
            }
            operazioneInAtto = false;
        }

        private async void ButtonRicercaPrenotazioni_Clicked(object sender, EventArgs e)
        {
            // DisplayPromptAsync returns null on cancel, and an empty entry is treated the same
            // way: no search is run.
            string chiave = await DisplayPromptAsync("Ricerca prenotazione", "Inserisci nome da ricercare", "Avanti", "Annulla");
            if (string.IsNullOrEmpty(chiave))
            {
                return;
            }
            await Navigation.PushAsync(new RicercaPrenotazioni(chiave));
        }

        private void ButtonCalendario_Clicked(object sender, EventArgs e)
        {
            // On UWP the button does nothing, so the view stays as it is.
            if (Device.RuntimePlatform == "UWP") { return; }
            if (visualizzazione == Visualizzazione.Lista)
            {
                ChangeVisualizzazione(Visualizzazione.Calendario);
            }
            else if (visualizzazione == Visualizzazione.Calendario)
            {
                ChangeVisualizzazione(Visualizzazione.Lista);
            }
        }

        private void ChangeVisualizzazione(Visualizzazione visualizzazioneVoluta)
        {
            // Any value other than Lista is handled as Calendario. The icon then shows a calendar
            // in list mode and a back arrow in calendar mode.
            if (visualizzazioneVoluta == Visualizzazione.Lista)
            {
                visualizzazione = Visualizzazione.Lista;
                listView.IsVisible = true;
                scrollCalendario.IsVisible = false;
                imageCalendario.Source = ImageSource.FromFile("date_range_black_24dp.png");
            }
            else
            {
                visualizzazione = Visualizzazione.Calendario;
                listView.IsVisible = false;
                scrollCalendario.IsVisible = true;
                imageCalendario.Source = ImageSource.FromFile("back48.png");
            }
        }

        private void TapFrameCellaInGriglia(object sender, EventArgs e)
        {
            // While placeholder frames are shown, a tap only removes them. A second tap is needed
            // to place new ones.
            if (EliminaPiuPrenotazione()) { return; }
            // Info holds the row's time and its grid row index.
            Tuple<DateTime, int> t = (Tuple<DateTime, int>)(sender as FrameWithInfo).Info;
            int posY = t.Item2;
            // Operator columns sit at even indices 2, 4, … up to twice the operator count; with 3
            // operators they are 2, 4 and 6. A placeholder is added only if hashSetPosXPosY
            // contains neither this row nor the next one for that column.
            for (int posX = 2; posX <= ColumnIndexOperatori.Count * 2; posX += 2)
            {
                if (!hashSetPosXPosY.Contains(new Tuple<int, int>(posX, posY)) && !hashSetPosXPosY.Contains(new Tuple<int, int>(posX, posY + 1)))
                {
                    FrameWithInfo frame = new FrameWithInfo
                    {
                        VerticalOptions = LayoutOptions.Fill,
                        HorizontalOptions = LayoutOptions.Fill,
                        BackgroundColor = Color.Transparent,
                        Info = new Tuple<DateTime, int>(t.Item1, posX),
                        BorderColor = Color.LightGreen,
                        Padding = 0,
                    };
                    frame.Content = new Label
                    {
                        Text = "+ Prenotazione",
                        FontSize = 18,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    tap.Tapped += TapFrameNuovaPrenotazione;
                    frame.GestureRecognizers.Add(tap);
                    // The frame covers column posX and MinutiVisualizzazioneRigheCalendario / 5
                    // rows from posY, using integer division. A setting of 30 gives 6 rows; 12
                    // gives 2.
                    gridCalendario.Children.Add(frame, posX, posX + 1, posY,
                        posY + App.Bottega.Settings.MinutiVisualizzazioneRigheCalendario / 5);
                    framesNuovaPrenotazione.Add(frame);
                }
            }
        }

        private bool EliminaPiuPrenotazione()
        {
            // Returns true only when placeholders existed and were removed from the grid and the
            // list.
            if(framesNuovaPrenotazione.Count > 0)
            {
                foreach(Frame frame in framesNuovaPrenotazione)
                {
                    gridCalendario.Children.Remove(frame);
                }
                framesNuovaPrenotazione.Clear();
                return true;
            }
            return false;
        }

        private void ButtonMexPrenotazione_Clicked(object sender, EventArgs e)
        {
            // The slot Id comes from the image's first tap recognizer. PushAsync is not awaited.
            string idSlot = ((sender as Xamarin.Forms.Image).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string;
            Navigation.PushAsync(new BottegaMexPrenotazionePage(idSlot));
        }

        private void TapFrameNuovaPrenotazione(object sender, EventArgs e)
        {
            Tuple<DateTime, int> info = (Tuple<DateTime, int>)(sender as FrameWithInfo).Info;
            // The date comes from the displayed day and the time from the tapped row; seconds are
            // set to zero.
            DateTime dataOraSelezionata = new DateTime(data.Year, data.Month, data.Day, info.Item1.Hour, info.Item1.Minute, 0);
            string operatoreSelezionato = "";
            // Reverse lookup in ColumnIndexOperatori from column index to operator name. With no
            // match the name stays empty.
            foreach (string operatore in ColumnIndexOperatori.Keys)
            {
                if (ColumnIndexOperatori[operatore] == info.Item2)
                {
                    operatoreSelezionato = operatore;
                    break;
                }
            }
            Navigation.PushAsync(new ClientePrenota(App.Bottega, operatoreSelezionato, dataOraSelezionata));
            // The placeholders are removed once navigation has been started.
            EliminaPiuPrenotazione();
        }


    }
}
