/*
 * A waiting request from a client at a shop, naming a preferred operator, a wanted duration in
 * minutes and the time window between FasciaOrariaInizio and FasciaOrariaFine in which the client
 * can be served.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class Coda
    {
        /// <summary>
        /// Stored as a BSON ObjectId but exposed as a string, so the text must be a valid ObjectId
        /// hex string when written.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public string UsernameCliente { get; set; }
        public string ClienteNomeCompleto { get; set; }
        public string UsernameBottega { get; set; }
        public string UsernameBarbiere { get; set; }  // Username Barbiere Preferito

        public int MinutiDurata { get; set; }
        public DateTime FasciaOrariaInizio { get; set; }
        public DateTime FasciaOrariaFine { get; set; }

        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }
}
