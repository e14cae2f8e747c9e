using Xamarin.Forms;

namespace barberbooking.Views.Botteghe
{
    public partial class BottegaHome
    {
        public partial class DataBottegaHome
        {
            /// <summary>
            /// Colour given to the date by its second constructor (IsColoreAssociato).
            /// </summary>
            public Color ColoreAssociato { get; set; }
        }
    }
}
