/*
 * Code-behind for a XAML page whose markup is compiled at build time; it adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceSecurityPage : ContentPage
	{
		public DeviceSecurityPage()
		{            
			// Builds the page's controls from its XAML, so they exist only after this call.
			InitializeComponent();
		}
	}
}
