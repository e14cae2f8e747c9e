// Stand-in for the app's back-end: utenti endpoints (accounts, notifications, e-mail, password).
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Utenti
    {
        const int PerPagina = 20;

        public static void Map(WebApplication app)
        {
            Api.Protetto(app, "POST", "/utenti/", r =>
            {
                var utente = Store.Db.Utente(r.Leggi<string>());
                if (utente == null) return Api.Stato(404);
                return Api.Ok(utente);
            });

            // The users among the names given, each once; unknown names are skipped.
            Api.Protetto(app, "POST", "/utenti/get", r =>
            {
                var nomi = r.Leggi<List<string>>() ?? new List<string>();
                return Api.Ok(nomi.Distinct().Select(Store.Db.Utente).Where(x => x != null).ToList());
            });

            // A page of the users of one type whose username or name (or a shop's city) holds the filter.
            // A shop sees its own clients; shops are those of the searcher's sex unless ForzaSessoNeutro.
            Api.Pubblico(app, "PUT", "/utenti/get/search", r =>
            {
                var ricerca = r.Leggi<SearchUtentiModel>();
                if (ricerca == null) return Api.Stato(400);
                var mittente = r.Utente ?? Store.Db.Utente(ricerca.UsernameMittente);
                string filtro = (ricerca.Filtro ?? "").Trim();
                IEnumerable<Utente> trovati = Store.Db.Utenti;
                if (ricerca.TipoUtente != TipoUtente.DaDefinire)
                {
                    trovati = trovati.Where(x => x.TipoUtente == ricerca.TipoUtente);
                }
                if (filtro.Length > 0)
                {
                    trovati = trovati.Where(x => Contiene(x.Username, filtro) || Contiene(x.NomeCompleto, filtro)
                        || (x.TipoUtente == TipoUtente.Bottega && Contiene(x.Citta, filtro)));
                }
                if (mittente != null && mittente.TipoUtente == TipoUtente.Bottega && ricerca.TipoUtente == TipoUtente.Cliente)
                {
                    trovati = trovati.Where(x => Store.Db.Cliente(x.Username)?.BottegaAssociata == mittente.Username);
                }
                if (ricerca.TipoUtente == TipoUtente.Bottega && !ricerca.ForzaSessoNeutro && mittente != null && mittente.Sesso != Sesso.NonSpecificato)
                {
                    trovati = trovati.Where(x => x.Sesso == mittente.Sesso);
                }
                return Api.Ok(trovati.OrderBy(x => x.NomeCompleto).ThenBy(x => x.Username)
                    .Skip(Math.Max(ricerca.Pagina, 0) * PerPagina).Take(PerPagina).ToList());
            });

            Api.Protetto(app, "POST", "/utenti/get/notifiche", r =>
            {
                return Api.Ok(Store.Db.Notifiche.Where(x => x.Username == r.Utente.Username).OrderByDescending(x => x.Data).ToList());
            });

            // 401 when the old password is wrong, as the app expects.
            Api.Protetto(app, "PUT", "/utenti/Password", r =>
            {
                var cambio = r.Leggi<ChangePasswordModel>();
                if (cambio == null || string.IsNullOrEmpty(cambio.NewPassword)) return Api.Stato(400);
                if (!Store.VerificaPassword(cambio.OldPassword, r.Utente.PasswordHash)) return Api.Stato(401);
                r.Utente.PasswordHash = Store.Hash(cambio.NewPassword);
                return Api.Ok();
            });

            // Partial update: only the fields sent; the birth date only when the client allows it.
            Api.Protetto(app, "PUT", "/utenti/info", r =>
            {
                var info = r.Leggi<EditInfoUtentiModel>();
                if (info == null) return Api.Stato(400);
                if (!string.IsNullOrEmpty(info.Username) && info.Username != r.Utente.Username) return Api.Stato(403);
                var utente = r.Utente;
                if (info.FotoProfilo != null && info.FotoProfilo.Length > 0)
                {
                    string url = r.SalvaImmagine(info.FotoProfilo);
                    if (url == null) return Api.Stato(413);
                    utente.FotoProfiloUrl = url;
                }
                if (info.Citta != null) utente.Citta = info.Citta;
                if (info.Indirizzo != null) utente.Indirizzo = info.Indirizzo;
                if (info.NomeCompleto != null) utente.NomeCompleto = info.NomeCompleto;
                if (info.Telefono != null && info.Telefono != utente.Telefono)
                {
                    utente.Telefono = info.Telefono;
                    utente.TelefonoVerificato = false;
                }
                if (info.AllowInfoDataNascita)
                {
                    utente.AllowInfoDataNascita = true;
                    utente.DataNascita = info.DataNascita;
                }
                return Api.Ok();
            });

            // The new photo's URL as raw text.
            Api.Protetto(app, "PUT", "/utenti/fotoProfilo", r =>
            {
                var foto = r.Leggi<FotoProfiloModel>();
                if (foto?.fotoProfilo == null || foto.fotoProfilo.Length == 0) return Api.Stato(400);
                string url = r.SalvaImmagine(foto.fotoProfilo);
                if (url == null) return Api.Stato(413);
                r.Utente.FotoProfiloUrl = url;
                return Api.Testo(url);
            });

            Api.Protetto(app, "PUT", "/utenti/notifica/{id}", r =>
            {
                var notifica = Store.Db.Notifiche.Find(x => x.Id == r.Parametro("id") && x.Username == r.Utente.Username);
                if (notifica == null) return Api.Stato(404);
                notifica.Letto = true;
                return Api.Ok();
            });

            // A message reaches its addressee as a notification.
            Api.Protetto(app, "POST", "/utenti/messaggio", r =>
            {
                var messaggio = r.Leggi<MessaggioModel>();
                if (messaggio?.Messaggio == null) return Api.Stato(400);
                if (Store.Db.Utente(messaggio.UsernameTo) == null) return Api.Stato(404);
                Store.Db.Notifica(messaggio.UsernameTo, (r.Utente.NomeCompleto ?? r.Utente.Username) + ": " + messaggio.Messaggio.Mex);
                return Api.Ok();
            });

            // Public: right after a sign-up that waits for the phone check the app sends it with no session,
            // and a 401 would restart the app; with no caller there is no one to give the token to.
            Api.Pubblico(app, "PUT", "/utenti/notificationToken", r =>
            {
                string token = r.Leggi<string>();
                if (r.Utente != null && !string.IsNullOrEmpty(token))
                {
                    r.Utente.NotificationTokensWithTime[token] = DateTime.Now;
                }
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/utenti/notificationToken", r =>
            {
                string token = r.Leggi<string>();
                if (token != null) r.Utente.NotificationTokensWithTime.Remove(token);
                return Api.Ok();
            });

            // 409 when the address is already verified.
            Api.Protetto(app, "PUT", "/utenti/sendValidaEmail", r =>
            {
                if (r.Utente.EmailVerificata) return Api.Stato(409);
                if (!MandaVerificaEmail(r, r.Utente)) return Api.Stato(400);
                return Api.Ok();
            });

            // The link of the verification e-mail.
            Api.Pubblico(app, "GET", "/utenti/validaEmail", r =>
            {
                var utente = Store.Db.Utente(r.Http.Request.Query["username"]);
                string codice = r.Http.Request.Query["codice"];
                if (utente == null || string.IsNullOrEmpty(codice) || utente.UltimoCodiceEmailVerifica != codice) return Api.Stato(404);
                utente.EmailVerificata = true;
                utente.UltimoCodiceEmailVerifica = null;
                return Api.Testo("Email verificata: " + utente.EMail);
            });

            // By username or e-mail: a new password by mail, or 403 and a verification mail when the
            // address is not verified yet.
            Api.Pubblico(app, "PUT", "/utenti/resetPassword", r =>
            {
                string chi = r.Leggi<string>()?.Trim();
                if (string.IsNullOrEmpty(chi)) return Api.Stato(404);
                var utente = Store.Db.Utente(chi) ?? Store.Db.Utenti.Find(x => string.Equals(x.EMail, chi, StringComparison.OrdinalIgnoreCase));
                if (utente == null) return Api.Stato(404);
                if (!utente.EmailVerificata)
                {
                    MandaVerificaEmail(r, utente);
                    return Api.Stato(403);
                }
                string password = Store.CodiceCasuale(8);
                utente.PasswordHash = Store.Hash(password);
                Store.Db.InviaMail(utente.EMail, "Nuove credenziali", "Username: " + utente.Username + " - Password: " + password);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/utenti/delete", r =>
            {
                Store.Db.EliminaUtente(r.Utente.Username);
                return Api.Ok();
            });
        }

        static bool Contiene(string testo, string filtro)
        {
            return testo != null && testo.Contains(filtro, StringComparison.OrdinalIgnoreCase);
        }

        static bool MandaVerificaEmail(Richiesta r, Utente utente)
        {
            utente.UltimoCodiceEmailVerifica = Store.NuovoId();
            string link = r.UrlBase + "utenti/validaEmail?username=" + Uri.EscapeDataString(utente.Username) + "&codice=" + utente.UltimoCodiceEmailVerifica;
            return Store.Db.InviaMail(utente.EMail, "Verifica la tua email", "Apri " + link);
        }
    }
}
