// Stand-in for the app's back-end: hours, closures, holidays, periodic appointments, working days and free slots.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;
using static barberbooking.DomainStandard.JSONModel.ReturnSlotsFittiziModel;

namespace BarberBooking.Server
{
    public static class Orari
    {
        /// <summary>Minutes between two start times offered by the free-slot engine (besides the first free minute after a booking).</summary>
        const int Passo = 15;

        public static void Map(WebApplication app)
        {
            // The same hours for each weekday given; a closed day deletes the future bookings it leaves without hours.
            Api.Protetto(app, "PUT", "/botteghe/settimanaTipica", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<EditSettimanaTipicaModel>();
                if (m?.DayOfWeek == null || m.GiornoTipico == null) return Api.Stato(400);
                m.GiornoTipico.Orari = m.GiornoTipico.Orari ?? new Dictionary<string, List<DateFromTo>>();
                foreach (DayOfWeek giorno in m.DayOfWeek)
                {
                    bottega.SettimanaTipica[giorno.ToString()] = m.GiornoTipico;
                }
                if (!m.GiornoTipico.Aperto)
                {
                    Annulla(bottega, s => m.DayOfWeek.Contains(s.OraInizio.DayOfWeek) && bottega.GetOrari(s.OraInizio) == null, m.Notifica);
                }
                return Api.Ok();
            });

            // Hours for single dates, in place of the typical week; bookings stay as they are.
            Api.Protetto(app, "POST", "/botteghe/giorniAtipici", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<AddEditGiorniAtipiciModel>();
                if (m?.Giorni == null) return Api.Stato(400);
                foreach (DateTime giorno in m.Giorni.Select(x => x.Date).Distinct())
                {
                    bottega.GiorniAtipici.RemoveAll(x => x.Giorno.Date == giorno);
                    bottega.GiorniAtipici.Add(new AtypicalDay { Giorno = giorno, Orari = m.Orari ?? new Dictionary<string, List<DateFromTo>>() });
                }
                return Api.Ok();
            });

