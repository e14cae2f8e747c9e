using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    /// <summary>
    /// Inputo dall'http POST che chiama il metodo di generazione statistiche
    /// </summary>
    public class StatisticheModel
    {
        /// <summary>
        /// Static, so it is shared by every request in the process and is never serialized per
        /// instance.
        /// </summary>
        public static bool bUnlocked { get; set; } = false;

        public int Versione { get; set; }
        public DateTime dataInizio { get; set; }
        public DateTime dataFine { get; set; }
        public bool BN { get; set; }
    }

    /// <summary>
    /// ModelReturnStatistiche
    /// </summary>
    public class StatisticheReturnModel
    {
        /// <summary>
        /// Keyed by barber; each value pairs a count with the revenue summed over the period.
        /// </summary>
        public Dictionary<string, OccorrenzeFatturato> barbieriOccorrenzeFatturato { get; set; }
        public Dictionary<string, OccorrenzeFatturato> serviziOccorrenzeFatturato { get; set; }
        /// <summary>
        /// somma dei totali dei guadagni fatti tramite Contanti e SatisPosVirtuale entro il periodo input
        /// </summary>
        public float totaleContanti { get; set; }

        /// <summary>
        /// somma dei totali dei guadagni fatti tramite SatisposFisico e CartaNumero entro il periodo input
        /// </summary>
        public float totaleCarta { get; set; }
        /// <summary>
        /// Empty constructor lets serializers build the object; the dictionaries stay null until
        /// set.
        /// </summary>
        public StatisticheReturnModel()
        { }
    }

    public class StatisticheReturnModel2 : StatisticheReturnModel
    {
        public Dictionary<string, OccorrenzeFatturato> prodottiOccorrenzeFatturato { get; set; }
        /// <summary>
        /// Copies the base fields by reference, so the dictionaries are shared with the source
        /// object, not cloned.
        /// </summary>
        public StatisticheReturnModel2(StatisticheReturnModel ritorno)
        {
            barbieriOccorrenzeFatturato = ritorno.barbieriOccorrenzeFatturato;
            serviziOccorrenzeFatturato = ritorno.serviziOccorrenzeFatturato;
            totaleContanti = ritorno.totaleContanti;
            totaleCarta = ritorno.totaleCarta;
            // Starts empty so callers can add products straight away.
            prodottiOccorrenzeFatturato = new Dictionary<string, OccorrenzeFatturato>();
        }


    }
    /// <summary>
    /// rappresenta il riepiloghi delle occorrenze e fatturato per ogni barbiere ed ogni servizionelle info ritornate
    /// </summary>
    public class OccorrenzeFatturato
    {
        /// <summary>
        /// The constructor has parameters, so the parameterless one is never provided for this
        /// class.
        /// </summary>
        public OccorrenzeFatturato(int occorrenze, float fatturato)
        {
            Occorrenze = occorrenze;
            Fatturato = fatturato;
        }
        /// <summary>
        /// For example, three services at 15.5 each give Occorrenze 3 and Fatturato 46.5.
        /// </summary>
        public int Occorrenze { get; set; }

        public float Fatturato { get; set; }

    }
}
