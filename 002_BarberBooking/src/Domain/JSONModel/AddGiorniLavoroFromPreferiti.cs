/*
 * Request payload carrying a username, a sequence of dates and a GiornoLavoroPreferitoNome string,
 * with a parameterless constructor for deserializers.
 */
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class AddGiorniLavoroFromPreferiti
    {
        public String Username { get; set; }
        public IEnumerable<DateTime> Giorni { get; set; }
        public String GiornoLavoroPreferitoNome { get; set; }
        public AddGiorniLavoroFromPreferiti() { }
    }
}
