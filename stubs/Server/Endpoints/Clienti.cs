// Stand-in for the app's back-end: clients (part 2, WP6: items 70-75, 92, 96, 109, 110).
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Clienti
    {
        public static void Map(WebApplication app)
        {
            // The code sent by SMS at sign-up or association: verifies the phone, joins the shop and answers
            // its username as a JSON string. After a sign-up there is no session yet (or a stale one): the
            // code alone finds the client, who gets a session here.
            Api.Pubblico(app, "POST", "/clienti/verificaTelefono", r =>
            {
                string codice = r.Leggi<string>()?.Trim();
                var otp = Store.Db.OTPCodes.Where(x => x.Code == codice).OrderBy(x => x.UsernameCliente == r.Utente?.Username ? 0 : 1).FirstOrDefault();
                if (otp == null) return Api.Stato(403);
                var utente = Store.Db.Utente(otp.UsernameCliente);
                var cliente = Store.Db.Cliente(otp.UsernameCliente);
                var bottega = Store.Db.Bottega(otp.UsernameBottega);
                if (utente == null || cliente == null || bottega == null) return Api.Stato(404);
                utente.TelefonoVerificato = true;
                Store.Db.Associa(cliente, bottega);
                Store.Db.OTPCodes.RemoveAll(x => x.UsernameCliente == utente.Username);
                if (r.Utente != utente) r.EmettiToken(utente.Username);
                return Api.Ok(bottega.Username);
            });
        }
    }
}
