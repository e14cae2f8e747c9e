using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// Like PreferitoGiornoLavoro, but it also records the shop.
    /// </summary>
    public class PreferitoGiornoLavoroBarbiere
    {
        public string Nome { get; set; }// Specialmente per quando chiamato dal salone, o automaticamente se /v2/preferiti chiamato senza barbiere
        public string Bottega { get; set; }
        public List<string> Slots { get; set; }// Rappresenta porzioni degli orari di ogni Barbiere TUTTO PER TUTTI I SERVIZI! Valori: 1-2-3 ; 1-2 ; 1

        /// <summary>
        /// Equality uses only Nome, so entries with the same name in different shops compare equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                PreferitoGiornoLavoroBarbiere g = (PreferitoGiornoLavoroBarbiere)obj;
                return g.Nome == Nome;
            }
        }
    }
}
