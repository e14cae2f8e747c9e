/*
 * Request payload pairing a Bottega string with a list of full Utente records as Barbieri.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AssociaBarbieriModel
    {
        public String Bottega { get; set; }
        public List<Utente> Barbieri { get; set; }
    }
}
