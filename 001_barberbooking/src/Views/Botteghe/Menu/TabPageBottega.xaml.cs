/*
 * Builds the main bottom-tabbed screen with five tabs: Calendario, Ricerca, Home, Impostazioni and
 * Profilo. Each tab wraps its page in its own NavigationPage, so each tab keeps a separate
 * navigation stack. The profile tab is built from App.Utente and App.Bottega, so those values must
 * be set before this page is created.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabPageBottega
    {        
        /***************************************************************/
        // Istanzio la Pagina
        public TabPageBottega()
        {
            // The XAML is loaded first, and Inizializzazione then adds the tabs in code.
            InitializeComponent();

            Inizializzazione();
        }

        /***************************************************************/
        private void Inizializzazione()
        {
            // This Android-only setting comes before the Children.Add calls, so the tab bar is at
            // the bottom when the tabs are added.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

           /************************************************************/
            Page notifiche = new NavigationPage(new SearchUtente())
            {
                Title = "Ricerca",
                IconImageSource = "search_black_24dp.png"
            };
            /***********************************************************/
            // Home Tab            
            Page pagina1 = new NavigationPage(new BottegaHome())
            {
                Title = "Home",
                IconImageSource = "home_black_24dp.png"
            };

            /***********************************************************/
            // Calendario Tab
            Page pagina2 = new NavigationPage(new BottegaCalendario())
            {
                Title = "Calendario",
                IconImageSource = "date_range_black_24dp.png"
            };

            /***********************************************************/
            // Menu Tab
            Page pagina3 = new NavigationPage(new BottegaMenu())
            {
                Title = "Impostazioni",
                IconImageSource = "settings24.png"
            };

            /***********************************************************/
            // Profilo Tab
            Page pagina4 = new NavigationPage(new BottegaProfilo(App.Utente, App.Bottega))
            {
                Title = "Profilo",
                IconImageSource = "account_circle_black_24dp.png"
            };

            /***********************************************************/
            Children.Add(pagina2);
            // The search page, held in the variable named notifiche, is the second tab, after
            // Calendario.
            Children.Add(notifiche);
            Children.Add(pagina1);
            // Impostazioni and then Profilo fill the fourth and fifth tab positions.
            Children.Add(pagina3);
            Children.Add(pagina4);

            // Home is the third tab, not the leftmost, so it is selected here explicitly. This
            // makes the screen open on Home instead of Calendario, which the first Add made the
            // initial tab.
            CurrentPage = pagina1;
        }
    }
}
