/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DeviceChangeJobsitePage : ContentPage
	{
		public DeviceChangeJobsitePage ()
		{
			// Builds the controls declared in XAML; they are unavailable before this call.
			InitializeComponent ();
		}
	}
}
