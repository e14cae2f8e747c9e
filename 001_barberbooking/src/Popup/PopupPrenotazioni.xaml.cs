/*
 * Shows a popup bound to one booking slot and closes it as soon as any of its controls fires. Each
 * handler calls Dismiss with a Tuple pairing the triggering control with a Risposte value, which
 * becomes the popup's result. Whoever opened the popup reads that result to decide which action to
 * carry out.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Xaml;
using barberbooking.Models;
using Xamarin.Forms;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPrenotazioni : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// Each value names one action the opener must handle; the handler that dismisses with it
        /// is the only link between a control and its action.
        /// </summary>
        public enum Risposte
        {
            Chiama,
            Servi,
            Elimina,
            Sposta,
            ProfiloCliente,
            MexPrenotazione
        }
        
        public SlotPrenotazioneViewClient slot;
        public PopupPrenotazioni(SlotPrenotazioneViewClient slot)
        {
            this.slot = slot;
            // Set before InitializeComponent, so the XAML bindings find the slot as soon as they
            // are created.
            this.BindingContext = slot;
            InitializeComponent();
        }

        private void OnChiama(object sender, EventArgs e)
        {
            // The sender travels with the choice, so the opener can still reach the tapped
            // control.
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.Chiama));
        }

        
        
        private void OnServito(object sender, EventArgs e)
        {
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.Servi));
        }

        private void OnEliminato(object sender, EventArgs e)
        {
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.Elimina));
        }

        private void OnSpostato(object sender, EventArgs e)
        {
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.Sposta));
        }

        private async void LabelCliente_Tapped(object sender, EventArgs e)
        {
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.ProfiloCliente));
        }
        
        private void ButtonMexPrenotazione_Clicked(object sender, EventArgs e)
        {
            Dismiss(new Tuple<Object, Risposte>(sender, Risposte.MexPrenotazione));
        }
    }
}
