/*
 * Request payload pairing one Servizio with a UsernameBottega string.
 */
using BarberBooking.Domain.Models;
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class ServizioModel
    {
        public Servizio Servizio { get; set; }
        public String UsernameBottega { get; set; }
        public ServizioModel() { }
    }
}
