/*
 * Shows a popup with one service's image, name, price and description; a service with no image
 * address gets a numbered bundled image at a fixed 100×100 centred size, otherwise the address is
 * loaded.
 */
using barberbooking.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInfoServizio : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public PopupInfoServizio(string nome, BarberBooking.Domain.Models.ServizioTempi servizio)
        {
            // Must run first, since it creates the image and label controls used below.
            InitializeComponent();
            if (string.IsNullOrEmpty(servizio.ImageURL))
            {
                image.Source = Utili.getImageSourceServizio(servizio.ImageNumber);
                image.WidthRequest = 100;
                image.HeightRequest = 100;
                image.VerticalOptions = LayoutOptions.Center;
                image.HorizontalOptions = LayoutOptions.Center;
            }
            else
            {
                try
                {
                    // If the address is malformed, the catch lets the name, price and description
                    // still be set.
                    image.Source =ImageSource.FromUri(new System.Uri(servizio.ImageURL));

                }
                catch (System.Exception)
                {

                }
            }
            labelNome.Text = nome;
            labelPrezzo.Text = servizio.getRealPrezzoString();
            editorDescrizione.Text = servizio.Descrizione;
        }
    }
}
