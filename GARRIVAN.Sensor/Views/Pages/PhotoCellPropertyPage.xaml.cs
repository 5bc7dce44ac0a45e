using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    /// <summary>
    /// View contentpage for viewing and editing photocell properties.
    /// </summary>
    public partial class PhotoCellPropertyPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoCellPropertyPage"/> class.
        /// </summary>
        public PhotoCellPropertyPage()
        {
            InitializeComponent();
            // On iOS, pads the page content inside the safe area so the bottom Cancel and Save
            // buttons avoid the home indicator.
            Page.SetUseSafeArea(On<iOS>(), true);
        }
    }
}
