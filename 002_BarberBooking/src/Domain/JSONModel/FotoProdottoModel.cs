/*
 * Request payload pairing an IdProdotto string with an image byte array.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class FotoProdottoModel
    {
        public String IdProdotto { get; set; }
        public byte[] fotoProdotto { get; set; }
        public FotoProdottoModel() { }
    }
}
