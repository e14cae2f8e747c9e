/*
 * Query payload of a shop username and one DateTime.
 */
using System;

namespace barberbooking.DomainStandard.JSONModel
{
    public class IsConPromozioneModel
    {
        public String UsernameBottega { get; set; }
        public DateTime Data { get; set; }
    }
}
