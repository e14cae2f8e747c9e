using Xamarin.CommunityToolkit.UI.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFotoServizi : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public PopupFotoServizi()
        {
            InitializeComponent();

            Inizializzazione();

        }

        private void Inizializzazione()
        {

            for (int i = 0; i < Models.Constant.numeroImmaginiPrefefiniteServizi; i++)
            {
                int col = i % 4; // Colonna della griglia
                int row = i / 4; // Riga della griglia

                // A new Auto-height row starts at column 0. Example: 23 icons give 6 rows, the
                // last holding 3, and i=22 lands at column 2, row 5.
                if (col == 0)
                {
                    // Aggiunge una nuova riga ogni 4 immagini
                    grid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = GridLength.Auto
                    });
                }

                // Crea un'immagine
                Image image = new Image
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    Source = Models.Utili.getImageSourceServizio(i)
                };

                // Copy i so each tap handler keeps its own index; the lambda would otherwise
                // capture the single shared loop variable and every icon would return 23.
                int ind = i;
                // Aggiungi un gestore di eventi per il tap
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    // Cosa succede quando l'immagine viene toccata
                    Dismiss(ind);
                };
                image.GestureRecognizers.Add(tapGestureRecognizer);

                // Add takes column, then row.
                grid.Children.Add(image, col, row);
            }
        }

    }
}
