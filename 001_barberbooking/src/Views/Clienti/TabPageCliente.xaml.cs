/*
 * Builds the client's tabbed navigation from four pages, each wrapped in its own NavigationPage so
 * every tab keeps a separate navigation stack. The pages read the static App.Cliente and
 * App.Utente, so both must be set before this page is created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace barberbooking.Views.Clienti
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabPageCliente : Xamarin.Forms.TabbedPage
    {
        public TabPageCliente()
        {
            InitializeComponent();
            Inizializzazione();
        }

        private void Inizializzazione()
        {
            // These Android-specific settings put the tabs at the bottom and turn off swiping, so
            // tabs change only by tapping.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);

            NavigationPage eseguiredi = new NavigationPage(new ClienteHome(App.Cliente.BottegaAssociata))
            {
                Title = "Esplora",
                IconImageSource = "search_black_24dp.png"
            };
            NavigationPage problemetto = new NavigationPage(new ClientePrenota(App.Cliente.BottegaAssociata))
            {
                Title = "Prenota",
                IconImageSource = "date_range_black_24dp.png"
            };
            NavigationPage prenotazioni = new NavigationPage(new ClientePrenotazioni())
            {
                Title = "Prenotazioni",
                IconImageSource = "outline_format_list_bulleted_black_36dp.png"
            };
            ClienteProfilo page = new ClienteProfilo(App.Utente, App.Cliente);
            NavigationPage profilo = new NavigationPage(page)
            {
                Title = "Profilo",
                IconImageSource = "account_circle_black_24dp.png"
            };
            
            // The order of these calls sets the tab order, left to right.
            Children.Add(eseguiredi);
            Children.Add(problemetto);
            Children.Add(prenotazioni);
            Children.Add(profilo);

            // The page opens on the booking tab rather than the first one.
            CurrentPage = problemetto;

            // The profile page's Inizializzazione is called here only when running on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                page.Inizializzazione();               
            }
        }
    }
}
