/*
 * Request payload carrying two usernames, one DateTime Giorno and a GiornoLavoroPreferitoNome
 * string, built empty and filled property by property.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class AddSlotsFromPreferitiBarbiereModel
    {
        public String Username { get; set; }
        public String UsernameBottega { get; set; }
        public DateTime Giorno { get; set; }
        public String GiornoLavoroPreferitoNome { get; set; }

        public AddSlotsFromPreferitiBarbiereModel() { }

    }
}
