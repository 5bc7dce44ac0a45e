/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; its constructor just
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARRIVAN.Sensor.ViewModels;
using GARRIVAN.Sensor.Helpers;
using System.Linq.Expressions;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UPCSettingsPage : ContentPage
    {
        public UPCSettingsPage()
        {
            // Builds the page's controls from its XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
