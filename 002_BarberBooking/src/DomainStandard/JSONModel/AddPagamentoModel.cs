/*
 * Request payload pairing a Pagamento with a shop username string.
 */
using BarberBooking.Domain.Models;
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class AddPagamentoModel
    {
        public Pagamento Pagamento { get; set; }
        public String UsernameBottega { get; set; }
    }
}
