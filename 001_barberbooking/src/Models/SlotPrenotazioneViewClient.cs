using BarberBooking.Domain.Models;

namespace barberbooking.Models
{
    /// <summary>
    /// A booking as the shop and barber agendas show it, with the values their cells bind to.
    /// </summary>
    public class SlotPrenotazioneViewClient : SlotPrenotazione
    {
        /// <summary>
        /// The client has missed appointments (warning icon).
        /// </summary>
        public bool HasAppuntamentiSpostati => AppuntamentiSaltati > 0;

        public bool ThereAreMexPrenotazione => MessaggiPrenotazione > 0;

        public string MessaggiPrenotazioneString => MessaggiPrenotazione.ToString();

        /// <summary>
        /// Served bookings are dimmed, as in the calendar grid.
        /// </summary>
        public double Opacita => Servita ? 0.7 : 1;
    }
}
