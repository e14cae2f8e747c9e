/*
 * Request payload holding a list of dates and a Notifica string.
 */
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class DeleteGiorniAtipiciModel
    {
        public List<DateTime> Giorni { get; set; }
        public String Notifica { get; set; }
    }
}