            // Back to the typical week: a date it leaves closed loses its bookings.
            Api.Protetto(app, "DELETE", "/botteghe/giorniAtipici", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<DeleteGiorniAtipiciModel>();
                if (m?.Giorni == null) return Api.Stato(400);
                var giorni = m.Giorni.Select(x => x.Date).Distinct().ToList();
                bottega.GiorniAtipici.RemoveAll(x => giorni.Contains(x.Giorno.Date));
                var chiusi = giorni.Where(x => bottega.GetOrari(x) == null).ToList();
                Annulla(bottega, s => chiusi.Contains(s.OraInizio.Date), m.Notifica);
                SaltaOccorrenze(bottega, chiusi, null, m.Notifica);
                return Api.Ok();
            });

            Api.Protetto(app, "POST", "/botteghe/chiusure", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<AddFerieModel>();
                if (m?.GiorniFerie == null) return Api.Stato(400);
                var giorni = m.GiorniFerie.Select(x => x.Date).Distinct().ToList();
                bottega.Chiusure.UnionWith(giorni);
                Annulla(bottega, s => giorni.Contains(s.OraInizio.Date), m.Messaggio);
                SaltaOccorrenze(bottega, giorni, null, m.Messaggio);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/chiusure", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<AddFerieModel>();
                if (m?.GiorniFerie == null) return Api.Stato(400);
                bottega.Chiusure.RemoveWhere(x => m.GiorniFerie.Any(g => g.Date == x.Date));
                return Api.Ok();
            });

            // A barber's holidays: the bookings of those days go to SpostaA, or are deleted with the clients told.
            Api.Protetto(app, "POST", "/botteghe/ferieN", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<AddFerieModel>();
                if (m?.GiorniFerie == null || string.IsNullOrEmpty(m.Barbiere)) return Api.Stato(400);
                var giorni = m.GiorniFerie.Select(x => x.Date).Distinct().ToList();
                if (!bottega.Ferie.TryGetValue(m.Barbiere, out var ferie)) bottega.Ferie[m.Barbiere] = ferie = new List<DateTime>();
                ferie.AddRange(giorni.Where(x => !ferie.Any(f => f.Date == x)));
                if (m.SpostaPrenotazioni && !string.IsNullOrEmpty(m.SpostaA))
                {
                    foreach (var slot in Store.Db.Prenotazioni.Where(x => x.Bottega == bottega.Username && x.Barbiere == m.Barbiere && giorni.Contains(x.OraInizio.Date)))
                    {
                        slot.Barbiere = m.SpostaA;
                    }
                    // An occurrence moves as a single booking of the other barber.
                    foreach (DateTime giorno in giorni)
                    {
                        foreach (var periodico in Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username && x.UsernameBarbiere == m.Barbiere && CadeIl(x, giorno)).ToList())
                        {
                            Salta(periodico, giorno);
                            var slot = periodico.ToSlotPrenotazione(giorno);
                            slot.Id = Store.NuovoId();
                            slot.Barbiere = m.SpostaA;
                            slot.Periodico = false;
                            slot.ClienteUsername = periodico.ClienteUsername;
                            Store.Db.Prenotazioni.Add(slot);
                        }
                    }
                }
                else
                {
                    Annulla(bottega, s => s.Barbiere == m.Barbiere && giorni.Contains(s.OraInizio.Date), m.Messaggio);
                    SaltaOccorrenze(bottega, giorni, m.Barbiere, m.Messaggio);
                }
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/ferie", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var m = r.Leggi<AddFerieModel>();
                if (m?.GiorniFerie == null || string.IsNullOrEmpty(m.Barbiere)) return Api.Stato(400);
                if (bottega.Ferie.TryGetValue(m.Barbiere, out var ferie))
                {
                    ferie.RemoveAll(x => m.GiorniFerie.Any(g => g.Date == x.Date));
                }
                return Api.Ok();
            });

            // The free start times of a day for the services chosen (or a number of minutes), with why a barber has none.
            Api.Protetto(app, "POST", "/botteghe/slotFittizi", r =>
            {
                var m = r.Leggi<SlotsFittiziModel>();
                if (m == null) return Api.Stato(400);
                var bottega = Store.Db.Bottega(m.Bottega) ?? r.Bottega;
                if (bottega == null) return Api.Stato(404);
                return Api.Ok(SlotsLiberi(bottega, m.Giorno, m.Servizi, m.MinutiSlot, r.Cliente));
            });

            Api.Protetto(app, "POST", "/clienti/getGiorniLavoro", r =>
            {
                var bottega = Store.Db.Bottega(r.Leggi<string>());
                if (bottega == null) return Api.Stato(404);
                return Api.Ok(GiorniLavoro(bottega, null, r.Cliente).Giorni);
            });

            Api.Protetto(app, "POST", "/clienti/getGiorniLavoro/withInfo", r =>
            {
                var m = r.Leggi<GetGiorniLavoroModel>();
                var bottega = Store.Db.Bottega(m?.UsernameBottega);
                if (bottega == null) return Api.Stato(404);
                return Api.Ok(GiorniLavoro(bottega, m.Servizi, r.Cliente));
            });

            Api.Protetto(app, "GET", "/botteghe/appuntamentiPeriodici", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                return Api.Ok(Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username).ToList());
            });

            Api.Protetto(app, "POST", "/botteghe/appuntamentoPeriodico", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var periodico = r.Leggi<AppuntamentoPeriodico>();
                if (periodico == null) return Api.Stato(400);
                periodico.Id = Store.NuovoId();
                periodico.UsernameBottega = bottega.Username;
                periodico.AppuntamentiSpostati = periodico.AppuntamentiSpostati ?? new List<DateTime>();
                periodico.Servizi = periodico.Servizi ?? new List<Servizio>();
                Store.Db.AppuntamentiPeriodici.Add(periodico);
                return Api.Ok();
            });

            Api.Protetto(app, "PUT", "/botteghe/appuntamentoPeriodico", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var periodico = r.Leggi<AppuntamentoPeriodico>();
                int i = Store.Db.AppuntamentiPeriodici.FindIndex(x => x.Id == periodico?.Id && x.UsernameBottega == bottega.Username);
                if (i < 0) return Api.Stato(404);
                periodico.UsernameBottega = bottega.Username;
                periodico.AppuntamentiSpostati = periodico.AppuntamentiSpostati ?? Store.Db.AppuntamentiPeriodici[i].AppuntamentiSpostati ?? new List<DateTime>();
                periodico.Servizi = periodico.Servizi ?? new List<Servizio>();
                Store.Db.AppuntamentiPeriodici[i] = periodico;
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/botteghe/appuntamentoPeriodico", r =>
            {
                var bottega = Titolare(r);
                if (bottega == null) return Api.Stato(403);
                var periodico = r.Leggi<AppuntamentoPeriodico>();
                if (Store.Db.AppuntamentiPeriodici.RemoveAll(x => x.Id == periodico?.Id && x.UsernameBottega == bottega.Username) == 0) return Api.Stato(404);
                return Api.Ok();
            });

            // DataSpostamento on one of its days cancels that occurrence; on another day it moves there the
            // nearest occurrence, as a single booking.
            Api.Protetto(app, "PUT", "/botteghe/appuntamentoPeriodico/spostaCancella", r =>
            {
                var m = r.Leggi<SpostaOCancellaAppuntamentoPeriodicoModel>();
                var periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == m?.IdAppuntamentoPeriodico);
                if (periodico == null) return Api.Stato(404);
                var bottega = Store.Db.Bottega(periodico.UsernameBottega);
                if (!Staff(r, bottega)) return Api.Stato(403);
                DateTime giorno = m.DataSpostamento.Date;
                if (CadeIl(periodico, giorno))
                {
                    Salta(periodico, giorno);
                    AvvisaAnnullata(bottega, periodico.ToSlotPrenotazione(giorno), null);
                    return Api.Ok();
                }
                int raggio = Math.Max(periodico.FrequenzaDiRipetizione, 1);
                DateTime? origine = null;
                for (int i = 1; i <= raggio && origine == null; i++)
                {
                    if (CadeIl(periodico, giorno.AddDays(-i))) origine = giorno.AddDays(-i);
                    else if (CadeIl(periodico, giorno.AddDays(i))) origine = giorno.AddDays(i);
                }
                if (origine == null) return Api.Stato(404);
                Salta(periodico, origine.Value);
                var slot = periodico.ToSlotPrenotazione(giorno);
                slot.Id = Store.NuovoId();
                slot.Periodico = false;
                slot.ClienteUsername = periodico.ClienteUsername;
                Store.Db.Prenotazioni.Add(slot);
                AvvisaCliente(slot.ClienteUsername, "Il tuo appuntamento del " + Quando(periodico.ToSlotPrenotazione(origine.Value).OraInizio) + " presso " + NomeDi(bottega.Username) + " è stato spostato al " + Quando(slot.OraInizio) + ".");
                return Api.Ok();
            });
        }

        /// <summary>The caller's shop when the caller is the shop itself, else null (403).</summary>
        static Bottega Titolare(Richiesta r)
        {
            return r.Utente.TipoUtente == TipoUtente.Bottega ? r.Bottega : null;
        }

        /// <summary>True when the caller is the shop itself or one of its barbers.</summary>
        public static bool Staff(Richiesta r, Bottega bottega)
        {
            if (bottega == null) return false;
            if (r.Utente.TipoUtente == TipoUtente.Bottega) return r.Utente.Username == bottega.Username;
            return r.Utente.TipoUtente == TipoUtente.Barbiere && r.Barbiere?.Botteghe?.Contains(bottega.Username) == true;
        }

        public static string NomeDi(string username)
        {
            return Store.Db.Utente(username)?.NomeCompleto ?? username;
        }

        public static string Quando(DateTime data)
        {
            return data.ToString("dd/MM/yyyy 'alle' HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>A notification to a client (walk-ins and the shop standing in for one get none).</summary>
        public static void AvvisaCliente(string username, string testo)
        {
            if (Store.Db.Utente(username)?.TipoUtente == TipoUtente.Cliente) Store.Db.Notifica(username, testo);
        }

        /// <summary>Tells the client the booking was cancelled, with the shop's message if any.</summary>
        public static void AvvisaAnnullata(Bottega bottega, SlotPrenotazione slot, string messaggio)
        {
            string testo = "La tua prenotazione del " + Quando(slot.OraInizio) + " presso " + NomeDi(bottega.Username) + " è stata annullata.";
            if (!string.IsNullOrWhiteSpace(messaggio)) testo += " " + messaggio.Trim();
            AvvisaCliente(slot.ClienteUsername, testo);
        }

        /// <summary>Deletes the shop's future bookings that colpita picks, telling their clients.</summary>
        static void Annulla(Bottega bottega, Func<SlotPrenotazione, bool> colpita, string messaggio)
        {
            foreach (var slot in Store.Db.Prenotazioni.Where(x => x.Bottega == bottega.Username && x.OraInizio >= DateTime.Now && colpita(x)).ToList())
            {
                Store.Db.Prenotazioni.Remove(slot);
                AvvisaAnnullata(bottega, slot, messaggio);
            }
        }

        /// <summary>Skips the shop's periodic occurrences on those days (of one barber when given), telling their clients.</summary>
        static void SaltaOccorrenze(Bottega bottega, List<DateTime> giorni, string barbiere, string messaggio)
        {
            foreach (DateTime giorno in giorni.Where(x => x >= DateTime.Today))
            {
                foreach (var periodico in Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username && (barbiere == null || x.UsernameBarbiere == barbiere) && CadeIl(x, giorno)))
                {
                    Salta(periodico, giorno);
                    AvvisaAnnullata(bottega, periodico.ToSlotPrenotazione(giorno), messaggio);
                }
            }
        }

        /// <summary>
        /// Whether a periodic appointment has an occurrence on the day: active, from DataInizio's day on, every
        /// FrequenzaDiRipetizione days, and not among AppuntamentiSpostati.
        /// </summary>
        public static bool CadeIl(AppuntamentoPeriodico periodico, DateTime giorno)
        {
            giorno = giorno.Date;
            if (!periodico.Attivo || giorno < periodico.DataInizio.Date) return false;
            if (periodico.AppuntamentiSpostati != null && periodico.AppuntamentiSpostati.Any(x => x.Date == giorno)) return false;
            int giorni = (giorno - periodico.DataInizio.Date).Days;
            return periodico.FrequenzaDiRipetizione > 0 ? giorni % periodico.FrequenzaDiRipetizione == 0 : giorni == 0;
        }

        /// <summary>Drops the occurrence of that day.</summary>
        public static void Salta(AppuntamentoPeriodico periodico, DateTime giorno)
        {
            periodico.AppuntamentiSpostati = periodico.AppuntamentiSpostati ?? new List<DateTime>();
            if (!periodico.AppuntamentiSpostati.Any(x => x.Date == giorno.Date)) periodico.AppuntamentiSpostati.Add(giorno.Date);
        }

        /// <summary>The day's occurrences of the periodic appointments filtro picks.</summary>
        public static IEnumerable<SlotPrenotazione> Occorrenze(DateTime giorno, Func<AppuntamentoPeriodico, bool> filtro)
        {
            return Store.Db.AppuntamentiPeriodici.Where(x => filtro(x) && CadeIl(x, giorno)).Select(x => x.ToSlotPrenotazione(giorno.Date)).ToList();
        }

        /// <summary>The first occurrence starting at or after dopo, or null.</summary>
        public static SlotPrenotazione Prossima(AppuntamentoPeriodico periodico, DateTime dopo)
        {
            for (DateTime giorno = dopo.Date; giorno <= dopo.Date.AddDays(400); giorno = giorno.AddDays(1))
            {
                if (!CadeIl(periodico, giorno)) continue;
                var slot = periodico.ToSlotPrenotazione(giorno);
                if (slot.OraInizio >= dopo) return slot;
            }
            return null;
        }

        /// <summary>A barber's taken times on the day: bookings and periodic occurrences, but the one with escludiId.</summary>
        public static List<DateFromTo> Impegni(string barbiere, DateTime giorno, string escludiId = null)
        {
            giorno = giorno.Date;
            DateTime fine = giorno.AddDays(1);
            return Store.Db.Prenotazioni.Where(x => x.Barbiere == barbiere && x.Id != escludiId && x.OraInizio < fine && x.OraFine > giorno)
                .Concat(Occorrenze(giorno, x => x.UsernameBarbiere == barbiere && x.Id != escludiId))
                .Select(x => new DateFromTo { From = x.OraInizio, To = x.OraFine }).ToList();
        }

        public static bool Sovrapposta(string barbiere, DateTime inizio, DateTime fine, string escludiId = null)
        {
            return Impegni(barbiere, inizio, escludiId).Any(x => x.From < fine && inizio < x.To);
        }

        static bool InFerie(Bottega bottega, string barbiere, DateTime giorno)
        {
            return bottega.Ferie != null && bottega.Ferie.TryGetValue(barbiere, out var ferie) && ferie != null && ferie.Any(x => x.Date == giorno.Date);
        }

        /// <summary>
        /// A barber's working times on the day for the services: an extra service's OrariExtra, else the barber's hours
        /// from GetOrari; times of day put on the day.
        /// </summary>
        static List<DateFromTo> Finestre(Bottega bottega, Dictionary<string, List<DateFromTo>> orari, string barbiere, IEnumerable<string> servizi, DateTime giorno)
        {
            var extra = servizi.Select(x => bottega.ServiziTempi[x]).FirstOrDefault(x => x.IsServizioExtra);
            List<DateFromTo> finestre = null;
            if (extra != null) finestre = extra.OrariExtra;
            else orari.TryGetValue(barbiere, out finestre);
            return (finestre ?? new List<DateFromTo>())
                .Select(x => new DateFromTo { From = giorno.Date + x.From.TimeOfDay, To = giorno.Date + x.To.TimeOfDay })
                .OrderBy(x => x.From).ToList();
        }

        /// <summary>Whether the booking lies within its barber's working times of that day.</summary>
        public static bool DentroOrari(Bottega bottega, SlotPrenotazione slot)
        {
            DateTime giorno = slot.OraInizio.Date;
            var orari = bottega.GetOrari(giorno);
            if (orari == null || slot.Barbiere == null || !bottega.Barbieri.Contains(slot.Barbiere) || InFerie(bottega, slot.Barbiere, giorno)) return false;
            var servizi = (slot.ServiziPrenotati ?? new List<Servizio>()).Select(x => x.Nome).Append(slot.NomeServizioBundle)
                .Where(x => x != null && bottega.ServiziTempi.ContainsKey(x));
            return Finestre(bottega, orari, slot.Barbiere, servizi, giorno).Any(x => x.From <= slot.OraInizio && slot.OraFine <= x.To);
        }

        /// <summary>
        /// Minutes the service takes with the barber on the day, or null when the barber does not do it then (not
        /// bookable in the app for a client, no time for the barber, a weekday it is not done): the day's atypical time
        /// and then the client's own time override the barber's.
        /// </summary>
        static int? Tempo(Bottega bottega, string nome, string barbiere, DateTime giorno, Cliente cliente)
        {
            var servizio = bottega.ServiziTempi[nome];
            string giornoSettimana = giorno.DayOfWeek.ToString();
            if (cliente != null && servizio.NonEffettuato) return null;
            if (servizio.BarbieriTempoMinuti == null || !servizio.BarbieriTempoMinuti.TryGetValue(barbiere, out int minuti)) return null;
            if (servizio.GiorniSettimanaNonEffettuato != null && servizio.GiorniSettimanaNonEffettuato.Contains(giornoSettimana)) return null;
            if (servizio.GiorniSettimanaNonEffettuatoDaOperatore != null && servizio.GiorniSettimanaNonEffettuatoDaOperatore.TryGetValue(barbiere, out var giorni)
                && giorni != null && giorni.Contains(giornoSettimana)) return null;
            var atipico = servizio.GiorniAtipiciBarbieriTempoMinuti?.FirstOrDefault(x => x.Giorno.Date == giorno.Date && x.BarbieriTempoMinuti != null && x.BarbieriTempoMinuti.ContainsKey(barbiere));
            if (atipico != null) minuti = atipico.BarbieriTempoMinuti[barbiere];
            if (cliente?.ServizioTempiMinuti != null && cliente.ServizioTempiMinuti.TryGetValue(nome, out int delCliente)) minuti = delCliente;
            return minuti;
        }

        /// <summary>The working times less the taken ones, from limite on.</summary>
        static List<DateFromTo> Liberi(List<DateFromTo> finestre, List<DateFromTo> impegni, DateTime limite)
        {
            var liberi = new List<DateFromTo>();
            foreach (var finestra in finestre)
            {
                DateTime inizio = finestra.From > limite ? finestra.From : limite;
                foreach (var impegno in impegni.Where(x => x.To > inizio && x.From < finestra.To).OrderBy(x => x.From))
                {
                    if (impegno.From > inizio) liberi.Add(new DateFromTo { From = inizio, To = impegno.From });
                    if (impegno.To > inizio) inizio = impegno.To;
                }
                if (finestra.To > inizio) liberi.Add(new DateFromTo { From = inizio, To = finestra.To });
            }
            return liberi;
        }

        /// <summary>The first time on the Passo grid at or after data.</summary>
        static DateTime Griglia(DateTime data)
        {
            long passo = TimeSpan.FromMinutes(Passo).Ticks;
            return new DateTime((data.Ticks + passo - 1) / passo * passo, data.Kind);
        }

        /// <summary>Start times in the free times where durata minutes fit: each free time's start, then the grid.</summary>
        static List<DateTime> Inizi(List<DateFromTo> liberi, int durata)
        {
            var inizi = new List<DateTime>();
            if (durata <= 0) return inizi;
            foreach (var libero in liberi)
            {
                for (DateTime inizio = libero.From; inizio.AddMinutes(durata) <= libero.To; inizio = Griglia(inizio.AddMinutes(1)))
                {
                    inizi.Add(inizio);
                }
            }
            return inizi;
        }

        /// <summary>The earliest start from dopo to dopo + stacco minutes where durata minutes fit, or null.</summary>
        static DateTime? PrimoInizio(List<DateFromTo> liberi, DateTime dopo, int stacco, int durata)
        {
            foreach (var libero in liberi)
            {
                DateTime inizio = libero.From > dopo ? libero.From : dopo;
                if (inizio > dopo.AddMinutes(stacco)) break;
                if (inizio.AddMinutes(durata) <= libero.To) return inizio;
            }
            return null;
        }

        /// <summary>Bookings counted as the client sees them: a bundle's phases are one.</summary>
        public static int Gruppi(IEnumerable<SlotPrenotazione> slots)
        {
            return slots.Count(x => string.IsNullOrEmpty(x.BundleID)) + slots.Where(x => !string.IsNullOrEmpty(x.BundleID)).Select(x => x.BundleID).Distinct().Count();
        }

        /// <summary>
        /// The free-slot engine: for each barber of the shop, the start times on the day where the services (all with the
        /// same barber; or the phases of a bundle) or minutiSlot minutes fit in the working times left free by bookings
        /// and periodic occurrences; Messaggi says why a working barber has none. A client (cliente set) also gets the
        /// shop's limits: days ahead, the same-day delay, services not bookable in the app, and its own times.
        /// </summary>
        public static ReturnSlotsFittiziModel SlotsLiberi(Bottega bottega, DateTime giorno, List<string> servizi, int minutiSlot, Cliente cliente)
        {
            var ris = new ReturnSlotsFittiziModel();
            giorno = giorno.Date;
            var orari = bottega.GetOrari(giorno);
            if (orari == null || giorno < DateTime.Today) return ris;
            if (cliente != null && giorno > DateTime.Today.AddDays(bottega.Settings.GiorniFuturiPrenotabili)) return ris;
            DateTime limite = giorno;
            if (giorno == DateTime.Today) limite = Griglia(DateTime.Now.AddMinutes(cliente != null ? bottega.Settings.MinutiDelayPrenotazioneGiornaliera : 0));

            servizi = (servizi ?? new List<string>()).Where(x => x != null && bottega.ServiziTempi.ContainsKey(x)).Distinct().ToList();
            string nomeBundle = servizi.FirstOrDefault(x => bottega.ServiziTempi[x].IsBundle);
            if (nomeBundle != null)
            {
                Bundle(ris, bottega, orari, nomeBundle, giorno, limite, cliente);
                return ris;
            }
            foreach (string barbiere in bottega.Barbieri)
            {
                if (InFerie(bottega, barbiere, giorno))
                {
                    ris.Messaggi[barbiere] = TipoMessaggio.Ferie;
                    continue;
                }
                var finestre = Finestre(bottega, orari, barbiere, servizi, giorno);
                if (finestre.Count == 0) continue;
                int? durata = minutiSlot;
                if (servizi.Count > 0)
                {
                    var tempi = servizi.Select(x => Tempo(bottega, x, barbiere, giorno, cliente)).ToList();
                    durata = tempi.Any(x => x == null) ? null : tempi.Sum();
                }
                if (durata == null)
                {
                    ris.Messaggi[barbiere] = TipoMessaggio.NoServizio;
                    continue;
                }
                var inizi = Inizi(Liberi(finestre, Impegni(barbiere, giorno), limite), durata.Value);
                if (inizi.Count == 0) ris.Messaggi[barbiere] = TipoMessaggio.Pieno;
                foreach (DateTime inizio in inizi)
                {
                    ris.SlotsPrenotazione.Add(new SlotPrenotazione
                    {
                        Bottega = bottega.Username,
                        Barbiere = barbiere,
                        OraInizio = inizio,
                        OraFine = inizio.AddMinutes(durata.Value),
                        ServiziPrenotati = servizi.Select(x => new Servizio { Nome = x, Prezzo = bottega.ServiziTempi[x].Prezzo }).ToList()
                    });
                }
            }
            return ris;
        }

        /// <summary>
        /// A bundle's choices: its phases one after the other, each starting within MaxMinutiStacco minutes of the end of
        /// the one before. Per start time one choice: with MinimizzaTempo the one ending first (then with fewer barbers),
        /// with StessoOperatore one barber for all phases where possible (then ending first). The phases of a choice share
        /// a BundleID; the first carries the bundle's price.
        /// </summary>
        static void Bundle(ReturnSlotsFittiziModel ris, Bottega bottega, Dictionary<string, List<DateFromTo>> orari, string nomeBundle, DateTime giorno, DateTime limite, Cliente cliente)
        {
            var bundle = bottega.ServiziTempi[nomeBundle];
            var fasi = (bundle.NomeServiziBundle ?? new List<string>()).Where(x => bottega.ServiziTempi.ContainsKey(x)).ToList();
            bool stessoOperatore = bundle.AlgoritmoBundle == AlgoritmoBundle.StessoOperatore;
            var liberi = new Dictionary<string, List<DateFromTo>>();
            var durate = new Dictionary<string, Dictionary<string, int>>();
            foreach (string barbiere in bottega.Barbieri)
            {
                if (InFerie(bottega, barbiere, giorno))
                {
                    ris.Messaggi[barbiere] = TipoMessaggio.Ferie;
                    continue;
                }
                var finestre = Finestre(bottega, orari, barbiere, new[] { nomeBundle }, giorno);
                if (finestre.Count == 0) continue;
                var tempi = new Dictionary<string, int>();
                foreach (string fase in fasi.Distinct())
                {
                    int? minuti = Tempo(bottega, fase, barbiere, giorno, cliente);
                    if (minuti > 0) tempi[fase] = minuti.Value;
                }
                if (tempi.Count == 0 || (cliente != null && bundle.NonEffettuato))
                {
                    ris.Messaggi[barbiere] = TipoMessaggio.NoServizio;
                    continue;
                }
                liberi[barbiere] = Liberi(finestre, Impegni(barbiere, giorno), limite);
                durate[barbiere] = tempi;
            }
            if (fasi.Count == 0) return;

            var scelte = new SortedDictionary<DateTime, List<DateFromTo>>();
            var operatori = new Dictionary<DateTime, List<string>>();
            foreach (string primo in durate.Keys.Where(x => durate[x].ContainsKey(fasi[0])))
            {
                foreach (DateTime inizio in Inizi(liberi[primo], durate[primo][fasi[0]]))
                {
                    var barbieri = new List<string>();
                    var catena = (stessoOperatore ? Catena(fasi, liberi, durate, primo, inizio, bundle.MaxMinutiStacco, primo, barbieri) : null)
                        ?? Catena(fasi, liberi, durate, primo, inizio, bundle.MaxMinutiStacco, null, barbieri);
                    if (catena == null) continue;
                    if (scelte.TryGetValue(inizio, out var migliore))
                    {
                        var nuova = (catena.Last().To, barbieri.Distinct().Count());
                        var vecchia = (migliore.Last().To, operatori[inizio].Distinct().Count());
                        bool meglio = stessoOperatore
                            ? nuova.Item2 < vecchia.Item2 || (nuova.Item2 == vecchia.Item2 && nuova.Item1 < vecchia.Item1)
                            : nuova.Item1 < vecchia.Item1 || (nuova.Item1 == vecchia.Item1 && nuova.Item2 < vecchia.Item2);
                        if (!meglio) continue;
                    }
                    scelte[inizio] = catena;
                    operatori[inizio] = barbieri;
                }
            }
            if (scelte.Count == 0)
            {
                foreach (string barbiere in durate.Keys) ris.Messaggi[barbiere] = TipoMessaggio.Pieno;
                return;
            }
            foreach (DateTime inizio in scelte.Keys)
            {
                string bundleId = Store.NuovoId();
                for (int i = 0; i < fasi.Count; i++)
                {
                    ris.SlotsPrenotazione.Add(new SlotPrenotazione
                    {
                        Bottega = bottega.Username,
                        Barbiere = operatori[inizio][i],
                        OraInizio = scelte[inizio][i].From,
                        OraFine = scelte[inizio][i].To,
                        ServiziPrenotati = new List<Servizio> { new Servizio { Nome = fasi[i], Prezzo = i == 0 ? bundle.Prezzo : 0 } },
                        BundleID = bundleId,
                        NomeServizioBundle = nomeBundle
                    });
                }
            }
        }

        /// <summary>
        /// The phases from a first one by primo at inizio: each next phase at its earliest start, with solo when given,
        /// else with any barber (the one before first on a tie). Fills barbieri; null when a phase does not fit.
        /// </summary>
        static List<DateFromTo> Catena(List<string> fasi, Dictionary<string, List<DateFromTo>> liberi, Dictionary<string, Dictionary<string, int>> durate,
            string primo, DateTime inizio, int stacco, string solo, List<string> barbieri)
        {
            barbieri.Clear();
            barbieri.Add(primo);
            var catena = new List<DateFromTo> { new DateFromTo { From = inizio, To = inizio.AddMinutes(durate[primo][fasi[0]]) } };
            for (int i = 1; i < fasi.Count; i++)
            {
                DateTime dopo = catena.Last().To;
                string scelto = null;
                DateTime? migliore = null;
                var candidati = solo != null ? new List<string> { solo } : new List<string> { barbieri.Last() }.Concat(durate.Keys);
                foreach (string barbiere in candidati)
                {
                    if (!durate[barbiere].TryGetValue(fasi[i], out int durata)) continue;
                    DateTime? possibile = PrimoInizio(liberi[barbiere], dopo, stacco, durata);
                    if (possibile != null && (migliore == null || possibile < migliore))
                    {
                        migliore = possibile;
                        scelto = barbiere;
                    }
                }
                if (scelto == null) return null;
                barbieri.Add(scelto);
                catena.Add(new DateFromTo { From = migliore.Value, To = migliore.Value.AddMinutes(durate[scelto][fasi[i]]) });
            }
            return catena;
        }

        /// <summary>
        /// The days from today to GiorniFuturiPrenotabili on: open ones (without services), or those where the services
        /// can be done, each with its count of free choices (GiornoNSlot.Giorno at UTC midnight).
        /// </summary>
        static GetGiorniLavoroModelResponse GiorniLavoro(Bottega bottega, List<string> servizi, Cliente cliente)
        {
            var ris = new GetGiorniLavoroModelResponse { Giorni = new List<DateTime>() };
            for (DateTime giorno = DateTime.Today; giorno <= DateTime.Today.AddDays(bottega.Settings.GiorniFuturiPrenotabili); giorno = giorno.AddDays(1))
            {
                if (servizi == null || servizi.Count == 0)
                {
                    var orari = bottega.GetOrari(giorno);
                    if (orari != null && bottega.Barbieri.Any(x => !InFerie(bottega, x, giorno) && orari.TryGetValue(x, out var finestre) && finestre?.Count > 0)) ris.Giorni.Add(giorno);
                    continue;
                }
                var liberi = SlotsLiberi(bottega, giorno, servizi, 0, cliente);
                if (liberi.SlotsPrenotazione.Count == 0 && !liberi.Messaggi.ContainsValue(TipoMessaggio.Pieno)) continue;
                ris.Giorni.Add(giorno);
                ris.GiorniNSlotDisponibili.Add(new GiornoNSlot(DateTime.SpecifyKind(giorno, DateTimeKind.Utc), Gruppi(liberi.SlotsPrenotazione)));
            }
            return ris;
        }
    }
}
