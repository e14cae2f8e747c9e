/*
 * Stores one chat between an owner and another user as a SQLite row, keeping the message list in
 * the MessaggiByte column because the list property itself is ignored by the table mapping.
 */
using BarberBooking.Domain.Models;
using SQLite;
using System.Collections.Generic;

namespace barberbooking.Models
{
    public class ChatLDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string UsernameProprietario { get; set; }
        public string UsernameColloquiente { get; set; }

        [Ignore]
        public List<Messaggio> Messaggi
        {
            get
            {
                // Each read deserializes MessaggiByte again, so edits to a returned list are
                // stored only after the list is assigned back to Messaggi.
                return Utili.DeserializeByte<List<Messaggio>>(MessaggiByte);
            }
            set
            {
                MessaggiByte = Utili.SerializeByte(value);
            }
        }
        public byte[] MessaggiByte { get; set; }
    }
}
