/*
 * Extends the domain product with a display image: an uncached URI image when ImageURL is set,
 * otherwise predefined service image number 12.
 */
using BarberBooking.Domain.Models;
using System;

namespace barberbooking.Models
{
    public class ProdottoClient : Prodotto
    {
        public Xamarin.Forms.ImageSource ImageSource
        {
            get
            {
                if (!string.IsNullOrEmpty(ImageURL))
                {
                    // A non-empty but malformed ImageURL makes the Uri constructor throw here
                    // rather than fall back.
                    Xamarin.Forms.UriImageSource source = new Xamarin.Forms.UriImageSource()
                    {
                        Uri = new Uri(ImageURL),
                        CachingEnabled = false
                    };
                    return source;
                }
                return Utili.getImageSourceServizio(12);
            }
        }
    }
}
