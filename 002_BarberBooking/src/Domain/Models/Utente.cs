/*
 * Persisted user record whose Username is also the BSON _id, so each username appears at most once
 * in a collection. It holds a password hash, contact data with verification flags, profile fields,
 * an embedded list of NotificaVecchia entries and a map from token strings to DateTime values.
 * Unknown JSON fields are kept in AdditionalData and unknown BSON elements in CatchAll.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class Utente
    {
        /// <summary>
        /// BsonId maps this to the document _id, which MongoDB does not let an update change, so a
        /// new username requires a new document.
        /// </summary>
        [BsonId]
        public string Username { get; set; }

        public string PasswordHash { get; set; }
        public string CodiceProprietario { get; set; }
        public DateTime DataIscrizione { get; set; }
        public string FotoProfiloUrl { get; set; }

        public TipoUtente TipoUtente { get; set; }
        public string Citta { get; set; }
        public string Indirizzo { get; set; }
        public string EMail { get; set; }

        public Boolean EmailVerificata { get; set; }

        /// <summary>
        /// Stored in BSON but hidden from both JSON serializers.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public String UltimoCodiceEmailVerifica { get; set; }


        public string Prefisso { get; set; }
        public string Telefono { get; set; }

        /// <summary>
        /// Plain concatenation Prefisso + Telefono; a null part contributes nothing, so a null
        /// Prefisso yields just Telefono. It is not stored in BSON and is hidden from
        /// System.Text.Json only.
        /// </summary>
        [BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public string TelefonoConPrefisso
        {
            get
            {
                return Prefisso + Telefono;
            }
        }

        public Boolean TelefonoVerificato { get; set; }

        public String NomeCompleto {get;set;}
        public Sesso Sesso { get; set; }

        public Boolean AllowInfoDataNascita { get; set; }
        public DateTime DataNascita { get; set; }

        public List<NotificaVecchia> Notifiche { get; set; }

        /// <summary>
        /// Stored in BSON but hidden from both JSON serializers.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<String, DateTime> NotificationTokensWithTime { get; set; }

        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }
}
