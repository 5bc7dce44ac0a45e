/*
 * Code-behind for a compiled XAML content page that builds its markup and keeps content inside the
 * iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeDelayPropertyPage : ContentPage
    {
        public TimeDelayPropertyPage()
        {
            InitializeComponent();

            // Only iOS applies this; the page is padded so content avoids the notch and home
            // indicator.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
