/*
 * Batch change for one shop on one Giorno, split into three separate SlotPrenotazione lists for
 * added, edited and deleted slots, plus a Notifica string; all three lists start null after
 * construction.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.JSONModel
{
    public class SlotsPrenotazioneModel
    {
        public String UsernameBottega { get; set; }
        public String Notifica { get; set; }
        public DateTime Giorno { get; set; }
        public List<SlotPrenotazione> SlotsAdded { get; set; }
        public List<SlotPrenotazione> SlotsEdited { get; set; }
        public List<SlotPrenotazione> SlotsDeleted { get; set; }
        public SlotsPrenotazioneModel() { }
    }
}
