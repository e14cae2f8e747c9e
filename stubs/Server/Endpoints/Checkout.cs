// Stand-in for the app's back-end: checkout, statistics, loyalty points, client times and missed days.
using System;
using System.Collections.Generic;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Checkout
    {
        public static void Map(WebApplication app)
        {
            // 200 with the alerts; 404 booking gone, 410 already served, 403 not the caller's shop,
            // 400 a missing service or an unknown product.
            Api.Protetto(app, "PUT", "/botteghe/checkout", r =>
            {
                var richiesta = r.Leggi<CheckoutPrenotazioneModel>();
                if (richiesta == null) return Api.Stato(400);
                AppuntamentoPeriodico periodico = null;
                SlotPrenotazione slot;
                if (richiesta.Periodico)
                {
                    periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == richiesta.Id);
                    slot = Occorrenza(periodico, richiesta.DataPeriodico);
                }
                else
                {
                    slot = Store.Db.Prenotazioni.Find(x => x.Id == richiesta.Id);
                }
                if (slot == null) return Api.Stato(404);
                var bottega = Store.Db.Bottega(slot.Bottega);
                if (bottega == null) return Api.Stato(404);
                if (!Gestisce(r, bottega)) return Api.Stato(403);
                if (GiaServita(slot)) return Api.Stato(410);
                var servizi = richiesta.Servizi ?? new List<ServizioOperatore>();
                var prodotti = richiesta.Prodotti ?? new List<ProdottoQuantita>();
                if (servizi.Any(x => x?.Servizio == null) || prodotti.Any(x => x?.Prodotto == null || x.Quantita < 0 || Prodotto(bottega, x.Prodotto.Id) == null))
                {
                    return Api.Stato(400);
                }
                return Api.Ok(Servi(bottega, slot, periodico, servizi, prodotti, richiesta.NoteTecniche, richiesta.CifrePagamenti));
            });

            // Legacy: the occurrence of a recurring appointment on that day, served with its services.
            Api.Protetto(app, "PUT", "/botteghe/appuntamentoPeriodico/servito", r =>
            {
                var richiesta = r.Leggi<SpostaOCancellaAppuntamentoPeriodicoModel>();
                if (richiesta == null) return Api.Stato(400);
                var periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == richiesta.IdAppuntamentoPeriodico);
                var slot = Occorrenza(periodico, richiesta.DataSpostamento);
                return ServiPrenotata(r, slot, periodico, new List<ProdottoQuantita>());
            });

            // Legacy "served" flag: a checkout of the booked services.
            Api.Protetto(app, "PUT", "/botteghe/prenotazioneN/{id}", r =>
            {
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == r.Parametro("id"));
                return ServiPrenotata(r, slot, null, new List<ProdottoQuantita>());
            });

            // Every unserved booking and recurring occurrence of the caller's shop on that day.
            Api.Protetto(app, "PUT", "/botteghe/prenotazione/serviteGiorno", r =>
            {
                var giorno = r.Leggi<DateTime?>();
                var bottega = Gestita(r);
                if (giorno == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                var daServire = Store.Db.Prenotazioni
                    .Where(x => x.Bottega == bottega.Username && x.OraInizio.Date == giorno.Value.Date && !x.Servita)
                    .Select(x => (Slot: x, Periodico: (AppuntamentoPeriodico)null))
                    .Concat(Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username)
                        .Select(x => (Slot: Occorrenza(x, giorno.Value), Periodico: x)).Where(x => x.Slot != null && !GiaServita(x.Slot)))
                    .ToList();
                foreach (var (slot, periodico) in daServire)
                {
                    Servi(bottega, slot, periodico, Servizi(slot), new List<ProdottoQuantita>(), null, null);
                }
                return Api.Ok();
            });

            // The booking served with its services and the products picked, one piece each.
            Api.Protetto(app, "PUT", "/botteghe/prenotazioneConProdotti", r =>
            {
                var richiesta = r.Leggi<AddStatisticaConProdotti>();
                if (richiesta == null) return Api.Stato(400);
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == richiesta.SlotPrenotazioneID);
                return ServiPrenotata(r, slot, null, UnoCiascuno(richiesta.Prodotti));
            });

            // Products sold to a client on a day, with no booking.
            Api.Protetto(app, "POST", "/botteghe/statistica/prodotti", r =>
            {
                var richiesta = r.Leggi<AddStatisticaProdottiModel>();
                var bottega = Gestita(r);
                if (richiesta == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                var prodotti = UnoCiascuno(richiesta.Prodotti);
                if (prodotti.Any(x => Prodotto(bottega, x.Prodotto.Id) == null)) return Api.Stato(400);
                var vendita = new SlotPrenotazione { Bottega = bottega.Username, Barbiere = r.Utente.Username, ClienteUsername = richiesta.UsernameCliente, OraInizio = richiesta.Giorno };
                Registra(bottega, vendita, new List<ServizioOperatore>(), prodotti, null, null, new CheckoutPrenotazioneResponseModel());
                return Api.Ok();
            });

            // By barber and by service (count, revenue) with the cash and card totals; products too from Versione 2.
            Api.Protetto(app, "POST", "/botteghe/statistiche", r =>
            {
                var richiesta = r.Leggi<StatisticheModel>();
                var bottega = Gestita(r);
                if (richiesta == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                var righe = Statistiche(bottega, richiesta).ToList();
                var servizi = righe.Where(x => x.Servizio).ToList();
                var ritorno = new StatisticheReturnModel
                {
                    barbieriOccorrenzeFatturato = Raggruppa(servizi, x => x.UsernameBarbiere, x => 1),
                    serviziOccorrenzeFatturato = Raggruppa(servizi, x => x.NomeServizio, x => 1),
                    totaleContanti = righe.Sum(x => x.PagatoContanti),
                    totaleCarta = righe.Sum(x => x.PagatoCarta)
                };
                if (richiesta.Versione < 2) return Api.Ok(ritorno);
                var ritorno2 = new StatisticheReturnModel2(ritorno);
                ritorno2.prodottiOccorrenzeFatturato = Raggruppa(righe.Where(x => !x.Servizio), x => x.NomeServizio, x => x.Quantita);
                return Api.Ok(ritorno2);
            });

            // The raw rows of the range.
            Api.Protetto(app, "POST", "/botteghe/statistiche/giorni", r =>
            {
                var richiesta = r.Leggi<StatisticheModel>();
                var bottega = Gestita(r);
                if (richiesta == null) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                return Api.Ok(Statistiche(bottega, richiesta).OrderBy(x => x.OraInizio).ToList());
            });

            // One client's history in the caller's shop.
            Api.Protetto(app, "POST", "/botteghe/statistiche/cliente", r =>
            {
                string cliente = r.Leggi<string>();
                var bottega = Gestita(r);
                if (bottega == null) return Api.Stato(403);
                return Api.Ok(Store.Db.Statistiche.Where(x => x.UsernameBottega == bottega.Username && x.UsernameCliente == cliente && !x.BN)
                    .OrderBy(x => x.OraInizio).ToList());
            });

            Api.Protetto(app, "POST", "/clienti/puntiFedelta", r =>
            {
                var dati = r.Leggi<Cliente>();
                if (dati == null) return Api.Stato(400);
                return SuCliente(r, dati.Username, cliente => cliente.PuntiFedelta = dati.PuntiFedelta);
            });

            Api.Protetto(app, "POST", "/clienti/tempiServizi", r =>
            {
                var dati = r.Leggi<SetTempiServiziModel>();
                if (dati == null) return Api.Stato(400);
                return SuCliente(r, dati.UsernameCliente, cliente => cliente.ServizioTempiMinuti = dati.ClienteServiziTempi ?? new Dictionary<string, int>());
            });

            Api.Protetto(app, "POST", "/clienti/appuntamentiSaltati", r =>
            {
                var dati = r.Leggi<SetTempiServiziModel>();
                if (dati == null) return Api.Stato(400);
                return SuCliente(r, dati.UsernameCliente, cliente => cliente.DateAppuntamentiSaltati = dati.DateAppuntamentiSaltati ?? new List<DateTime>());
            });
        }

        /// <summary>The shop a shop or one of its barbers manages; null for clients.</summary>
        public static Bottega Gestita(Richiesta r)
        {
            return r.Utente.TipoUtente == TipoUtente.Bottega || r.Utente.TipoUtente == TipoUtente.Barbiere ? r.Bottega : null;
        }

        /// <summary>True when the caller is the shop or one of its barbers.</summary>
        static bool Gestisce(Richiesta r, Bottega bottega)
        {
            return r.Utente.Username == bottega.Username || (r.Barbiere?.Botteghe?.Contains(bottega.Username) ?? false);
        }

        static Prodotto Prodotto(Bottega bottega, string id)
        {
            return Store.Db.Prodotti.Find(x => x.Id == id && x.UsernameBottega == bottega.Username);
        }

        /// <summary>
        /// The occurrence of a recurring appointment on the day: active, from DataInizio on, every
        /// FrequenzaDiRipetizione days, not moved or cancelled; null otherwise.
        /// </summary>
        static SlotPrenotazione Occorrenza(AppuntamentoPeriodico periodico, DateTime giorno)
        {
            if (periodico == null || !periodico.Attivo || periodico.FrequenzaDiRipetizione <= 0 || giorno.Date < periodico.DataInizio.Date) return null;
            if ((giorno.Date - periodico.DataInizio.Date).Days % periodico.FrequenzaDiRipetizione != 0) return null;
            if (periodico.AppuntamentiSpostati != null && periodico.AppuntamentiSpostati.Any(x => x.Date == giorno.Date)) return null;
            return periodico.ToSlotPrenotazione(giorno);
        }

        /// <summary>A booking flagged served, or an occurrence whose services are already recorded.</summary>
        static bool GiaServita(SlotPrenotazione slot)
        {
            if (!slot.Periodico) return slot.Servita;
            return Store.Db.Statistiche.Any(x => x.Servizio && x.UsernameBottega == slot.Bottega && x.UsernameCliente == slot.ClienteUsername && x.OraInizio == slot.OraInizio);
        }

        /// <summary>The booked services, each credited to the slot's barber.</summary>
        static List<ServizioOperatore> Servizi(SlotPrenotazione slot)
        {
            return (slot.ServiziPrenotati ?? new List<Servizio>()).Select(x => new ServizioOperatore { Servizio = x, Operatore = slot.Barbiere }).ToList();
        }

        static List<ProdottoQuantita> UnoCiascuno(List<Prodotto> prodotti)
        {
            return (prodotti ?? new List<Prodotto>()).Where(x => x != null).Select(x => new ProdottoQuantita { Prodotto = x, Quantita = 1 }).ToList();
        }

        /// <summary>The legacy forms of checkout: the booked services, the products given, no payment.</summary>
        static Microsoft.AspNetCore.Http.IResult ServiPrenotata(Richiesta r, SlotPrenotazione slot, AppuntamentoPeriodico periodico, List<ProdottoQuantita> prodotti)
        {
            var bottega = Store.Db.Bottega(slot?.Bottega);
            if (bottega == null) return Api.Stato(404);
            if (!Gestisce(r, bottega)) return Api.Stato(403);
            if (GiaServita(slot)) return Api.Stato(410);
            if (prodotti.Any(x => Prodotto(bottega, x.Prodotto.Id) == null)) return Api.Stato(400);
            Servi(bottega, slot, periodico, Servizi(slot), prodotti, null, null);
            return Api.Ok();
        }

        /// <summary>
        /// Serves the slot: its sales recorded, the client's points and last visit updated, then the
        /// booking marked served (NonCancellarePrenotazioniServite) or removed; a recurring
        /// occurrence is dropped from its cycle unless served ones are kept.
        /// </summary>
        static CheckoutPrenotazioneResponseModel Servi(Bottega bottega, SlotPrenotazione slot, AppuntamentoPeriodico periodico, List<ServizioOperatore> servizi, List<ProdottoQuantita> prodotti, string note, CifrePagamento pagamento)
        {
            var risposta = new CheckoutPrenotazioneResponseModel();
            float totale = Registra(bottega, slot, servizi, prodotti, note, pagamento, risposta);

            var cliente = Store.Db.Cliente(slot.ClienteUsername);
            if (cliente != null)
            {
                if (slot.OraInizio > cliente.LastPrenotazioneServita) cliente.LastPrenotazioneServita = slot.OraInizio;
                var tessera = bottega.InfoTesseraPunti;
                if (tessera != null && tessera.TesseraPuntiAttiva)
                {
                    int prima = cliente.PuntiFedelta;
                    int punti = tessera.TesseraPuntiPerPrenotazione;
                    if (tessera.TesseraCostoDivisionePrenotazione > 0)
                    {
                        punti += (int)Math.Floor(totale / tessera.TesseraCostoDivisionePrenotazione) * tessera.TesseraPuntiPerCostoPrenotazione;
                    }
                    cliente.PuntiFedelta += punti;
                    risposta.AlertSogliaPunti = (tessera.SogliePuntiSegnalazione ?? new List<int>()).Any(x => prima < x && cliente.PuntiFedelta >= x);
                }
                risposta.PuntiCliente = cliente.PuntiFedelta;
            }

            bool conserva = bottega.Settings != null && bottega.Settings.NonCancellarePrenotazioniServite;
            if (periodico != null)
            {
                if (!conserva) (periodico.AppuntamentiSpostati ??= new List<DateTime>()).Add(slot.OraInizio.Date);
            }
            else if (conserva)
            {
                slot.Servita = true;
            }
            else
            {
                Store.Db.Prenotazioni.Remove(slot);
            }
            return risposta;
        }

        /// <summary>
        /// One Statistica per service line and per product line (Prezzo is the line's total, the
        /// payment goes on the first line); stock taken down, with the products at or under their
        /// threshold in the alert. Returns the total that earns points.
        /// </summary>
        static float Registra(Bottega bottega, SlotPrenotazione slot, List<ServizioOperatore> servizi, List<ProdottoQuantita> prodotti, string note, CifrePagamento pagamento, CheckoutPrenotazioneResponseModel risposta)
        {
            var righe = new List<Statistica>();
            float totale = 0;
            foreach (var servizio in servizi)
            {
                righe.Add(new Statistica
                {
                    UsernameBarbiere = string.IsNullOrEmpty(servizio.Operatore) ? slot.Barbiere : servizio.Operatore,
                    Servizio = true,
                    NomeServizio = servizio.Servizio.Nome,
                    Prezzo = servizio.Servizio.Prezzo,
                    Quantita = 1,
                    NoteTecniche = note
                });
                totale += servizio.Servizio.Prezzo;
            }
            foreach (var riga in prodotti.Where(x => x.Quantita > 0))
            {
                var prodotto = Prodotto(bottega, riga.Prodotto.Id);
                righe.Add(new Statistica
                {
                    UsernameBarbiere = slot.Barbiere,
                    Servizio = false,
                    NomeServizio = prodotto.Nome,
                    Prezzo = riga.Prodotto.Prezzo * riga.Quantita,
                    Quantita = riga.Quantita
                });
                if (bottega.InfoTesseraPunti != null && bottega.InfoTesseraPunti.ConsideraProdotti) totale += riga.Prodotto.Prezzo * riga.Quantita;
                if (!prodotto.Illimitato)
                {
                    prodotto.PezziRestanti -= riga.Quantita;
                    if (prodotto.PezziRestanti <= prodotto.Soglia && !risposta.AlertSogliaMagazzino.Contains(prodotto.Nome))
                    {
                        risposta.AlertSogliaMagazzino.Add(prodotto.Nome);
                    }
                }
            }
            foreach (var statistica in righe)
            {
                statistica.Id = Store.NuovoId();
                statistica.UsernameBottega = bottega.Username;
                statistica.UsernameCliente = slot.ClienteUsername;
                statistica.OraInizio = slot.OraInizio;
            }
            if (righe.Count > 0 && pagamento != null)
            {
                righe[0].PagatoContanti = pagamento.Contanti;
                righe[0].PagatoCarta = pagamento.Carta;
            }
            Store.Db.Statistiche.AddRange(righe);
            return totale;
        }

        /// <summary>
        /// The shop's rows whose day lies in [dataInizio, dataFine], by calendar date; the BN rows
        /// only when BN is asked for.
        /// </summary>
        static IEnumerable<Statistica> Statistiche(Bottega bottega, StatisticheModel richiesta)
        {
            return Store.Db.Statistiche.Where(x => x.UsernameBottega == bottega.Username
                && x.OraInizio.Date >= richiesta.dataInizio.Date && x.OraInizio.Date <= richiesta.dataFine.Date
                && (richiesta.BN || !x.BN));
        }

        static Dictionary<string, OccorrenzeFatturato> Raggruppa(IEnumerable<Statistica> righe, Func<Statistica, string> chiave, Func<Statistica, int> occorrenze)
        {
            return righe.GroupBy(x => chiave(x) ?? "").ToDictionary(x => x.Key, x => new OccorrenzeFatturato(x.Sum(occorrenze), x.Sum(y => y.Prezzo)));
        }

        /// <summary>A change to a client of the caller's shop: 404 unknown client, 403 not a client of the shop.</summary>
        static Microsoft.AspNetCore.Http.IResult SuCliente(Richiesta r, string username, Action<Cliente> modifica)
        {
            var bottega = Gestita(r);
            if (bottega == null) return Api.Stato(403);
            var cliente = Store.Db.Cliente(username);
            if (cliente == null) return Api.Stato(404);
            if (cliente.BottegaAssociata != bottega.Username) return Api.Stato(403);
            modifica(cliente);
            return Api.Ok();
        }
    }
}
