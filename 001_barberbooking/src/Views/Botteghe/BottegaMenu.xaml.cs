/*
 * Builds a settings menu page entirely in code: a scrollable three-column grid of orange tiles,
 * each showing an image over a label, where tapping a tile pushes a related page onto the
 * navigation stack. A transparent reference frame sits in the grid's first cell and binds its
 * height to its own width. Every tile binds its height to that frame's width, so all tiles become
 * squares one column wide. Because tiles bind to the static frameTest, it must exist before any
 * tile is created.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable CS0648
namespace barberbooking.Views.Botteghe
{
	/// <summary>
	/// Pagina iniziale di Bottega
	/// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottegaMenu : ContentPage
    {
		#region Parametri

		/// <summary>
		/// Static fields are shared by every instance, so each new BottegaMenu overwrites them and
		/// they hold only the most recently built page's frames.
		/// </summary>
		public static Frame frameTest, frame0_0, frame0_1, frame0_2, frame1_0, frame1_1, frame1_2, frame2_0, frame2_1, frame2_2, frame3_1, frame4_0, frame4_3;

		#endregion

		#region Costruttori / Finalize / Load

		/// <summary>
		/// Pagina di Bottega Menu
		/// </summary>
		public BottegaMenu()
		{
			// Calls the local method below that builds the whole layout in code.
			InitializeComponent();
		}
		#endregion

		#region Load / Unload

		#endregion

		#region Eventi dello userControl

		#endregion

		#region Esecuzioni di metodi

		/// <summary>
		/// Costruisce la griglia dei riquadri del menu
		/// </summary>
		private void InitializeComponent()
		{
			Title = "Impostazioni";

			Grid griglia = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(20, 0),
				ColumnSpacing = 10,
				RowSpacing = 10
			};
			griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			// Riquadro di riferimento: l'altezza di tutti i riquadri segue la sua larghezza
			frameTest = new Frame
			{
				StyleId = "frameTest",
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent
			};
			frameTest.SetBinding(VisualElement.HeightRequestProperty, new Binding("Width", source: frameTest));
			griglia.Children.Add(frameTest);

			frame0_0 = CreaRiquadro(griglia, "frame0_0", 0, 0, LayoutOptions.Center, "calendario100.png", "Orari", TapGiorniSettimanali_Tapped);
			frame0_1 = CreaRiquadro(griglia, "frame0_1", 0, 1, LayoutOptions.Center, "servizi100.png", "Servizi", TapServizi_Tapped);
			frame0_2 = CreaRiquadro(griglia, "frame0_2", 0, 2, LayoutOptions.Center, "pagamenti100.png", "Ricevute", TapPagamenti_Tapped);
			frame1_0 = CreaRiquadro(griglia, "frame1_0", 1, 0, LayoutOptions.Center, "operatori100.png", "Ferie", TapBarbieri_Tapped);
			frame1_1 = CreaRiquadro(griglia, "frame1_1", 1, 1, LayoutOptions.Center, "periodiche100.png", "Periodiche", TapAppuntamentiPeriodici_Tapped);
			frame1_2 = CreaRiquadro(griglia, "frame1_2", 1, 2, LayoutOptions.Center, "statistiche100.png", "Statistiche", TapStatistiche_Tapped);
			frame2_0 = CreaRiquadro(griglia, "frame2_0", 2, 0, LayoutOptions.Fill, "gift100.png", "Promo", TapPromozioni_Tapped);
			frame2_1 = CreaRiquadro(griglia, "frame2_1", 2, 1, LayoutOptions.Fill, "servizio12.png", "Prodotti", TapProdotti_Tapped);
			frame2_2 = CreaRiquadro(griglia, "frame2_2", 2, 2, LayoutOptions.Fill, "more100.png", "Altro", TapAltro_Tapped);
			frame3_1 = CreaRiquadro(griglia, "frame3_1", 3, 0, LayoutOptions.Fill, "tessera128.png", "Tessera", TapTessera_Tapped);
			frame4_0 = CreaRiquadro(griglia, "frame4_0", 3, 1, LayoutOptions.Fill, "comunicazioni.png", "Comunicazioni", TapComunicazioni_Tapped);
			frame4_3 = CreaRiquadro(griglia, "frame4_3", 3, 2, LayoutOptions.Fill, "sms.png", "SMS", TapSMS_Tapped);

			Content = new ScrollView
			{
				VerticalOptions = LayoutOptions.Fill,
				Content = griglia
			};
		}

		/// <summary>
		/// Crea un riquadro arancione con immagine ed etichetta e lo aggiunge alla griglia
		/// </summary>
		private Frame CreaRiquadro(Grid griglia, string nome, int riga, int colonna, LayoutOptions allineamento, string immagine, string testo, EventHandler tocco)
		{
			Frame riquadro = new Frame
			{
				StyleId = nome,
				BackgroundColor = Color.Orange,
				Padding = new Thickness(10)
			};
			Grid.SetRow(riquadro, riga);
			Grid.SetColumn(riquadro, colonna);
			// The source is frameTest, not this tile, so every tile matches the reference column:
			// if a column is 100 wide, frameTest is 100 tall and so is each tile.
			riquadro.SetBinding(VisualElement.HeightRequestProperty, new Binding("Width", source: frameTest));

			// Tapping anywhere on the tile runs the handler passed in by the caller.
			TapGestureRecognizer tap = new TapGestureRecognizer();
			tap.Tapped += tocco;
			riquadro.GestureRecognizers.Add(tap);

			// The caller passes Center for the first two grid rows and Fill for the rest.
			Grid contenuto = new Grid { VerticalOptions = allineamento };
			// Image takes the remaining height; the label row is fixed at 30 units.
			contenuto.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			contenuto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

			contenuto.Children.Add(new Frame
			{
				Padding = new Thickness(5),
				Content = new Image
				{
					Source = immagine,
					HorizontalOptions = LayoutOptions.Center
				}
			});

			Label etichetta = new Label
			{
				Text = testo,
				TextColor = Color.Black,
				FontSize = 15,
				WidthRequest = 100,
				VerticalOptions = LayoutOptions.End,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(etichetta, 1);
			contenuto.Children.Add(etichetta);

			riquadro.Content = contenuto;
			// Adds the tile to the grid and returns it so the caller can keep it in a static
			// field.
			griglia.Children.Add(riquadro);
			return riquadro;
		}

		#endregion

		#region Eventi Generati

		private async void TapClienti_Tapped(object sender, EventArgs e)
		{
			// Each handler creates a new page instance on every tap and pushes it with animation.
			await Navigation.PushAsync(new SearchClientiAvanzata(), true);
		}


		private async void TapBarbieri_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaBarbieri(), true);
		}


		private async void TapServizi_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaListinoServizi(), true);
		}


		private async void TapPagamenti_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaPagamenti(), true);
		}


		private async void TapProdotti_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaListinoProdotti(), true);
		}


		private async void TapPromozioni_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaPromozioni(), true);
		}


		private async void TapStatistiche_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Menu.BottegaTabPageStatistiche(), true);
		}


		private async void TapAltro_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaAltro(), true);
		}


		private async void TapTessera_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaTessera(), true);
		}


		private async void TapAppuntamentiPeriodici_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaAppuntamentiPeriodici(), true);
		}


		private async void TapComunicazioni_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaComunicazioni(), true);
		}


		private async void TapGiorniSettimanali_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaSettimanaTipica(), true);
		}


		private async void TapSMS_Tapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Profilo.BottegaSMSPage(), true);
		}


		#endregion

	}
}
#pragma warning restore CS0648
