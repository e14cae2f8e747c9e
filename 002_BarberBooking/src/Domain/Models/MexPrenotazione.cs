/*
 * A text message attached to a booking slot through SlotId. It carries its own ObjectId and the
 * local time at which it was created.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class MexPrenotazione
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public string SlotId { get; set; }
        public string Messaggio { get; set; }
        public DateTime Data { get; set; }

        /// <summary>
        /// The Id and timestamp are set here, so every message has both before it is saved.
        /// </summary>
        public MexPrenotazione(string slotId, string messaggio)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.SlotId = slotId;
            this.Messaggio = messaggio;
            this.Data = DateTime.Now;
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
