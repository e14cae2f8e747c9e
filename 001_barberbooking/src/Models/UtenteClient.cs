using BarberBooking.Domain.Models;
using System;
using Xamarin.Forms;

namespace barberbooking.Models
{
    public class UtenteClient : Utente
    {
        /// <summary>
        /// Without a profile photo the bundled placeholder is shown; remote photos are never
        /// cached, so a new upload shows at once.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (string.IsNullOrEmpty(FotoProfiloUrl))
                    return ImageSource.FromFile("fotoProfilo");

                return new UriImageSource
                {
                    Uri = new Uri(FotoProfiloUrl),
                    CachingEnabled = false
                };
            }
        }
    }
}
