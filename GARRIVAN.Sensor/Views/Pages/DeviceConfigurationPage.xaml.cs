/*
 * Code-behind for a Xamarin.Forms page that only loads the layout declared in its XAML when
 * constructed.
 */
using GARRIVAN.Sensor.BLE.EventArgs;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConfigurationPage : ContentPage
    {
        public DeviceConfigurationPage()
        {
            // Builds the XAML-declared controls; fields for named elements stay null until this
            // call completes.
            InitializeComponent();
        }
    }
}
