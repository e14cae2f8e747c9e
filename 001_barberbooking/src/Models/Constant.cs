/*
 * Holds app-wide settings: a brand colour set in the static constructor, a version number, a slot
 * corner radius, and base addresses from which each endpoint property builds its URL on every
 * read.
 */
using Xamarin.Forms;

namespace barberbooking.Models
{
    public partial class Constant
    {
        static Constant()
        {
            backGroundColor = Color.FromRgb(58, 153, 215);
        }

        public static Color backGroundColor;

        public const float versione = (float)0.3;
        public static int cornerRadiusSlot = 5;

        /// <summary>
        /// The BARBERBOOKING_URL environment variable overrides the default. Because the endpoint
        /// getters concatenate on each access, reassigning baseurl at runtime changes all of them;
        /// for example, homeUrl becomes baseurl plus "home/". The value must end with a slash,
        /// since none is inserted.
        /// </summary>
        public static string baseurl = System.Environment.GetEnvironmentVariable("BARBERBOOKING_URL") ?? "https://api.booking.example:443/";
        public static string homeUrl
        {
            get
            {
                return string.Concat(baseurl, "home/");
            }
        }
        public static string utentiUrl
        {
            get
            {
                return string.Concat(baseurl, "utenti/");
            }
        }
        public static string bottegheUrl
        {
            get
            {
                return string.Concat(baseurl, "botteghe/");
            }
        }
        public static string clientiUrl
        {
            get
            {
                return string.Concat(baseurl, "clienti/");
            }
        }
        public static string barbieriUrl
        {
            get
            {
                return string.Concat(baseurl, "barbieri/");
            }
        }
        public static string postUrl
        {
            get
            {
                return string.Concat(baseurl, "post/");
            }
        }
        public static string botteghePersUrl
        {
            get
            {
                return string.Concat(baseurl, "botteghepers/");
            }
        }

        public static string proveAppleUrl = "https://test.booking.example/";

        /// <summary>
        /// This reads the same environment variable as baseurl, so when that variable is set, the
        /// API and storage addresses resolve to the same value.
        /// </summary>
        public static string archiviazioneUrl = System.Environment.GetEnvironmentVariable("BARBERBOOKING_URL") ?? "https://storage.booking.example/";

        public static string containerPersonalizzateUrl
        {
            get
            {
                return string.Concat(archiviazioneUrl, "personalizzate/");
            }
        }

        public const int numeroImmaginiPrefefiniteServizi = 23;
    }
}
