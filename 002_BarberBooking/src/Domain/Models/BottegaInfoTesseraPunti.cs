/*
 * Holds a shop's loyalty-card configuration: an on/off flag, point amounts, a divisor, whether
 * products count, a list of point thresholds and instructions text for clients. The constructor
 * gives every field a starting value. AdditionalData and CatchAll keep unmatched JSON and BSON
 * fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class BottegaInfoTesseraPunti
    {
        public bool TesseraPuntiAttiva { get; set; }
        public int TesseraPuntiPerPrenotazione { get; set; }
        public int TesseraPuntiPerCostoPrenotazione { get; set; }
        public int TesseraCostoDivisionePrenotazione { get; set; }
        public bool ConsideraProdotti { get; set; }
        public List<int> SogliePuntiSegnalazione { get; set; }

        public string IstruzioniPerClienti { get; set; }

        /// <summary>
        /// Defaults are card off, 0 points per booking, 1 point per cost step, a divisor of 5 and
        /// products excluded.
        /// </summary>
        public BottegaInfoTesseraPunti()
        {
            TesseraPuntiAttiva = false;
            TesseraPuntiPerPrenotazione = 0;
            TesseraPuntiPerCostoPrenotazione = 1;
            TesseraCostoDivisionePrenotazione = 5;
            ConsideraProdotti = false;
            // The threshold list starts empty rather than null, so callers can add to it or
            // iterate it without a check.
            SogliePuntiSegnalazione = new List<int>();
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
