/*
 * Checkout request and response types. The request identifies a slot by Id and shop username and
 * carries Periodico with DataPeriodico, a list of ServizioOperatore pairs (a Servizio plus an
 * Operatore string), ProdottoQuantita pairs with integer quantities, NoteTecniche, and a
 * CifrePagamento split into Contanti and Carta floats. The response reports AlertSogliaPunti,
 * PuntiCliente and a list of strings, AlertSogliaMagazzino.
 */
using BarberBooking.Domain.Models;
using System;
using System.Collections.Generic;

namespace barberbooking.DomainStandard.JSONModel
{
    public class CheckoutPrenotazioneModel
    {
        public String Id { get; set; }
        public String UsernameBottega { get; set; }
        public bool Periodico { get; set; }
        public DateTime DataPeriodico { get; set; }
        public List<ServizioOperatore> Servizi { get; set; }
        public List<ProdottoQuantita> Prodotti { get; set; }
        public String NoteTecniche { get; set; }
        public CifrePagamento CifrePagamenti { get; set; }
        
    }

    public class CifrePagamento
    {
        public float Contanti { get; set; }
        public float Carta { get; set; }
    }

    public class ServizioOperatore
    {
        public Servizio Servizio { get; set; }
        public String Operatore { get; set; }
    }

    public class ProdottoQuantita
    {
        public Prodotto Prodotto { get; set; }
        public int Quantita { get; set; }
    }

    public class CheckoutPrenotazioneResponseModel
    {
        public Boolean AlertSogliaPunti { get; set; }
        public int PuntiCliente { get; set; }
        public List<String> AlertSogliaMagazzino { get; set; }

        /// <summary>
        /// Starts the alert list empty, so callers can add entries at once; AlertSogliaPunti is
        /// false unless set.
        /// </summary>
        public CheckoutPrenotazioneResponseModel()
        {
            AlertSogliaPunti = false;
            AlertSogliaMagazzino = new List<string>();
        }
    }
}
