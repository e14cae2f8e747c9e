/*
 * Holds one shop's options for booking rules, calendar display, service layout and slot counts,
 * which is embedded in the shop record. The constructor fills in defaults for most fields. Fields
 * it leaves out, such as VerificaNumeroTelefonico and TimeZoneId, keep the language defaults false
 * and null. AdditionalData and CatchAll preserve unmatched JSON and BSON fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public class BottegaSettings
    {
        public bool VisualizzazioneOperatoriInFerie { get; set; }
        public bool OperatoriPossonoDisdire { get; set; }
        public int GiorniFuturiPrenotabili { get; set; }
        public int MaxPrenotazioniUtente { get; set; }
        public bool AccettaClientiManualmente { get; set; }
        public bool VerificaNumeroTelefonico { get; set; }

        public bool ServitoConProdotti { get; set; }
        public bool ServitoConPrezzi { get; set; }

        /// <summary>
        /// Minuti passati per visualizzare un appuntamento come in ritardo
        /// </summary>
        public int MinutiVisualizzazioneRigheCalendario { get; set; }

        public bool MostraSoloOraInizioSlotPrenotazioneCliente { get; set; }

        public int MinutiDelayPrenotazioneGiornaliera { get; set; }

        public int MinutiMaxDisdettaPrenotazione { get; set; }

        public bool MostraRicercaPrenotazioni { get; set; }

        public string NomeServizioGettonato { get; set; }

        /// <summary>
        /// Only System.Text.Json skips this property. Newtonsoft and the Mongo driver still read
        /// and write it.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int PercentualeB { get; set; }  /// PercentualeB è inutile >:(

        public bool NonMostrareTelefonoContatti { get; set; }
        public bool NonMostraDurataAppuntamenti { get; set; }
        /// <summary>
        /// The constructor does not set this, so it is null until assigned.
        /// </summary>
        public string TimeZoneId { get; set; }
        public int GraficaSceltaServizi { get; set; }   // 0 - Grafica a lista (default), 1 - Grafica a bottoni
        public bool NonCancellarePrenotazioniServite { get; set; }
        public bool RimuovereNotificaCiManchi { get; set; }


        // 3 SLOT DISPONIBILI

        public int NSlotMediamenteAffollato { get; set; }
        public int NSlotAffollato { get; set; }

        /// <summary>
        /// Defaults include 60 bookable future days, at most 4 bookings per user, 60 cancellation
        /// minutes and 10 calendar-row minutes. Operators may cancel and the booking search is
        /// shown.
        /// </summary>
        public BottegaSettings()
        {
            VisualizzazioneOperatoriInFerie = true;

            OperatoriPossonoDisdire = true;
            GiorniFuturiPrenotabili = 60;
            MaxPrenotazioniUtente = 4;
            AccettaClientiManualmente = false;
            ServitoConProdotti = false;
            ServitoConPrezzi = false;
            MinutiVisualizzazioneRigheCalendario = 10;
            MostraSoloOraInizioSlotPrenotazioneCliente = false;
            MinutiDelayPrenotazioneGiornaliera = 0;
            MinutiMaxDisdettaPrenotazione = 60;
            MostraRicercaPrenotazioni = true;
            PercentualeB = 0;
            NonMostrareTelefonoContatti = false;
            NonMostraDurataAppuntamenti = false;
            GraficaSceltaServizi = 0;
            NonCancellarePrenotazioniServite = false;
            RimuovereNotificaCiManchi = false;
            // The two slot thresholds default to 10 and 3.
            NSlotMediamenteAffollato = 10;
            NSlotAffollato = 3;
        }

        /// <summary>
        /// Only Newtonsoft fills this, with JSON properties that have no matching member. Mongo and
        /// System.Text.Json ignore it.
        /// </summary>
        [JsonExtensionData]
        [BsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        /// <summary>
        /// The Mongo driver stores BSON elements that have no matching member here, so they survive
        /// being read and written back.
        /// </summary>
        [BsonExtraElements]
        [System.Text.Json.Serialization.JsonIgnore]
        public BsonDocument CatchAll { get; set; }
    }
}
