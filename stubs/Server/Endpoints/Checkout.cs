// Stand-in for the app's back-end: checkout, statistics, loyalty points, client times and missed days (part 4, WP5: items 58-66, 105-107).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Checkout
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
