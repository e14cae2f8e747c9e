/*
 * One payment entry held inside a shop record. It has a payment date, a description, a float
 * amount and a covered period from DataInizio to DataFine.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;

namespace BarberBooking.Domain.Models
{
    public class Pagamento
    {
        public DateTime DataPagamento { get; set; }

        public string Descrizione { get; set; }

        public float Quota { get; set; }

        public DateTime DataInizio { get; set; }

        public DateTime DataFine { get; set; }
    }
}
