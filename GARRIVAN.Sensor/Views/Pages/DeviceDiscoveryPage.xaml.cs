/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML layout, compiled ahead of time by
 * the XamlCompilation attribute.
 */
using GARRIVAN.Sensor.Converters;
using GARRIVAN.Sensor.Extensions;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDiscoveryPage : ContentPage
    {
        #region Constructor
        public DeviceDiscoveryPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
