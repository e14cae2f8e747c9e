/*
 * Plain message holder with a From string and a Mex text.
 */
using System;

namespace BarberBooking.Domain.Models
{
    public class Messaggio
    {
        public String From { get; set; }
        public String Mex { get; set; }
    }
}
