using BarberBooking.Domain.Models;

namespace barberbooking.DomainStandard.JSONModel
{
    /// <summary>
    /// Model per loggare una bottega. Viene ritornato alla app sia la bottega che l'utente
    /// </summary>
    public class SigninBottegaModel
    {
        /// <summary>
        /// Both the user and the shop come back in one answer, so the app needs no second call.
        /// </summary>
        public Utente Utente { get; set; }

        public Bottega Bottega { get; set; }
    }
}
