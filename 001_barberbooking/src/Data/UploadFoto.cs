using BarberBooking.Domain.JSONModel;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace barberbooking.Data
{
    /// <summary>
    /// Picks a photo from the gallery, converts it to JPEG and, for the profile and the custom
    /// pictures, uploads it. Failures come back as exceptions the callers turn into alerts:
    /// ArgumentOutOfRangeException (too large, 413), InvalidOperationException (any other server
    /// failure), OperationCanceledException when no photo was picked.
    /// </summary>
    public static class UploadFoto
    {
        const int qualitaJpg = 90;
        const int latoMassimo = 2048;

        /// <summary>
        /// Uploads the new profile photo of the logged-in user and returns its URL.
        /// </summary>
        public static async Task<string> DoFotoProfilo()
        {
            byte[] foto = await ScegliFoto("Foto profilo");
            return await LeggiUrl(await App.RestService.ChangeFotoProfilo(new FotoProfiloModel { fotoProfilo = foto }));
        }

        /// <summary>
        /// Uploads one of the shop's custom pictures (logo, login, first page) and returns its URL.
        /// </summary>
        public static async Task<string> DoFotoPersonalizzata(FotoPersonalizzataModel.Tipo tipo)
        {
            byte[] foto = await ScegliFoto("Immagine personalizzata");
            return await LeggiUrl(await App.RestService.ChangeFotoPersonalizzata(new FotoPersonalizzataModel { foto = foto, tipoFoto = tipo }));
        }

        /// <summary>
        /// Only the JPEG bytes: the product and service pages upload them with their own model.
        /// </summary>
        public static Task<byte[]> DoFotoProdottiServizi()
        {
            return ScegliFoto("Foto");
        }

        static async Task<byte[]> ScegliFoto(string titolo)
        {
            FileResult file = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = titolo });
            if (file is null)
                throw new OperationCanceledException();

            using (Stream stream = await file.OpenReadAsync())
            using (Stream jpg = DependencyService.Get<ImageToJpg>().GetStream(stream, qualitaJpg, latoMassimo))
            using (MemoryStream bytes = new MemoryStream())
            {
                // The conversion may leave the stream at its end.
                jpg.Position = 0;
                jpg.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// On success the body is the new image URL as raw text.
        /// </summary>
        static async Task<string> LeggiUrl(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                throw new ArgumentOutOfRangeException();

            throw new InvalidOperationException();
        }
    }
}
