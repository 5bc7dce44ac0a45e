/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and pads content into the iOS
 * safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class FadeTimePropertyPage : ContentPage
    {
        public FadeTimePropertyPage()
        {
            InitializeComponent();
            // Other platforms ignore this setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
