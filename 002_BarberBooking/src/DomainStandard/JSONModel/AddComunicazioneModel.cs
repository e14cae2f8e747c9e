/*
 * Request payload with Titolo and Corpo texts, the DaSalvare and DaNonInviare flags, and an
 * InviareSms choice among the three ComunicazioneSMSBehaviour values.
 */
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddComunicazioneModel
    {
        public String Titolo { get; set; }
        public String Corpo { get; set; }
        public Boolean DaSalvare { get; set; }
        public Boolean DaNonInviare { get; set; }
        public ComunicazioneSMSBehaviour InviareSms { get; set; }
        public enum ComunicazioneSMSBehaviour { NonInviare, InviaTutti, InviaVerificati }
    }
    

}
