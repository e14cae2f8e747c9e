/*
 * Request payload naming a service by NomeServizio, with its ServizioTempi, a FotoServizio byte
 * array and an EliminaFoto flag.
 */
using BarberBooking.Domain.Models;
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddEditServizioTempiModel
    {
        public String NomeServizio { get; set; }
        public ServizioTempi ServizioTempi { get; set; }
        public Boolean EliminaFoto { get; set; }
        public byte[] FotoServizio { get; set; }
    }
}
