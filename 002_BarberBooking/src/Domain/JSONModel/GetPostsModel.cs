/*
 * Paging request made of a Bottega string plus an integer Skip count.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class GetPostsModel
    {
        public String Bottega { get; set; }
        public int Skip { get; set; }
        public GetPostsModel() { }
    }
}
