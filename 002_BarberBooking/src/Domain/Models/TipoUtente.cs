/*
 * Declares a four-value enum, so an unassigned field defaults to DaDefinire, value zero.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace BarberBooking.Domain.Models
{
    public enum TipoUtente
    {
        DaDefinire,
        Bottega,
        Barbiere,
        Cliente
    }
}
