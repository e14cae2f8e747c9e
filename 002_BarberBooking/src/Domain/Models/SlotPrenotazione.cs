/*
 * Persisted booking slot holding shop, barber, start and end times, client identity, the list of
 * booked Servizio entries and several counters and flags, under an ObjectId string Id. Equality
 * and hashing follow Id once it is set and fall back to object identity while it is empty, so
 * instances behave as entities in sets and dictionaries. ServiziPrenotatiString derives a display
 * label from the services.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    public class SlotPrenotazione
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public String? Id { get; set; }

        public String? Bottega { get; set; }
        public String? Barbiere { get; set; }
        public DateTime OraInizio { get; set; }
        public DateTime OraFine { get; set; }
        public String ClienteUsername { get; set; }
        public String ClienteNomeCompleto { get; set; }

        public List<Servizio> ServiziPrenotati { get; set; }

        /// <summary>
        /// Joins service names with ' &amp; ': names A and B build 'A &amp; B &amp; ', and trimming
        /// three characters leaves 'A &amp; B'. A null or empty list gives an empty string. The
        /// value is hidden from BSON and from Newtonsoft JSON.
        /// </summary>
        [BsonIgnore]
        [JsonIgnore]
        public String ServiziPrenotatiString
        {
            get
            {
                String ritorno = "";
                if (ServiziPrenotati == null) return ritorno;
                foreach (Servizio serv in ServiziPrenotati)
                {
                    ritorno += serv.Nome + " & ";
                }
                if (!String.IsNullOrEmpty(ritorno))
                {
                    ritorno = ritorno.Substring(0, ritorno.Length - 3);
                }
                return ritorno;
            }
        }
        public DateTime DataPrenotazione { get; set; }
        public String Descrizione { get; set; }

        /// <summary>
        /// Not stored in BSON, so it exists only on the object and in JSON.
        /// </summary>
        [BsonIgnore]
        public Boolean Periodico { get; set; }
        public Boolean CompleannoCliente { get; set; }
        public Int32 MinutiPrimaReminder { get; set; }

        public Boolean PrenotazioneCreataDalSalone { get; set; }
        public String? BundleID { get; set; }

        public String? NomeServizioBundle { get; set; }

        public Boolean Servita { get; set; }
        public Int32 MessaggiPrenotazione { get; set; }
        public Int32 AppuntamentiSaltati { get; set; }

        /// <summary>
        /// Id starts as an empty string, which Equals and GetHashCode treat as not yet assigned;
        /// MinutiPrimaReminder defaults to 30.
        /// </summary>
        public SlotPrenotazione()
        {
            Id = "";
            MinutiPrimaReminder = 30;
        }

        /// <summary>
        /// Requires the same runtime type. With a null or empty Id it falls back to reference
        /// equality; otherwise it compares the Id strings ordinally, so two distinct objects
        /// carrying the same Id are equal. Any exception also falls back to reference equality.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            //Verifica che il parametro non sia null e che sia dello stesso tipo!
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                SlotPrenotazione slot = (SlotPrenotazione)obj;
                try
                {
                    if (String.IsNullOrEmpty(Id))
                    {
                        return base.Equals(slot);
                    }
                    else
                    {
                        return Id.Equals(slot.Id);
                    }
                }
                catch (Exception)
                {
                    return base.Equals(slot);
                }
            }
        }

        /// <summary>
        /// Mirrors Equals: an empty Id uses the identity hash, otherwise the hash of the parsed
        /// ObjectId, so equal Ids hash alike. A non-empty Id must be a valid 24-hex-digit ObjectId
        /// string or the ObjectId constructor throws. Changing Id while the object sits in a
        /// HashSet or dictionary changes its hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            if (String.IsNullOrEmpty(Id))
            {
                return base.GetHashCode();
            }

            return new ObjectId(Id).GetHashCode();
        }

        [JsonExtensionData, BsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> AdditionalData { get; set; }

        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public MongoDB.Bson.BsonDocument CatchAll { get; set; }
    }

}
