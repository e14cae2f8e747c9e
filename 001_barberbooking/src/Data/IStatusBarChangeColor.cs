using Xamarin.Forms;

namespace barberbooking.Data
{
    /// <summary>
    /// Platform service (DependencyService): paints the status bar; light asks for dark icons.
    /// </summary>
    public interface IStatusBarChangeColor
    {
        void SetStatusBarColor(Color color, bool light);
    }
}
