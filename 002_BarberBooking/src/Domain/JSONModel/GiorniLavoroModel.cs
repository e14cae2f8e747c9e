/*
 * Request payload associating a username with a sequence of GiornoLavoro entries; the type is
 * IEnumerable, so consumers should not assume a list.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class GiorniLavoroModel
    {
        public String Username { get; set; }
        public IEnumerable<GiornoLavoro> GiorniLavoro { get; set; }
        public GiorniLavoroModel() { }
    }
}
