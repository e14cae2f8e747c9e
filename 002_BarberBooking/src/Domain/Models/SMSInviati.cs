/*
 * Persisted record of a shop username and a Numero string, stamped with a creation time and an
 * ObjectId string Id. Unknown JSON fields are kept in AdditionalData and unknown BSON elements in
 * CatchAll.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class SMSInviati
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public String Id { get; set; }
        public String UsernameBottega { get; set; }
        public String Numero { get; set; }
        public DateTime Data { get; set; }

        /// <summary>
        /// Only constructor: callers supply the shop and the number, and it fills Id with a new
        /// ObjectId and Data with local DateTime.Now.
        /// </summary>
        public SMSInviati(string UsernameBottega, string Numero)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.UsernameBottega = UsernameBottega;
            this.Numero = Numero;
            this.Data = DateTime.Now;
        }

        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }
}
