/*
 * Gives the booking app one client for its backend HTTP API. Each public method picks a verb and
 * builds the URL from a Constant base address plus a path. Object payloads go through
 * TalkWithServer, which serializes them with Utili.SerializeJSON, and then on to
 * TalkWithServerFinally. Calls that send no body, or that put an id in the path, call
 * TalkWithServerFinally directly. All calls share a static HttpClient and App.Token: the token is
 * sent as a Bearer header and replaced from the X-Token header of each successful response. A 500
 * or 401 while a user is logged in shows an alert and restarts the app flow, and a thrown
 * exception comes back as a 503 response instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Models;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using DevExpress.XamarinForms.CollectionView;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace barberbooking.Services
{
    /// <summary>
    /// Instances hold no fields of their own. The client, its default headers and the alert flag
    /// are static, so every RestService instance shares them and sees the others' header changes.
    /// </summary>
    public class RestService
    {
        /// <summary>
        /// A single HttpClient serves the whole process. MaxResponseContentBufferSize is 10485760
        /// bytes, which is 10 MiB. Because SendAsync buffers the whole body, a larger response
        /// makes it throw, and the catch in TalkWithServerFinally turns that into a 503.
        /// </summary>
        static readonly HttpClient _client = new HttpClient
        {
            MaxResponseContentBufferSize = 10485760
        };
        /// <summary>
        /// Guards the session-expired alert so only one is shown at a time. It is set before the
        /// alert is awaited and cleared after, so other 500/401 responses that arrive while the
        /// alert is open skip the alert and the restart.
        /// </summary>
        static bool erroreGrave = false;

        /// <summary>
        /// Posts the username to the barbieri base URL itself, with no sub-path. The string goes
        /// through Utili.SerializeJSON like any other payload.
        /// </summary>
        public async Task<HttpResponseMessage> GetMyBarbiere(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.barbieriUrl, username);
        }
        /// <summary>
        /// This is a read, but it uses POST so the day can travel as a serialized DateTime in the
        /// body.
        /// </summary>
        public async Task<HttpResponseMessage> GetPrenotazioniBarbiere(DateTime giorno)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.barbieriUrl + "getPrenotazioni", giorno);
        }
        public async Task<HttpResponseMessage> AcceptProposta(RichiestaBarbiereModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.barbieriUrl + "acceptProposta", request);
        }
        /// <summary>
        /// Refusal uses DELETE with a JSON body. HttpRequestMessage allows content on any verb, so
        /// the model reaches the server the same way a POST body would.
        /// </summary>
        public async Task<HttpResponseMessage> RefuseProposta(RichiestaBarbiereModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.barbieriUrl + "refuseProposta", request);
        }
        public async Task<HttpResponseMessage> Licenziati(RichiestaBarbiereModel request)
        {
            // Uses the "licenziatiN" path on the barbieri base, while the shop-side Licenzia
            // further down uses "licenziaN" on the botteghe base. Both take the same
            // RichiestaBarbiereModel.
            return await TalkWithServer(HttpMethod.Delete, Constant.barbieriUrl + "licenziatiN", request);
        }
        public async Task<HttpResponseMessage> GetCodeBarbiere(DateTime request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.barbieriUrl + "codeAttesa", request);
        }

        /// <summary>
        /// This starts the shop calls, all built on Constant.bottegheUrl. GetMyBottega mirrors
        /// GetMyBarbiere, posting the username to the bare base URL.
        /// </summary>
        public async Task<HttpResponseMessage> GetMyBottega(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl, username);
        }
        public async Task<HttpResponseMessage> EditInfoBottega(EditInfoBottegaModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "info", request);
        }
        /// <summary>
        /// AddChiusure and DeleteChiusure share the "chiusure" path and the AddFerieModel payload.
        /// Only the verb, POST or DELETE, tells the server which operation is meant.
        /// </summary>
        public async Task<HttpResponseMessage> AddChiusure(AddFerieModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "chiusure", request);
        }
        public async Task<HttpResponseMessage> DeleteChiusure(AddFerieModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "chiusure", request);
        }
        /// <summary>
        /// Add and edit share this POST. DeleteGiorniAtipici below reuses the same path with DELETE
        /// and a different model.
        /// </summary>
        public async Task<HttpResponseMessage> AddEditGiorniAtipici(AddEditGiorniAtipiciModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "giorniAtipici", request);
        }
        public async Task<HttpResponseMessage> DeleteGiorniAtipici(DeleteGiorniAtipiciModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "giorniAtipici", request);
        }
        public async Task<HttpResponseMessage> EditSettimanaTipica(EditSettimanaTipicaModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "settimanaTipica", request);
        }
        public async Task<HttpResponseMessage> GetPrenotazioniBottega(DateTime giorno)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "getPrenotazioni", giorno);
        }
        public async Task<HttpResponseMessage> DeletePrenotazioneBottega(DeletePrenotazioneBottegaModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "prenotazioneN", request);
        }
        /// <summary>
        /// The id is appended to the path, so an id "x1" gives bottegheUrl + "prenotazioneN/x1".
        /// The empty json string makes TalkWithServerFinally attach no content, so this PUT has no
        /// body.
        /// </summary>
        public async Task<HttpResponseMessage> ServitaPrenotazione(string id)
        {
            return await TalkWithServerFinally(HttpMethod.Put, Constant.bottegheUrl + "prenotazioneN/" + id, string.Empty);
        }
        public async Task<HttpResponseMessage> CheckoutPrenotazione(CheckoutPrenotazioneModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "checkout", request);
        }
        /// <summary>
        /// Sends only a date. Its sibling ServitaPrenotazioneConProdotti sends a full
        /// AddStatisticaConProdotti model to its own path.
        /// </summary>
        public async Task<HttpResponseMessage> ServitePrenotazioniGiorno(DateTime giorno)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "prenotazione/serviteGiorno", giorno);
        }
        public async Task<HttpResponseMessage> ServitaPrenotazioneConProdotti(AddStatisticaConProdotti request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "prenotazioneConProdotti", request);
        }
        public async Task<HttpResponseMessage> AddBanUtente(BanUtenteModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "ban", request);
        }
        public async Task<HttpResponseMessage> DeleteBanUtente(BanUtenteModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "ban", request);
        }
        public async Task<HttpResponseMessage> AddBanTelefono(string telefono)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "ban/telefono", telefono);
        }
        public async Task<HttpResponseMessage> DeleteBanTelefono(string telefono)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "ban/telefono", telefono);
        }
        public async Task<HttpResponseMessage> AddEditServizioTempi(AddEditServizioTempiModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "servizioTempi", request);
        }
        public async Task<HttpResponseMessage> ChangeFotoServizioTempi(AddEditServizioTempiModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "servizioTempi/foto", request);
        }
        public async Task<HttpResponseMessage> DeleteServizioTempi(string nomeServizio)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "servizioTempi", nomeServizio);
        }
        public async Task<HttpResponseMessage> AddRichiestaBarbiere(RichiestaBarbiereModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "richiestaBarbiere", request);
        }
        public async Task<HttpResponseMessage> DeleteRichiestaBarbiere(RichiestaBarbiereModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "richiestaBarbiere", request);
        }
        public async Task<HttpResponseMessage> Licenzia(RichiestaBarbiereModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "licenziaN", request);
        }
        /// <summary>
        /// Posts a SlotsFittiziModel to the "slotFittizi" path, reading the response through the
        /// same POST-with-body pattern as the other reads.
        /// </summary>
        public async Task<HttpResponseMessage> GetSlotsFittizi(SlotsFittiziModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "slotFittizi", request);
        }
        /// <summary>
        /// Three booking variants follow: one slot, a list of slots, and a list sent to the
        /// "Forzate" path. The list forms serialize the whole List in a single request body, not
        /// one request per slot.
        /// </summary>
        public async Task<HttpResponseMessage> RiservaPrenotazione(SlotPrenotazione request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "riservaPrenotazione", request);
        }
        public async Task<HttpResponseMessage> RiservaPrenotazioni(List<SlotPrenotazione> request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "riservaPrenotazioni", request);
        }
        public async Task<HttpResponseMessage> RiservaPrenotazioniForzate(List<SlotPrenotazione> request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "riservaPrenotazioniForzate", request);
        }
        /// <summary>
        /// The dictionary is serialized as one payload, keyed by service name, and sent to the
        /// ordering path.
        /// </summary>
        public async Task<HttpResponseMessage> OrdinaServizi(Dictionary<string, ServizioTempi> servizioTempi)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "servizi/ordine", servizioTempi);
        }
        public async Task<HttpResponseMessage> OrdinaBarbieri(List<string> barbieri)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "barbieri/ordine", barbieri);
        }
        /// <summary>
        /// AddFerie posts to "ferieN", while DeleteFerie below uses "ferie". The paths differ even
        /// though both take AddFerieModel.
        /// </summary>
        public async Task<HttpResponseMessage> AddFerie(AddFerieModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "ferieN", request);
        }
        public async Task<HttpResponseMessage> DeleteFerie(AddFerieModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "ferie", request);
        }
        public async Task<HttpResponseMessage> GetCodeBottega(DateTime request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "codeAttesa", request);
        }
        /// <summary>
        /// A GET built by calling TalkWithServerFinally directly with an empty string, so the
        /// request carries no content.
        /// </summary>
        public async Task<HttpResponseMessage> GetAppuntamentiPeriodici()
        {
            return await TalkWithServerFinally(HttpMethod.Get, Constant.bottegheUrl + "appuntamentiPeriodici", string.Empty);
        }
        public async Task<HttpResponseMessage> AddAppuntamentiPeriodici(AppuntamentoPeriodico   request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "appuntamentoPeriodico", request);
        }
        public async Task<HttpResponseMessage> EditAppuntamentiPeriodici(AppuntamentoPeriodico request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "appuntamentoPeriodico", request);
        }
        public async Task<HttpResponseMessage> DeleteAppuntamentiPeriodici(AppuntamentoPeriodico request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "appuntamentoPeriodico", request);
        }
        public async Task<HttpResponseMessage> SpostaOCancellaAppuntamentoPeriodico(SpostaOCancellaAppuntamentoPeriodicoModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "appuntamentoPeriodico/spostaCancella", request);
        }
        public async Task<HttpResponseMessage> ServitoAppuntamentoPeriodico(SpostaOCancellaAppuntamentoPeriodicoModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "appuntamentoPeriodico/servito", request);
        }
        /// <summary>
        /// Changes the caller's request object before sending: BN is overwritten with the static
        /// StatisticheModel.bUnlocked. The caller sees that value on its own instance after the
        /// call.
        /// </summary>
        public async Task<HttpResponseMessage> GetStatistiche(StatisticheModel request)
        {
            request.BN = StatisticheModel.bUnlocked;
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "statistiche", request);
        }
        /// <summary>
        /// Same BN overwrite as GetStatistiche, sent to the "statistiche/giorni" path.
        /// </summary>
        public async Task<HttpResponseMessage> GetStatisticheGiorni(StatisticheModel request)
        {
            request.BN = StatisticheModel.bUnlocked;
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "statistiche/giorni", request);
        }
        public async Task<HttpResponseMessage> GetStatisticheCliente(string usernameCliente)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "statistiche/cliente", usernameCliente);
        }
        /// <summary>
        /// The bool is serialized as the whole body of a PUT to "statistiche/status".
        /// </summary>
        public async Task<HttpResponseMessage> ChangeStatusStatistiche(bool request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "statistiche/status", request);
        }
        public async Task<HttpResponseMessage> AddStatisticaProdotti(AddStatisticaProdottiModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "statistica/prodotti", request);
        }
        /// <summary>
        /// The same SlotPrenotazione shape is used for a normal move and, on the "/forzata" path
        /// below, for a forced move.
        /// </summary>
        public async Task<HttpResponseMessage> SpostaPrenotazione(SlotPrenotazione request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "spostaprenotazione", request);
        }
        public async Task<HttpResponseMessage> SpostaPrenotazioneForzata(SlotPrenotazione request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "spostaprenotazione/forzata", request);
        }
        public async Task<HttpResponseMessage> GetPromozioni(string request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "getpromozioni", request);
        }
        public async Task<HttpResponseMessage> GetGiorniPromozione(string usernameBottega)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "getgiornipromozione", usernameBottega);
        }
        public async Task<HttpResponseMessage> CheckPromozione(IsConPromozioneModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "checkPromozione", request);
        }
        /// <summary>
        /// Promotions follow the common pattern: POST adds, PUT edits and DELETE removes on the
        /// same "promozione" path. The delete takes only a string instead of the Promozione model.
        /// </summary>
        public async Task<HttpResponseMessage> AddPromozione(Promozione request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "promozione", request);
        }
        public async Task<HttpResponseMessage> EditPromozione(Promozione request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "promozione", request);
        }
        public async Task<HttpResponseMessage> DeletePromozione(string request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "promozione", request);
        }
        public async Task<HttpResponseMessage> PromozioneSendNotifiche(string request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "promozione/sendNotifiche", request);
        }
        public async Task<HttpResponseMessage> SetBottegaSettings(BottegaSettings request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "settings", request);
        }
        public async Task<HttpResponseMessage> SetBottegaInfoTesseraPunti(BottegaInfoTesseraPunti request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "infoTesseraPunti", request);
        }
        /// <summary>
        /// Accepting is a PUT and rejecting is a DELETE, each on its own path. Both send only the
        /// client username.
        /// </summary>
        public async Task<HttpResponseMessage> AccettaCliente(string usernameCliente)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "accettacliente", usernameCliente);
        }
        public async Task<HttpResponseMessage> RifiutaCliente(string usernameCliente)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "rifiutacliente", usernameCliente);
        }
        public async Task<HttpResponseMessage> GetProdotti(string usernameBottega)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "prodotti/get", usernameBottega);
        }
        public async Task<HttpResponseMessage> AddEditProdotto(Prodotto request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "prodotto", request);
        }
        public async Task<HttpResponseMessage> ChangeFotoProdotto(FotoProdottoModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "fotoprodotto", request);
        }
        public async Task<HttpResponseMessage> DeleteProdotto(string id)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "prodotto", id);
        }
        public async Task<HttpResponseMessage> ResetPasswordCliente(string clienteUsername)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "password", clienteUsername);
        }
        public async Task<HttpResponseMessage> ModificaPrenotazioneServizi(SlotPrenotazione request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.bottegheUrl + "prenotazione/servizi", request);
        }
        public async Task<HttpResponseMessage> RegistraCliente(Utente request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "registraCliente", request);
        }
        public async Task<HttpResponseMessage> GetPrenotazioniConQueryNomeCliente(string request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "getPrenotazioniQueryNomeCliente", request);
        }
        /// <summary>
        /// GETs for counters and payments carry no body and add no query string, so the server can
        /// only tell who is asking from the Bearer token.
        /// </summary>
        public async Task<HttpResponseMessage> GetNumeroClientiIscritti()
        {
            return await TalkWithServerFinally(HttpMethod.Get, Constant.bottegheUrl + "numClientiIscritti", string.Empty);
        }
        public async Task<HttpResponseMessage> GetPagamenti()
        {
            return await TalkWithServerFinally(HttpMethod.Get, Constant.bottegheUrl + "pagamenti", string.Empty);
        }
        public async Task<HttpResponseMessage> AddComunicazione(AddComunicazioneModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "comunicazione", request);
        }
        public async Task<HttpResponseMessage> DeleteComunicazione(string id)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "comunicazione", id);
        }
        /// <summary>
        /// This shop-side overload takes the client's username and targets "delete/cliente". The
        /// parameterless DeleteUtente further down deletes through the utenti base instead.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteUtente(string usernamecliente)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.bottegheUrl + "delete/cliente", usernamecliente);
        }
        public async Task<HttpResponseMessage> GetMexPrenotazione(string slotId)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "mexPrenotazione/get", slotId);
        }
        public async Task<HttpResponseMessage> GetClienti(SearchClientiModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.bottegheUrl + "clienti/get", request);
        }

        /// <summary>
        /// Customization calls use Constant.botteghePersUrl. The GET-like fetch below puts a fixed
        /// literal segment in its path.
        /// </summary>
        public async Task<HttpResponseMessage> ChangeFotoPersonalizzata(FotoPersonalizzataModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.botteghePersUrl + "fotoPersonalizzate", request);
        }
        /// <summary>
        /// Unlike the bodyless GETs, this passes string.Empty through TalkWithServer. Whether a
        /// body is attached therefore depends on what Utili.SerializeJSON returns for an empty
        /// string.
        /// </summary>
        public async Task<HttpResponseMessage> GetBottegaPersonalizzata()
        {
            return await TalkWithServer(HttpMethod.Post, Constant.botteghePersUrl + "getBottegaPersonalizzata/jalnera", string.Empty);
        }


        /// <summary>
        /// This starts the client-side calls on Constant.clientiUrl, beginning with a username
        /// posted to the bare base URL.
        /// </summary>
        public async Task<HttpResponseMessage> GetMyCliente(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl, username);
        }
        public async Task<HttpResponseMessage> GetPrenotazioniCliente()
        {
            return await TalkWithServerFinally(HttpMethod.Get, Constant.clientiUrl + "prenotazioni", string.Empty);
        }
        public async Task<HttpResponseMessage> GetGiorniLavoroCliente(string bottega)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "getGiorniLavoro", bottega);
        }
        public async Task<HttpResponseMessage> GetGiorniLavoroClienteWithInfo(GetGiorniLavoroModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "getGiorniLavoro/withInfo", request);
        }
        public async Task<HttpResponseMessage> AssociaBottega(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "associaBottega", username);
        }
        public async Task<HttpResponseMessage> AddPrenotazione(SlotPrenotazione request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "prenotazioneN", request);
        }
        public async Task<HttpResponseMessage> AddPrenotazioni(List<SlotPrenotazione> request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "prenotazioniN", request);
        }
        public async Task<HttpResponseMessage> DeletePrenotazioneCliente(string slotID)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.clientiUrl + "prenotazioneN", slotID);
        }
        /// <summary>
        /// Removing a periodic booking sends the whole SpostaOCancellaAppuntamentoPeriodicoModel as
        /// a DELETE body. Single and bundle deletions send only the slot id.
        /// </summary>
        public async Task<HttpResponseMessage> DeletePrenotazionePeriodicaCliente(SpostaOCancellaAppuntamentoPeriodicoModel request)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.clientiUrl + "prenotazione/periodica", request);
        }
        public async Task<HttpResponseMessage> DeletePrenotazioneBundleCliente(string slotID)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.clientiUrl + "prenotazioneBundleN", slotID);
        }
        public async Task<HttpResponseMessage> AddCoda(Coda request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "coda", request);
        }
        public async Task<HttpResponseMessage> GetCodeClienti(DateTime request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "codeAttesa", request);
        }
        public async Task<HttpResponseMessage> SendMexPrenotazione(MexPrenotazioniModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "mexPrenotazione", request);
        }
        public async Task<HttpResponseMessage> SetPuntiCliente(Cliente request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "puntiFedelta", request);
        }
        public async Task<HttpResponseMessage> SetTempiServiziCliente(SetTempiServiziModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "tempiServizi", request);
        }
        public async Task<HttpResponseMessage> SetAppuntamentiSaltati(SetTempiServiziModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "appuntamentiSaltati", request);
        }
        /// <summary>
        /// The shop username goes into the URL path, and the POST carries no content because the
        /// json argument is empty.
        /// </summary>
        public async Task<HttpResponseMessage> GetComunicazioni(string usernameBottega)
        {
            return await TalkWithServerFinally(HttpMethod.Post, Constant.clientiUrl + "comunicazioni/get/" + usernameBottega, string.Empty);
        }
        public async Task<HttpResponseMessage> GetNomiOperatori(string usernameBottega)
        {
            return await TalkWithServerFinally(HttpMethod.Post, Constant.clientiUrl + "nomiOperatori/get/" + usernameBottega, string.Empty);
        }
        public async Task<HttpResponseMessage> VerificaTelefono(string otpCode)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.clientiUrl + "verificaTelefono", otpCode);
        }

        /// <summary>
        /// This GET sends no body. Before login App.Token is empty, so the Authorization header is
        /// cleared and the request goes out without credentials.
        /// </summary>
        public async Task<HttpResponseMessage> Versione()
        {
            return await TalkWithServerFinally(HttpMethod.Get, Constant.homeUrl + "versione", string.Empty);
        }
        /// <summary>
        /// Fetches the push-notification token first, so the server can link the device to the
        /// account at login. Any failure getting the token is swallowed, and login still proceeds
        /// with an empty NotificationToken. On success the X-Token header of the reply becomes
        /// App.Token through TalkWithServerFinally.
        /// </summary>
        public async Task<HttpResponseMessage> Login(string username, string password)
        {
            string token = "";
            try
            {
                // The push token is not requested on the "UWP" platform, so UWP logins always send
                // an empty token.
                if (Device.RuntimePlatform != "UWP")
                {
                    token = await CrossFirebasePushNotification.Current.GetTokenAsync();
                }
            }
            catch (Exception)
            {
            }
            // The model carries a fixed CodiceProprietario literal alongside the user's
            // credentials.
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "login2", new LoginModel
            {
                Username = username, 
                Password = password,
                NotificationToken = token,
                CodiceProprietario = "jalnera"
            });
        }
        public async Task<HttpResponseMessage> SigninPersonalizzate(Utente request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "signin/personalizzata", request);
        }
        public async Task<HttpResponseMessage> SigninUtente(Utente request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "signin/utente", request);
        }
        public async Task<HttpResponseMessage> SigninUtenteCliente(Utente request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "signin/utentecliente", request);
        }
        public async Task<HttpResponseMessage> SigninCliente(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "signin/cliente", username);
        }
        /// <summary>
        /// This path ends with a trailing slash, unlike the other signin paths.
        /// </summary>
        public async Task<HttpResponseMessage> SigninBarbiere(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.homeUrl + "signin/barbiere/", username);
        }

        /// <summary>
        /// This starts the account calls on Constant.utentiUrl, beginning with a single username
        /// posted to the bare base.
        /// </summary>
        public async Task<HttpResponseMessage> GetUtente(string username)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.utentiUrl, username);
        }
        /// <summary>
        /// Two GetUtenti overloads are chosen by argument type. A list of usernames is posted to
        /// "get", and a SearchUtentiModel is sent with PUT to "get/search".
        /// </summary>
        public async Task<HttpResponseMessage> GetUtenti(IEnumerable<string> usernames)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.utentiUrl + "get", usernames);
        }
        public async Task<HttpResponseMessage> GetUtenti(SearchUtentiModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "get/search", request);
        }
        public async Task<HttpResponseMessage> GetNotifiche()
        {
            return await TalkWithServer(HttpMethod.Post, Constant.utentiUrl + "get/notifiche", string.Empty);
        }
        public async Task<HttpResponseMessage> ChangePassword(ChangePasswordModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "Password", request);
        }
        public async Task<HttpResponseMessage> EditInfoUtente(EditInfoUtentiModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "info", request);
        }
        public async Task<HttpResponseMessage> ChangeFotoProfilo(FotoProfiloModel request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "fotoProfilo", request);
        }

        /// <summary>
        /// The notification id goes into the path. The empty string still passes through
        /// TalkWithServer's serialization, unlike the id-in-path calls that use
        /// TalkWithServerFinally directly.
        /// </summary>
        public async Task<HttpResponseMessage> ReadNotifica(string id)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "notifica/" + id, string.Empty);
        }
        public async Task<HttpResponseMessage> SendMessaggio(MessaggioModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.utentiUrl + "messaggio", request);
        }
        /// <summary>
        /// Registering and removing the push token share one path and differ only by verb, PUT or
        /// DELETE.
        /// </summary>
        public async Task<HttpResponseMessage> ChangeNotificationToken(string token)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "notificationToken", token);
        }
        public async Task<HttpResponseMessage> DeleteNotificationToken(string token)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.utentiUrl + "notificationToken", token);
        }
        public async Task<HttpResponseMessage> SendValidaEmail(string username)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "sendValidaEmail", username);
        }
        public async Task<HttpResponseMessage> ResetPassword(string request)
        {
            return await TalkWithServer(HttpMethod.Put, Constant.utentiUrl + "resetPassword", request);
        }
        /// <summary>
        /// This parameterless overload sends no id. The account to delete can only come from the
        /// Bearer token on the shared client.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteUtente()
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.utentiUrl + "delete", string.Empty);
        }

        /// <summary>
        /// Post calls use Constant.postUrl. Adding and removing a like share the "like" path and
        /// differ only by verb.
        /// </summary>
        public async Task<HttpResponseMessage> AddPost(AddPostModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.postUrl, request);
        }
        public async Task<HttpResponseMessage> DeletePost(string postId)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.postUrl, postId);
        }
        public async Task<HttpResponseMessage> GetPosts(GetPostsModel request)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.postUrl + "get", request);
        }
        public async Task<HttpResponseMessage> AddLike(string postId)
        {
            return await TalkWithServer(HttpMethod.Post, Constant.postUrl + "like", postId);
        }
        public async Task<HttpResponseMessage> DeleteLike(string postId)
        {
            return await TalkWithServer(HttpMethod.Delete, Constant.postUrl + "like", postId);
        }

        /// <summary>
        /// Every typed payload comes through here. Serialization happens once, and the resulting
        /// string is handed on, so all JSON bodies share Utili.SerializeJSON's format.
        /// </summary>
        async Task<HttpResponseMessage> TalkWithServer(HttpMethod httpVerb, string url, object request)
        {
            return await TalkWithServerFinally(httpVerb, url, Utili.SerializeJSON(request));
        }

        /// <summary>
        /// Shared sender for every call. It sets the auth header, builds a fresh request, sends it,
        /// refreshes the token on success, handles expired sessions, and maps exceptions to a 503.
        /// Callers are expected to check the status code, since failures normally come back as
        /// responses rather than exceptions.
        /// </summary>
        async Task<HttpResponseMessage> TalkWithServerFinally(HttpMethod httpVerb, string url, string json)
        {
            try
            {
                // The Bearer header is set on the shared static client, so it applies to every
                // later request from any instance. When App.Token is null or empty the header is
                // cleared, so no previously set token is sent.
                if (!string.IsNullOrEmpty(App.Token))
                {
                    _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
                }
                else
                {
                    _client.DefaultRequestHeaders.Authorization = null;
                }

                // A new HttpRequestMessage is built on each call, because a request message cannot
                // be sent twice. The URL must be absolute, or new Uri throws and the catch returns
                // a 503.
                HttpRequestMessage httpRequest = new HttpRequestMessage
                {
                    Method = httpVerb,
                    RequestUri = new Uri(url),
                    Content = null
                };

                // A null or empty json string means no content at all. This is how the GET calls,
                // and the POST and PUT calls with the id in the path, avoid sending a body.
                if (!string.IsNullOrEmpty(json))
                {
                    httpRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                // With the default completion option, SendAsync reads the whole body into memory
                // before returning. This is where the 10 MiB buffer limit applies.
                HttpResponseMessage risposta = await _client.SendAsync(httpRequest);

                // Only successful responses can rotate the token. The first X-Token value replaces
                // App.Token and is sent on the next call. If the header is present but has no
                // values, FirstOrDefault gives null, and the next call clears the Authorization
                // header.
                if (risposta.IsSuccessStatusCode)
                {
                    if (risposta.Headers.TryGetValues("X-Token", out IEnumerable<string> values))
                    {
                        App.Token = values.FirstOrDefault();
                    }
                }
                else if (risposta.StatusCode == HttpStatusCode.InternalServerError || risposta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The alert appears only while a user is logged in and no other alert from
                    // this path is open. Anonymous calls such as login or signin therefore return
                    // their 500/401 silently.
                    if (App.Utente != null && erroreGrave == false)
                    {
                        erroreGrave = true;
                        await Application.Current.MainPage.DisplayAlert("Attenzione!", "Sei stato troppo tempo inattivo. Prova a riconnetterti!", "Ok");
                        // The flag is cleared once the user dismisses the alert and before
                        // OnStartCalling runs. The failed response is still returned to the caller
                        // after the restart call.
                        erroreGrave = false;
                        ((App)Application.Current).OnStartCalling();
                    }
                }

                // The response goes back undisposed, and the caller reads and disposes it.
                return risposta;
            }
            catch (Exception)
            {
                // Any exception becomes a 503 with no content. This covers a bad URL, a network
                // error, a timeout, an oversized body or a failure while showing the alert. A
                // locally generated 503 looks the same to the caller as a real 503 from the
                // server.
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            }
        }
    }
}
