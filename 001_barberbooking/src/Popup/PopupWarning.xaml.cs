/*
 * Shows a confirmation popup that closes with a WarningResult whose Ok flag tells whether OK or
 * cancel was pressed. An empty message is replaced by a warning that the operation deletes
 * bookings.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupWarning : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public PopupWarning(string messaggio = "", bool buttonAnnullaVisible = true)
        {
            if (string.IsNullOrEmpty(messaggio))
            {
                messaggio = "Quest'operazione causa la CANCELLAZIONE di prenotazioni." + System.Environment.NewLine + "Vuoi continuare?";
            }
            // This must run before buttonAnnulla and labelMex are used, because it creates those
            // XAML controls.
            InitializeComponent();
            // Hiding cancel leaves OK as the only button, so the popup acts as a plain notice.
            if (!buttonAnnullaVisible)
            {
                buttonAnnulla.IsVisible = false;
            }
            labelMex.Text = messaggio;
        }

	    private void Button_ClickedAnnulla(object sender, System.EventArgs e)
	    {
            Dismiss(new WarningResult(false));
	    }

        private void Button_ClickedOk(object sender, System.EventArgs e)
        {
            Dismiss(new WarningResult(true));
        }

        public class WarningResult
        {
            public bool Ok { get; set; }
            public WarningResult(bool ok)
            {
                Ok = ok;
            }
        }
    }
}
