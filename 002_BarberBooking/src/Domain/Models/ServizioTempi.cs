using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    // Il valore è in minuti: Es: CapoBarba 45min
    public class ServizioTempi
    {
        /// <summary>
        /// Service settings of a shop, keyed by service name in Bottega.ServiziTempi.
        /// </summary>
        public bool NonVisibile { get; set; }
        public bool NonEffettuato { get; set; }
        public int ImageNumber { get; set; }
        public string Descrizione { get; set; }
        public string PrezzoString { get; set; }
        public float Prezzo { get; set; }
        /// <summary>
        /// Minutes the service takes, keyed by barber username.
        /// </summary>
        public Dictionary<string, int> BarbieriTempoMinuti { get; set; }
        /// <summary>
        /// Per-date overrides of the per-barber durations.
        /// </summary>
        public List<AtypicalServiceTime> GiorniAtipiciBarbieriTempoMinuti { get; set; }
        public List<string> GiorniSettimanaNonEffettuato { get; set; }
        public Dictionary<string, List<string>> GiorniSettimanaNonEffettuatoDaOperatore { get; set; }

        public bool IsNovita { get; set; }
        public bool IsPromo { get; set; }
        public string ImageURL { get; set; }
        //gestisce la scelta dei giorni a orari extra
        public bool IsServizioExtra { get; set; }
        public List<DateFromTo> OrariExtra { get; set; }

        public bool IsBundle { get; set; }
        public List<string> NomeServiziBundle { get; set; }

        public AlgoritmoBundle AlgoritmoBundle { get; set; }

        /// <summary>
        /// Allowed only as multiples of 5, 10, 15 or 30 minutes.
        /// </summary>
        public int MaxMinutiStacco { get; set; } // Come unità di tempo può essere messo solo in possibili multipli di [5][10][15][30]


        // Se chiesto "Che servizi avete", tutti i servizi mostrati nella bottega sono quelli dove NonVisible = False



        public ServizioTempi()
        {
            // Every collection starts empty so that callers can add to it without null checks.
            BarbieriTempoMinuti = new Dictionary<string, int>();
            GiorniAtipiciBarbieriTempoMinuti = new List<AtypicalServiceTime>();
            GiorniSettimanaNonEffettuato = new List<string>();
            GiorniSettimanaNonEffettuatoDaOperatore = new Dictionary<string, List<string>>();
            OrariExtra = new List<DateFromTo>();
            NomeServiziBundle = new List<string>();
        }
        /// <summary>
        /// An explicit PrezzoString takes precedence. Otherwise Prezzo is formatted with the
        /// current culture plus "€", for example 12.5 becomes "12,5€" under an Italian culture.
        /// </summary>
        public string getRealPrezzoString()
        {
            if (string.IsNullOrEmpty(PrezzoString))
            {
                return Prezzo.ToString() + "€";
            }
            return PrezzoString;
        }

        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        // ‘CatchAll’ is a capture all field that will hold anything MongoDB may have been returned from the database that does not map to a known class member
        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }


    /// <summary>
    /// Durations per barber that apply on one specific date only.
    /// </summary>
    public class AtypicalServiceTime
    {
        public DateTime Giorno { get; set; }
        public Dictionary<string, int> BarbieriTempoMinuti { get; set; }
        public AtypicalServiceTime()
        { }
    }
}
