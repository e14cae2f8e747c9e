/*
 * Request payload linking a SlotPrenotazione Id string to a list of Prodotto entries.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddStatisticaConProdotti
    {
        public String SlotPrenotazioneID { get; set; }
        public List<Prodotto> Prodotti { get; set; }
    }
}
