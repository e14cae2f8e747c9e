/*
 * Groups a client username, integers keyed by string and a list of dates, and both collections
 * stay null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class SetTempiServiziModel
    {
        public string UsernameCliente { get; set; }

        public Dictionary<string, int> ClienteServiziTempi { get; set; }

        public List<DateTime> DateAppuntamentiSaltati { get; set; }
    }
}
