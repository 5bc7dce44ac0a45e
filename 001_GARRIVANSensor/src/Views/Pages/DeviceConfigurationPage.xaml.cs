using GARRIVAN.Sensor.API.Utility;
using GARRIVAN.Sensor.BLE.Events;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XmlModel;
using XmlModel.Common;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConfigurationPage : ContentPage
    {
        public DeviceConfigurationPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
