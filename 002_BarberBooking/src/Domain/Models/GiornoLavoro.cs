using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using System.Text.Json.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// A working day with its slot strings.
    /// </summary>
    public class GiornoLavoro
    {
        public DateTime DataGiorno { get; set; }
        public List<string> Slots { get; set; }// Rappresenta porzioni degli orari di ogni Barbiere TUTTO PER TUTTI I SERVIZI! Valori: 1-2-3 ; 1-2 ; 1

        /// <summary>
        /// Equality depends only on the calendar date and the exact runtime type. Slots and time of
        /// day are ignored.
        /// </summary>
        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                GiornoLavoro g = (GiornoLavoro)obj;
                return DateTime.Compare(this.DataGiorno.Date, g.DataGiorno.Date) == 0;
            }
        }
    }
}
