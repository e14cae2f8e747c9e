/*
 * A map position given as latitude and longitude doubles, with an optional search string. It is
 * embedded in a shop record.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class LatitudineLongitudine
    {
        public double Latitudine { get; set; }
        public double Longitudine { get; set; }
        public string StringaRicerca { get; set; }

        /// <summary>
        /// This is the only constructor, so every instance gets both coordinates. StringaRicerca is
        /// not set here and stays null until assigned.
        /// </summary>
        public LatitudineLongitudine(double latitudine, double longitudine)
        {
            Latitudine = latitudine;
            Longitudine = longitudine;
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
