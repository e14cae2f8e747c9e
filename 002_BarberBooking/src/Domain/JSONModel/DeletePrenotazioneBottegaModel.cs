/*
 * Request payload naming a slot by its string Id within one shop, with a Notifica text, a
 * Periodico flag and a DataPeriodico date.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class DeletePrenotazioneBottegaModel
    {
        public String IdSlot { get; set; }
        public String UsernameBottega { get; set; }
        public String Notifica { get; set; }
        public Boolean Periodico { get; set; }
        public DateTime DataPeriodico { get; set; }
        public DeletePrenotazioneBottegaModel() { }
    }
}
