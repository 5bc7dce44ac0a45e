/*
 * Builds a Xamarin.Forms page from its XAML markup and applies iOS-specific layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class ProfileSettingsPageFDP : ContentPage
    {
        public ProfileSettingsPageFDP()
        {
            InitializeComponent();
            // Insets page content away from the iOS notch and home indicator; other platforms
            // ignore this setting.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
