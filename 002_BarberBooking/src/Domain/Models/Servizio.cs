using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// A booked service, carrying its name and price.
    /// </summary>
    public class Servizio
    {
        public string Nome { get; set; }
        public float Prezzo { get; set; }

        /// <summary>
        /// Two services are equal when their names match by a culture-sensitive, case-sensitive comparison.
        /// The price is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            Servizio p = obj as Servizio;
            if (p == null) return false;
            if (string.Compare(this.Nome, p.Nome) != 0)
                return false;
            return true;
        }

        /// <summary>
        /// The hash uses only Nome.
        /// </summary>
        public override int GetHashCode()
        {
            return -681730281 + (this.Nome == null ? 0 : StringComparer.CurrentCulture.GetHashCode(this.Nome));
        }
    }
}
