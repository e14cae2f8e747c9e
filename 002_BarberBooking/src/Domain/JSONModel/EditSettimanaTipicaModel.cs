/*
 * Request payload pairing a set of DayOfWeek values, each held once, with one TypicalDayOfWeek and
 * a Notifica string.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class EditSettimanaTipicaModel
    {
        public ISet<DayOfWeek> DayOfWeek { get; set; }
        public TypicalDayOfWeek GiornoTipico { get; set; }
        public String Notifica { get; set; }
    }
}
