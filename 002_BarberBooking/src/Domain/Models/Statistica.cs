/*
 * Persisted record holding a shop username, a client username, a start time, a Boolean Servizio, a
 * barber username, a NomeServizio, a Prezzo, NoteTecniche and an integer Quantita, plus two
 * payment amounts. Unknown JSON fields go to AdditionalData and unknown BSON elements to CatchAll.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class Statistica
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public String Id { get; set; }
        public string UsernameBottega { get; set; }
        public string UsernameCliente { get; set; }
        public DateTime OraInizio { get; set; }
        public Boolean Servizio { get; set; }
        public String UsernameBarbiere { get; set; }
        public String NomeServizio { get; set; }
        public float Prezzo { get; set; }
        public String NoteTecniche { get; set; }
        public int Quantita { get; set; }

        /// <summary>
        /// Two separate float amounts, one for PagatoContanti and one for PagatoCarta.
        /// </summary>
        public float PagatoContanti { get; set; }
        public float PagatoCarta { get; set; }

        public Boolean BN { get; set; }

        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }
}
