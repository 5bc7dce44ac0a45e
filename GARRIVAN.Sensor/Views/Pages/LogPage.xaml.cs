/*
 * A Xamarin.Forms content page whose XAML is compiled at build time and loaded when it is
 * constructed.
 */
namespace GARRIVAN.Sensor.Views.Pages
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LogPage : global::Xamarin.Forms.ContentPage {
        public LogPage()
        {
            // Builds the controls from the XAML, so none of them exist before this call.
            InitializeComponent();
        }
    }
}
