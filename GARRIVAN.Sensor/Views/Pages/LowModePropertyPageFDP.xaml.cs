/*
 * Xamarin.Forms page code-behind that builds its XAML-defined layout and keeps content inside the
 * iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class LowModePropertyPageFDP : ContentPage
    {
		public LowModePropertyPageFDP()
		{
			InitializeComponent();
			// Pads the page away from iOS screen insets such as the notch; other platforms ignore
			// this setting.
			this.On<iOS>().SetUseSafeArea(true);
		}
    }
}
