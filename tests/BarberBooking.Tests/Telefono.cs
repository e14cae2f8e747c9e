using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AndroidDevice;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace BarberBooking.Tests
{
    // The App and Forms are process-wide: the tests that drive the phone run one at a time.
    [CollectionDefinition("Telefono", DisableParallelization = true)]
    public class TelefonoCollection { }

    /// <summary>
    /// The app as a user starts it: the back-end replacement on loopback, fresh from its seed, and the
    /// Android head's MainLauncher activity on the phone, with a fresh data folder unless one is given.
    /// </summary>
    public sealed class Telefono : IDisposable
    {
        static readonly int Porta = PortaLibera();
        static readonly StringWriter console = new StringWriter();
        static bool avviato;
        readonly WebApplication server;
        readonly int inizioConsole;

        static Telefono()
        {
            // Read once by the app (Constant.baseurl), so every test uses the same port.
            Environment.SetEnvironmentVariable("BARBERBOOKING_URL", "http://127.0.0.1:" + Porta + "/");
            Console.SetOut(TextWriter.Synchronized(console));
        }

        public Telefono(string cartellaDati = null)
        {
            inizioConsole = console.GetStringBuilder().Length;
            server = BarberBooking.Server.Program.Crea(new[] { "--port", Porta.ToString() });
            server.StartAsync().GetAwaiter().GetResult();
            string dati = Path.GetFullPath(cartellaDati ?? Path.Combine(Path.GetTempPath(), "telefono-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(dati);
            if (avviato)
                NuovoDatabase(dati);
            avviato = true;
            Phone = Phone.Start(typeof(barberbooking.Droid.MainActivity).Assembly, dati, "it-IT");
        }

        public Phone Phone { get; }

        /// <summary>What the server printed during this test (its SMS, e-mails and pushes).</summary>
        public string Server => console.GetStringBuilder().ToString(inizioConsole, console.GetStringBuilder().Length - inizioConsole);

        /// <summary>Runs the lines one after another, as typed; returns the screen after the last one.</summary>
        public string Esegui(params string[] righe)
        {
            string schermo = Phone.Screen;
            foreach (string riga in righe)
                schermo = Phone.Run(riga);
            return schermo;
        }

        /// <summary>Logs in from the Login page.</summary>
        public string Accedi(string username, string password) =>
            Esegui("type Entry_Username = " + username, "type Entry_Password = " + password, "tap Accedi");

        public void Dispose()
        {
            Phone.Leave();
            server.StopAsync().GetAwaiter().GetResult();
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        // App.DBService is opened once per process: a new phone gets its own database, as a new install would,
        // and none of the previous phone's session.
        static void NuovoDatabase(string dati)
        {
            barberbooking.App.Utente = null;
            barberbooking.App.Bottega = null;
            barberbooking.App.Barbiere = null;
            barberbooking.App.Cliente = null;
            barberbooking.App.Token = null;
            Android.OS.Environment.DataDirectory = dati;
            var connessione = typeof(barberbooking.Services.DBService).GetField("dBConnection", BindingFlags.NonPublic | BindingFlags.Instance);
            connessione.SetValue(barberbooking.App.DBService, connessione.GetValue(new barberbooking.Services.DBService()));
        }

        static int PortaLibera()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return porta;
        }
    }
}
