/*
 * Code-behind for a page that builds its layout from XAML, then keeps content within the iOS safe
 * area.
 */
using GARRIVAN.Sensor.Views.Controls.SkiaControls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class NewProfilePage : ContentPage
    {
        public NewProfilePage()
        {
            InitializeComponent();
            // Has no effect on other platforms.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
