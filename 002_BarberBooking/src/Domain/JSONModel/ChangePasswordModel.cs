/*
 * Request payload carrying a username with its old and new password strings.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class ChangePasswordModel
    {
        public String Username { get; set; }
        public String OldPassword { get; set; }
        public String NewPassword { get; set; }
    }
}
