// Stand-in for the app's back-end: staff: barbers, hiring, firing, operators' order.
using System;
using System.Linq;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Barbieri
    {
        public static void Map(WebApplication app)
        {
            Api.Protetto(app, "POST", "/barbieri/", r =>
            {
                var barbiere = Store.Db.Barbiere(r.Leggi<string>());
                if (barbiere == null) return Api.Stato(404);
                return Api.Ok(barbiere);
            });

            // The shop proposes itself to a barber; 409 when the barber already works for a shop.
            Api.Protetto(app, "PUT", "/botteghe/richiestaBarbiere", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                var barbiere = Store.Db.Barbiere(r.Leggi<RichiestaBarbiereModel>()?.UsernameBarbiere);
                if (barbiere == null) return Api.Stato(404);
                if (barbiere.Botteghe.Count > 0) return Api.Stato(409);
                if (!bottega.RichiesteBarbieri.Contains(barbiere.Username)) bottega.RichiesteBarbieri.Add(barbiere.Username);
                if (!barbiere.ProposteBotteghe.Contains(bottega.Username)) barbiere.ProposteBotteghe.Add(bottega.Username);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/richiestaBarbiere", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                string username = r.Leggi<RichiestaBarbiereModel>()?.UsernameBarbiere;
                if (username == null || !bottega.RichiesteBarbieri.Remove(username)) return Api.Stato(404);
                Store.Db.Barbiere(username)?.ProposteBotteghe.Remove(bottega.Username);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/licenziaN", r =>
            {
                var bottega = Botteghe.Propria(r);
                if (bottega == null) return Api.Stato(403);
                string username = r.Leggi<RichiestaBarbiereModel>()?.UsernameBarbiere;
                if (username == null || !bottega.Barbieri.Contains(username)) return Api.Stato(404);
                Scollega(bottega, username);
                return Api.Ok();
            });

            // The barber accepts a shop's proposal; 409 when it already works for a shop.
            Api.Protetto(app, "POST", "/barbieri/acceptProposta", r =>
            {
                var barbiere = r.Barbiere;
                if (barbiere == null) return Api.Stato(403);
                var bottega = Store.Db.Bottega(r.Leggi<RichiestaBarbiereModel>()?.UsernameBottega);
                if (bottega == null || !barbiere.ProposteBotteghe.Contains(bottega.Username)) return Api.Stato(404);
                if (barbiere.Botteghe.Count > 0) return Api.Stato(409);
                barbiere.ProposteBotteghe.Remove(bottega.Username);
                Botteghe.Completa(bottega).RichiesteBarbieri.Remove(barbiere.Username);
                barbiere.Botteghe.Add(bottega.Username);
                if (!bottega.Barbieri.Contains(barbiere.Username)) bottega.Barbieri.Add(barbiere.Username);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/barbieri/refuseProposta", r =>
            {
                var barbiere = r.Barbiere;
                if (barbiere == null) return Api.Stato(403);
                string usernameBottega = r.Leggi<RichiestaBarbiereModel>()?.UsernameBottega;
                if (usernameBottega == null || !barbiere.ProposteBotteghe.Remove(usernameBottega)) return Api.Stato(404);
                Store.Db.Bottega(usernameBottega)?.RichiesteBarbieri?.Remove(barbiere.Username);
                return Api.Ok();
            });

            // The barber resigns.
            Api.Protetto(app, "DELETE", "/barbieri/licenziatiN", r =>
            {
                var barbiere = r.Barbiere;
                if (barbiere == null) return Api.Stato(403);
                var bottega = Store.Db.Bottega(r.Leggi<RichiestaBarbiereModel>()?.UsernameBottega);
                if (bottega == null || !barbiere.Botteghe.Contains(bottega.Username)) return Api.Stato(404);
                Scollega(bottega, barbiere.Username);
                return Api.Ok();
            });
        }

        /// <summary>
        /// Parts barber and shop: the barber leaves the staff, the hours, the holidays and the service
        /// times; its future bookings there are deleted, their clients told, and its periodic ones stop.
        /// </summary>
        static void Scollega(Bottega bottega, string username)
        {
            Botteghe.Completa(bottega);
            bottega.Barbieri.Remove(username);
            Store.Db.Barbiere(username)?.Botteghe.Remove(bottega.Username);
            foreach (var giorno in bottega.SettimanaTipica.Values) giorno.Orari?.Remove(username);
            foreach (var giorno in bottega.GiorniAtipici) giorno.Orari?.Remove(username);
            bottega.Ferie.Remove(username);
            foreach (var servizio in bottega.ServiziTempi.Values) servizio.BarbieriTempoMinuti?.Remove(username);

            string nomeBottega = Store.Db.Utente(bottega.Username)?.NomeCompleto ?? bottega.Username;
            var perse = Store.Db.Prenotazioni.Where(x => x.Bottega == bottega.Username && x.Barbiere == username && x.OraInizio >= DateTime.Now).ToList();
            foreach (var slot in perse)
            {
                Store.Db.Prenotazioni.Remove(slot);
                if (slot.ClienteUsername != bottega.Username && Store.Db.Utente(slot.ClienteUsername) != null)
                {
                    Store.Db.Notifica(slot.ClienteUsername, "La tua prenotazione del " + slot.OraInizio.ToString("dd/MM/yyyy HH:mm") + " presso " + nomeBottega + " è stata cancellata: l'operatore non lavora più nel salone.");
                }
            }
            foreach (var periodico in Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username && x.UsernameBarbiere == username))
            {
                periodico.Attivo = false;
            }
        }
    }
}
