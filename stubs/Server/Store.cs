// Stand-in for the app's back-end: the server's data, in memory as the domain models, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BarberBooking.Domain.Models;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace BarberBooking.Server
{
    /// <summary>
    /// Every collection the back-end keeps. Endpoints run under Lock (Api.Pubblico/Protetto take it), so they
    /// read and change these lists and objects in place: what they change is saved.
    /// </summary>
    public class Store
    {
        public static readonly object Lock = new object();
        public static Store Db { get; private set; }
        public const int MaxByteImmagine = 5 * 1024 * 1024;

        public List<Utente> Utenti { get; set; } = new List<Utente>();
        public List<Bottega> Botteghe { get; set; } = new List<Bottega>();
        public List<Barbiere> Barbieri { get; set; } = new List<Barbiere>();
        public List<Cliente> Clienti { get; set; } = new List<Cliente>();
        public List<SlotPrenotazione> Prenotazioni { get; set; } = new List<SlotPrenotazione>();
        public List<AppuntamentoPeriodico> AppuntamentiPeriodici { get; set; } = new List<AppuntamentoPeriodico>();
        public List<MexPrenotazione> MexPrenotazioni { get; set; } = new List<MexPrenotazione>();
        public List<Coda> Code { get; set; } = new List<Coda>();
        public List<Notifica> Notifiche { get; set; } = new List<Notifica>();
        public List<Promozione> Promozioni { get; set; } = new List<Promozione>();
        public List<Comunicazione> Comunicazioni { get; set; } = new List<Comunicazione>();
        public List<Prodotto> Prodotti { get; set; } = new List<Prodotto>();
        public List<Statistica> Statistiche { get; set; } = new List<Statistica>();
        public List<PagamentoStorico> Pagamenti { get; set; } = new List<PagamentoStorico>();
        public List<Post> Posts { get; set; } = new List<Post>();
        public List<OTPCodes> OTPCodes { get; set; } = new List<OTPCodes>();
        public List<LoginToken> LoginTokens { get; set; } = new List<LoginToken>();
        public List<SMSInviati> SMSInviati { get; set; } = new List<SMSInviati>();
        /// <summary>Stored images by name, served at /immagini/{name}.</summary>
        public Dictionary<string, byte[]> Immagini { get; set; } = new Dictionary<string, byte[]>();

        /// <summary>Replaces the data with the seed file's.</summary>
        public static void Carica(string percorso)
        {
            var db = JsonConvert.DeserializeObject<Store>(File.ReadAllText(percorso), Api.Json);
            foreach (var utente in db.Utenti)
            {
                utente.NotificationTokensWithTime = utente.NotificationTokensWithTime ?? new Dictionary<string, DateTime>();
            }
            lock (Lock)
            {
                Db = db;
            }
        }

        public Utente Utente(string username)
        {
            return username == null ? null : Utenti.Find(x => x.Username == username);
        }

        public Bottega Bottega(string username)
        {
            return username == null ? null : Botteghe.Find(x => x.Username == username);
        }

        public Barbiere Barbiere(string username)
        {
            return username == null ? null : Barbieri.Find(x => x.Username == username);
        }

        public Cliente Cliente(string username)
        {
            return username == null ? null : Clienti.Find(x => x.Username == username);
        }

        /// <summary>The user's shop: its own for a shop, the first it works in for a barber, the associated one for a client.</summary>
        public Bottega BottegaDi(Utente utente)
        {
            if (utente == null) return null;
            switch (utente.TipoUtente)
            {
                case TipoUtente.Bottega:
                    return Bottega(utente.Username);
                case TipoUtente.Barbiere:
                    return Bottega(Barbiere(utente.Username)?.Botteghe?.FirstOrDefault());
                case TipoUtente.Cliente:
                    return Bottega(Cliente(utente.Username)?.BottegaAssociata);
            }
            return null;
        }

        /// <summary>A new 24-hex id, as the app's ObjectId parsing needs.</summary>
        public static string NuovoId()
        {
            return ObjectId.GenerateNewId().ToString();
        }

        public string NuovoToken(string username)
        {
            var token = new LoginToken(username);
            LoginTokens.Add(token);
            return token.Id;
        }

        /// <summary>A random code of the given number of digits.</summary>
        public static string CodiceCasuale(int cifre)
        {
            string codice = "";
            for (int i = 0; i < cifre; i++) codice += RandomNumberGenerator.GetInt32(10);
            return codice;
        }

        public static string Hash(string password)
        {
            byte[] sale = RandomNumberGenerator.GetBytes(16);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, sale, 10000, HashAlgorithmName.SHA256, 32);
            return "pbkdf2$10000$" + Convert.ToBase64String(sale) + "$" + Convert.ToBase64String(hash);
        }

        public static bool VerificaPassword(string password, string passwordHash)
        {
            string[] parti = (passwordHash ?? "").Split('$');
            if (password == null || parti.Length != 4 || parti[0] != "pbkdf2") return false;
            byte[] atteso = Convert.FromBase64String(parti[3]);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parti[2]), int.Parse(parti[1]), HashAlgorithmName.SHA256, atteso.Length);
            return CryptographicOperations.FixedTimeEquals(hash, atteso);
        }

        /// <summary>An in-app notification for the user, pushed (printed) to each of its devices.</summary>
        public Notifica Notifica(string username, string testo)
        {
            var notifica = new Notifica(username, testo);
            Notifiche.Add(notifica);
            var tokens = Utente(username)?.NotificationTokensWithTime;
            foreach (var dispositivo in tokens?.Keys ?? Enumerable.Empty<string>())
            {
                Console.WriteLine("[PUSH] a " + username + " (" + dispositivo + "): " + testo);
            }
            return notifica;
        }

        /// <summary>
        /// An SMS from the shop, printed and logged in SMSInviati; false when the number has no digits.
        /// The shop's credit is the caller's business.
        /// </summary>
        public bool InviaSms(string usernameBottega, string numero, string testo)
        {
            string cifre = new string((numero ?? "").Where(char.IsDigit).ToArray());
            if (cifre.Length == 0) return false;
            Console.WriteLine("[SMS] a +" + cifre + ": " + testo);
            SMSInviati.Add(new SMSInviati(usernameBottega, cifre));
            return true;
        }

        /// <summary>An e-mail, printed; false when there is no address.</summary>
        public bool InviaMail(string indirizzo, string oggetto, string testo)
        {
            if (string.IsNullOrWhiteSpace(indirizzo)) return false;
            Console.WriteLine("[E-MAIL] a " + indirizzo + " | " + oggetto + " | " + testo);
            return true;
        }

        /// <summary>
        /// A new phone-check code for the client joining the shop (any older one is dropped), sent by SMS;
        /// false when the SMS could not go (answer 410).
        /// </summary>
        public bool NuovoOtp(Bottega bottega, Utente cliente)
        {
            OTPCodes.RemoveAll(x => x.UsernameCliente == cliente.Username);
            string codice;
            do
            {
                codice = CodiceCasuale(6);
            } while (OTPCodes.Any(x => x.Code == codice));
            OTPCodes.Add(new OTPCodes(bottega.Username, cliente.Username, codice));
            string nomeBottega = Utente(bottega.Username)?.NomeCompleto ?? bottega.Username;
            return InviaSms(bottega.Username, cliente.TelefonoConPrefisso, nomeBottega + ": il tuo codice di verifica è " + codice);
        }

        /// <summary>Associates the client with the shop; a shop that accepts clients by hand gets its request.</summary>
        public void Associa(Cliente cliente, Bottega bottega)
        {
            cliente.BottegaAssociata = bottega.Username;
            if (bottega.Settings.AccettaClientiManualmente && !bottega.RichiesteClienti.Contains(cliente.Username))
            {
                bottega.RichiesteClienti.Add(cliente.Username);
            }
        }

        /// <summary>
        /// Deletes an account: the user, its client or barber document, its future bookings, queue entries,
        /// codes, notifications and sessions, and its name from the shops' request and ban lists.
        /// </summary>
        public void EliminaUtente(string username)
        {
            Utenti.RemoveAll(x => x.Username == username);
            Clienti.RemoveAll(x => x.Username == username);
            Barbieri.RemoveAll(x => x.Username == username);
            Prenotazioni.RemoveAll(x => x.ClienteUsername == username && x.OraInizio >= DateTime.Now);
            Code.RemoveAll(x => x.UsernameCliente == username);
            OTPCodes.RemoveAll(x => x.UsernameCliente == username);
            Notifiche.RemoveAll(x => x.Username == username);
            LoginTokens.RemoveAll(x => x.Username == username);
            foreach (var bottega in Botteghe)
            {
                bottega.RichiesteClienti.Remove(username);
                bottega.UtentiBannati.Remove(username);
                bottega.RichiesteBarbieri.Remove(username);
                bottega.Barbieri.Remove(username);
            }
        }
    }
}
