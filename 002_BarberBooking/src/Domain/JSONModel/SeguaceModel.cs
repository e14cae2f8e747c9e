/*
 * Request payload pairing a follower username with the username being followed.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class SeguaceModel
    {
        public String UsernameFollower { get; set; }
        public String UsernameSeguito { get; set; }
    }
}
