/*
 * Code-behind for a Xamarin.Forms page whose constructor loads the page's compiled XAML layout.
 */
using Mapsui.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottegaStatisticheServizi : ContentPage
	{
		public BottegaStatisticheServizi()
		{
			// Builds the XAML elements, so code reading named elements must run after this call.
			InitializeComponent();
		}
	}
}
