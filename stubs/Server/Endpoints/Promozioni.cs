// Stand-in for the app's back-end: promotions, notices, waiting queue (part 4, WP7: items 76-85, 91, 102, 103, 108).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Promozioni
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
