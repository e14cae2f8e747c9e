/*
 * Request payload carrying an Attiva flag for one shop username.
 */
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class ChangeAttivaModel
    {
        public Boolean Attiva { get; set; }
        public String UsernameBottega { get; set; }
    }
}
