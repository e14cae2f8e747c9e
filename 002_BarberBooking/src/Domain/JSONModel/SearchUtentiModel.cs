/*
 * Search request giving the sender's username, a text Filtro, a TipoUtente, an integer page number
 * and the ForzaSessoNeutro flag.
 */
using BarberBooking.Domain.Models;
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class SearchUtentiModel
    {
        public String UsernameMittente { get; set; }
        public String Filtro { get; set; }
        public TipoUtente TipoUtente { get; set; }
        public int Pagina { get; set; }
        public Boolean ForzaSessoNeutro { get; set; }
    }
}
