/*
 * Request payload for one booking: client, barber and shop usernames, the client's full name, the
 * SlotPrenotazione Id as a string, the list of chosen Servizio entries and a Descrizione text.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class PrenotazioneModel
    {
        public String UsernameCliente { get; set; }
        public String NomeCompletoCliente { get; set; }
        public String UsernameBarbiere { get; set; }
        public String UsernameBottega { get; set; }
        public String SlotPrenotazioneId { get; set; }

        public List<Servizio> ServiziPrenotati { get; set; }
        
        public String Descrizione { get; set; }
    }
}
