/*
 * Code-behind for a XAML page whose constructor only loads its compiled markup.
 */
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountSettingsPage : ContentPage
	{
		public AccountSettingsPage()
		{
			// Creates the controls declared in the page's XAML, so it must run before any are
			// used.
			InitializeComponent();
		}
	}
}
