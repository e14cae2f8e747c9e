// Stand-in for the app's back-end: promotions, notices, waiting queue.
using System;
using System.Collections.Generic;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Promozioni
    {
        public static void Map(WebApplication app)
        {
            Api.Protetto(app, "POST", "/botteghe/getpromozioni", r =>
            {
                string bottega = r.Leggi<string>();
                return Api.Ok(Store.Db.Promozioni.Where(x => x.UsernameBottega == bottega).ToList());
            });

            // The days of the shop's promotions that the caller may see (a client only those aimed at it).
            Api.Protetto(app, "POST", "/botteghe/getgiornipromozione", r =>
            {
                string bottega = r.Leggi<string>();
                var promozioni = Store.Db.Promozioni.Where(x => x.UsernameBottega == bottega).ToList();
                return Api.Ok(Promozione.GetGiorniPromozione(promozioni, r.Utente.TipoUtente != TipoUtente.Cliente, r.Utente.Username).OrderBy(x => x).ToList());
            });

            // The first promotion of the shop on that day, or 404.
            Api.Protetto(app, "POST", "/botteghe/checkPromozione", r =>
            {
                var richiesta = r.Leggi<IsConPromozioneModel>();
                if (richiesta == null) return Api.Stato(400);
                var promozione = Store.Db.Promozioni.Find(x => x.UsernameBottega == richiesta.UsernameBottega
                    && x.Giorni.Any(g => g.Date == richiesta.Data.Date)
                    && (r.Utente.TipoUtente != TipoUtente.Cliente || x.TipoTarget != Promozione.ClientiTarget.Alcuni || x.UsernameClientiTarget.Contains(r.Utente.Username)));
                if (promozione == null) return Api.Stato(404);
                return Api.Ok(promozione);
            });

            Api.Protetto(app, "POST", "/botteghe/promozione", r =>
            {
                var promozione = r.Leggi<Promozione>();
                var bottega = Checkout.Gestita(r);
                if (promozione == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                promozione.Id = Store.NuovoId();
                promozione.UsernameBottega = bottega.Username;
                Store.Db.Promozioni.Add(Normalizza(promozione));
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/promozione", r =>
            {
                var promozione = r.Leggi<Promozione>();
                var bottega = Checkout.Gestita(r);
                if (promozione == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                int indice = Store.Db.Promozioni.FindIndex(x => x.Id == promozione.Id && x.UsernameBottega == bottega.Username);
                if (indice < 0) return Api.Stato(404);
                promozione.UsernameBottega = bottega.Username;
                Store.Db.Promozioni[indice] = Normalizza(promozione);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/promozione", r =>
            {
                string id = r.Leggi<string>();
                var bottega = Checkout.Gestita(r);
                if (bottega == null) return Api.Stato(403);
                if (Store.Db.Promozioni.RemoveAll(x => x.Id == id && x.UsernameBottega == bottega.Username) == 0) return Api.Stato(404);
                return Api.Ok();
            });

            // MessaggioNotifica to every client of the shop, or to the targeted ones.
            Api.Protetto(app, "PUT", "/botteghe/promozione/sendNotifiche", r =>
            {
                string id = r.Leggi<string>();
                var bottega = Checkout.Gestita(r);
                if (bottega == null) return Api.Stato(403);
                var promozione = Store.Db.Promozioni.Find(x => x.Id == id && x.UsernameBottega == bottega.Username);
                if (promozione == null) return Api.Stato(404);
                var destinatari = ClientiDi(bottega).Select(x => x.Username);
                if (promozione.TipoTarget == Promozione.ClientiTarget.Alcuni) destinatari = destinatari.Where(promozione.UsernameClientiTarget.Contains);
                foreach (string username in destinatari.ToList())
                {
                    Store.Db.Notifica(username, promozione.MessaggioNotifica);
                }
                return Api.Ok();
            });

            // Saved, notified in the app and sent by SMS as asked; 402 when the SMS credit does not cover them all.
            Api.Protetto(app, "POST", "/botteghe/comunicazione", r =>
            {
                var richiesta = r.Leggi<AddComunicazioneModel>();
                var bottega = Checkout.Gestita(r);
                if (richiesta == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                var clienti = ClientiDi(bottega);
                var sms = richiesta.InviareSms == AddComunicazioneModel.ComunicazioneSMSBehaviour.NonInviare ? new List<Utente>()
                    : clienti.Where(x => !string.IsNullOrEmpty(x.Telefono) && (x.TelefonoVerificato || richiesta.InviareSms == AddComunicazioneModel.ComunicazioneSMSBehaviour.InviaTutti)).ToList();
                if (richiesta.InviareSms != AddComunicazioneModel.ComunicazioneSMSBehaviour.NonInviare
                    && (bottega.CreditoTelefonico <= 0 || bottega.CreditoTelefonico < sms.Count))
                {
                    return Api.Stato(402);
                }
                if (richiesta.DaSalvare)
                {
                    Store.Db.Comunicazioni.Add(new Comunicazione { Id = Store.NuovoId(), UsernameBottega = bottega.Username, Titolo = richiesta.Titolo, Corpo = richiesta.Corpo });
                }
                string testo = richiesta.Titolo + Environment.NewLine + richiesta.Corpo;
                if (!richiesta.DaNonInviare)
                {
                    foreach (var cliente in clienti) Store.Db.Notifica(cliente.Username, testo);
                }
                string mittente = Store.Db.Utente(bottega.Username)?.NomeCompleto ?? bottega.Username;
                foreach (var cliente in sms)
                {
                    if (Store.Db.InviaSms(bottega.Username, cliente.TelefonoConPrefisso, mittente + ": " + testo)) bottega.CreditoTelefonico--;
                }
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/comunicazione", r =>
            {
                string id = r.Leggi<string>();
                var bottega = Checkout.Gestita(r);
                if (bottega == null) return Api.Stato(403);
                if (Store.Db.Comunicazioni.RemoveAll(x => x.Id == id && x.UsernameBottega == bottega.Username) == 0) return Api.Stato(404);
                return Api.Ok();
            });

            // Public: the login preview shows them too.
            Api.Pubblico(app, "POST", "/clienti/comunicazioni/get/{usernameBottega}", r =>
            {
                string bottega = r.Parametro("usernameBottega");
                return Api.Ok(Store.Db.Comunicazioni.Where(x => x.UsernameBottega == bottega).ToList());
            });

            // The day's queue of the caller's shop.
            Api.Protetto(app, "POST", "/botteghe/codeAttesa", r =>
            {
                var giorno = r.Leggi<DateTime?>();
                var bottega = Checkout.Gestita(r);
                if (giorno == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                return Api.Ok(Store.Db.Code.Where(x => x.UsernameBottega == bottega.Username && x.FasciaOrariaInizio.Date == giorno.Value.Date).ToList());
            });

            // The day's queue of the barber's shops, for the barber or for anyone.
            Api.Protetto(app, "POST", "/barbieri/codeAttesa", r =>
            {
                var giorno = r.Leggi<DateTime?>();
                if (giorno == null) return Api.Stato(400);
                var botteghe = r.Barbiere?.Botteghe ?? new List<string>();
                return Api.Ok(Store.Db.Code.Where(x => botteghe.Contains(x.UsernameBottega) && x.FasciaOrariaInizio.Date == giorno.Value.Date
                    && (string.IsNullOrEmpty(x.UsernameBarbiere) || x.UsernameBarbiere == r.Utente.Username)).ToList());
            });

            // The caller joins the queue of a shop (its own when none is given).
            Api.Protetto(app, "POST", "/clienti/coda", r =>
            {
                var coda = r.Leggi<Coda>();
                if (coda == null) return Api.Stato(400);
                var bottega = Store.Db.Bottega(string.IsNullOrEmpty(coda.UsernameBottega) ? r.Bottega?.Username : coda.UsernameBottega);
                if (bottega == null) return Api.Stato(404);
                coda.Id = Store.NuovoId();
                coda.UsernameBottega = bottega.Username;
                coda.UsernameCliente = r.Utente.Username;
                coda.ClienteNomeCompleto = r.Utente.NomeCompleto;
                Store.Db.Code.Add(coda);
                return Api.Ok();
            });

            Api.Protetto(app, "POST", "/clienti/codeAttesa", r =>
            {
                var giorno = r.Leggi<DateTime?>();
                if (giorno == null) return Api.Stato(400);
                return Api.Ok(Store.Db.Code.Where(x => x.UsernameCliente == r.Utente.Username && x.FasciaOrariaInizio.Date == giorno.Value.Date).ToList());
            });
        }

        /// <summary>The accounts of the shop's clients.</summary>
        static List<Utente> ClientiDi(Bottega bottega)
        {
            return Store.Db.Clienti.Where(x => x.BottegaAssociata == bottega.Username).Select(x => Store.Db.Utente(x.Username)).Where(x => x != null).ToList();
        }

        /// <summary>Days kept as calendar days; the sets never null.</summary>
        static Promozione Normalizza(Promozione promozione)
        {
            promozione.Giorni = new HashSet<DateTime>((promozione.Giorni ?? new HashSet<DateTime>()).Select(x => x.Date));
            promozione.UsernameClientiTarget = promozione.UsernameClientiTarget ?? new HashSet<string>();
            return promozione;
        }
    }
}
