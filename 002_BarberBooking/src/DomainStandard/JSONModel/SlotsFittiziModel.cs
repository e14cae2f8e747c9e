using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    /// <summary>
    /// Model per la richiesta a generare slot fittizi per poter dete indicazioni sui possibili appuntamenti per uan data
    ///  bottega da per caso da spostare una prenotazione per errore, o spostare via app.
    /// </summary>
    public class SlotsFittiziModel
    {
        /// <summary>
        /// Plain int with no range check here; zero when the field is missing from the request.
        /// </summary>
        public int Versione { get; set; }
        public string Bottega { get; set; }
        public DateTime Giorno { get; set; }

        /// <summary>
        /// Rappresetanta la lista dei servizi che il cliente vuole effttuare
        /// </summary>
        public List<String> Servizi { get; set; }
        /// <summary>
        /// Minuti di durata generici dati di input
        /// </summary>
        public int MinutiSlot { get; set; }
    }


}
