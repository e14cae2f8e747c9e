using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// Barber document keyed by username.
    /// </summary>
    public class Barbiere
    {
        /// <summary>
        /// The username is the Mongo _id, so it must be unique and a change means a new document.
        /// </summary>
        [BsonId]
        public string Username { get; set; }
        public List<string> Botteghe { get; set; }  // Per quanto riguarda le barberie, lo username del Barbiere verrà aggiunto a tutti Barbieri presenti nella barberia, e prima se c'è già. Poi basta cambiare su DB. Il programma le sincronizza entrambe.

        public List<string> ProposteBotteghe { get; set; }

        /// <summary>
        /// Ids of Post documents stored as real ObjectIds, unlike the string Ids of Post.
        /// </summary>
        public List<ObjectId> Posts { get; set; } // Posts publicati non in Bacheca (coi commenti all'interno), ma sotto il suo profilo, rivolte ai suoi clienti-fan in generale.

        public Barbiere()
        {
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
