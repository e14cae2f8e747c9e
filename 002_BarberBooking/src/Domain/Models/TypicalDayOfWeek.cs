/*
 * Opening-hour models. There is a weekly day with an open flag, an override for one specific date,
 * and time ranges mapped by username.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;

namespace BarberBooking.Domain.Models
{
    public class TypicalDayOfWeek
    {
        public bool Aperto { get; set; }
        public Dictionary<string, List<DateFromTo>> Orari { get; set; }  /// Dictionary<username, List<DateFromTo>>
    }

    public class AtypicalDay
    {
        public DateTime Giorno { get; set; }
        public Dictionary<string, List<DateFromTo>> Orari { get; set; }  // Dictionary<username, List<DateFromTo>>
        public AtypicalDay() { }
    }

    public class DateFromTo
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        /// <summary>
        /// Both ends are inclusive and the full DateTime is compared, date included. For a range
        /// from 09:00 to 12:00, 09:00 and 12:00 return true and 12:01 returns false.
        /// </summary>
        public bool Compresa(DateTime data)
        {
            return DateTime.Compare(data, From) >= 0 && DateTime.Compare(data, To) <= 0;
        }
    }
}
