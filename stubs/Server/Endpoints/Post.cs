// Stand-in for the app's back-end: posts and likes (part 4, WP7: items 111-115).
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Posts
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
