/*
 * Declares a one-member enum, whose sole value is the default zero.
 */
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;

namespace BarberBooking.Domain.JSONModel
{
    public enum TipoRicercaCliente
    {
        LastPrenotazioneServita
    }
}
