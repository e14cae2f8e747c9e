/*
 * A message from a shop with a title and a body, stored with an ObjectId key. Unmatched JSON and
 * BSON fields are kept in AdditionalData and CatchAll.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class Comunicazione
    {
        /// <summary>
        /// The value is held as an ObjectId in MongoDB and handled as a string in code.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public string UsernameBottega { get; set; } // Bottega che l'ha creata
        public string Titolo { get; set; }
        public string Corpo { get; set; }

        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }
}
