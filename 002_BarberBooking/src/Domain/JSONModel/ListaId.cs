/*
 * Wrapper sending a list of string identifiers as one object.
 */
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class ListaId
    {
        public List<String> Lista { get; set; }
        public ListaId() { }
    }
}
