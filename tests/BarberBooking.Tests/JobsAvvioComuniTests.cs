/*
 * Drives the Android app end to end through its start, login, sign-up, password recovery and
 * common profile pages. Each test opens a Telefono and sends it text commands (tap, type, answer,
 * tab, back). It then checks the rendered screen text, the server's text log of e-mails, SMS and
 * pushes, or the server's in-memory Store read under Store.Lock. Riapri starts the app again over
 * the same data folder, to test what survives a restart. AppPropria, PrenotaMarco and Altrove
 * change server state from outside the phone. The shared "Telefono" collection keeps xUnit from
 * running these tests in parallel with others in it, which matters because all of them touch the
 * same static Store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidDevice;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xunit;

namespace BarberBooking.Tests
{
    // The start, login, sign-up and the common pages (S1-S10, N1-N9), from the program's start on the phone.
    [Collection("Telefono")]
    public class JobsAvvioComuniTests
    {
        /// <summary>
        /// Checks two things on restart: a saved user goes straight in, and a changed owner code on
        /// the shop pushes the user out to Login for good.
        /// </summary>
        [Fact]
        public void S1_AvvioConUtenteSalvato_SalonePersonalizzato_UtenteSconosciuto()
        {
            // NuovaCartella only builds a unique temp path; handing it to Telefono and later to
            // Riapri makes both app runs share the same saved files.
            string dati = NuovaCartella();
            using (var t = new Telefono(dati))
            {
                // A successful client login lands on the client's tabs with Prenota selected, and
                // the credentials are kept in the data folder that Riapri reuses.
                Assert.Contains("*Prenota*", t.Accedi("marco_cliente", "marco123"));
                // opened again: the saved user goes in by itself
                Assert.Contains("tabs: Esplora | *Prenota* | Prenotazioni | Profilo", Riapri(dati).Screen);
                // the salon now has its own app: the store page opens and the saved user is dropped
                AppPropria("salone_nuovo");
                // The restarted instance is kept in a variable so that reading its Screen and then
                // Run act on the same running app.
                var phone = Riapri(dati);
                Assert.Contains("!! alert: Attenzione — L'app del tuo salone è ora personalizzata. Scaricala adesso!", phone.Screen);
                // Answering the alert both opens the store page and drops the saved user, so the
                // third start below shows Login and no longer logs in by itself.
                string s = phone.Run("answer Ok");
                Assert.Contains("» open https://app.salonapp.example/apps?cod=salone_nuovo", s);
                Assert.Contains("== Login ==", s);
                Assert.Contains("== Login ==", Riapri(dati).Screen);
            }
            // a user signed up on a server that no longer knows it: the Login page
            dati = NuovaCartella();
            // Iscrizione stops on the phone check page, so the sign-up is saved on the phone while
            // the number is still unverified.
            using (var t = new Telefono(dati))
                Assert.Contains("VerificaTelefonoPage", t.Esegui(Iscrizione("pietro_sala")));
            // A second Telefono over the same folder: the assertions require Login both on its own
            // start and after one more restart, so the saved sign-up must not log in again.
            using (var t = new Telefono(dati))
            {
                Assert.Contains("== Login ==", t.Phone.Screen);
                Assert.Contains("== Login ==", Riapri(dati).Screen);
            }
        }

        /// <summary>
        /// Each alert stays on screen until it is answered, so every failing attempt is followed by
        /// "answer Ok" before the next command.
        /// </summary>
        [Fact]
        public void S2_Accesso_CampiVuoti_PasswordErrata_AppPersonalizzata_Riuscito()
        {
            using (var t = new Telefono())
            {
                // S8's link stays hidden by its own code
                Assert.DoesNotContain("Vuoi guardare se il tuo salone", t.Phone.Screen);
                // With both fields empty the page reports the error before it contacts the server.
                Assert.Contains("I campi username o password sono vuoti!", t.Esegui("tap Accedi"));
                t.Esegui("answer Ok");
                // A known username with a wrong password gives the generic wrong-credentials
                // alert.
                Assert.Contains("Nome utente o password errati!", t.Accedi("salone_esempio", "sbagliata"));
                t.Esegui("answer Ok");
                // Once the shop's owner code is changed, even correct client credentials are
                // refused with the download alert and end back on Login.
                AppPropria("salone_nuovo");
                Assert.Contains("L'app del tuo salone è ora personalizzata. Scaricala adesso!", t.Accedi("marco_cliente", "marco123"));
                string s = t.Esegui("answer Ok");
                Assert.Contains("» open https://apps.salonbooking.example/apps?cod=salone_nuovo", s);
                Assert.Contains("== Login ==", s);
                // Restores the owner code that Altrove also logs in with; with it, the shop's own
                // login succeeds onto its five tabs.
                AppPropria("jalnera");
                Assert.Contains("tabs: Calendario | Ricerca | *Home* | Impostazioni | Profilo", t.Accedi("salone_esempio", "salone123"));
            }
        }

        [Fact]
        public void S3_RecuperoPassword_AccountInesistente_NuovaPasswordPerMail()
        {
            using (var t = new Telefono())
            {
                // The recovery link asks for the account in a prompt; the answer "nessuno" matches
                // no account and gives the not-found alert.
                t.Esegui("tap Hai dimenticato la Password?");
                Assert.Contains("Account non trovato — Sembra che non esista alcun account: nessuno", t.Esegui("answer nessuno"));
                t.Esegui("answer Ok", "tap Hai dimenticato la Password?");
                // Answering with Marco's e-mail address finds marco_cliente and sends new
                // credentials by e-mail.
                Assert.Contains("Mail inviata — Abbiamo inviato una mail con le nuove credenziali dell'account", t.Esegui("answer marco@esempio.example"));
                // the link is spent, and the new password from the e-mail lets Marco in
                Assert.Contains("\n  Hai dimenticato la Password?", t.Esegui("answer Ok"));
                // Reads the new password from the server's log line of that e-mail; group 1 holds
                // only the digits after "Password: ". If no such line was logged, Value is empty
                // and the login below fails.
                string password = Regex.Match(t.Server, @"\[E-MAIL\] a marco@esempio\.example \| Nuove credenziali \| Username: marco_cliente - Password: (\d+)").Groups[1].Value;
                Assert.Contains("*Prenota*", t.Accedi("marco_cliente", password));
            }
        }

        [Fact]
        public void S4_Iscrizione_ControlliDelModulo_UsernameUsato_VerificaTelefono()
        {
            using (var t = new Telefono())
            {
                t.Esegui("tap Clicca qui.");
                Assert.Contains("Nessun campo non opzionale deve essere vuoto", t.Esegui("tap Registrati"));
                // Each pair fixes one field and names the next error the form reports, so the
                // order follows the order the form checks: username characters, password match,
                // terms, e-mail, prefix, then the username already taken on the server. For
                // example, once "giulia neri" is replaced by "marco_cliente", the username passes
                // the character check and the password mismatch set up below is reported next.
                var controlli = new[]
                {
                    ("type Entry_Username = giulia neri", "Il campo Username può contenere solo caratteri alfanumerici e underscore"),
                    ("type Entry_Username = marco_cliente", "I campi 'password' e 'conferma password' non corrispondono"),
                    ("type Entry_ConfirmPassword = segreta1", "Devi accettare i termini e le condizioni"),
                    ("check ChcekBox_termini", "Inserisci un indirizzo mail valido!"),
                    ("type Entry_Email = giulia@esempio.example", "Il prefisso telefonico deve essere valido!"),
                    ("type Entry_Prefisso = 39", "Username già usato!"),
                };
                // Fills every other field with exactly one fault (different passwords, an e-mail
                // without @, a prefix with a letter), so each step of the loop reveals only the
                // next check.
                t.Esegui("answer Ok", "type Entry_Password = segreta1", "type Entry_ConfirmPassword = segreta2", "type Entry_Nome = Giulia Neri",
                    "type Entry_Email = giulia.esempio", "type Entry_Prefisso = 3x", "type Entry_Telefono = 3337777777");
                // Each step types one correction, submits and dismisses the alert, so the next
                // correction starts from a clean page.
                foreach (var (correzione, avviso) in controlli)
                {
                    Assert.Contains(avviso, t.Esegui(correzione, "tap Registrati"));
                    t.Esegui("answer Ok");
                }
                // A free username and the sex picker complete the form; the SMS number joins the
                // prefix 39 and the phone typed earlier, giving +393337777777.
                string s = t.Esegui("type Entry_Username = giulia_neri", "pick Picker_sesso = Femmina", "tap Registrati");
                Assert.Contains("Abbiamo inviato un SMS con il codice di verifica al numero +393337777777", s);
                // The server log must show a six-digit code sent to that number, which Codice
                // later extracts.
                Assert.Matches(@"\[SMS\] a \+393337777777: Salone Esempio: il tuo codice di verifica è \d{6}", t.Server);
            }
        }

        [Fact]
        public void S5_VerificaTelefono_CodiceNonValido_Errato_Giusto()
        {
            using (var t = new Telefono())
            {
                t.Esegui(Iscrizione("sara_verdi"));
                // Codice takes the last code in the server log, so codes sent by earlier sign-ups
                // in the same log do not get in the way.
                string codice = Codice(t);
                // A six-character entry containing a letter is rejected as not valid before any
                // comparison with the sent code.
                Assert.Contains("Codice non valido", t.Esegui("type entryOTP = 12345a", "tap Verifica"));
                // Builds a wrong code of the same length by changing only the last digit: 482910
                // becomes 482911, and 482915 becomes 482910.
                string errato = codice.Substring(0, 5) + (codice[5] == '0' ? "1" : "0");
                Assert.Contains("Codice errato!", t.Esegui("answer Ok", "type entryOTP = " + errato, "tap Verifica"));
                // The right code completes the sign-up and lands on the client's tabs with Prenota
                // selected.
                Assert.Contains("tabs: Esplora | *Prenota* | Prenotazioni | Profilo", t.Esegui("answer Ok", "type entryOTP = " + codice, "tap Verifica"));
            }
        }

        [Fact]
        public void S6_ClienteSenzaSalone_CercaEAssociaIlSalone()
        {
            using (var t = new Telefono())
            {
                // signed up, left before the phone check: opened again, the client has no salon yet
                t.Esegui(Iscrizione("anna_bruni"));
                // A second app instance over the same files; the rest of the test drives this
                // instance, not t.Phone.
                var phone = Riapri(t.Phone.DataDirectory);
                string s = phone.Screen;
                Assert.Contains("== SearchBottega ==", s);
                // A client without a salon starts on the salon search page with an empty list.
                Assert.Contains("Listview: (empty)", s);
                // only women's salons at first, whatever the city searched; all of them once asked
                phone.Run("type Searchbar = Milano");
                Thread.Sleep(2500); // the page's 2-second timer runs the search
                // "show" renders the current page again without acting, to see the result of the
                // timed search.
                Assert.Contains("Listview: (empty)", phone.Run("show"));
                // "Clicca qui" widens the search to every salon, so Milano now lists Salone
                // Esempio.
                Assert.Contains("Salone Esempio · Milano", phone.Run("tap Clicca qui"));
                phone.Run("type Searchbar = Torino");
                // WaitFor polls the screen until the text appears, instead of a fixed sleep.
                phone.WaitFor("Listview: (empty)");
                phone.Run("type Searchbar = Milano");
                phone.WaitFor("Salone Esempio · Milano");
                // Tapping a salon first asks for confirmation; answering No leaves the client on
                // the search page.
                Assert.Contains("Sei sicuro di voler registrarti con 'Salone Esempio' - Milano", phone.Run("tap Salone Esempio"));
                Assert.Contains("== SearchBottega ==", phone.Run("answer No"));
                // the salon checks phones: a new SMS, then the salon's tabs
                Assert.Contains("VerificaTelefonoPage", Esegui(phone, "tap Salone Esempio", "answer Si"));
                // The code is read through t because both app instances talk to the same server,
                // whose log t exposes.
                Assert.Contains("tabs: Esplora | *Prenota*", Esegui(phone, "type entryOTP = " + Codice(t), "tap Verifica"));
                phone.Leave();
            }
        }

        [Fact]
        public void S7_AnteprimaServiziSenzaAccount()
        {
            using (var t = new Telefono())
            {
                // The preview is reachable from Login without an account and lists the services
                // with their prices.
                string s = t.Esegui("tap Vuoi guardare solo i servizi offerti?");
                Assert.Contains("[Taglio]", s);
                Assert.Contains("[18€]", s);
                Assert.Contains("[Shampoo]", s);
                // read-only: no way on, taps do nothing
                Assert.DoesNotContain("Prosegui", s);
                // Tapping a service in the preview gives no Prosegui, and back returns to Login.
                Assert.DoesNotContain("Prosegui", t.Esegui("tap Taglio"));
                Assert.Contains("== Login ==", t.Esegui("back"));
            }
        }

        [Fact]
        public void S9_SessioneScaduta_AvvisoERiavvio()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // the server restarts: the app's session is no longer known
                Store.Carica(Path.Combine(AppContext.BaseDirectory, "seed.json"));
                // The notifications button is the first authenticated request after the reload, so
                // it is the one that shows the inactivity alert.
                Assert.Contains("Sei stato troppo tempo inattivo. Prova a riconnetterti!", t.Esegui("tab Profilo", "tap buttonNotifiche"));
                // After Ok the shop's tabs are back without typing the credentials again.
                Assert.Contains("tabs: Calendario | Ricerca | *Home* | Impostazioni | Profilo", t.Esegui("answer Ok"));
            }
        }

        [Fact]
        public void S10_TokenInviatoAlLogin_PushMostrataComeNotifica()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // Takes the token that the Firebase push plugin reports on the test phone; .Result
                // blocks until the task completes.
                string token = CrossFirebasePushNotification.Current.GetTokenAsync().Result;
                // the server pushes to this phone's token what happens to the shop
                PrenotaMarco(GiornoAperto(), 10);
                // The server's push log line carries both the shop's username and this phone's
                // token, which shows the login sent the token to the server.
                Assert.Contains("[PUSH] a salone_esempio (" + token + "): Nuova prenotazione di Marco Rossi", t.Server);
                // The "push" command delivers a message whose title and body are split at "|",
                // shown by the app as "title — body".
                Assert.Contains("» notification: Nuova prenotazione — Marco Rossi alle 10:00", t.Esegui("push Nuova prenotazione|Marco Rossi alle 10:00"));
            }
        }

        [Fact]
        public void N1_Notifiche_NessunaPoiLettaAlTocco()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // A new login with no activity yet shows the empty-list text.
                Assert.Contains("Non ci sono notifiche", t.Esegui("tab Profilo", "tap buttonNotifiche"));
                PrenotaMarco(GiornoAperto(), 10);
                // Going back and opening the page again reloads the list after the booking.
                string s = t.Esegui("back", "tap buttonNotifiche");
                Assert.Contains("listview_Notifiche: 1 row", s);
                Assert.Contains("Nuova prenotazione di Marco Rossi", s);
                // Tapping the row is what marks it as read on the server.
                t.Esegui("tap Nuova prenotazione di Marco Rossi");
                // Single fails if the shop has anything other than exactly one notification, which
                // also shows that the booking created only one.
                lock (Store.Lock)
                    Assert.True(Store.Db.Notifiche.Single(x => x.Username == "salone_esempio").Letto);
            }
        }

        [Fact]
        public void N2_RicercaUtenti_ClientiEOperatori_Profili()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                t.Esegui("tab Ricerca");
                // The client list loads asynchronously, so WaitFor returns the screen once Marco's
                // row is there.
                string s = t.Phone.WaitFor("Marco Rossi · marco_cliente");
                Assert.Contains("Numero di clienti iscritti: 1", s);
                s = t.Esegui("tap Marco Rossi");
                Assert.Contains("marco_cliente", s);
                Assert.Contains("[Blocca]", s);
                // The Operatori switch lists the shop's staff instead of its clients.
                t.Esegui("back", "tap Operatori");
                t.Phone.WaitFor("Mario Bianchi · mario_barbiere");
                t.Esegui("type Searchbar = luigi");
                // The search narrows the operators to the single row for Luigi.
                s = t.Phone.WaitFor("Listview: 1 row");
                Assert.Contains("Luigi Verdi · luigi_barbiere", s);
                s = t.Esegui("tap Luigi Verdi");
                Assert.Contains("luigi_barbiere", s);
                // An operator's profile shows Licenzia where a client's shows Blocca.
                Assert.Contains("[Licenzia]", s);
            }
        }

        [Fact]
        public void N3_DettaglioPrenotazione_ChiamaEProfiloCliente()
        {
            using (var t = new Telefono())
            {
                var giorno = GiornoAperto();
                // The booking is made before login, so the calendar already holds it when the shop
                // opens.
                PrenotaMarco(giorno, 10);
                t.Accedi("salone_esempio", "salone123");
                // The calendar starts on today and "tap >" moves one day; giorno is a later
                // midnight, so Days is exact: from a Monday to a Wednesday gives two taps.
                t.Esegui(Enumerable.Repeat("tap >", (giorno - DateTime.Today).Days).ToArray());
                // The "> Info" form taps the Info action on the row labelled Marco Rossi.
                string s = t.Esegui("tap Marco Rossi > Info");
                Assert.Contains("Barbiere: Mario Bianchi", s);
                Assert.Contains("[Cliente: Marco Rossi]", s);
                // The times come from Slot: hour 10 and a 30-minute length give 10:00 to 10:30.
                Assert.Contains("Orario inizio: 10:00  Orario fine: 10:30", s);
                // Chiama opens the dialler with the client's phone number.
                Assert.Contains("» open tel:3334444444", t.Esegui("tap ButtonChiama"));
                // The client button opens the client's profile, where the shop can block them.
                Assert.Contains("[Blocca]", t.Esegui("tap Cliente: Marco Rossi"));
            }
        }

        [Fact]
        public void N4_ProfiloDelSaloneVistoDalBarbiere_MessaggiInSviluppo()
        {
            using (var t = new Telefono())
            {
                t.Accedi("mario_barbiere", "mario123");
                // A barber opens the salon's profile from his own profile tab; its toolbar offers
                // leaving the salon.
                string s = t.Esegui("tab Profilo", "tap salone_esempio");
                Assert.Contains("toolbar: [Licenziati]", s);
                Assert.Contains("Via Roma 1", s);
                // The message button only shows a work-in-progress alert.
                Assert.Contains("Work in progress — La messaggistica istantanea è in sviluppo", t.Esegui("tap Invia messaggio"));
            }
        }

        [Fact]
        public void N5_VerificaEmail_MailInviataPoiGiaVerificata()
        {
            using (var t = new Telefono())
            {
                t.Esegui(Iscrizione("elena_riva"));
                // The phone check must come first, so the account is active before its profile can
                // be edited.
                t.Esegui("type entryOTP = " + Codice(t), "tap Verifica", "tab Profilo", "tap Modifica profilo");
                Assert.Contains("Abbiamo inviato un'email all'indirizzo elena_riva@esempio.example per verificare l'account.", t.Esegui("tap Conferma indirizzo email"));
                // After the e-mail is sent, the confirm button disappears from the profile page.
                Assert.DoesNotContain("[Conferma indirizzo email]", t.Esegui("answer Ok"));
                // the link of the e-mail, opened in the browser
                string link = Regex.Match(t.Server, @"Verifica la tua email \| Apri (\S+)").Groups[1].Value;
                using (var http = new HttpClient())
                    Assert.True(http.GetAsync(link).Result.IsSuccessStatusCode);
                // Asking again after verification gives the already-verified alert instead of a
                // new e-mail.
                Assert.Contains("Email già verificata!", t.Esegui("back", "tap Modifica profilo", "tap Conferma indirizzo email"));
            }
        }

        [Fact]
        public void N6_CambioPassword_NonCoincidono_VecchiaErrata_Riuscito()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // Both faults are set together: a wrong old password and a confirmation that
                // differs. The mismatch is checked on the phone first, so no request is sent yet.
                t.Esegui("tab Profilo", "tap Modifica profilo", "type OldPassword_Entry = sbagliata", "type Password_Entry = nuova123", "type ConfirmPassword_Entry = nuova124");
                Assert.Contains("Le due password non coincidono!", t.Esegui("tap Cambia"));
                // the server's 401 also passes through RestService's expired-session restart
                Assert.Contains("Sei stato troppo tempo inattivo", t.Esegui("answer Ok", "type ConfirmPassword_Entry = nuova123", "tap Cambia"));
                // After the restart alert a second alert reports the wrong old password.
                Assert.Contains("La vecchia password è errata", t.Esegui("answer Ok"));
                // The restart left the page, so the profile editor is opened again before the
                // correct attempt.
                t.Esegui("answer Ok", "tab Profilo", "tap Modifica profilo", "type OldPassword_Entry = salone123", "type Password_Entry = nuova123", "type ConfirmPassword_Entry = nuova123");
                Assert.Contains("La password è stata modificata con successo!", t.Esegui("tap Cambia"));
                t.Esegui("answer Ok");
                // the saved credentials follow: opened again, the shop goes in with the new password
                var phone = Riapri(t.Phone.DataDirectory);
                Assert.Contains("*Home*", phone.Screen);
                phone.Leave();
            }
        }

        [Fact]
        public void N7_FotoProfiloDallaGalleria_FormatoNonGestito_Cambiata()
        {
            // NuovaCartella only returns a path, so the folder must be created before files are
            // written into it.
            string cartella = NuovaCartella();
            Directory.CreateDirectory(cartella);
            string testo = Path.Combine(cartella, "nota.txt"), foto = Path.Combine(cartella, "foto.png");
            // A text file, used to trigger the unsupported-format alert.
            File.WriteAllText(testo, "non è una foto");
            // The same PNG bytes that Foto writes in JobsBottegaImpostazioniTests, used as a valid
            // picture.
            File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // Tapping the photo opens the gallery picker, and the "photo" command answers it
                // with a file path.
                Assert.Contains("!! gallery: Foto profilo", t.Esegui("tab Profilo", "tap fotoProfilo"));
                Assert.Contains("non è in un formato gestito dall'applicazione!", t.Esegui("photo " + testo));
                Assert.Contains("Immagine modificata con successo.", t.Esegui("answer Ok", "tap fotoProfilo", "photo " + foto));
                lock (Store.Lock)
                    Assert.Contains("/immagini/", Store.Db.Utente("salone_esempio").FotoProfiloUrl);
            }
        }

        [Fact]
        public void N8_Disconnessione_AnnullataPoiConfermata()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                // The token is taken before logout so the test can check that the server drops it.
                string token = CrossFirebasePushNotification.Current.GetTokenAsync().Result;
                t.Esegui("tab Profilo", "tap buttonDisconnettiti");
                // Answering No keeps the user on the Profilo tab.
                Assert.Contains("*Profilo*", t.Esegui("answer No"));
                Assert.Contains("Sei sicuro di voler disconnetterti?", t.Esegui("tap buttonDisconnettiti"));
                Assert.Contains("== Login ==", t.Esegui("answer Si"));
                // the server no longer pushes to this phone, and the app no longer goes in by itself
                lock (Store.Lock)
                    Assert.False(Store.Db.Utente("salone_esempio").NotificationTokensWithTime.ContainsKey(token));
                // After logout a restart shows Login, and typing the same credentials still works.
                var phone = Riapri(t.Phone.DataDirectory);
                Assert.Contains("== Login ==", phone.Screen);
                Assert.Contains("*Home*", Esegui(phone, "type Entry_Username = salone_esempio", "type Entry_Password = salone123", "tap Accedi"));
                phone.Leave();
            }
        }

        [Fact]
        public void N9_RecensioneChiestaAlTerzoServito_RegistrataDopoRecensisci()
        {
            using (var t = new Telefono())
            {
                var giorno = GiornoAperto();
                // Six walk-in bookings for the chosen day, each posted as a one-slot array as the
                // shop; the list starts at 10:00 and continues after the lunch hours.
                foreach (int ora in new[] { 10, 11, 12, 15, 16, 17 })
                    Assert.Equal(HttpStatusCode.OK, Altrove("salone_esempio", "salone123", "botteghe/riservaPrenotazioni", new[] { Slot(giorno, ora, "Gino Passante") }));
                // Kept as an array so the restarted instance can move to the same day.
                string[] avanti = Enumerable.Repeat("tap >", (giorno - DateTime.Today).Days).ToArray();
                t.Accedi("salone_esempio", "salone123");
                t.Esegui(avanti);
                // Serving the first two bookings does not ask for a review.
                Assert.DoesNotContain("PopupRecensione", Servi(t.Phone, 2));
                // The third served booking of the session shows the review popup.
                string s = Servi(t.Phone, 1);
                Assert.Contains("── popup PopupRecensione ──", s);
                Assert.Contains("Vuoi recensire la nostra applicazione?", s);
                s = t.Esegui("tap Recensisci");
                // Recensisci opens the store page and closes the popup.
                Assert.Contains("» open market://details", s);
                Assert.DoesNotContain("PopupRecensione", s);
                // the answer is kept: the next session does not ask again
                var phone = Riapri(t.Phone.DataDirectory);
                Esegui(phone, avanti);
                Assert.DoesNotContain("PopupRecensione", Servi(phone, 3));
                phone.Leave();
            }
        }

        // ---- helpers ----

        static string NuovaCartella() => Path.Combine(Path.GetTempPath(), "telefono-" + Guid.NewGuid().ToString("N"));

        // The app closed and started again on the same phone (its files), against the same server.
        static Phone Riapri(string dati) => Phone.Start(typeof(barberbooking.Droid.MainActivity).Assembly, dati, "it-IT");

        /// <summary>
        /// Runs the commands in order and returns the screen after the last one; with no commands
        /// it returns the current screen.
        /// </summary>
        static string Esegui(Phone phone, params string[] righe)
        {
            string s = phone.Screen;
            foreach (string riga in righe)
                s = phone.Run(riga);
            return s;
        }

        // Sign-up from the Login page, as a woman with the phone 3337777777: ends on the phone check.
        static string[] Iscrizione(string username) => new[]
        {
            "tap Clicca qui.", "type Entry_Username = " + username, "type Entry_Password = segreta1", "type Entry_ConfirmPassword = segreta1",
            "type Entry_Nome = Cliente Nuova", "type Entry_Email = " + username + "@esempio.example", "pick Picker_sesso = Femmina",
            "type Entry_Telefono = 3337777777", "check ChcekBox_termini", "tap Registrati"
        };

        // The last code the server sent by SMS.
        static string Codice(Telefono t) => Regex.Matches(t.Server, @"il tuo codice di verifica è (\d{6})").Last().Groups[1].Value;

        // The salon gets an app of its own (the platform gives it another owner code; no job of this app does it).
        static void AppPropria(string codice)
        {
            // Written under Store.Lock because the server reads the same Db. In S1 and S2, a code
            // other than the one the app logs in with brings up the personalised-app alert.
            lock (Store.Lock)
                Store.Db.Utente("salone_esempio").CodiceProprietario = codice;
        }

        // The first day from tomorrow the salon is open.
        static DateTime GiornoAperto()
        {
            // Tries tomorrow through fourteen days ahead, taking the first day whose GetOrari is
            // not null. First throws InvalidOperationException if none of those days opens. For
            // example, on a Friday with Saturday open it returns Saturday.
            lock (Store.Lock)
                return Enumerable.Range(1, 14).Select(n => DateTime.Today.AddDays(n)).First(g => Store.Db.Bottega("salone_esempio").GetOrari(g) != null);
        }

        /// <summary>
        /// Builds a 30-minute Taglio at 18 with mario_barbiere. The hour counts from the day's
        /// midnight, so ora 10 gives 10:00 to 10:30.
        /// </summary>
        static SlotPrenotazione Slot(DateTime giorno, int ora, string cliente) => new SlotPrenotazione
        {
            Barbiere = "mario_barbiere",
            OraInizio = giorno.AddHours(ora),
            OraFine = giorno.AddHours(ora).AddMinutes(30),
            ClienteNomeCompleto = cliente,
            ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 18 } }
        };

        // Marco books a cut with Mario from his own phone.
        static void PrenotaMarco(DateTime giorno, int ora) =>
            Assert.Equal(HttpStatusCode.OK, Altrove("marco_cliente", "marco123", "clienti/prenotazioneN", Slot(giorno, ora, null)));

        // Another user's phone: logs in to the server and sends one request.
        static HttpStatusCode Altrove(string username, string password, string percorso, object corpo)
        {
            // The server address comes from the BARBERBOOKING_URL environment variable; if it is
            // unset, the Uri constructor throws.
            using (var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("BARBERBOOKING_URL")) })
            {
                // Logs in with the fixed owner code "jalnera", as a second device would.
                var login = http.PostAsync("home/login2", Json(new { Username = username, Password = password, CodiceProprietario = "jalnera" })).Result;
                // The session token is read from the X-Token response header and sent as a Bearer
                // token; GetValues throws if the header is missing.
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.Headers.GetValues("X-Token").First());
                // Only the status code is returned; callers assert it is OK, and the body is
                // ignored.
                return http.PostAsync(percorso, Json(corpo)).Result.StatusCode;
            }
        }

        /// <summary>
        /// Serializes with Newtonsoft.Json into a UTF-8 body marked as application/json.
        /// </summary>
        static StringContent Json(object valore) => new StringContent(JsonConvert.SerializeObject(valore), Encoding.UTF8, "application/json");

        // Marks the first bookings of the day shown as served, one after the other; returns the screen after the last.
        static string Servi(Phone phone, int quante)
        {
            // With quante 0 the loop never runs and null is returned.
            string s = null;
            // Each pass taps the first Servito button on screen and confirms, so repeated passes
            // act on whatever booking is first at that moment.
            for (int i = 0; i < quante; i++)
                s = Esegui(phone, "tap Servito#1", "answer Si");
            return s;
        }
    }
}
