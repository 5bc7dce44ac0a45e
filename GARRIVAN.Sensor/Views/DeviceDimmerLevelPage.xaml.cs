/*
 * Code-behind page whose constructor loads its layout from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceDimmerLevelPage : ContentPage
	{
		public DeviceDimmerLevelPage()
		{
			InitializeComponent();
        }
	}
}
