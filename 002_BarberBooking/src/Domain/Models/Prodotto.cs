/*
 * Persisted product record keyed by an ObjectId string, holding the shop username, name, image
 * URL, description, price, visibility flag and the stock fields Illimitato, PezziRestanti and
 * Soglia. Unknown JSON fields are kept in AdditionalData and unknown BSON elements in CatchAll.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class Prodotto
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { get; set; }
        public string UsernameBottega { get; set; }
        public string Nome { get; set; }
        public string ImageURL { get; set; }
        public string Descrizione { get; set; }
        public float Prezzo { get; set; }
        public bool VisibileInNegozio { get; set; }
        public bool Illimitato { get; set; }
        public int PezziRestanti { get; set; }
        public int Soglia { get; set; }

        /// <summary>
        /// Kept out of BSON but still serialized to JSON by both libraries.
        /// </summary>
        [BsonIgnore]
        public byte[] FotoBytes { get; set; }

        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }
}
