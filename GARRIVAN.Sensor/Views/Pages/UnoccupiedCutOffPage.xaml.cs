/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnoccupiedCutOffPage : ContentPage
    {
        public UnoccupiedCutOffPage()
        {
            // Builds the XAML-defined controls; they cannot be used until this runs.
            InitializeComponent();
        }
    }
}
