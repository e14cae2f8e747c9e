// Stand-in for the app's back-end: shop profile, settings, payments, bans, services, products, personalised shop (part 2, WP2: items 15-34, 116, 117).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Botteghe
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
