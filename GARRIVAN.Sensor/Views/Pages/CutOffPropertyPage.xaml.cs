/*
 * Code-behind for a XAML content page that loads its compiled markup and, on iOS, keeps its
 * content inside the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CutOffPropertyPage : ContentPage
    {
        public CutOffPropertyPage()
        {
            InitializeComponent();

            // Only affects iOS, where it insets the layout so content is not hidden under the
            // notch, status bar or home indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
