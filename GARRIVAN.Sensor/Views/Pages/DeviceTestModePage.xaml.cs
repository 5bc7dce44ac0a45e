/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using GARRIVAN.Sensor.Converters;
using GARRIVAN.Sensor.Views.Controls;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceTestModePage : ContentPage
    {
        public DeviceTestModePage()
        {
            // Builds the XAML-declared controls; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
