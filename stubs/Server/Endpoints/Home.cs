// Stand-in for the app's back-end: home endpoints (version, login, sign-up).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Home
    {
        public const string Versione = "0.3";

        public static void Map(WebApplication app)
        {
            Api.Pubblico(app, "GET", "/home/versione", r => Api.Testo(Versione));

            // Always HTTP 200: the outcome is the JSON StatusCode (200, 404 bad credentials, 410 personalised app).
            Api.Pubblico(app, "POST", "/home/login2", r =>
            {
                LoginModel login = null;
                try
                {
                    login = r.Leggi<LoginModel>();
                }
                catch (RichiestaNonValida)
                {
                }
                var utente = Store.Db.Utente(login?.Username?.Trim());
                if (utente == null || !Store.VerificaPassword(login.Password, utente.PasswordHash))
                {
                    return Api.Ok(new LoginResponseModel { StatusCode = HttpStatusCode.NotFound });
                }
                string codice = Store.Db.Utente(Store.Db.BottegaDi(utente)?.Username)?.CodiceProprietario;
                if (!string.IsNullOrEmpty(codice) && codice != login.CodiceProprietario)
                {
                    return Api.Ok(new LoginResponseModel { StatusCode = HttpStatusCode.Gone, ContenutoCodiceProprietario = codice });
                }
                if (!string.IsNullOrEmpty(login.NotificationToken))
                {
                    utente.NotificationTokensWithTime[login.NotificationToken] = DateTime.Now;
                }
                r.EmettiToken(utente.Username);
                return Api.Ok(new LoginResponseModel { StatusCode = HttpStatusCode.OK, ContenutoUtente = utente });
            });

            // A client of the personalised app: joined to the shop with that owner code, after a phone check
            // (412, or 410 when the SMS fails) if the shop asks for one.
            Api.Pubblico(app, "POST", "/home/signin/personalizzata", r =>
            {
                var dati = r.Leggi<Utente>();
                if (!Valido(dati)) return Api.Stato(400);
                if (Store.Db.Utente(dati.Username) != null) return Api.Stato(409);
                var utente = CreaUtente(dati, TipoUtente.Cliente);
                var cliente = new Cliente { Username = utente.Username };
                Store.Db.Clienti.Add(cliente);

                var proprietario = string.IsNullOrEmpty(dati.CodiceProprietario) ? null
                    : Store.Db.Utenti.Find(x => x.TipoUtente == TipoUtente.Bottega && x.CodiceProprietario == dati.CodiceProprietario);
                var bottega = Store.Db.Bottega(proprietario?.Username);
                if (bottega != null && bottega.Settings.VerificaNumeroTelefonico)
                {
                    return Api.Risposta(Store.Db.NuovoOtp(bottega, utente) ? 412 : 410, utente);
                }
                if (bottega != null) Store.Db.Associa(cliente, bottega);
                r.EmettiToken(utente.Username);
                return Api.Ok(utente);
            });

            Api.Pubblico(app, "POST", "/home/signin/utente", r =>
            {
                var dati = r.Leggi<Utente>();
                if (!Valido(dati)) return Api.Stato(400);
                if (Store.Db.Utente(dati.Username) != null) return Api.Stato(409);
                var utente = CreaUtente(dati, dati.TipoUtente);
                r.EmettiToken(utente.Username);
                return Api.Ok(utente);
            });

            Api.Pubblico(app, "POST", "/home/signin/utentecliente", r =>
            {
                var dati = r.Leggi<Utente>();
                if (!Valido(dati)) return Api.Stato(400);
                if (Store.Db.Utente(dati.Username) != null) return Api.Stato(409);
                var utente = CreaUtente(dati, TipoUtente.Cliente);
                Store.Db.Clienti.Add(new Cliente { Username = utente.Username });
                r.EmettiToken(utente.Username);
                return Api.Ok(utente);
            });

            // The client or barber document of the caller's account.
            Api.Protetto(app, "POST", "/home/signin/cliente", r =>
            {
                if (r.Leggi<string>() != r.Utente.Username) return Api.Stato(403);
                if (r.Cliente != null) return Api.Stato(409);
                if (r.Utente.TipoUtente == TipoUtente.DaDefinire) r.Utente.TipoUtente = TipoUtente.Cliente;
                var cliente = new Cliente { Username = r.Utente.Username };
                Store.Db.Clienti.Add(cliente);
                return Api.Ok(cliente);
            });

            Api.Protetto(app, "POST", "/home/signin/barbiere/", r =>
            {
                if (r.Leggi<string>() != r.Utente.Username) return Api.Stato(403);
                if (r.Barbiere != null) return Api.Stato(409);
                if (r.Utente.TipoUtente == TipoUtente.DaDefinire) r.Utente.TipoUtente = TipoUtente.Barbiere;
                var barbiere = new Barbiere { Username = r.Utente.Username, Botteghe = new List<string>(), ProposteBotteghe = new List<string>(), Posts = new List<MongoDB.Bson.ObjectId>() };
                Store.Db.Barbieri.Add(barbiere);
                return Api.Ok(barbiere);
            });
        }

        static readonly Regex username = new Regex("^[a-zA-Z0-9_]{1,30}$");

        /// <summary>A sign-up body: a username as the app allows and a password (sent in PasswordHash).</summary>
        static bool Valido(Utente dati)
        {
            return dati != null && dati.Username != null && username.IsMatch(dati.Username) && !string.IsNullOrEmpty(dati.PasswordHash);
        }

        /// <summary>A new account from a sign-up body, its plain password hashed.</summary>
        static Utente CreaUtente(Utente dati, TipoUtente tipo)
        {
            var utente = new Utente
            {
                Username = dati.Username,
                PasswordHash = Store.Hash(dati.PasswordHash),
                CodiceProprietario = dati.CodiceProprietario,
                DataIscrizione = DateTime.Now,
                FotoProfiloUrl = "",
                TipoUtente = tipo,
                Citta = dati.Citta,
                Indirizzo = dati.Indirizzo,
                EMail = dati.EMail,
                Prefisso = dati.Prefisso,
                Telefono = dati.Telefono,
                NomeCompleto = dati.NomeCompleto,
                Sesso = dati.Sesso,
                AllowInfoDataNascita = dati.AllowInfoDataNascita,
                DataNascita = dati.DataNascita,
                Notifiche = new List<NotificaVecchia>(),
                NotificationTokensWithTime = new Dictionary<string, DateTime>()
            };
            Store.Db.Utenti.Add(utente);
            return utente;
        }
    }
}
