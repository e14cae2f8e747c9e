// Stand-in for the app's back-end: hours, closures, holidays, periodic appointments, working days and free slots (part 3, WP3: items 35-41, 52-57, 94, 95).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Orari
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
