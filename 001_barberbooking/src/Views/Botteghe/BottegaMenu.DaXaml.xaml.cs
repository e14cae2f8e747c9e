/*
 * Compiled-XAML page that only builds the controls declared in its markup, with no code-side
 * behaviour.
 */
using BarberBooking.Domain.Models;
using barberbooking.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaMenu : ContentPage
    {
        public BottegaMenu()
        {
            InitializeComponent();
        }
    }
}
