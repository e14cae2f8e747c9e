/*
 * Declares a two-member enum, in which MinimizzaTempo is zero and so the default value.
 */
namespace BarberBooking.Domain.Models
{
    public enum AlgoritmoBundle
    {
        MinimizzaTempo,
        StessoOperatore
    }
}
