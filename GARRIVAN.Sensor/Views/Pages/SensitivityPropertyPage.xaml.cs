/*
 * Builds a compiled XAML page whose constructor loads its markup, then keeps its content inside
 * the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensitivityPropertyPage : ContentPage
    {
        public SensitivityPropertyPage()
        {
            InitializeComponent();
            // Has effect only on iOS, where the page content is inset away from the screen edges
            // the system reserves.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
