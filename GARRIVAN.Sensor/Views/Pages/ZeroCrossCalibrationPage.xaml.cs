/*
 * Code-behind for a XAML page compiled at build time; the constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZeroCrossCalibrationPage : ContentPage
	{
		public ZeroCrossCalibrationPage()
		{
			InitializeComponent();
		}
	}
}
