/*
 * Defines a recurring appointment that is stored in MongoDB and exchanged as JSON. It records the
 * shop, the operator, the client, a start date and time, a duration in minutes, a repeat interval
 * and the booked services. ToSlotPrenotazione projects the appointment onto one concrete day as a
 * SlotPrenotazione, taking the day from its argument and the time from DataInizio. Unmatched JSON
 * properties collect in AdditionalData and unmatched BSON elements in CatchAll, so writing the
 * object back keeps them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class AppuntamentoPeriodico
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }

        public bool Attivo { get; set; }

        public string UsernameBottega { get; set; } // Bottega che l'ha creata

        public string UsernameBarbiere { get; set; } // Operatore scelto
        public string ClienteUsername { get; set; }
        public string ClienteNomeCompleto { get; set; }

        // DATA E ORA primo giorno di ripetizione, il giorno è sicuramente giusto
        public DateTime DataInizio { get; set; }
        public int MinutiDurata { get; set; }

        /// Per ora solo ripetizioni settimanali (10080 minuti), "Idee": ogni mese, 2 mesi...
        public int FrequenzaDiRipetizione { get; set; }

        public AppuntamentoPeriodico()
        {
            // Starts Servizi as an empty list so a newly built instance can take services at once.
            // The getter below still checks for null.
            Servizi = new List<Servizio>();
        }

        public List<Servizio> Servizi { get; set; }
        /// <summary>
        /// This is a computed display string, ignored by both Newtonsoft and the Mongo driver, so
        /// it is never persisted or sent.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public string ServiziPrenotatiString
        {
            get
            {
                string res = "";
                if (Servizi == null) return res;
                // For services "Taglio" and "Barba" the loop builds "Taglio & Barba & ", and the
                // trim below turns that into "Taglio & Barba".
                foreach (Servizio s in Servizi)
                {
                    res += s.Nome + " & ";
                }
                // The guard skips the trim when there are no services, so Substring is never given
                // a negative length.
                if (!string.IsNullOrEmpty(res))
                    res = res.Substring(0, res.Length - 3);
                return res;
            }
        }

        public string Descrizione { get; set; }

        /// <summary>
        /// Giorni di period
        /// </summary>
        public List<DateTime> AppuntamentiSpostati { get; set; }

        public SlotPrenotazione ToSlotPrenotazione(DateTime dataEffettiva)
        {
            // The day comes from dataEffettiva and the hour and minute from DataInizio, with
            // seconds forced to 0. A DataInizio at 09:30:45 gives 09:30:00 on the requested day.
            DateTime inizio = new DateTime(dataEffettiva.Year, dataEffettiva.Month, dataEffettiva.Day, this.DataInizio.Hour, this.DataInizio.Minute, 0);
            // OraFine is the start plus MinutiDurata, so 09:30 plus 45 gives 10:15. An empty
            // ClienteUsername falls back to the shop username. The same Servizi list instance is
            // assigned, and DataPrenotazione is the local time of this call.
            return new SlotPrenotazione()
            {
                Id = this.Id,
                Bottega = this.UsernameBottega,
                Barbiere = this.UsernameBarbiere,
                OraInizio = inizio,
                OraFine = inizio.AddMinutes(this.MinutiDurata),
                ClienteUsername = string.IsNullOrEmpty(this.ClienteUsername) ? this.UsernameBottega : this.ClienteUsername,
                ClienteNomeCompleto = this.ClienteNomeCompleto,
                ServiziPrenotati = this.Servizi,
                DataPrenotazione = DateTime.Now,
                Descrizione = this.Descrizione,
                Periodico = true,
                PrenotazioneCreataDalSalone = true,
            };
        }

        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }
}
