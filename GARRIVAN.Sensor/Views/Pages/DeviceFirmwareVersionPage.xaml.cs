/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled and built on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceFirmwareVersionPage : ContentPage
    {
        public DeviceFirmwareVersionPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
