// Stand-in for the app's back-end: startup, JSON conventions and session helpers of the replacement server.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BarberBooking.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Crea(args).Run();
        }

        /// <summary>
        /// Builds the server on 127.0.0.1: the port comes from --port, else BARBERBOOKING_PORT, else 5080.
        /// The data is loaded afresh from seed.json beside the program.
        /// </summary>
        public static WebApplication Crea(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            string porta = builder.Configuration["port"] ?? Environment.GetEnvironmentVariable("BARBERBOOKING_PORT") ?? "5080";
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, int.Parse(porta)));
            var app = builder.Build();

            Store.Carica(Path.Combine(AppContext.BaseDirectory, "seed.json"));

            // Images stored by the endpoints (Richiesta.SalvaImmagine), served back by name.
            IResult Immagine(string nome)
            {
                byte[] dati;
                lock (Store.Lock)
                {
                    Store.Db.Immagini.TryGetValue(nome, out dati);
                }
                if (dati == null) return Results.NotFound();
                bool png = dati.Length > 3 && dati[0] == 0x89 && dati[1] == 0x50;
                return Results.File(dati, png ? "image/png" : "image/jpeg");
            }
            app.MapGet("/immagini/{**nome}", (string nome) => Immagine(nome));
            // The storage the app reads the shop's custom pictures from (Constant.containerPersonalizzateUrl), on this host too.
            app.MapGet("/personalizzate/{nome}", (string nome) => Immagine("personalizzate/" + nome));

            Home.Map(app);
            Utenti.Map(app);
            Botteghe.Map(app);
            Barbieri.Map(app);
            Clienti.Map(app);
            Orari.Map(app);
            Prenotazioni.Map(app);
            Checkout.Map(app);
            Promozioni.Map(app);
            Posts.Map(app);

            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("BarberBooking server in ascolto su " + string.Join(", ", app.Urls)));
            return app;
        }
    }

    /// <summary>
    /// An endpoint's work: runs under Store.Lock with the request already read.
    /// </summary>
    public delegate IResult Gestore(Richiesta r);

    /// <summary>
    /// Thrown by Richiesta.Leggi when the body is not the JSON expected; the endpoint then answers 400.
    /// </summary>
    public class RichiestaNonValida : Exception
    {
    }

    public static class Api
    {
        /// <summary>
        /// Newtonsoft defaults as the app's Utili, plus: dates read with the wall-clock digits as written and
        /// written without suffix (UTC kind gets a Z); Utente.PasswordHash never written.
        /// </summary>
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.DateTimeOffset,
            ContractResolver = new RisolutoreContratti(),
            Converters = { new DataConverter() }
        };

        /// <summary>
        /// An endpoint open to anyone: an unknown or stale bearer is ignored (r.Utente is then null).
        /// </summary>
        public static void Pubblico(WebApplication app, string verbo, string percorso, Gestore gestore)
        {
            Mappa(app, verbo, percorso, gestore, false);
        }

        /// <summary>
        /// An endpoint for logged-in users: 401 when the bearer is missing or unknown.
        /// </summary>
        public static void Protetto(WebApplication app, string verbo, string percorso, Gestore gestore)
        {
            Mappa(app, verbo, percorso, gestore, true);
        }

        static void Mappa(WebApplication app, string verbo, string percorso, Gestore gestore, bool protetto)
        {
            app.MapMethods(percorso, new[] { verbo }, async (HttpContext http) =>
            {
                string corpo;
                using (var lettore = new StreamReader(http.Request.Body, Encoding.UTF8))
                {
                    corpo = await lettore.ReadToEndAsync();
                }
                lock (Store.Lock)
                {
                    var r = new Richiesta(http, corpo);
                    if (protetto && r.Utente == null) return Results.StatusCode(401);
                    try
                    {
                        return gestore(r);
                    }
                    catch (RichiestaNonValida)
                    {
                        return Results.StatusCode(400);
                    }
                }
            });
        }

        /// <summary>200 with an empty body.</summary>
        public static IResult Ok()
        {
            return Results.Ok();
        }

        /// <summary>200 with the value as JSON.</summary>
        public static IResult Ok(object valore)
        {
            return Risposta(200, valore);
        }

        /// <summary>Any status with the value as JSON (e.g. the 412 of a sign-up that carries the Utente).</summary>
        public static IResult Risposta(int stato, object valore)
        {
            return Results.Text(JsonConvert.SerializeObject(valore, Json), "application/json; charset=utf-8", Encoding.UTF8, stato);
        }

        /// <summary>200 with raw text: a bare number or an image URL, no quotes.</summary>
        public static IResult Testo(string testo)
        {
            return Results.Text(testo, "text/plain; charset=utf-8", Encoding.UTF8, 200);
        }

        /// <summary>A status with no body (401, 403, 404, 409...).</summary>
        public static IResult Stato(int stato)
        {
            return Results.StatusCode(stato);
        }
    }

    /// <summary>
    /// One request as an endpoint sees it: its body text, its caller and helpers bound to it.
    /// </summary>
    public class Richiesta
    {
        public HttpContext Http { get; }
        public string Corpo { get; }
        /// <summary>The caller found from the Bearer token, or null.</summary>
        public Utente Utente { get; }

        public Richiesta(HttpContext http, string corpo)
        {
            Http = http;
            Corpo = corpo;
            string auth = http.Request.Headers.Authorization;
            if (auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                string valore = auth.Substring(7).Trim();
                var token = Store.Db.LoginTokens.Find(t => t.Id == valore);
                if (token != null) Utente = Store.Db.Utente(token.Username);
            }
        }

        /// <summary>
        /// The body as T (case-insensitive names, enums as numbers or names). No body gives default(T);
        /// a body that is not a T throws RichiestaNonValida, which answers 400.
        /// </summary>
        public T Leggi<T>()
        {
            if (string.IsNullOrWhiteSpace(Corpo)) return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(Corpo, Api.Json);
            }
            catch (JsonException)
            {
                throw new RichiestaNonValida();
            }
        }

        /// <summary>A value of the path, e.g. {id} of "utenti/notifica/{id}".</summary>
        public string Parametro(string nome)
        {
            return Http.Request.RouteValues[nome]?.ToString();
        }

        /// <summary>This server's address as the client reached it, ending in "/".</summary>
        public string UrlBase
        {
            get { return Http.Request.Scheme + "://" + Http.Request.Host + "/"; }
        }

        /// <summary>Opens a session for the user: its token goes back in the X-Token header.</summary>
        public void EmettiToken(string username)
        {
            Http.Response.Headers["X-Token"] = Store.Db.NuovoToken(username);
        }

        /// <summary>
        /// Stores an image under the name given (a new one when null) and returns its absolute URL,
        /// or null when it is larger than Store.MaxByteImmagine (answer 413).
        /// </summary>
        public string SalvaImmagine(byte[] dati, string nome = null)
        {
            if (dati.Length > Store.MaxByteImmagine) return null;
            nome = nome ?? Store.NuovoId() + ".jpg";
            Store.Db.Immagini[nome] = dati;
            return UrlBase + "immagini/" + nome;
        }

        /// <summary>The caller's shop: its own, the first it works in, or the one it is associated with.</summary>
        public Bottega Bottega
        {
            get { return Store.Db.BottegaDi(Utente); }
        }

        public Barbiere Barbiere
        {
            get { return Utente == null ? null : Store.Db.Barbiere(Utente.Username); }
        }

        public Cliente Cliente
        {
            get { return Utente == null ? null : Store.Db.Cliente(Utente.Username); }
        }
    }

    /// <summary>
    /// Dates: read with the digits as written whatever the suffix (Z, offset or none), kind Unspecified;
    /// written as yyyy-MM-ddTHH:mm:ss with no suffix, or with Z for a UTC-kind value.
    /// </summary>
    class DataConverter : JsonConverter
    {
        public override bool CanConvert(Type tipo)
        {
            return tipo == typeof(DateTime) || tipo == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type tipo, object esistente, JsonSerializer serializer)
        {
            object vuoto = tipo == typeof(DateTime) ? default(DateTime) : null;
            switch (reader.Value)
            {
                case null:
                    return vuoto;
                case DateTimeOffset o:
                    return o.DateTime;
                case DateTime d:
                    return DateTime.SpecifyKind(d, DateTimeKind.Unspecified);
                case string testo when testo.Length == 0:
                    return vuoto;
                case string testo:
                    if (DateTimeOffset.TryParse(testo, CultureInfo.InvariantCulture, DateTimeStyles.None, out var data)) return data.DateTime;
                    break;
            }
            throw new JsonSerializationException("Data non valida: " + reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object valore, JsonSerializer serializer)
        {
            var d = (DateTime)valore;
            writer.WriteValue(d.ToString(d.Kind == DateTimeKind.Utc ? "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'" : "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
        }
    }

    class RisolutoreContratti : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo membro, MemberSerialization serializzazione)
        {
            var proprieta = base.CreateProperty(membro, serializzazione);
            if (proprieta.DeclaringType == typeof(Utente) && proprieta.PropertyName == nameof(Utente.PasswordHash))
            {
                proprieta.ShouldSerialize = _ => false;
            }
            // The models' Mongo catch-all is no part of the wire.
            if (proprieta.PropertyType == typeof(MongoDB.Bson.BsonDocument)) proprieta.Ignored = true;
            return proprieta;
        }
    }
}
