using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.OS;
using barberbooking;
using barberbooking.Models;
using BarberBooking.Domain.Models;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace BarberBooking.Tests
{
    // The rules the start and common jobs rest on: RestService's status handling and X-Token,
    // App's version check, Utili's JSON and DBService's saved user. They run in the app on the phone.
    [Collection("Telefono")]
    public class RegoleServiziTests
    {
        [Fact]
        public void RestService_500e401AvvisanoUnaVoltaSoloConUtente_503SenzaRete()
        {
            using (var t = new Telefono())
            using (var sportello = new Sportello())
            {
                string server = Constant.baseurl;
                try
                {
                    Constant.baseurl = sportello.Url;
                    // nobody logged in: the failure just comes back
                    SulTelefono(() => App.Utente = null);
                    foreach (int stato in new[] { 500, 401 })
                    {
                        sportello.Stato = stato;
                        Assert.Equal(stato, (int)SulTelefono(() => App.RestService.GetNotifiche()).Result.StatusCode);
                    }
                    Assert.DoesNotContain("!! alert", t.Phone.Screen);
                    // logged in: two failing calls at once give one alert; the first answer waits for it
                    sportello.Stato = 500;
                    SulTelefono(() => App.Utente = new Utente { Username = "salone_esempio" });
                    var chiamate = new[] { SulTelefono(() => App.RestService.GetNotifiche()), SulTelefono(() => App.RestService.GetNotifiche()) };
                    Task.WaitAny(chiamate, 10000);
                    string s = t.Phone.Screen;
                    Assert.Single(Regex.Matches(s, "!! alert"));
                    Assert.Contains("Sei stato troppo tempo inattivo. Prova a riconnetterti!", s);
                    Assert.Single(chiamate, c => !c.IsCompleted);
                    // Ok restarts the app: the version check, and with no saved user the Login page
                    Constant.baseurl = server;
                    Assert.Contains("== Login ==", t.Esegui("answer Ok"));
                    Assert.All(chiamate, c => Assert.Equal(HttpStatusCode.InternalServerError, c.Result.StatusCode));
                    // no server at all: 503, nothing thrown
                    Constant.baseurl = "http://127.0.0.1:" + PortaLibera() + "/";
                    Assert.Equal(HttpStatusCode.ServiceUnavailable, SulTelefono(() => App.RestService.Versione()).Result.StatusCode);
                }
                finally
                {
                    Constant.baseurl = server;
                    SulTelefono(() => App.Utente = null);
                }
            }
        }

        [Fact]
        public void RestService_XTokenSoloDaRisposteRiuscite_InviatoComeBearer()
        {
            using (var t = new Telefono())
            using (var sportello = new Sportello())
            {
                string server = Constant.baseurl;
                try
                {
                    Constant.baseurl = sportello.Url;
                    SulTelefono(() => App.Utente = null);
                    sportello.XToken = "sessione1";
                    SulTelefono(() => App.RestService.GetNotifiche()).Wait();
                    Assert.Equal("sessione1", App.Token);
                    // a failed answer's token is ignored; the kept one goes out as Bearer
                    sportello.Stato = 401;
                    sportello.XToken = "sessione2";
                    SulTelefono(() => App.RestService.GetNotifiche()).Wait();
                    Assert.Equal("sessione1", App.Token);
                    SulTelefono(() => App.RestService.GetNotifiche()).Wait();
                    Assert.Equal("Bearer sessione1", sportello.Autorizzazione);
                }
                finally
                {
                    Constant.baseurl = server;
                }
            }
        }

        [Fact]
        public void App_VersioneNuovaAlloStore_VecchiaCambiaIndirizzo_SenzaRispostaRiprova()
        {
            using (var t = new Telefono())
            using (var sportello = new Sportello())
            {
                string server = Constant.baseurl;
                try
                {
                    Constant.baseurl = sportello.Url;
                    // the server's version above 0.31: this build is no longer supported
                    sportello.Corpo = "0.32";
                    var phone = Riapri(t);
                    Assert.Contains("!! alert: Nuova versione — La tua app non è più supportata. Aggiornala sugli store", phone.Screen);
                    Assert.Contains("» open http://salonapp.example", phone.Run("answer Ok"));
                    // this server's 0.3 keeps the address; below 0.29 the app moves to the other one
                    sportello.Corpo = BarberBooking.Server.Home.Versione;
                    Assert.Contains("== Login ==", Riapri(t).Screen);
                    Assert.Equal(sportello.Url, Constant.baseurl);
                    sportello.Corpo = "0.28";
                    Assert.Contains("== Login ==", Riapri(t).Screen);
                    Assert.Equal(Constant.proveAppleUrl, Constant.baseurl);
                    // no answer: the alert, then the check again
                    Constant.baseurl = "http://127.0.0.1:" + PortaLibera() + "/";
                    phone = Riapri(t);
                    Assert.Contains("Verifica la connessione a internet e riprova", phone.Screen);
                    Assert.Contains("Verifica la connessione a internet e riprova", phone.Run("answer Ok"));
                    Constant.baseurl = server;
                    Assert.Contains("== Login ==", phone.Run("answer Ok"));
                    phone.Leave();
                }
                finally
                {
                    Constant.baseurl = server;
                }
            }
        }

        [Fact]
        public void Utili_JsonComeIlServerLoLegge()
        {
            // a string or a date goes out as a JSON value, not as raw text
            Assert.Equal("\"mario_barbiere\"", Utili.SerializeJSON("mario_barbiere"));
            Assert.Equal("\"2026-12-15T10:30:00\"", Utili.SerializeJSON(new DateTime(2026, 12, 15, 10, 30, 0)));
            Assert.Equal("salone_esempio", Utili.DeserializeJSON<string>("\"salone_esempio\""));
            var slot = Utili.DeserializeJSON<SlotPrenotazione>(Utili.SerializeJSON(new SlotPrenotazione
            {
                OraInizio = new DateTime(2026, 12, 15, 10, 0, 0),
                ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 18 } }
            }));
            Assert.Equal(new DateTime(2026, 12, 15, 10, 0, 0), slot.OraInizio);
            Assert.Equal("Taglio", slot.ServiziPrenotati[0].Nome);
            // the bytes of the local database's columns: UTF-8 JSON, and nothing for no bytes
            byte[] bytes = Utili.SerializeByte(new List<string> { "Ciao è tardi" });
            Assert.Equal("[\"Ciao è tardi\"]", Encoding.UTF8.GetString(bytes));
            Assert.Equal("Ciao è tardi", Utili.DeserializeByte<List<string>>(bytes)[0]);
            Assert.Null(Utili.DeserializeByte<List<string>>(null));
        }

        [Fact]
        public void DBService_UnSoloUtenteSalvato_RilettoDalDatabase_CancellatoColToken()
        {
            using (var t = new Telefono())
            {
                var db = App.DBService;
                SulTelefono(() =>
                {
                    db.PostUtente(new UtenteLDB { Username = "marco_cliente", Password = "marco123" });
                    db.PostUtente(new UtenteLDB { Username = "salone_esempio", Password = "salone123" });
                    return 0;
                });
                Assert.Equal("salone_esempio", SulTelefono(() => db.GetUtente().Username));
                // a new start has no properties yet: the one row of the database is read and kept again
                string letto = SulTelefono(() =>
                {
                    Application.Current.Properties.Clear();
                    var utente = db.GetUtente();
                    return utente.Username + "/" + utente.Password + "/" + Application.Current.Properties["username"];
                });
                Assert.Equal("salone_esempio/salone123/salone_esempio", letto);
                // deleted: nothing saved, and the session token is gone
                App.Token = "sessione";
                Assert.Null(SulTelefono(() =>
                {
                    db.DeleteUtente("salone_esempio");
                    Application.Current.Properties.Clear();
                    return db.GetUtente();
                }));
                Assert.Equal("", App.Token);
                // the review answer is kept among the properties
                Assert.True(SulTelefono(() =>
                {
                    db.SetRecensito();
                    return db.GetRecensito();
                }));
            }
        }

        // ---- helpers ----

        // Runs on the app's main thread, as the app's own calls do.
        static T SulTelefono<T>(Func<T> funzione) => Looper.MainLooper.Send(funzione);

        // The app closed and started again on the same phone.
        static AndroidDevice.Phone Riapri(Telefono t) =>
            AndroidDevice.Phone.Start(typeof(barberbooking.Droid.MainActivity).Assembly, t.Phone.DataDirectory, "it-IT");

        static int PortaLibera()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return porta;
        }

        // A loopback endpoint that answers every request with the status, body and X-Token set, and keeps the
        // last Authorization header it got.
        sealed class Sportello : IDisposable
        {
            readonly HttpListener listener = new HttpListener();

            public Sportello()
            {
                Url = "http://127.0.0.1:" + PortaLibera() + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                Task.Run(Rispondi);
            }

            public string Url { get; }
            public int Stato { get; set; } = 200;
            public string Corpo { get; set; } = "[]";
            public string XToken { get; set; }
            public string Autorizzazione { get; private set; }

            async Task Rispondi()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext contesto;
                    try
                    {
                        contesto = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Autorizzazione = contesto.Request.Headers["Authorization"];
                    contesto.Response.StatusCode = Stato;
                    if (XToken != null)
                        contesto.Response.Headers["X-Token"] = XToken;
                    byte[] corpo = Encoding.UTF8.GetBytes(Corpo);
                    contesto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                    contesto.Response.Close();
                }
            }

            public void Dispose() => listener.Close();
        }
    }
}
