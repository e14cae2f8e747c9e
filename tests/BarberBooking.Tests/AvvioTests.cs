using Xunit;

namespace BarberBooking.Tests
{
    // The start: MainActivity on the phone runs the app against the back-end replacement.
    [Collection("Telefono")]
    public class AvvioTests
    {
        [Fact]
        public void Avvio_PaginaDiLoginPoiUtenteSalvatoEntraDaSolo()
        {
            string dati = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "telefono-" + System.Guid.NewGuid().ToString("N"));
            using (var telefono = new Telefono(dati))
            {
                Assert.Contains("== Login ==", telefono.Phone.Screen);
                Assert.Contains("tabs: Calendario | Ricerca | *Home* | Impostazioni | Profilo", telefono.Accedi("salone_esempio", "salone123"));
            }
            // Started again on the same phone: OnStart logs the saved user in.
            using (var telefono = new Telefono(dati))
                Assert.Contains("*Home*", telefono.Phone.Screen);
        }
    }
}
