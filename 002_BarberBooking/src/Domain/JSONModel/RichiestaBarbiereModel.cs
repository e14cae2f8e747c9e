/*
 * Request payload holding two strings, UsernameBottega and UsernameBarbiere.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class RichiestaBarbiereModel
    {
        public String UsernameBottega { get; set; }
        public String UsernameBarbiere { get; set; }
    }
}
