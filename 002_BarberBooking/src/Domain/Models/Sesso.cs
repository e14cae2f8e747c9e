/*
 * Declares a three-value enum, so an unassigned field defaults to NonSpecificato, value zero.
 */
using barberbooking.DomainStandard;
using BarberBooking.Domain.JSONModel;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;



namespace BarberBooking.Domain.Models
{
    public enum Sesso
    {
        NonSpecificato,
        Maschio,
        Femmina
    }
}
