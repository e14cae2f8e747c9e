using System;
using System.Collections.Generic;

namespace BarberBooking.Domain.Models
{
    /// <summary>
    /// Slots of a favourite, identified by name.
    /// </summary>
    public class PreferitoGiornoLavoro
    {
        public string Nome { get; set; }// Specialmente per quando chiamato dal salone, o automaticamente se /v2/preferiti chiamato senza barbiere
        public List<string> Slots { get; set; }// Rappresenta porzioni degli orari di ogni Barbiere TUTTO PER TUTTI I SERVIZI! Valori: 1-2-3 ; 1-2 ; 1

        /// <summary>
        /// Two entries are equal when they have the same Nome and the same exact type. Slots do not
        /// count.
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
                PreferitoGiornoLavoro g = (PreferitoGiornoLavoro)obj;
                return g.Nome == Nome;
            }
        }
    }
}
