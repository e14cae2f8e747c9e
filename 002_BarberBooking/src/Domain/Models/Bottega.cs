using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Linq;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// Shop document keyed by its username. It holds opening hours, services, staff lists and
    /// settings.
    /// </summary>
    public class Bottega
    {
        [BsonId]
        public string Username { get; set; }
        public string Descrizione { get; set; }

        public LatitudineLongitudine CoordinateInMappa { get; set; }

        public List<string> RichiesteClienti { get; set; }  // Username dei clienti che hanno chiesto la registrazione alla bottega
        /// <summary> Automaticamente assegnato dalla ricerca di chi ha questa barberia come bacheca </summary>
        [BsonIgnore]
        public List<string> Seguaci { get; set; }
        public List<string> UtentiBannati { get; set; }
        public List<string> TelefoniBannati { get; set; }
        public List<Pagamento> Pagamenti { get; set; } // Pagamenti fatti, o che è dovuto fare

        public List<string> Barbieri { get; set; } // Username dei barbieri che fanno parte della barberia (la presenza negli array viene gestita automaticamente)
        public List<string> RichiesteBarbieri { get; set; } // Username dei barbieri che hanno chiesto la registrazione alla barberia
        public bool Attiva { get; set; }

        public Dictionary<string, TypicalDayOfWeek> SettimanaTipica { get; set; }
        public List<AtypicalDay> GiorniAtipici { get; set; }
        public Dictionary<string, ServizioTempi> ServiziTempi { get; set; }
        public HashSet<DateTime> Chiusure { get; set; } // Vecchia app non la usa quasi per nulla, però rimane in uso implicitamente tramite getOrari() al posto delle SettimanaTipica e GiorniAtipici, che verranno imposti a "non lavorativi"
        public Dictionary<string, List<DateTime>> Ferie { get; set; }
        public bool StatisticheAttive { get; set; }
        public int CreditoTelefonico { get; set; }  // Il salone paga il servizio, e il cliente riceve 1 messaggio gratuito per ogni prenotazione

        public BottegaSettings Settings { get; set; }
        public BottegaInfoTesseraPunti InfoTesseraPunti { get; set; }
        /// <summary>
        /// The result maps each barber username to that barber's time ranges for the day.
        /// </summary>
        public Dictionary<string, List<DateFromTo>> GetOrari(DateTime giorno)
        {/// se i settings per il giorno, chiusura, giorno atipico o settimana tipica dicono che non ci sono orari di lavoro, restituisce NULL
            // Only the calendar date counts for the lookups below, so any time of day gives the
            // same result.
            giorno = giorno.Date;
            var bottega = this;

            // A closure wins over everything else: no hours even if an atypical day or the typical
            // week says otherwise.
            if (bottega.Chiusure.Contains(giorno))
            {
                return null;
            }

            // An atypical day fully replaces the typical week for that date. Its Giorno must hold
            // a midnight time to match, because the comparison includes the time.
            var giornoAtipico = bottega.GiorniAtipici.Where(x => DateTime.Compare(giorno, x.Giorno) == 0).FirstOrDefault();
            if (giornoAtipico != null) { return giornoAtipico.Orari; }

            // Keys are DayOfWeek names in English, such as "Monday". A missing key means closed.
            if (!bottega.SettimanaTipica.TryGetValue(giorno.DayOfWeek.ToString(), out var giornoTipico))
            {
                return null;
            }

            if (!giornoTipico.Aperto)
            {
                return null;
            }

            return giornoTipico.Orari;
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
