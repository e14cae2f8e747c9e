/*
 * Request payload of profile fields: Username, FotoProfilo bytes, Citta, Indirizzo, Telefono,
 * NomeCompleto, the AllowInfoDataNascita flag and DataNascita. DataNascita is a non-nullable
 * DateTime, so it stays default(DateTime) unless set.
 */
using System;

namespace BarberBooking.Domain.JSONModel
{
    public class EditInfoUtentiModel
    {
        public String Username { get; set; }
        public byte[] FotoProfilo { get; set; }
        public String Citta { get; set; }
        public String Indirizzo { get; set; }
        public String Telefono { get; set; }

        public String NomeCompleto { get; set; }

        public Boolean AllowInfoDataNascita { get; set; }
        public DateTime DataNascita { get; set; }
        public EditInfoUtentiModel() { }
    }
}
