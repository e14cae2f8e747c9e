/*
 * Request payload holding a single byte array, fotoProfilo.
 */
namespace BarberBooking.Domain.JSONModel
{
    public class FotoProfiloModel
    {
        public byte[] fotoProfilo { get; set; }
        public FotoProfiloModel() { }
    }
}
