/*
 * Xamarin.Forms content page whose constructor only builds its layout from markup.
 */
using Xamarin.Forms;

namespace GARRIVAN.Sensor.Views.Pages {
    public partial class SettingsPage : global::Xamarin.Forms.ContentPage {

        public SettingsPage()
        {
            // Named page elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
