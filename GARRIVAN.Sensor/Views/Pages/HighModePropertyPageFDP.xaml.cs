/*
 * Builds a Xamarin.Forms page from its XAML and keeps its content within the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class HighModePropertyPageFDP : ContentPage
    {
        public HighModePropertyPageFDP()
        {
            InitializeComponent();
            // Only iOS reads this platform-specific setting; other platforms ignore it.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
