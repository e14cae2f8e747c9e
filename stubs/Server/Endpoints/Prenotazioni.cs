// Stand-in for the app's back-end: bookings of shops, barbers and clients: lists, reserving, cancelling, moving, messages (part 3, WP4: items 42-51, 87, 93, 97-101, 104).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Prenotazioni
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
