/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OccupiedTimeDelayPage : ContentPage
    {

        public OccupiedTimeDelayPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }

    }
}
