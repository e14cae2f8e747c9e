/*
 * A one-time code issued for a client of a shop. It holds a generated ObjectId, both usernames,
 * the code text and the local creation time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class OTPCodes
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public string UsernameBottega { get; set; }
        public string UsernameCliente { get; set; }
        public string Code { get; set; }
        public DateTime Data { get; set; }

        /// <summary>
        /// The parameters have the same names as the properties, so the this. prefix is required.
        /// Without it each assignment would write to the parameter and leave the property unset.
        /// </summary>
        public OTPCodes(string UsernameBottega, string UsernameCliente, string Code)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.UsernameBottega = UsernameBottega;
            this.UsernameCliente = UsernameCliente;
            this.Code = Code;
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
