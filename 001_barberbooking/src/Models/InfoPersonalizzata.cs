/*
 * Supplies the branding constants for a customised build. It returns the image for a customisation
 * type from the storage container, falling back to the bundled "icona" file when the address
 * cannot be built.
 */
using BarberBooking.Domain.JSONModel;
using System;
using Xamarin.Forms;

namespace barberbooking.Models
{
    public static class InfoPersonalizzata
    {
        private const string Jalnera = "Salone Esempio";
        public const bool Personalizzata = true;
        public const string NomeApp = Jalnera;
        /// <summary>
        /// Used as the file-name prefix of every personalised image URL.
        /// </summary>
        public const string CodiceProprietario = "jalnera";

        /// <summary>
        /// Builds the image URL as the personalised container, owner code, a dash and the numeric
        /// type, e.g. "jalnera-3" for type 3.
        /// </summary>
        public static ImageSource GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo tipo, bool caching = true)
        {
            try
            {
                return new UriImageSource()
                {
                    Uri = new Uri(string.Concat(Constant.containerPersonalizzateUrl, CodiceProprietario ,'-', (int)tipo)),
                    CachingEnabled = caching,
                    CacheValidity = new TimeSpan(2, 0, 0, 0)
                };
            }
            catch (Exception)
            {
                // Only an exception while building the Uri lands here. A well-formed address that
                // points to a missing image still returns the UriImageSource.
                return ImageSource.FromFile("icona");
            }
        }

        /// <summary>
        /// Same as the overload above, but it also reports through trovata whether the URI was
        /// built. True means only that the address parsed, not that the image exists on the server.
        /// </summary>
        public static ImageSource GetSourceFotoPersonalizzate(FotoPersonalizzataModel.Tipo tipo, out bool trovata, bool caching = true)
        {
            try
            {
                UriImageSource source = new UriImageSource()
                {
                    Uri = new Uri(string.Concat(Constant.containerPersonalizzateUrl, CodiceProprietario, '-', (int)tipo)),
                    CachingEnabled = caching,
                    CacheValidity = new TimeSpan(2, 0, 0, 0)
                };
                trovata = true;
                return source;
            }
            catch (Exception)
            {
                trovata = false;
                return ImageSource.FromFile("icona");
            }
        }
    }

}
