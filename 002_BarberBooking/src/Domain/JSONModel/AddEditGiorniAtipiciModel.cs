/*
 * Request payload pairing a list of dates with a map from string keys to lists of DateFromTo
 * ranges.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class AddEditGiorniAtipiciModel
    {
        public List<DateTime> Giorni { get; set; }
        public Dictionary<String,List<DateFromTo>> Orari { get; set; }
        public AddEditGiorniAtipiciModel() { }
    }
}
