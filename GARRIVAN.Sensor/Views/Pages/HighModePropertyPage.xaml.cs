/*
 * Xamarin.Forms page code-behind that builds its XAML-defined layout, then on iOS keeps its
 * content inside the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HighModePropertyPage : ContentPage
    {
        public HighModePropertyPage()
        {
            InitializeComponent();
            // This iOS-specific setting has no effect on other platforms.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
