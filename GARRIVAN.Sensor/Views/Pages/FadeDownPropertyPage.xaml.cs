/*
 * Builds the page from its XAML, then keeps its content inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class FadeDownPropertyPage : ContentPage
    {
        public FadeDownPropertyPage()
        {
            InitializeComponent();
            // Pads the page away from the notch and home indicator; this iOS-specific setting has
            // no effect on other platforms.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
