/*
 * Request naming a shop and a list of service strings, and the matching response that returns a
 * list of dates and a list of GiornoNSlot pairs, each a date with an integer NSlot count.
 */
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class GetGiorniLavoroModel
    {
        public String UsernameBottega { get; set; }
        public List<String> Servizi {get;set;}

        
    }

    public class GetGiorniLavoroModelResponse
    {
        public List<DateTime> Giorni { get; set; }
        public List<GiornoNSlot> GiorniNSlotDisponibili { get; set; }
    /// <summary>
    /// Starts GiorniNSlotDisponibili empty so callers can add entries at once; Giorni stays null
    /// until assigned.
    /// </summary>
    public GetGiorniLavoroModelResponse()
        {
            GiorniNSlotDisponibili = new List<GiornoNSlot>();
        }
    }

    /// <summary>
    /// Has only a two-argument constructor, so building one needs both the date and the count.
    /// </summary>
    public class GiornoNSlot
    {
        public DateTime Giorno { get; set; }
        public int NSlot { get; set; }

        public GiornoNSlot(DateTime giorno, int nSlot)
        {
            Giorno = giorno;
            NSlot = nSlot;
        }
    }
}
