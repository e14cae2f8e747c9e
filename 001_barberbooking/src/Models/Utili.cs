using Newtonsoft.Json;
using System.Text;
using Xamarin.Forms;

namespace barberbooking.Models
{
    /// <summary>
    /// Helpers shared by the whole app: JSON to and from the server, bytes for the local database
    /// and the predefined service images.
    /// </summary>
    public static class Utili
    {
        public static T DeserializeJSON<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// A string or a DateTime becomes a JSON value ("mario"), not raw text.
        /// </summary>
        public static string SerializeJSON(object oggetto)
        {
            return JsonConvert.SerializeObject(oggetto);
        }

        /// <summary>
        /// UTF-8 JSON bytes, as stored in the SQLite byte columns (ChatLDB.MessaggiByte).
        /// </summary>
        public static byte[] SerializeByte(object oggetto)
        {
            return Encoding.UTF8.GetBytes(SerializeJSON(oggetto));
        }

        public static T DeserializeByte<T>(byte[] bytes)
        {
            if (bytes == null)
                return default;

            return DeserializeJSON<T>(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// Predefined service image n, from 0 to Constant.numeroImmaginiPrefefiniteServizi - 1.
        /// </summary>
        public static ImageSource getImageSourceServizio(int numero)
        {
            return ImageSource.FromFile("servizio" + numero + ".png");
        }
    }
}
