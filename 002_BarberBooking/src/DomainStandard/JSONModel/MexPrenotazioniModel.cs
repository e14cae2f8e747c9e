/*
 * Payload pairing a slotPrenotazioneID string with a messaggio text.
 */
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class MexPrenotazioniModel
    {
        public String slotPrenotazioneID { get; set; }
        public String messaggio { get; set; }
    }
}
