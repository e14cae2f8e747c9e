// Stand-in for the app's back-end: staff: barbers, hiring, firing, operators' order (part 2, WP6: items 67-69, 86, 88-90).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Barbieri
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
