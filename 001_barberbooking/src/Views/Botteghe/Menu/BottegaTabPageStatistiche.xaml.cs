/*
 * Builds a bottom-tabbed statistics section with three tabs: a central statistics page inside a
 * NavigationPage, then the BottegaStatisticheBarbieri and BottegaStatisticheServizi pages. The
 * central page is handed this tabbed page and the other two tab pages when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using barberbooking.Views.Botteghe.Profilo;

namespace barberbooking.Views.Botteghe.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaTabPageStatistiche
    {
        /***************************************************************/
        // Istanzio la Pagina
        public BottegaTabPageStatistiche()
        {
            // Loads the XAML half of the page before the tabs are added in code.
            InitializeComponent();

            Inizializzazione();
        }

        /***************************************************************/
        private void Inizializzazione()
        {
            // Android-only setting, set before any child is added, so the tabs render at the
            // bottom from the start; other platforms ignore it.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            /***********************************************************/
            // Barbieri Tab            
            Page pagina1 = new BottegaStatisticheBarbieri()
            {
                IconImageSource = "operatori24.png"
            };

            /***********************************************************/
            // Servizi Tab            
            Page pagina2 = new BottegaStatisticheServizi()
            {
                IconImageSource = "servizi24.png"
            };

            /***********************************************************/
            // Statistiche Tab            
            Page pagina = new NavigationPage(new BottegaStatisticheCentro(this, new Page[]{ pagina1, pagina2 }))
            {
                // Only this tab gets a title here; the other two tabs set just their icons.
                Title = "Statistiche",
                IconImageSource = "statistiche24.png"
            };
        
            /***********************************************************/
            Children.Add(pagina);
            // Tab order follows the order of the Add calls: Statistiche, then Barbieri, then
            // Servizi.
            Children.Add(pagina1);
            Children.Add(pagina2);
        }
    }
}
