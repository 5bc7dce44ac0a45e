/*
 * Builds a page from compiled XAML and keeps its content inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RampUpPropertyPage : ContentPage
	{
		public RampUpPropertyPage ()
		{
			InitializeComponent ();

			// Only iOS reads this setting; other platforms skip it.
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
		}
	}
}
