/*
 * Request payload for one Barbiere string: a list of dates, a Messaggio text, a SpostaPrenotazioni
 * flag and a SpostaA string.
 */
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddFerieModel
    {
        public String Barbiere { get; set; }
        public List<DateTime> GiorniFerie { get; set; }
        public String Messaggio { get; set; }
        public Boolean SpostaPrenotazioni { get; set; }
        public String SpostaA { get; set; }
    }
    
}
