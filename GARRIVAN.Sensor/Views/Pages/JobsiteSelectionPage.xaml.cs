/*
 * Xamarin.Forms page with no logic of its own; its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobsiteSelectionPage : ContentPage
    {
        public JobsiteSelectionPage()
        {
            // Creates the XAML-declared controls, so code using them must come after this call.
            InitializeComponent();
        }
    }
}
