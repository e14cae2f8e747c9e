// Stand-in for the app's back-end: clients.
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Clienti
    {
        const int PerPagina = 20;

        public static void Map(WebApplication app)
        {
            // Public: the app reads it right after a sign-up that waits for the phone check, with no session yet.
            Api.Pubblico(app, "POST", "/clienti/", r =>
            {
                var cliente = Store.Db.Cliente(r.Leggi<string>());
                if (cliente == null) return Api.Stato(404);
                return Api.Ok(cliente);
            });

            // 403 when banned; 412 while the shop wants the phone checked (the code goes by SMS, 410 if it
            // cannot); otherwise joined, pending the shop's approval if it accepts clients by hand.
            Api.Protetto(app, "POST", "/clienti/associaBottega", r =>
            {
                var cliente = r.Cliente;
                if (cliente == null) return Api.Stato(404);
                var bottega = Store.Db.Bottega(r.Leggi<string>());
                if (bottega == null) return Api.Stato(404);
                Botteghe.Completa(bottega);
                if (Bannato(bottega, r.Utente)) return Api.Stato(403);
                if (bottega.Settings.VerificaNumeroTelefonico && !r.Utente.TelefonoVerificato)
                {
                    return Api.Stato(Store.Db.NuovoOtp(bottega, r.Utente) ? 412 : 410);
                }
                Store.Db.Associa(cliente, bottega);
                return Api.Ok();
            });

            // Barber username to full name, for the shop's barbers.
            Api.Protetto(app, "POST", "/clienti/nomiOperatori/get/{usernameBottega}", r =>
            {
                var bottega = Store.Db.Bottega(r.Parametro("usernameBottega"));
                if (bottega == null) return Api.Stato(404);
                var nomi = new Dictionary<string, string>();
                foreach (string barbiere in bottega.Barbieri ?? new List<string>())
                {
                    nomi[barbiere] = Store.Db.Utente(barbiere)?.NomeCompleto ?? barbiere;
                }
                return Api.Ok(nomi);
            });

            // A waiting client becomes active.
            Api.Protetto(app, "PUT", "/botteghe/accettacliente", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                if (!bottega.RichiesteClienti.Remove(r.Leggi<string>() ?? "")) return Api.Stato(404);
                return Api.Ok();
            });

            // A waiting client is refused and no longer associated with the shop.
            Api.Protetto(app, "DELETE", "/botteghe/rifiutacliente", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                string username = r.Leggi<string>();
                if (username == null || !bottega.RichiesteClienti.Remove(username)) return Api.Stato(404);
                var cliente = Store.Db.Cliente(username);
                if (cliente != null && cliente.BottegaAssociata == bottega.Username) cliente.BottegaAssociata = null;
                return Api.Ok();
            });

            // A client account made by the shop: the phone number is its username, the password goes by e-mail.
            Api.Protetto(app, "POST", "/botteghe/registraCliente", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                var dati = r.Leggi<Utente>();
                string username = new string((dati?.Telefono ?? "").Where(char.IsDigit).ToArray());
                if (username.Length == 0) return Api.Stato(400);
                if (Store.Db.Utente(username) != null) return Api.Stato(409);
                string password = Store.CodiceCasuale(8);
                Store.Db.Utenti.Add(new Utente
                {
                    Username = username,
                    PasswordHash = Store.Hash(password),
                    CodiceProprietario = r.Utente.CodiceProprietario,
                    DataIscrizione = DateTime.Now,
                    FotoProfiloUrl = "",
                    TipoUtente = TipoUtente.Cliente,
                    Citta = dati.Citta,
                    EMail = dati.EMail,
                    Prefisso = r.Utente.Prefisso,
                    Telefono = dati.Telefono,
                    NomeCompleto = dati.NomeCompleto,
                    Sesso = dati.Sesso,
                    AllowInfoDataNascita = dati.AllowInfoDataNascita,
                    DataNascita = dati.DataNascita,
                    Notifiche = new List<NotificaVecchia>(),
                    NotificationTokensWithTime = new Dictionary<string, DateTime>()
                });
                Store.Db.Clienti.Add(new Cliente { Username = username, BottegaAssociata = bottega.Username, CreatoDalSalone = true });
                Store.Db.InviaMail(dati.EMail, "Benvenuto da " + r.Utente.NomeCompleto, "Username: " + username + " - Password: " + password);
                return Api.Ok();
            });

            // A page of the shop's clients with their accounts, the longest unseen first.
            Api.Protetto(app, "POST", "/botteghe/clienti/get", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                var ricerca = r.Leggi<SearchClientiModel>() ?? new SearchClientiModel();
                return Api.Ok(Store.Db.Clienti.Where(x => x.BottegaAssociata == bottega.Username)
                    .Select(x => Tuple.Create(x, Store.Db.Utente(x.Username))).Where(x => x.Item2 != null)
                    .OrderBy(x => x.Item1.LastPrenotazioneServita).ThenBy(x => x.Item1.Username)
                    .Skip(Math.Max(ricerca.Pagina, 0) * PerPagina).Take(PerPagina).ToList());
            });

            // Only for a client the shop made: a new password, by e-mail.
            Api.Protetto(app, "PUT", "/botteghe/password", r =>
            {
                var utente = ClienteCreato(r);
                if (utente == null) return Api.Stato(403);
                string password = Store.CodiceCasuale(8);
                if (!Store.Db.InviaMail(utente.EMail, "Nuove credenziali", "Username: " + utente.Username + " - Password: " + password)) return Api.Stato(400);
                utente.PasswordHash = Store.Hash(password);
                return Api.Ok();
            });

            // Only for a client the shop made: the account is deleted.
            Api.Protetto(app, "DELETE", "/botteghe/delete/cliente", r =>
            {
                var utente = ClienteCreato(r);
                if (utente == null) return Api.Stato(403);
                Store.Db.EliminaUtente(utente.Username);
                return Api.Ok();
            });

            // The code sent by SMS at sign-up or association: verifies the phone, joins the shop and answers
            // its username as a JSON string. After a sign-up there is no session yet (or a stale one): the
            // code alone finds the client, who gets a session here.
            Api.Pubblico(app, "POST", "/clienti/verificaTelefono", r =>
            {
                string codice = r.Leggi<string>()?.Trim();
                var otp = Store.Db.OTPCodes.Where(x => x.Code == codice).OrderBy(x => x.UsernameCliente == r.Utente?.Username ? 0 : 1).FirstOrDefault();
                if (otp == null) return Api.Stato(403);
                var utente = Store.Db.Utente(otp.UsernameCliente);
                var cliente = Store.Db.Cliente(otp.UsernameCliente);
                var bottega = Store.Db.Bottega(otp.UsernameBottega);
                if (utente == null || cliente == null || bottega == null) return Api.Stato(404);
                utente.TelefonoVerificato = true;
                Store.Db.Associa(cliente, bottega);
                Store.Db.OTPCodes.RemoveAll(x => x.UsernameCliente == utente.Username);
                if (r.Utente != utente) r.EmettiToken(utente.Username);
                return Api.Ok(bottega.Username);
            });
        }

        /// <summary>A shop's ban: the client's username or its prefix and phone number.</summary>
        public static bool Bannato(Bottega bottega, Utente utente)
        {
            string telefono = new string((utente.TelefonoConPrefisso ?? "").Where(char.IsDigit).ToArray());
            return bottega.UtentiBannati.Contains(utente.Username) || (telefono.Length > 0 && bottega.TelefoniBannati.Contains(telefono));
        }

        /// <summary>The account of the client named in the body when the caller shop made it, else null.</summary>
        static Utente ClienteCreato(Richiesta r)
        {
            var bottega = Botteghe.Propria(r);
            var cliente = Store.Db.Cliente(r.Leggi<string>());
            if (bottega == null || cliente == null || !cliente.CreatoDalSalone || cliente.BottegaAssociata != bottega.Username) return null;
            return Store.Db.Utente(cliente.Username);
        }
    }
}
