using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// Classe che indica ossevazioni sul cliente, tipo assenze
    /// </summary> 
    public class Cliente
    {
        /// <summary>
        /// The username is the Mongo _id, so there is one Cliente document per username.
        /// </summary>
        [BsonId]
        public string Username { get; set; }
        public string BottegaAssociata { get; set; }

        // Attualmente unico username in Telefono, quindi un numero di telefono è sempre Creato dal Cliente mai dalla bottega.
        public bool CreatoDalSalone { get; set; }

        /// <summary>
        /// Serve per calcolare se è un cliente fedelissimo
        /// </summary> 
        public DateTime LastPrenotazioneServita { get; set; }
        /// <summary>
        /// Dates of missed appointments.
        /// </summary>
        public List<DateTime> DateAppuntamentiSaltati { get; set; }
        public int PuntiFedelta { get; set; }
        /// <summary>
        /// Custom durations in minutes for this customer, keyed by service name.
        /// </summary>
        public Dictionary<string, int> ServizioTempiMinuti { get; set; }

        /// <summary>
        /// LastPrenotazioneServita starts as today, not as DateTime.MinValue, so a new customer
        /// looks recently served.
        /// </summary>
        public Cliente()
        {
            DateAppuntamentiSaltati = new List<DateTime>();
            ServizioTempiMinuti = new Dictionary<string, int>();
            LastPrenotazioneServita = DateTime.Today;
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
