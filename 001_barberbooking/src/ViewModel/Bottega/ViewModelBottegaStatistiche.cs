/*
 * Turns statistics into name/value lists for charts. These cover per-barber and per-service counts
 * and takings, cash against card, a total, and weekday takings split before and after a date. The
 * two ResetStatistiche overloads fill separate property sets. The constructor taking
 * StatisticheReturnModel runs only the summary overload, so the weekday lists stay null until the
 * list overload is called.
 */
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace barberbooking.ViewModel.Bottega
{
    public class ViewModelBottegaStatistiche
    {
        /// <summary>
        /// Read-only label and value pair, used as one chart point.
        /// </summary>
        public class NomeValore<T>
        {
            public string Nome { get; }
            public T Valore { get; }

            public NomeValore(string nome, T valore)
            {
                this.Nome = nome;
                this.Valore = valore;
            }
        }

        public List<NomeValore<int>> BarbieriOccorrenze { get; set; }
        public List<NomeValore<float>> BarbieriFatturato { get; set; }
        public List<NomeValore<int>> ServiziOccorrenze { get; set; }
        public List<NomeValore<float>> ServiziFatturato { get; set; }
        public List<NomeValore<float>> GiorniSettimanaliFatturato { get; set; }
        public List<NomeValore<float>> GiorniSettimanaliFatturatoPrecedente { get; set; }
        public bool ContanteCartaVisible { get; set; }
        public List<NomeValore<float>> ContanteCarta { get; set; }
        public string TotaleString { get; set; }

        public ViewModelBottegaStatistiche(StatisticheReturnModel statistiche)
        {
            ResetStatistiche(statistiche);
        }

        public ViewModelBottegaStatistiche()
        { }

        /// <summary>
        /// Filters by barber and sums Prezzo per weekday. Entries starting at or after data go to
        /// the current week, and earlier entries go to the previous one.
        /// </summary>
        public void ResetStatistiche(List<Statistica> statistiche, DateTime data, string operatore)
        {
            GiorniSettimanaliFatturato = new List<NomeValore<float>>();
            GiorniSettimanaliFatturatoPrecedente = new List<NomeValore<float>>();
            Dictionary<DayOfWeek, float> fatturatoGiorniSettimana = new Dictionary<DayOfWeek, float>();
            Dictionary<DayOfWeek, float> fatturatoGiorniSettimanaPrecedente = new Dictionary<DayOfWeek, float>();

            // i % 7 runs 1..6 then 0, so the keys are inserted Monday first and Sunday last. Every
            // weekday starts at zero, so days without bookings still appear.
            for (int i = 1; i < 8; ++i)
            {
                fatturatoGiorniSettimana.Add((DayOfWeek)(i % 7), 0f);
                fatturatoGiorniSettimanaPrecedente.Add((DayOfWeek)(i % 7), 0f);
            }

            // A null or empty operator includes every barber.
            bool operatoreIsNull = String.IsNullOrEmpty(operatore);

            foreach (var s in statistiche)
            {
                if (operatoreIsNull || s.UsernameBarbiere == operatore)
                {
                    // With data on Monday 00:00, a booking on the preceding Sunday falls in the
                    // previous-week dictionary.
                    if (s.OraInizio.CompareTo(data) >= 0)
                        fatturatoGiorniSettimana[s.OraInizio.DayOfWeek] += s.Prezzo;
                    else
                        fatturatoGiorniSettimanaPrecedente[s.OraInizio.DayOfWeek] += s.Prezzo;
                }
            }

            foreach(var day in fatturatoGiorniSettimana.Keys)
            {
                // Day names come from the Italian culture, matching the Italian labels used
                // elsewhere.
                string dayName = new CultureInfo("it-IT").DateTimeFormat.GetDayName(day);
                GiorniSettimanaliFatturato.Add(new NomeValore<float>(dayName, fatturatoGiorniSettimana[day]));
                GiorniSettimanaliFatturatoPrecedente.Add(new NomeValore<float>(dayName, fatturatoGiorniSettimanaPrecedente[day]));
            }
        }


        public void ResetStatistiche(StatisticheReturnModel statistiche)
        {
            BarbieriOccorrenze = new List<NomeValore<int>>();
            BarbieriFatturato = new List<NomeValore<float>>();

            // Barbers with zero occurrences are dropped from both lists together, keeping the two
            // lists aligned.
            foreach (var map in statistiche.barbieriOccorrenzeFatturato)
            {
                if (map.Value.Occorrenze != 0)
                {
                    BarbieriOccorrenze.Add(new NomeValore<int>(map.Key, map.Value.Occorrenze));
                    BarbieriFatturato.Add(new NomeValore<float>(map.Key, map.Value.Fatturato));
                }
            }

            ServiziOccorrenze = new List<NomeValore<int>>();
            ServiziFatturato = new List<NomeValore<float>>();
            foreach (var map in statistiche.serviziOccorrenzeFatturato)
            {
                // An empty or null service name is labelled "Non registrato".
                ServiziOccorrenze.Add(new NomeValore<int>(String.IsNullOrEmpty(map.Key) ? "Non registrato" : map.Key, map.Value.Occorrenze));
                ServiziFatturato.Add(new NomeValore<float>(String.IsNullOrEmpty(map.Key) ? "Non registrato" : map.Key, map.Value.Fatturato));
            }

            // Each list is sorted ascending on its own values, so the count list and the takings
            // list may end up in different orders.
            ServiziOccorrenze = ServiziOccorrenze.OrderBy(x => x.Valore).ToList();
            ServiziFatturato = ServiziFatturato.OrderBy(x => x.Valore).ToList();

            // The cash/card chart shows only when both totals are at least 1.
            ContanteCartaVisible = statistiche.totaleContanti >= 1f && statistiche.totaleCarta >= 1f ? true : false;
            ContanteCarta = new List<NomeValore<float>>();
            ContanteCarta.Add(new NomeValore<float>("Contante", statistiche.totaleContanti));
            ContanteCarta.Add(new NomeValore<float>("Carta", statistiche.totaleCarta));

            // Sums takings of the listed barbers only, since zero-occurrence barbers were filtered
            // out. It is formatted with the current culture.
            TotaleString = BarbieriFatturato.Sum(x => x.Valore).ToString();
        }
    }
}
