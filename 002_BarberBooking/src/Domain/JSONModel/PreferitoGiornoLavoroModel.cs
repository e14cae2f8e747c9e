/*
 * Request payload giving a UsernameBottega and a Nome to a list of SlotPrenotazione entries; the
 * parameterless constructor leaves Slots null.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class PreferitoGiornoLavoroModel
    {
        public String UsernameBottega { get; set; }
        public String Nome { get; set; }
        public List<SlotPrenotazione> Slots { get; set; }

        public PreferitoGiornoLavoroModel() { }
    }
}
