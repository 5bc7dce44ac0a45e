/*
 * Builds a Xamarin.Forms page from its compiled XAML and keeps the page content inside the iOS
 * safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class FadeRatePropertyPage : ContentPage
    {
        public FadeRatePropertyPage()
        {
            InitializeComponent();
            // Keeps content clear of notch and rounded-corner areas on iOS; other platforms ignore
            // this setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
