/*
 * Builds a Xamarin.Forms page whose XAML layout is compiled, and on iOS keeps its content within
 * the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeDelay10VPropertyPage : ContentPage
    {
        public TimeDelay10VPropertyPage()
        {
            InitializeComponent();
            // Takes effect only on iOS, where it keeps controls out from under the notch and home
            // indicator.
            On<iOS>().SetUseSafeArea(true);
        }

    }
}
