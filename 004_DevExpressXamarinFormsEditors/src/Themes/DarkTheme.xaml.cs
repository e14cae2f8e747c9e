/*
 * A resource dictionary for the dark theme, filled from its paired XAML file.
 */
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Editors.Themes {
    public partial class DarkTheme : ResourceDictionary {
        public DarkTheme() {
            // Loads the resources declared in the XAML file into this dictionary.
            this.InitializeComponent();
        }
    }
}
