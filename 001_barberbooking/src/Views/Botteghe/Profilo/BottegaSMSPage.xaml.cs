/*
 * Shows the shop's phone credit, opens a prefilled chat link about topping it up, and pushes the
 * blocked-numbers page.
 */
using BarberBooking.Domain.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Views.Botteghe.Profilo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottegaSMSPage : ContentPage
	{
		public BottegaSMSPage()
		{
			InitializeComponent();

			// Read once at construction and never refreshed; a null App.Bottega leaves the label
			// empty instead of throwing.
			label_Credito.Text = App.Bottega?.CreditoTelefonico.ToString();
		}

		async private void ButtonRicarica_Clicked(object sender, EventArgs e)
		{
			// URL-encoding keeps the message's spaces and punctuation intact inside the query
			// string.
			await Browser.OpenAsync("https://wa.me/390000000000?text=" + System.Web.HttpUtility.UrlEncode("Buonasera, volevo maggiori informazioni su come ricaricare il mio piano SMS su Cutapp."));
		}

		async private void ButtonBlocca_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new BottegaTelefoniBloccatiPage());
		}
	}
}
