/*
 * Holds a service's name, price text, the operator list and a selected index, and turns that index
 * into the operator's name.
 */
using System.Collections.Generic;

namespace barberbooking.Views.Botteghe.Checkout
{
    public class ViewModelModificaServizi
    {
        public string Nome { get; set; }
        public int OperatoreId { get; set; }
        public string PrezzoString { get; set; }

        public List<string> Operatori { get; set; }
        public string OperatoreNome
        {
            get
            {
                // OperatoreId is used as a position in Operatori, so with ["A","B"] an id of 1
                // returns "B"; Operatori must be set and the id must be within its range.
                return this.Operatori[this.OperatoreId];
            }
        }
    }
}
