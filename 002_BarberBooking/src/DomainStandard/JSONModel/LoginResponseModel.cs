/*
 * Login reply combining a System.Net HttpStatusCode with the Utente record and a
 * ContenutoCodiceProprietario string.
 */
using BarberBooking.Domain.Models;
using System;
using System.Net;

namespace barberbooking.DomainStandard.JSONModel
{
    public class LoginResponseModel
    {
        public HttpStatusCode StatusCode { get; set; }
        public Utente ContenutoUtente { get; set; }
        public String ContenutoCodiceProprietario { get; set; }
    }
}
