/*
 * Builds the page from its XAML markup, then makes its content stay within the iOS safe area.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class NewJobsitePage : ContentPage
    {
        public NewJobsitePage()
        {
            InitializeComponent();

            // Keeps content clear of the iOS notch and home indicator; other platforms ignore this
            // setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
