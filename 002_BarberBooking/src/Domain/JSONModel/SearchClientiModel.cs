/*
 * Search request scoped to one shop username, with a TipoRicercaCliente mode and an integer page
 * number.
 */
using BarberBooking.Domain.Models;
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class SearchClientiModel
    {
        public String UsernameBottega { get; set; }
        public TipoRicercaCliente TipoRicercaCliente { get; set; }
        public int Pagina { get; set; }
    }
}
