// Stand-in for the app's back-end: shop profile, settings, payments, bans, services, products, personalised shop.
using System.Collections.Generic;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Botteghe
    {
        public static void Map(WebApplication app)
        {
            // Any shop by username: clients and barbers read other shops too.
            Api.Protetto(app, "POST", "/botteghe/", r =>
            {
                var bottega = Store.Db.Bottega(r.Leggi<string>());
                if (bottega == null) return Api.Stato(404);
                return Api.Ok(Completa(bottega));
            });

            Api.Protetto(app, "PUT", "/botteghe/info", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var info = r.Leggi<EditInfoBottegaModel>();
                if (info == null) return Api.Stato(400);
                bottega.Descrizione = info.Descrizione;
                var utente = r.Utente;
                if (info.InfoUtente != null)
                {
                    if (info.InfoUtente.Citta != null) utente.Citta = info.InfoUtente.Citta;
                    if (info.InfoUtente.Indirizzo != null) utente.Indirizzo = info.InfoUtente.Indirizzo;
                    if (info.InfoUtente.NomeCompleto != null) utente.NomeCompleto = info.InfoUtente.NomeCompleto;
                    if (info.InfoUtente.Telefono != null && info.InfoUtente.Telefono != utente.Telefono)
                    {
                        utente.Telefono = info.InfoUtente.Telefono;
                        utente.TelefonoVerificato = false;
                    }
                }
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/settings", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var settings = r.Leggi<BottegaSettings>();
                if (settings == null) return Api.Stato(400);
                bottega.Settings = settings;
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/infoTesseraPunti", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var info = r.Leggi<BottegaInfoTesseraPunti>();
                if (info == null) return Api.Stato(400);
                info.SogliePuntiSegnalazione = (info.SogliePuntiSegnalazione ?? new List<int>()).OrderBy(x => x).ToList();
                bottega.InfoTesseraPunti = info;
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/statistiche/status", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                bottega.StatisticheAttive = r.Leggi<bool>();
                return Api.Ok();
            });

            Api.Protetto(app, "GET", "/botteghe/pagamenti", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                return Api.Ok(Store.Db.Pagamenti.Where(x => x.UsernameBottega == bottega.Username).OrderBy(x => x.DataInizio).ToList());
            });

            // Plain integer text: the clients associated with the caller's shop.
            Api.Protetto(app, "GET", "/botteghe/numClientiIscritti", r =>
            {
                var bottega = r.Bottega;
                if (bottega == null) return Api.Stato(404);
                return Api.Testo(Store.Db.Clienti.Count(x => x.BottegaAssociata == bottega.Username).ToString());
            });

            // Prefix and number, digits only.
            Api.Protetto(app, "PUT", "/botteghe/ban/telefono", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                string numero = r.Leggi<string>()?.Trim();
                if (string.IsNullOrEmpty(numero) || !numero.All(char.IsDigit)) return Api.Stato(400);
                if (!bottega.TelefoniBannati.Contains(numero)) bottega.TelefoniBannati.Add(numero);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/ban/telefono", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                if (!bottega.TelefoniBannati.Remove(r.Leggi<string>()?.Trim() ?? "")) return Api.Stato(404);
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/ban", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var ban = r.Leggi<BanUtenteModel>();
                if (Store.Db.Utente(ban?.UsernameCliente) == null) return Api.Stato(404);
                if (!bottega.UtentiBannati.Contains(ban.UsernameCliente)) bottega.UtentiBannati.Add(ban.UsernameCliente);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/ban", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var ban = r.Leggi<BanUtenteModel>();
                if (ban?.UsernameCliente == null || !bottega.UtentiBannati.Remove(ban.UsernameCliente)) return Api.Stato(404);
                return Api.Ok();
            });

            // Add or edit: an edited service keeps its place, a new one goes last. A photo sent along is stored; an edit without one keeps the stored photo.
            Api.Protetto(app, "POST", "/botteghe/servizioTempi", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var richiesta = r.Leggi<AddEditServizioTempiModel>();
                if (string.IsNullOrWhiteSpace(richiesta?.NomeServizio) || richiesta.ServizioTempi == null) return Api.Stato(400);
                var servizio = richiesta.ServizioTempi;
                if (richiesta.FotoServizio != null && richiesta.FotoServizio.Length > 0)
                {
                    string url = r.SalvaImmagine(richiesta.FotoServizio);
                    if (url == null) return Api.Stato(413);
                    servizio.ImageURL = url;
                }
                else if (string.IsNullOrEmpty(servizio.ImageURL) && bottega.ServiziTempi.TryGetValue(richiesta.NomeServizio, out var salvato))
                {
                    servizio.ImageURL = salvato.ImageURL;
                }
                bottega.ServiziTempi[richiesta.NomeServizio] = servizio;
                return Api.Ok();
            });

            // The new photo's URL as raw text, or the photo removed.
            Api.Protetto(app, "POST", "/botteghe/servizioTempi/foto", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var richiesta = r.Leggi<AddEditServizioTempiModel>();
                if (richiesta?.NomeServizio == null || !bottega.ServiziTempi.TryGetValue(richiesta.NomeServizio, out var servizio)) return Api.Stato(404);
                if (richiesta.EliminaFoto)
                {
                    servizio.ImageURL = "";
                    return Api.Ok();
                }
                if (richiesta.FotoServizio == null || richiesta.FotoServizio.Length == 0) return Api.Stato(400);
                string url = r.SalvaImmagine(richiesta.FotoServizio);
                if (url == null) return Api.Stato(413);
                servizio.ImageURL = url;
                return Api.Testo(url);
            });

            // The service leaves the list (the others keep their order) and the bundles made with it.
            Api.Protetto(app, "DELETE", "/botteghe/servizioTempi", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                string nome = r.Leggi<string>();
                if (nome == null || !bottega.ServiziTempi.ContainsKey(nome)) return Api.Stato(404);
                bottega.ServiziTempi = bottega.ServiziTempi.Where(x => x.Key != nome).ToDictionary(x => x.Key, x => x.Value);
                foreach (var servizio in bottega.ServiziTempi.Values)
                {
                    servizio.NomeServiziBundle?.RemoveAll(x => x == nome);
                }
                return Api.Ok();
            });

            // The services in the order of the keys received; any the app did not list follow.
            Api.Protetto(app, "PUT", "/botteghe/servizi/ordine", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var ordine = r.Leggi<Dictionary<string, ServizioTempi>>();
                if (ordine == null) return Api.Stato(400);
                var servizi = bottega.ServiziTempi;
                bottega.ServiziTempi = ordine.Keys.Where(servizi.ContainsKey).Concat(servizi.Keys.Where(x => !ordine.ContainsKey(x)))
                    .ToDictionary(x => x, x => servizi[x]);
                return Api.Ok();
            });

            // The same barbers in a new order, or 400.
            Api.Protetto(app, "PUT", "/botteghe/barbieri/ordine", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var ordine = r.Leggi<List<string>>();
                if (ordine == null || ordine.Count != bottega.Barbieri.Count || !new HashSet<string>(ordine).SetEquals(bottega.Barbieri)) return Api.Stato(400);
                bottega.Barbieri = ordine;
                return Api.Ok();
            });

            // The shop and its staff see every product; others only those on show.
            Api.Protetto(app, "POST", "/botteghe/prodotti/get", r =>
            {
                string username = r.Leggi<string>();
                if (Store.Db.Bottega(username) == null) return Api.Stato(404);
                bool interno = r.Bottega?.Username == username && r.Utente.TipoUtente != TipoUtente.Cliente;
                return Api.Ok(Store.Db.Prodotti.Where(x => x.UsernameBottega == username && (interno || x.VisibileInNegozio)).ToList());
            });

            // No Id: a new product, with its photo if sent. Otherwise the product's fields are updated.
            Api.Protetto(app, "POST", "/botteghe/prodotto", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var dati = r.Leggi<Prodotto>();
                if (dati == null || string.IsNullOrWhiteSpace(dati.Nome)) return Api.Stato(400);
                if (string.IsNullOrEmpty(dati.Id))
                {
                    dati.Id = Store.NuovoId();
                    dati.UsernameBottega = bottega.Username;
                    dati.ImageURL = "";
                    if (dati.FotoBytes != null && dati.FotoBytes.Length > 0)
                    {
                        dati.ImageURL = r.SalvaImmagine(dati.FotoBytes);
                        if (dati.ImageURL == null) return Api.Stato(413);
                    }
                    dati.FotoBytes = null;
                    Store.Db.Prodotti.Add(dati);
                    return Api.Ok();
                }
                var prodotto = TrovaProdotto(bottega, dati.Id);
                if (prodotto == null) return Api.Stato(404);
                prodotto.Nome = dati.Nome;
                prodotto.Descrizione = dati.Descrizione;
                prodotto.Prezzo = dati.Prezzo;
                prodotto.VisibileInNegozio = dati.VisibileInNegozio;
                prodotto.Illimitato = dati.Illimitato;
                prodotto.PezziRestanti = dati.PezziRestanti;
                prodotto.Soglia = dati.Soglia;
                return Api.Ok();
            });

            // The new photo's URL as raw text.
            Api.Protetto(app, "POST", "/botteghe/fotoprodotto", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var foto = r.Leggi<FotoProdottoModel>();
                var prodotto = TrovaProdotto(bottega, foto?.IdProdotto);
                if (prodotto == null) return Api.Stato(404);
                if (foto.fotoProdotto == null || foto.fotoProdotto.Length == 0) return Api.Stato(400);
                string url = r.SalvaImmagine(foto.fotoProdotto);
                if (url == null) return Api.Stato(413);
                prodotto.ImageURL = url;
                return Api.Testo(url);
            });

            Api.Protetto(app, "DELETE", "/botteghe/prodotto", r =>
            {
                var bottega = Propria(r);
                if (bottega == null) return Api.Stato(403);
                var prodotto = TrovaProdotto(bottega, r.Leggi<string>());
                if (prodotto == null) return Api.Stato(404);
                Store.Db.Prodotti.Remove(prodotto);
                return Api.Ok();
            });

            // The shop's custom pictures, stored where the app looks for them: personalizzate/<owner code>-<type>.
            Api.Protetto(app, "PUT", "/botteghepers/fotoPersonalizzate", r =>
            {
                if (Propria(r) == null || string.IsNullOrEmpty(r.Utente.CodiceProprietario)) return Api.Stato(403);
                var foto = r.Leggi<FotoPersonalizzataModel>();
                if (foto?.foto == null || foto.foto.Length == 0) return Api.Stato(400);
                string url = r.SalvaImmagine(foto.foto, "personalizzate/" + r.Utente.CodiceProprietario + "-" + (int)foto.tipoFoto);
                if (url == null) return Api.Stato(413);
                return Api.Testo(url);
            });

            // Public (the login page's preview): the active shop with that owner code, or 403.
            Api.Pubblico(app, "POST", "/botteghepers/getBottegaPersonalizzata/{codice}", r =>
            {
                string codice = r.Parametro("codice");
                var proprietario = Store.Db.Utenti.Find(x => x.TipoUtente == TipoUtente.Bottega && x.CodiceProprietario == codice);
                var bottega = Store.Db.Bottega(proprietario?.Username);
                if (bottega == null || !bottega.Attiva) return Api.Stato(403);
                return Api.Ok(Completa(bottega));
            });
        }

        /// <summary>The caller's own shop when the caller is a shop, else null (answer 403).</summary>
        public static Bottega Propria(Richiesta r)
        {
            return r.Utente?.TipoUtente == TipoUtente.Bottega && r.Bottega != null ? Completa(r.Bottega) : null;
        }

        static Prodotto TrovaProdotto(Bottega bottega, string id)
        {
            return id == null ? null : Store.Db.Prodotti.Find(x => x.Id == id && x.UsernameBottega == bottega.Username);
        }

        /// <summary>The shop with every collection the app reads without checks non-null.</summary>
        public static Bottega Completa(Bottega b)
        {
            b.Barbieri = b.Barbieri ?? new List<string>();
            b.RichiesteBarbieri = b.RichiesteBarbieri ?? new List<string>();
            b.RichiesteClienti = b.RichiesteClienti ?? new List<string>();
            b.UtentiBannati = b.UtentiBannati ?? new List<string>();
            b.TelefoniBannati = b.TelefoniBannati ?? new List<string>();
            b.Pagamenti = b.Pagamenti ?? new List<Pagamento>();
            b.SettimanaTipica = b.SettimanaTipica ?? new Dictionary<string, TypicalDayOfWeek>();
            b.GiorniAtipici = b.GiorniAtipici ?? new List<AtypicalDay>();
            b.ServiziTempi = b.ServiziTempi ?? new Dictionary<string, ServizioTempi>();
            b.Chiusure = b.Chiusure ?? new HashSet<System.DateTime>();
            b.Ferie = b.Ferie ?? new Dictionary<string, List<System.DateTime>>();
            b.Settings = b.Settings ?? new BottegaSettings();
            b.InfoTesseraPunti = b.InfoTesseraPunti ?? new BottegaInfoTesseraPunti();
            return b;
        }
    }
}
