/*
 * Persisted promotion for one shop, made of a set of dates, two message texts and a target mode
 * that is either Tutti or Alcuni with a set of client usernames. Both static helpers use one
 * eligibility rule: when bottegaBarbiere is true every promotion qualifies; otherwise a promotion
 * qualifies if its target is not Alcuni or its UsernameClientiTarget contains the client's
 * username. isTherePromozione finds the first eligible promotion covering a date, and
 * GetGiorniPromozione unions the dates of all eligible ones.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BarberBooking.Domain.Models
{
    public class Promozione
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { get; set; }
        public string UsernameBottega { get; set; }
        public HashSet<DateTime> Giorni { get; set; }
        public string MessaggioPrenotazione { get; set; }
        public string MessaggioNotifica { get; set; }
        public ClientiTarget TipoTarget { get; set; }
        public HashSet<String> UsernameClientiTarget { get; set; }


        /// <summary>
        /// Display-only preview excluded from BSON and both JSON serializers. Each of at most five
        /// dates appends 'dd/MM - ', and the final Substring trims the last three characters, so
        /// two dates give 'dd/MM - dd/MM'. HashSet order is not defined, so which five dates appear
        /// can vary.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public String GiorniString { get
            {
                String ritorno = "";
                // The early return keeps the Substring below from receiving a negative length on
                // an empty set.
                if (Giorni.Count == 0) return ritorno;
                for(int i =0; i<5 && i<Giorni.Count; i++)
                {
                    ritorno += Giorni.ToList()[i].ToString("dd/MM")+" - ";
                }
                ritorno = ritorno.Substring(0,ritorno.Length-3);
                return ritorno;
            }
        }

        /// <summary>
        /// Returns true with the first promotion, in list order, whose Giorni contains data and
        /// which is eligible for usernameCliente; otherwise it returns false with ritorno null.
        /// Contains matches the exact DateTime value, time of day included, so a date with a
        /// nonzero time does not match one stored at midnight.
        /// </summary>
        public static Boolean isTherePromozione(List<Promozione> promozioni, bool bottegaBarbiere,DateTime data, string usernameCliente, out Promozione ritorno)
        {
            ritorno = null;
            foreach(Promozione prom in promozioni)
            {
                if (prom.Giorni.Contains(data) 
                    && (bottegaBarbiere || prom.TipoTarget!=ClientiTarget.Alcuni || (prom.TipoTarget==ClientiTarget.Alcuni && prom.UsernameClientiTarget.Contains(usernameCliente))) 
                    ){
                    ritorno = prom;
                    break;
                }
            }
            if (ritorno != null) return true;
            return false;
        }
        /// <summary>
        /// Unions the Giorni of every eligible promotion; overlapping dates appear once because the
        /// result is a set, and an empty list gives an empty set.
        /// </summary>
        public static HashSet<DateTime> GetGiorniPromozione(List<Promozione> promozioni, bool bottegaBarbiere, string usernameCliente)
        {
            HashSet<DateTime> ritorno = new HashSet<DateTime>();
            foreach (Promozione prom in promozioni)
            {
                if (bottegaBarbiere || prom.TipoTarget != ClientiTarget.Alcuni || (prom.TipoTarget == ClientiTarget.Alcuni && prom.UsernameClientiTarget.Contains(usernameCliente)))
                {
                    foreach (DateTime data in prom.Giorni)
                    { 
                        ritorno.Add(data);}
                }
            }
            
            return ritorno;
        }

        public enum ClientiTarget { Tutti, Alcuni }
        /// <summary>
        /// Starts both sets empty, so GiorniString, Contains and the target check find a non-null
        /// set on a new object.
        /// </summary>
        public Promozione()
        {
            Giorni = new HashSet<DateTime>();
            UsernameClientiTarget = new HashSet<string>();
        }


        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }

    }
}
