/*
 * A login record that ties a freshly generated ObjectId to a username and the local time at which
 * it was created.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class LoginToken
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public string Username { get; set; }
        public DateTime Data { get; set; }

        /// <summary>
        /// The Id is generated in memory, so it is known before any insert. Data uses DateTime.Now,
        /// which is local time and not UTC.
        /// </summary>
        public LoginToken(string Username)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.Username = Username;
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
