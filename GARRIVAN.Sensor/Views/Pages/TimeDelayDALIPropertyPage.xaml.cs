/*
 * Builds a XAML-compiled Xamarin.Forms page, loading its markup-defined layout and keeping content
 * within the iOS safe area.
 */
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeDelayDALIPropertyPage : ContentPage
    {
        public TimeDelayDALIPropertyPage()
        {
            InitializeComponent();

            // Pads content clear of the iOS notch and home indicator; other platforms ignore this
            // setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
