/*
 * Request payload holding a list of Prodotto entries, a client username and one DateTime Giorno.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddStatisticaProdottiModel
    {
        public List<Prodotto> Prodotti { get; set; }
        public String UsernameCliente { get; set; }
        public DateTime Giorno { get; set; }
    }
}
