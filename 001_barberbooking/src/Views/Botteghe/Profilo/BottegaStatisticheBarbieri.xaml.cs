/*
 * Code-behind for a XAML content page, whose constructor only loads the page's compiled markup.
 */
using Plugin.Calendars.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DevExpress.XamarinForms.Charts;

namespace barberbooking.Views.Botteghe.Profilo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaStatisticheBarbieri : ContentPage
    {
        public BottegaStatisticheBarbieri()
        {
            // Builds the controls declared in the XAML; named elements stay null until this has
            // run.
            InitializeComponent();
        }
    }
}
