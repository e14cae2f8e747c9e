/*
 * An archived, standalone copy of a Pagamento, tagged with the shop username and given its own
 * ObjectId so it can be stored as a separate document.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class PagamentoStorico
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }

        public string UsernameBottega { get; set; }

        public DateTime DataPagamento { get; set; }

        public string Descrizione { get; set; }

        public float Quota { get; set; }

        public DateTime DataInizio { get; set; }

        public DateTime DataFine { get; set; }

        /// <summary>
        /// Marked as the JSON constructor so Newtonsoft builds an empty object through it and sets
        /// properties, instead of calling the two-argument constructor.
        /// </summary>
        [JsonConstructor]
        public PagamentoStorico() { }

        /// <summary>
        /// Copies each field of pagamento. A null pagamento throws at the first field read, after
        /// Id and UsernameBottega have already been set.
        /// </summary>
        public PagamentoStorico(string usernameBottega, Pagamento pagamento)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.UsernameBottega = usernameBottega;
            DataPagamento = pagamento.DataPagamento;
            Descrizione = pagamento.Descrizione; ;
            Quota = pagamento.Quota;
            DataInizio = pagamento.DataInizio;
            DataFine = pagamento.DataFine;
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
