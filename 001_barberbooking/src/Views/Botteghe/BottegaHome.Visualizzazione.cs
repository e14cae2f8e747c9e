/*
 * Nests a private two-value enum inside the partial BottegaHome page class.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    public partial class BottegaHome : ContentPage
    {
        private enum Visualizzazione
        {
            /// <summary>
            /// Value 0, so an unassigned field of this enum holds it by default.
            /// </summary>
            Lista,
            Calendario
        }
    }
}
