using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    using Abstractions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConfigurationPage : ContentPage
    {
        public DeviceConfigurationPage()
        {
            // Builds the XAML tree; named elements are only set after this call.
            InitializeComponent();
        }
    }
}
