/*
 * Builds the page from its compiled XAML and, on iOS, keeps content inside the safe area so the
 * notch and status bar don't cover it.
 */
using GARRIVAN.Sensor.Converters;
using GARRIVAN.Sensor.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LowModePropertyPage
    {
        public LowModePropertyPage()
        {
            this.InitializeComponent();

            // This is an iOS-specific setting, so other platforms ignore it.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
