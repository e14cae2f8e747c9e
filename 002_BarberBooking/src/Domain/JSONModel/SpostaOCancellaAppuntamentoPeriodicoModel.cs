/*
 * Request payload naming an appointment by its Id string with a DataSpostamento date.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class SpostaOCancellaAppuntamentoPeriodicoModel
    {
        public String IdAppuntamentoPeriodico { get; set; }
        public DateTime DataSpostamento { get; set; }
    }
}
