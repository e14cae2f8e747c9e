/*
 * Login request of username, password, a NotificationToken string and a CodiceProprietario string.
 */
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class LoginModel
    {
        public String Username { get; set;}
        public String Password { get; set; }
        public String NotificationToken { get; set; }
        public String CodiceProprietario { get; set; }
    }
}
