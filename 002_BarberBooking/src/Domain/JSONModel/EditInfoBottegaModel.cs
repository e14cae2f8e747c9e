/*
 * Request payload wrapping an EditInfoUtentiModel together with a username and a Descrizione text,
 * so both field sets travel as one object.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class EditInfoBottegaModel
    {
        public String Username { get; set; }
        public String Descrizione { get; set; }
        public EditInfoUtentiModel InfoUtente { get; set; }
        public EditInfoBottegaModel() { }
    }
}
