/*
 * Holds two operator strings, a list of days, a send flag and message text, and Giorni stays null
 * when it is not supplied.
 */
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class SpostaPrenotazioniModel
    {
        public string OperatoreDa { get; set; }
        public string OperatoreA { get; set; }
        public List<DateTime> Giorni { get; set; }

        public bool SendMessaggio { get; set; }
        public string Messaggio { get; set; }
    }
}
