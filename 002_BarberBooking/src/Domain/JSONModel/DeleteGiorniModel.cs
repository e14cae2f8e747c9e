/*
 * Request payload holding a shop username, a Notifica string and a list of dates.
 */
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class DeleteGiorniModel
    {
        public String UsernameBottega { get; set; }
        public String Notifica { get; set; }
        public List<DateTime> Giorni { get; set; }
    }
}
