/*
 * Xamarin.Forms page code-behind; its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceNewProfilePage : ContentPage
    {
        public DeviceNewProfilePage()
        {
            // Builds the XAML-defined controls; needed before touching named elements.
            InitializeComponent();
        }
    }
}
