/*
 * Request payload pairing one Post object with a raw byte array, ContenutoPost.
 */
namespace BarberBooking.Domain.JSONModel
{
    public class AddPostModel
    {
        public BarberBooking.Domain.Models.Post Post { get; set; }
        public byte[] ContenutoPost {get;set;}
    }
}
