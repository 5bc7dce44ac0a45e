/*
 * Builds the page from its XAML layout, then keeps its content within the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class JobsitesPage : ContentPage
    {
        public JobsitesPage()
        {
            InitializeComponent();
            // Pads content clear of the status bar and rounded corners; this setting takes effect
            // only on iOS.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
