/*
 * Describes a booking row for the local SQLite database, with an auto-incremented key, the
 * usernames of owner, shop, barber and client, and the booked service's date, name, cost and
 * description.
 */
using SQLite;
using System;

namespace barberbooking.Models
{
    public class PrenotazioniLDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string UsernameProprietario { get; set; }
        public string UsernameBottega { get; set; }
        public string UsernameBarbiere { get; set; }
        public string UsernameCliente { get; set; }
        public DateTime DataPrenotazione { get; set; }
        public string NomeServizio { get; set; }
        public float Costo { get; set; }
        public string Descrizione { get; set; }
    }
}
