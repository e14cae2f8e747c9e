using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views
{
    /// <summary>
    /// Splash shown by App until OnStart replaces MainPage; the startup alerts appear over it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPage : ContentPage
    {
        public FirstPage()
        {
            InitializeComponent();
        }
    }
}
