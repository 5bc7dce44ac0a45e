/*
 * Backs a Xamarin.Forms page whose layout is declared in XAML and compiled at build time.
 */
using GARRIVAN.Sensor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConfigurationFDPPage : ContentPage
    {
        public DeviceConfigurationFDPPage()
        {
            // Builds the XAML-declared controls, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
