/*
 * Carries a list of booking slots plus message codes keyed by string, and keeps fields it does not
 * declare in both JSON and BSON. Newtonsoft places unmatched JSON properties in AdditionalData,
 * and the MongoDB driver places unmatched BSON elements in CatchAll. Each of these bags is
 * excluded from the other format and from System.Text.Json.
 */
using BarberBooking.Domain.Models;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class ReturnSlotsFittiziModel
    {
        public List<SlotPrenotazione> SlotsPrenotazione { get; set; }

        public enum TipoMessaggio
        {
            Ferie,
            NoServizio,
            Pieno
        }

        /// <summary>
        /// La key è il nome dell'operatore al quale è associato il message
        /// </summary>
        public Dictionary<string, TipoMessaggio> Messaggi { get; set; }

        /// <summary>
        /// Both collections start empty, so callers can add to them without null checks.
        /// </summary>
        public ReturnSlotsFittiziModel()
        {
            SlotsPrenotazione = new List<SlotPrenotazione>();
            Messaggi = new Dictionary<string, TipoMessaggio>();
        }

        #region Json Extension Data
        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }
        #endregion

        #region Bson Extra Elements
        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
        #endregion
    }
}
