/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and holds no further
 * logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    using ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceControlsPage : ContentPage
    {
        public DeviceControlsPage()
        {
            // Builds the XAML-declared elements, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}
