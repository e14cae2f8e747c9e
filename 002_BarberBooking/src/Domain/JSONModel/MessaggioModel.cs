/*
 * Request payload wrapping a Messaggio, which holds From and Mex, with a UsernameTo string.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class MessaggioModel
    {
        public BarberBooking.Domain.Models.Messaggio Messaggio { get; set; }
        public String UsernameTo { get; set; }

        public MessaggioModel()
        {
        }
    }
}
