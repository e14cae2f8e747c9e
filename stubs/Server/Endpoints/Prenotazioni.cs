// Stand-in for the app's back-end: bookings of shops, barbers and clients: lists, reserving, cancelling, moving, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using barberbooking.DomainStandard.JSONModel;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BarberBooking.Server
{
    public static class Prenotazioni
    {
        public static void Map(WebApplication app)
        {
            Api.Protetto(app, "POST", "/botteghe/getPrenotazioni", r =>
            {
                var bottega = r.Bottega;
                if (!Orari.Staff(r, bottega)) return Api.Stato(403);
                return Api.Ok(DelGiorno(r.Leggi<DateTime>(), x => x.Bottega == bottega.Username, x => x.UsernameBottega == bottega.Username));
            });

            Api.Protetto(app, "POST", "/barbieri/getPrenotazioni", r =>
            {
                string barbiere = r.Barbiere?.Username;
                if (barbiere == null) return Api.Stato(403);
                return Api.Ok(DelGiorno(r.Leggi<DateTime>(), x => x.Barbiere == barbiere, x => x.UsernameBarbiere == barbiere));
            });

            // From today on: bookings, and the next occurrence of periodic appointments, of clients whose name or username holds the text.
            Api.Protetto(app, "POST", "/botteghe/getPrenotazioniQueryNomeCliente", r =>
            {
                var bottega = r.Bottega;
                if (!Orari.Staff(r, bottega)) return Api.Stato(403);
                string testo = (r.Leggi<string>() ?? "").Trim();
                Func<string, string, bool> trova = (nome, username) =>
                    (nome ?? "").Contains(testo, StringComparison.OrdinalIgnoreCase) || (username ?? "").Contains(testo, StringComparison.OrdinalIgnoreCase);
                var slots = Store.Db.Prenotazioni.Where(x => x.Bottega == bottega.Username && x.OraInizio >= DateTime.Today && trova(x.ClienteNomeCompleto, x.ClienteUsername));
                var periodici = Store.Db.AppuntamentiPeriodici.Where(x => x.UsernameBottega == bottega.Username && trova(x.ClienteNomeCompleto, x.ClienteUsername))
                    .Select(x => Orari.Prossima(x, DateTime.Today)).Where(x => x != null);
                return Api.Ok(Completa(slots.Concat(periodici)));
            });

            Api.Protetto(app, "POST", "/botteghe/riservaPrenotazioni", r => Riserva(r, r.Leggi<List<SlotPrenotazione>>(), false));
            Api.Protetto(app, "POST", "/botteghe/riservaPrenotazioniForzate", r => Riserva(r, r.Leggi<List<SlotPrenotazione>>(), true));
            Api.Protetto(app, "POST", "/botteghe/riservaPrenotazione", r => Riserva(r, Lista(r.Leggi<SlotPrenotazione>()), false));

            // The shop or one of its barbers (if the shop lets them) deletes a booking, or one occurrence of a periodic one.
            Api.Protetto(app, "DELETE", "/botteghe/prenotazioneN", r =>
            {
                var m = r.Leggi<DeletePrenotazioneBottegaModel>();
                if (string.IsNullOrEmpty(m?.IdSlot)) return Api.Stato(400);
                SlotPrenotazione slot;
                AppuntamentoPeriodico periodico = null;
                if (m.Periodico)
                {
                    periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == m.IdSlot);
                    slot = periodico == null || !Orari.CadeIl(periodico, m.DataPeriodico) ? null : periodico.ToSlotPrenotazione(m.DataPeriodico);
                }
                else
                {
                    slot = Store.Db.Prenotazioni.Find(x => x.Id == m.IdSlot);
                }
                if (slot == null) return Api.Stato(404);
                var bottega = Store.Db.Bottega(slot.Bottega);
                if (!Orari.Staff(r, bottega) || (r.Utente.TipoUtente == TipoUtente.Barbiere && !bottega.Settings.OperatoriPossonoDisdire)) return Api.Stato(403);
                if (periodico != null) Orari.Salta(periodico, m.DataPeriodico);
                else Store.Db.Prenotazioni.Remove(slot);
                Orari.AvvisaAnnullata(bottega, slot, m.Notifica);
                PostoLibero(slot);
                return Api.Ok();
            });

            Api.Protetto(app, "POST", "/botteghe/spostaprenotazione/forzata", r => Sposta(r, true));
            Api.Protetto(app, "POST", "/botteghe/spostaprenotazione", r => Sposta(r, false));

            Api.Protetto(app, "PUT", "/botteghe/prenotazione/servizi", r =>
            {
                var nuovo = r.Leggi<SlotPrenotazione>();
                if (nuovo == null) return Api.Stato(400);
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == nuovo.Id);
                var periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == nuovo.Id);
                if (slot == null && periodico == null) return Api.Stato(404);
                if (!Orari.Staff(r, Store.Db.Bottega(slot?.Bottega ?? periodico.UsernameBottega))) return Api.Stato(403);
                if (slot != null) slot.ServiziPrenotati = nuovo.ServiziPrenotati ?? new List<Servizio>();
                else periodico.Servizi = nuovo.ServiziPrenotati ?? new List<Servizio>();
                return Api.Ok();
            });

            Api.Protetto(app, "POST", "/botteghe/mexPrenotazione/get", r =>
            {
                string id = r.Leggi<string>();
                return Api.Ok(Store.Db.MexPrenotazioni.Where(x => x.SlotId == id).OrderBy(x => x.Data).ToList());
            });

            // The caller's bookings from an hour ago on, and the next occurrence of each of its periodic appointments.
            Api.Protetto(app, "GET", "/clienti/prenotazioni", r =>
            {
                string cliente = r.Utente.Username;
                DateTime da = DateTime.Now.AddHours(-1);
                var slots = Store.Db.Prenotazioni.Where(x => x.ClienteUsername == cliente && x.OraInizio >= da);
                var periodici = Store.Db.AppuntamentiPeriodici.Where(x => x.ClienteUsername == cliente).Select(x => Orari.Prossima(x, da)).Where(x => x != null);
                return Api.Ok(Completa(slots.Concat(periodici)));
            });

            Api.Protetto(app, "POST", "/clienti/prenotazioniN", r => Prenota(r, r.Leggi<List<SlotPrenotazione>>()));
            Api.Protetto(app, "POST", "/clienti/prenotazioneN", r => Prenota(r, Lista(r.Leggi<SlotPrenotazione>())));

            // A client cancels its booking, not later than MinutiMaxDisdettaPrenotazione before it starts.
            Api.Protetto(app, "DELETE", "/clienti/prenotazioneN", r =>
            {
                string id = r.Leggi<string>();
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == id && x.ClienteUsername == r.Utente.Username);
                if (slot == null) return Api.Stato(404);
                return Disdici(r, new List<SlotPrenotazione> { slot });
            });

            Api.Protetto(app, "DELETE", "/clienti/prenotazioneBundleN", r =>
            {
                string id = r.Leggi<string>();
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == id && x.ClienteUsername == r.Utente.Username);
                if (slot == null) return Api.Stato(404);
                var fasi = string.IsNullOrEmpty(slot.BundleID) ? new List<SlotPrenotazione> { slot }
                    : Store.Db.Prenotazioni.Where(x => x.BundleID == slot.BundleID && x.ClienteUsername == slot.ClienteUsername).ToList();
                return Disdici(r, fasi);
            });

            // A client skips one occurrence of its periodic appointment.
            Api.Protetto(app, "DELETE", "/clienti/prenotazione/periodica", r =>
            {
                var m = r.Leggi<SpostaOCancellaAppuntamentoPeriodicoModel>();
                var periodico = Store.Db.AppuntamentiPeriodici.Find(x => x.Id == m?.IdAppuntamentoPeriodico && x.ClienteUsername == r.Utente.Username);
                if (periodico == null || !Orari.CadeIl(periodico, m.DataSpostamento)) return Api.Stato(404);
                Orari.Salta(periodico, m.DataSpostamento);
                var slot = periodico.ToSlotPrenotazione(m.DataSpostamento);
                AvvisaStaff(slot, Orari.NomeDi(r.Utente.Username) + " ha annullato l'appuntamento del " + Orari.Quando(slot.OraInizio) + ".");
                PostoLibero(slot);
                return Api.Ok();
            });

            // A client's message on its booking ("Sto arrivando!"), for the barber and the shop.
            Api.Protetto(app, "POST", "/clienti/mexPrenotazione", r =>
            {
                var m = r.Leggi<MexPrenotazioniModel>();
                if (m == null || string.IsNullOrWhiteSpace(m.messaggio)) return Api.Stato(400);
                var slot = Store.Db.Prenotazioni.Find(x => x.Id == m.slotPrenotazioneID)
                    ?? Store.Db.AppuntamentiPeriodici.Where(x => x.Id == m.slotPrenotazioneID).Select(x => Orari.Prossima(x, DateTime.Now.AddHours(-1))).FirstOrDefault();
                if (slot == null) return Api.Stato(404);
                Store.Db.MexPrenotazioni.Add(new MexPrenotazione(m.slotPrenotazioneID, m.messaggio) { Data = DateTime.UtcNow });
                AvvisaStaff(slot, Orari.NomeDi(r.Utente.Username) + " (" + Orari.Quando(slot.OraInizio) + "): " + m.messaggio);
                return Api.Ok();
            });
        }

        static List<SlotPrenotazione> Lista(SlotPrenotazione slot)
        {
            return slot == null ? null : new List<SlotPrenotazione> { slot };
        }

        /// <summary>The day's bookings and periodic occurrences that the filters pick, completed.</summary>
        static List<SlotPrenotazione> DelGiorno(DateTime giorno, Func<SlotPrenotazione, bool> slot, Func<AppuntamentoPeriodico, bool> periodico)
        {
            giorno = giorno.Date;
            return Completa(Store.Db.Prenotazioni.Where(x => x.OraInizio.Date == giorno && slot(x)).Concat(Orari.Occorrenze(giorno, periodico)));
        }

        /// <summary>In time order, with the fields computed on every answer: birthday, messages, missed appointments.</summary>
        static List<SlotPrenotazione> Completa(IEnumerable<SlotPrenotazione> slots)
        {
            var lista = slots.OrderBy(x => x.OraInizio).ToList();
            foreach (var slot in lista)
            {
                var utente = Store.Db.Utente(slot.ClienteUsername);
                slot.CompleannoCliente = utente != null && utente.AllowInfoDataNascita && utente.DataNascita.Month == slot.OraInizio.Month && utente.DataNascita.Day == slot.OraInizio.Day;
                slot.MessaggiPrenotazione = Store.Db.MexPrenotazioni.Count(x => x.SlotId == slot.Id);
                slot.AppuntamentiSaltati = Store.Db.Cliente(slot.ClienteUsername)?.DateAppuntamentiSaltati?.Count ?? 0;
            }
            return lista;
        }

        /// <summary>Whether a slot overlaps a booking or occurrence of its barber, or another slot of the same request.</summary>
        static bool Conflitto(List<SlotPrenotazione> slots)
        {
            return slots.Any(x => Orari.Sovrapposta(x.Barbiere, x.OraInizio, x.OraFine)
                || slots.Any(y => y != x && y.Barbiere == x.Barbiere && y.OraInizio < x.OraFine && x.OraInizio < y.OraFine));
        }

        /// <summary>Stores the slots as new bookings; the phases of one bundle get a new shared BundleID.</summary>
        static void Inserisci(List<SlotPrenotazione> slots, Bottega bottega, bool dalSalone)
        {
            var bundle = new Dictionary<string, string>();
            foreach (var slot in slots)
            {
                slot.Id = Store.NuovoId();
                slot.Bottega = bottega.Username;
                slot.DataPrenotazione = DateTime.Now;
                slot.PrenotazioneCreataDalSalone = dalSalone;
                slot.Periodico = false;
                slot.Servita = false;
                slot.ServiziPrenotati = slot.ServiziPrenotati ?? new List<Servizio>();
                if (!string.IsNullOrEmpty(slot.BundleID))
                {
                    if (!bundle.TryGetValue(slot.BundleID, out string id)) bundle[slot.BundleID] = id = Store.NuovoId();
                    slot.BundleID = id;
                }
                Store.Db.Prenotazioni.Add(slot);
            }
        }

        /// <summary>
        /// The shop or one of its barbers books: 409 (nothing stored) on an overlap unless forced. A registered client
        /// gets its name filled and is told; a walk-in has only ClienteNomeCompleto.
        /// </summary>
        static IResult Riserva(Richiesta r, List<SlotPrenotazione> slots, bool forzata)
        {
            if (slots == null || slots.Count == 0 || slots.Any(x => x == null)) return Api.Stato(400);
            var bottega = Store.Db.Bottega(slots[0].Bottega) ?? r.Bottega;
            if (!Orari.Staff(r, bottega)) return Api.Stato(403);
            if (!forzata && Conflitto(slots)) return Api.Stato(409);
            foreach (var slot in slots)
            {
                var cliente = Store.Db.Utente(slot.ClienteUsername);
                if (cliente != null) slot.ClienteNomeCompleto = cliente.NomeCompleto;
            }
            Inserisci(slots, bottega, true);
            var primo = slots.OrderBy(x => x.OraInizio).First();
            Orari.AvvisaCliente(primo.ClienteUsername, Orari.NomeDi(bottega.Username) + " ha fissato per te un appuntamento il " + Orari.Quando(primo.OraInizio) + ".");
            return Api.Ok();
        }

        /// <summary>
        /// A client books at its shop: 403 when not associated or banned, 412 while the shop has still to accept it, 406
        /// past MaxPrenotazioniUtente, 409 on an overlap or outside the barber's hours and the shop's booking window.
        /// </summary>
        static IResult Prenota(Richiesta r, List<SlotPrenotazione> slots)
        {
            var cliente = r.Cliente;
            if (cliente == null) return Api.Stato(403);
            if (slots == null || slots.Count == 0 || slots.Any(x => x == null)) return Api.Stato(400);
            var bottega = Store.Db.Bottega(cliente.BottegaAssociata);
            if (bottega == null || slots.Any(x => !string.IsNullOrEmpty(x.Bottega) && x.Bottega != bottega.Username)) return Api.Stato(403);
            var utente = r.Utente;
            if (bottega.UtentiBannati.Contains(utente.Username) || bottega.TelefoniBannati.Contains(utente.Telefono) || bottega.TelefoniBannati.Contains(utente.TelefonoConPrefisso)) return Api.Stato(403);
            if (bottega.RichiesteClienti.Contains(utente.Username)) return Api.Stato(412);
            var future = Store.Db.Prenotazioni.Where(x => x.ClienteUsername == utente.Username && x.Bottega == bottega.Username && x.OraInizio >= DateTime.Now);
            if (bottega.Settings.MaxPrenotazioniUtente > 0 && Orari.Gruppi(future) + Orari.Gruppi(slots) > bottega.Settings.MaxPrenotazioniUtente) return Api.Stato(406);
            DateTime primoInizio = DateTime.Now.AddMinutes(bottega.Settings.MinutiDelayPrenotazioneGiornaliera);
            DateTime ultimoGiorno = DateTime.Today.AddDays(bottega.Settings.GiorniFuturiPrenotabili);
            foreach (var slot in slots)
            {
                slot.Bottega = bottega.Username;
            }
            if (slots.Any(x => x.OraInizio < primoInizio || x.OraInizio.Date > ultimoGiorno || x.OraFine <= x.OraInizio || !Orari.DentroOrari(bottega, x)) || Conflitto(slots)) return Api.Stato(409);
            foreach (var slot in slots)
            {
                slot.ClienteUsername = utente.Username;
                slot.ClienteNomeCompleto = utente.NomeCompleto;
            }
            Inserisci(slots, bottega, false);
            var primo = slots.OrderBy(x => x.OraInizio).First();
            AvvisaStaff(primo, "Nuova prenotazione di " + utente.NomeCompleto + " il " + Orari.Quando(primo.OraInizio) + " (" + (primo.NomeServizioBundle ?? primo.ServiziPrenotatiString) + ").");
            return Api.Ok();
        }

        /// <summary>The staff moves a booking to the Barbiere, OraInizio and OraFine given: 409 on an overlap unless forced.</summary>
        static IResult Sposta(Richiesta r, bool forzata)
        {
            var nuovo = r.Leggi<SlotPrenotazione>();
            var slot = Store.Db.Prenotazioni.Find(x => x.Id == nuovo?.Id);
            if (slot == null) return Api.Stato(404);
            var bottega = Store.Db.Bottega(slot.Bottega);
            if (!Orari.Staff(r, bottega)) return Api.Stato(403);
            string barbiere = nuovo.Barbiere ?? slot.Barbiere;
            if (!forzata && Orari.Sovrapposta(barbiere, nuovo.OraInizio, nuovo.OraFine, slot.Id)) return Api.Stato(409);
            var prima = new SlotPrenotazione { Bottega = slot.Bottega, Barbiere = slot.Barbiere, OraInizio = slot.OraInizio, OraFine = slot.OraFine };
            slot.Barbiere = barbiere;
            slot.OraInizio = nuovo.OraInizio;
            slot.OraFine = nuovo.OraFine;
            Orari.AvvisaCliente(slot.ClienteUsername, "La tua prenotazione del " + Orari.Quando(prima.OraInizio) + " presso " + Orari.NomeDi(bottega.Username) + " è stata spostata al " + Orari.Quando(slot.OraInizio) + ".");
            PostoLibero(prima);
            return Api.Ok();
        }

        /// <summary>The caller cancels its bookings: 403 inside the shop's MinutiMaxDisdettaPrenotazione.</summary>
        static IResult Disdici(Richiesta r, List<SlotPrenotazione> slots)
        {
            var primo = slots.OrderBy(x => x.OraInizio).First();
            var bottega = Store.Db.Bottega(primo.Bottega);
            if (bottega != null && primo.OraInizio < DateTime.Now.AddMinutes(bottega.Settings.MinutiMaxDisdettaPrenotazione)) return Api.Stato(403);
            foreach (var slot in slots)
            {
                Store.Db.Prenotazioni.Remove(slot);
                PostoLibero(slot);
            }
            AvvisaStaff(primo, Orari.NomeDi(r.Utente.Username) + " ha annullato la prenotazione del " + Orari.Quando(primo.OraInizio) + ".");
            return Api.Ok();
        }

        /// <summary>A notification to the booking's shop and to its barber.</summary>
        static void AvvisaStaff(SlotPrenotazione slot, string testo)
        {
            if (Store.Db.Utente(slot.Bottega) != null) Store.Db.Notifica(slot.Bottega, testo);
            if (slot.Barbiere != slot.Bottega && Store.Db.Utente(slot.Barbiere) != null) Store.Db.Notifica(slot.Barbiere, testo);
        }

        /// <summary>Tells the waiting-list clients whose window and length the freed time fits.</summary>
        static void PostoLibero(SlotPrenotazione slot)
        {
            if (slot.OraInizio < DateTime.Now) return;
            double minuti = (slot.OraFine - slot.OraInizio).TotalMinutes;
            foreach (var coda in Store.Db.Code.Where(x => x.UsernameBottega == slot.Bottega && (string.IsNullOrEmpty(x.UsernameBarbiere) || x.UsernameBarbiere == slot.Barbiere)
                && x.FasciaOrariaInizio < slot.OraFine && slot.OraInizio < x.FasciaOrariaFine && x.MinutiDurata <= minuti))
            {
                Orari.AvvisaCliente(coda.UsernameCliente, "Si è liberato un posto presso " + Orari.NomeDi(slot.Bottega) + " il " + Orari.Quando(slot.OraInizio) + ": prenota subito!");
            }
        }
    }
}
