/*
 * Lets the user edit one barber's holiday days and then save the changes to the server and to the
 * cached App.Bottega.Ferie dictionary. The page keeps three sets: the days it shows, the days
 * added and the days removed since it opened. The add-range and remove-day handlers update all
 * three sets together. On save, the added days are sent first, then the removed days, and the
 * cache is overwritten only if both requests succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Popup;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaFerieBarbiere : ContentPage
    {
        /// <summary>
        /// Barber key, used as the page title, as the Ferie dictionary key and in both requests.
        /// </summary>
        private readonly string _barbiere;

        /// <summary>
        /// Days shown in the list; on a successful save they replace the barber's cached entry.
        /// </summary>
        private HashSet<DateTime> ferie = new HashSet<DateTime>();

        /// <summary>
        /// Days to send as additions. The two handlers keep this set and ferieEliminate disjoint,
        /// so a day added and then removed ends up only in the other set.
        /// </summary>
        private HashSet<DateTime> ferieAggiunte = new HashSet<DateTime>();

        private HashSet<DateTime> ferieEliminate = new HashSet<DateTime>();

        public BottegaFerieBarbiere(string barbiere)
        {
            _barbiere = barbiere;

            InitializeComponent();

            Inizializzazione();
        }



        private void Inizializzazione()
        {
            Title = _barbiere;

            // With no cached entry, ferie stays empty, but days added later still go into it.
            if (App.Bottega.Ferie.TryGetValue(_barbiere, out List<DateTime> dateList))
            {
                // Keeps only days from today's midnight onward, so past days are also missing from
                // the cache after a save.
                ferie = new HashSet<DateTime>((from x in dateList
                                               where x.CompareTo(new DateTime(DateTime.Today.Year,DateTime.Today.Month,DateTime.Today.Day)) >= 0
                                               orderby x
                                               select x).ToList());

                listView.ItemsSource = ferie;
            }
            else
            {
                listView.ItemsSource = new List<string>();
            }
        }

        private void ButtonRemove_Clicked(object sender, EventArgs e)
        {
            DateTime day = (DateTime)((Button)sender).CommandParameter;

            ferie.Remove(day);
            ferieAggiunte.Remove(day);
            ferieEliminate.Add(day);

            // Assigning a different source first makes the next assignment a real change, so the
            // list re-reads the edited set.
            listView.ItemsSource = new List<string>();
            listView.ItemsSource = ferie;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            DateTime dateDateFine = datePicker_Fine.Date;
            // The time of day is ignored because only .Date values are compared.
            if (dateDateFine.CompareTo(datePicker_Inizio.Date) < 0)
            {
                await DisplayAlert("Attenzione", "La data di fine delle ferie deve essere uguale o successiva alla data iniziale!", "Ok");
                return;
            }

            dateDateFine = datePicker_Fine.Date;
            // For example, a start of 10 Jan allows an end up to 10 Apr; 11 Apr is rejected.
            if (dateDateFine.CompareTo(datePicker_Inizio.Date.AddMonths(3)) > 0)
            {
                await DisplayAlert("Attenzione", "Per aggiungere più di 3 mesi di ferie, aggiungile in due passaggi", "Ok");
                return;
            }

            // Both ends are included, so 1–3 Mar adds three days. Days already in the set are not
            // duplicated.
            for( DateTime iterDate = datePicker_Inizio.Date; iterDate.CompareTo(datePicker_Fine.Date) <=0; iterDate = iterDate.AddDays(1))
            {
                ferie.Add(iterDate);
                ferieAggiunte.Add(iterDate);
                // Stops a re-added day from also being sent for deletion.
                ferieEliminate.Remove(iterDate);
            }            

            listView.ItemsSource = new List<string>();
            listView.ItemsSource = ferie.OrderBy(x => x);            
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            bool fallimentoAdd = false;
            bool fallimentoDel = false;

            #region AggiungiFerie
            if (ferieAggiunte.Count > 0)
            {
                string notifica = "";
                bool spostaPrenotazioni = false;
                string usernameBarbiereSpostaA = "";
                // Cancelling at any prompt returns before any request is sent, so the page stays
                // open with the pending sets unchanged.
                if (await DisplayAlert("Attenzione", "Vuoi spostare le prenotazioni a un altro operatore?", "Si", "No"))
                {
                    spostaPrenotazioni = true;
                    // The action sheet returns the cancel button's text when the user cancels,
                    // which is why "Annulla" is checked.
                    usernameBarbiereSpostaA = await this.DisplayActionSheet("Seleziona l'operatore a cui spostare le prenotazioni", "Annulla", null, App.Bottega.Barbieri.ToArray());
                    if (string.IsNullOrEmpty(usernameBarbiereSpostaA) || usernameBarbiereSpostaA == "Annulla")
                    {
                        return;
                    }
                }
                else
                {
                    var confirm = await this.Navigation.ShowPopupAsync(new PopupWarning("")) as PopupWarning.WarningResult;
                    if (confirm == null || !confirm.Ok)
                    {
                        return;
                    }

                    notifica = await this.DisplayPromptAsync("Messaggio", "Inserisci una notifica da inviare ai clienti per le prenotazioni eliminate.");
                    // Null means the prompt was cancelled; empty text is accepted and sent as the
                    // message.
                    if (notifica == null)
                    {
                        return;
                    }
                }

                AddFerieModel model = new AddFerieModel()
                {
                    Barbiere = _barbiere,
                    GiorniFerie = ferieAggiunte.ToList(),
                    Messaggio = notifica,
                    SpostaPrenotazioni = spostaPrenotazioni,
                    SpostaA = usernameBarbiereSpostaA
                };

                var Response = await App.RestService.AddFerie(model);
                if (Response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Successo", "Ferie aggiunte con successo!", "Ok");
                }
                else
                {
                    fallimentoAdd = true;
                }
            }
            #endregion

            #region EliminaFerie
            // Runs whether or not the addition request succeeded, reusing the same model type with
            // only the barber and the days.
            if (ferieEliminate.Count > 0)
            {
                AddFerieModel model = new AddFerieModel()
                {
                    Barbiere = _barbiere,
                    GiorniFerie = ferieEliminate.ToList()
                };

                var Response = await App.RestService.DeleteFerie(model);
                if (Response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Successo", "Ferie eliminate con successo!", "Ok");
                }
                else
                {
                    fallimentoDel = true;
                }
            }
            #endregion

            // If either request failed, the cache keeps its old dates.
            if (fallimentoAdd || fallimentoDel)
            {
                await DisplayAlert("Attenzione", "Sembra che qualcosa sia andato storto! Riprova!", "Ok");
            }
            else
            {
                // Overwrites the existing entry or creates one for a barber who had none.
                if (App.Bottega.Ferie.TryGetValue(_barbiere, out _))
                {
                    App.Bottega.Ferie[_barbiere] = ferie.ToList();
                }
                else
                {
                    App.Bottega.Ferie.Add(_barbiere, ferie.ToList());
                }                
            }

            // The page closes in both cases, and the pending changes are dropped with it.
            await this.Navigation.PopAsync();
        }
    }
}
