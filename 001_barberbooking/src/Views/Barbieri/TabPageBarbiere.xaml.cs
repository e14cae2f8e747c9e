/*
 * Builds the barber's main tabbed page with two tabs, each wrapped in its own navigation stack: a
 * home page and a profile page built from App.Utente and App.Barbiere.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace barberbooking.Views.Barbieri
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabPageBarbiere : Xamarin.Forms.TabbedPage
    {
        public TabPageBarbiere()
        {
            InitializeComponent();
            Inizializzazione();
        }

        private void Inizializzazione()
        {
            // Places the tab bar at the bottom; this is an Android-specific setting.
            this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom); 

            NavigationPage primaPagina = 
                new NavigationPage(new BarbiereHome())
                {
                    Title = "Home", 
                    IconImageSource = "home_black_24dp.png"
                };

            // The profile page receives App.Utente and App.Barbiere as they are when this tab page
            // is created.
            NavigationPage secondaPagina =
                new NavigationPage(new BarbiereProfilo(App.Utente, App.Barbiere))
                {
                    Title = "Profilo",
                    IconImageSource = "account_circle_black_24dp.png"
                };

            // Tabs appear in the order they are added, so Home comes first.
            this.Children.Add(primaPagina);
            this.Children.Add(secondaPagina);
        }
    }
}
