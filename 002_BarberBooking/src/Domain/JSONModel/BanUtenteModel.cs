/*
 * Request payload holding two strings, UsernameBottega and UsernameCliente.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class BanUtenteModel
    {
        public String UsernameBottega { get; set; }
        public String UsernameCliente { get; set; }
    }
}
