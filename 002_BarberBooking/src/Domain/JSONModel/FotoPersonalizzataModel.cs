/*
 * Request payload carrying image bytes tagged with one of the three Tipo values.
 */
namespace BarberBooking.Domain.JSONModel
{
    public class FotoPersonalizzataModel
    {
        public byte[] foto { get; set; }
        public Tipo tipoFoto { get; set; }
        public FotoPersonalizzataModel() { }

        public enum Tipo { Logo,Login,Page0 };

    }
}
