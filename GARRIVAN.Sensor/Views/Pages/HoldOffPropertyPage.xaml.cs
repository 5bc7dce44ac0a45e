/*
 * Code-behind for a page that keeps its auto switch off whenever its enabled switch is off, and
 * keeps iOS content inside the safe area.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class HoldOffPropertyPage
    {
        public HoldOffPropertyPage()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            EnabledSwitch.PropertyChanged += EnabledSwitch_PropertyChanged;
        }

        private void EnabledSwitch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on any EnabledSwitch property change, so it checks the current toggle state
            // rather than the changed property's name.
            if (!EnabledSwitch.IsToggled)
            {
                AutoSwitch.IsToggled = false;
            }
        }
    }
}
