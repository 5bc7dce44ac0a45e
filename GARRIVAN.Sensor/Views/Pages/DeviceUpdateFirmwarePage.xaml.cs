/*
 * A Xamarin.Forms page whose content is defined entirely by its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceUpdateFirmwarePage : ContentPage
    {
        public DeviceUpdateFirmwarePage()
        {
            // Builds the page's controls from the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
