using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// A post on a shop's board or a barber's profile, with likes and comments embedded.
    /// </summary>
    public class Post
    {

        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }

        public DateTime DataPubblicazione { get; set; }

        public string UsernameBottega { get; set; }  // Bottega dove si trova questo post in origine, in bacheca.
        /// <summary>
        /// The author barber is recorded even when the shop wrote the post.
        /// </summary>
        public string UsernameBarbiere { get; set; }  // Barbiere autore al quale appartiene il Post (Anche in caso sia scritto dalla bottega)
        public string UsernameCliente { get; set; }

        // Per il salone, riferimento a NomeServizio: il salone ha una sua categoria di nome servizi, e un Post può riferirsi ad un servizio
        // della bottega/barbiere. Valido quindi per la bacheca e come valore di fianco ad "Tagli di capelli", sotto il suo nome..
        // In caso di null, messaggio generico, niente status
        public string NomeServizio { get; set; }

        // Descrizione interna al Post, esso può avere immagini, ma saranno caricate da un endpoint a parte /post/image oppure è predefinito in sistema
        public string Contenuto { get; set; }

        /// <summary>
        /// Usernames of the users who liked the post. Its size gives the like count.
        /// </summary>
        public List<string> MiPiaceUsername { get; set; }
        /// <summary>
        /// Comments are embedded in the post document rather than stored separately.
        /// </summary>
        public List<Commento> Commenti { get; set; }

        /// <summary>
        /// Unknown JSON properties are kept through a Newtonsoft round trip.
        /// </summary>
        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }

    /// <summary>
    /// A comment embedded in a Post, holding the author's username and the text.
    /// </summary>
    public class Commento
    {
        public string Username { get; set; }

        public string Contenuto { get; set; }

        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }
}
