/*
 * Two persisted record types for user messages: Notifica carries its owner's Username, while
 * NotificaVecchia holds the same fields without it. Both message constructors assign a fresh
 * ObjectId string, an unread state and the local current time. Both derive an opacity of 0.5 when
 * read and 1 otherwise. GetNotificheVecchieFromNotifiche copies a list of Notifica into
 * NotificaVecchia form, dropping Username.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class Notifica
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public String? Id { get; set; }
        public String Username { get; set; }
        public DateTime Data { get; set; }
        public Boolean Letto { get; set; }
        public String Contenuto { get; set; }
        /// <summary>
        /// Computed on each read from Letto: 0.5 when read, 1 when unread.
        /// </summary>
        public double Opacita { get
            {
                if (Letto) return 0.5;
                return 1;
            } }
        [JsonConstructor]
        public Notifica() { }
        /// <summary>
        /// Creates an unread entry stamped with DateTime.Now and a newly generated ObjectId string
        /// as Id.
        /// </summary>
        public Notifica(string username, String mex)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.Username = username;
            this.Letto = false;
            this.Data = DateTime.Now;
            this.Contenuto = mex;
        }


        /// <summary>
        /// Unknown JSON properties land here during Newtonsoft deserialization and are written back
        /// on serialization; BSON and System.Text.Json skip this member.
        /// </summary>
        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        /// <summary>
        /// Collects BSON elements that have no matching property, so documents with extra fields
        /// still load.
        /// </summary>
        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }

    /// <summary>
    /// Same data as Notifica without Username; it has only a message constructor and follows the
    /// same opacity rule.
    /// </summary>
    public class NotificaVecchia
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public String? Id { get; set; }
        public DateTime Data { get; set; }
        public Boolean Letto { get; set; }
        public String Contenuto { get; set; }
        public double Opacita
        {
            get
            {
                if (Letto) return 0.5;
                return 1;
            }
        }


        public NotificaVecchia(string mex)
        {
            this.Id = ObjectId.GenerateNewId().ToString();
            this.Letto = false;
            this.Data = DateTime.Now;
            this.Contenuto = mex;
        }

        /// <summary>
        /// Returns an empty list when given null. Each copy gets its own new Id, because the source
        /// Id passed to the constructor only fills Contenuto, which the initializer then overwrites
        /// with the source text.
        /// </summary>
        public static List<NotificaVecchia> GetNotificheVecchieFromNotifiche(List<Notifica> notifiche)
        {
            List<NotificaVecchia> ritorno = new List<NotificaVecchia>();
            if (notifiche != null)
            {
                foreach (Notifica not in notifiche)
                {
                    ritorno.Add(new NotificaVecchia(not.Id) { Data = not.Data, Letto = not.Letto, Contenuto = not.Contenuto });
                }
            }
            return ritorno;
        }
    }


}
