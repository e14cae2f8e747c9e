/*
 * Popup for editing the services booked on a slot. It first copies the slot's current services,
 * then builds one row per service with a delete button, the name and a price entry that writes
 * straight back to that service. Services chosen from the shop's service map are added with their
 * listed price. All edits change the slot's own list in place, so confirming only dismisses with
 * true, while cancelling puts the copy back before dismissing with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BarberBooking.Domain.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace barberbooking.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupModificaServiziPrenotati : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        private readonly SlotPrenotazione _slot;
        /// <summary>
        /// Holds new objects with the same Nome and Prezzo, so price edits made through the entries
        /// do not reach them.
        /// </summary>
        private readonly List<Servizio> vecchiServizi = new List<Servizio>();
        public PopupModificaServiziPrenotati(SlotPrenotazione slot)
        {
            _slot = slot;
            if (_slot.ServiziPrenotati != null)
            {
                foreach (Servizio servizio in _slot.ServiziPrenotati)
                {
                    vecchiServizi.Add(new Servizio { Nome = servizio.Nome, Prezzo = servizio.Prezzo });
                }
            }
            InitializeComponent();
            // The picker shows the service names, which are the keys of the shop's service map.
            pickerServizi.ItemsSource = App.Bottega.ServiziTempi.Keys.ToList();
            pickerServizi.SelectedItem = -1;
            CreaServizi();
        }

        private void CreaServizi()
        {
            stackServizi.Children.Clear();
            if (_slot.ServiziPrenotati != null)
            {
                foreach (var servizio in _slot.ServiziPrenotati)
                {
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                    ImageButton deleteButton = new ImageButton
                    {
                        BackgroundColor = Color.FromHex("#e85e54"),
                        Source = ImageSource.FromFile("delete_forever_black_48dp.png")
                    };
                    // Each row's delete handler captures its own variable, so it removes the
                    // service shown on that row.
                    var servizioFixed = servizio;
                    deleteButton.Clicked += (o, e) =>
                    {
                        _slot.ServiziPrenotati.Remove(servizioFixed);
                        // Rows are never removed one at a time; the whole stack is rebuilt from
                        // the list after each change.
                        CreaServizi();
                    };
                    grid.Children.Add(deleteButton,0,0);


                    Label label = new Label
                    {
                        Text = servizio.Nome,
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center
                    };
                    grid.Children.Add(label,1,0);

                    Entry entryPrezzo = new Entry
                    {
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                        Keyboard = Keyboard.Numeric
                    };
                    entryPrezzo.BindingContext = servizio;
                    // With TwoWay binding, a typed price goes straight into the slot's service
                    // object, which is why cancel depends on the copy.
                    entryPrezzo.SetBinding(Entry.TextProperty, "Prezzo", BindingMode.TwoWay);
                    grid.Children.Add(entryPrezzo, 2, 0);

                    stackServizi.Children.Add(grid);
                }
            }
        }

        private void ButtonAnnulla_Clicked(object sender, EventArgs e)
        {
            // The slot gets the copied objects, not the edited originals.
            _slot.ServiziPrenotati = vecchiServizi;
            Dismiss(false);
        }

        private void ButtonConferma_Clicked(object sender, EventArgs e)
        {
            Dismiss(true);
        }

        private void ButtonAddServizio_Clicked(object sender, EventArgs e)
        {
            pickerServizi.Focus();
        }

        private void pickerServizi_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting SelectedIndex to -1 at the end of this handler raises the event again, and
            // this check stops that second pass.
            if (pickerServizi.SelectedIndex == -1)
                return;

            String servAggiunto = pickerServizi.SelectedItem as String;
            try
            {
                // If the lookup or the Add throws, nothing is added, but the picker is still
                // reset.
                ServizioTempi st = App.Bottega.ServiziTempi[servAggiunto];
                _slot.ServiziPrenotati.Add(new Servizio
                {
                    Nome = servAggiunto,
                    Prezzo = st.Prezzo
                });

                CreaServizi();
            }
            catch (Exception) { }

            // Clearing the selection means picking the same service again still raises the event.
            pickerServizi.SelectedIndex = -1;
        }
    }
}
