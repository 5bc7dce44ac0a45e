using GARRIVAN.Sensor.Views.Popups;
using Prism.Common;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountSettingsPage : ContentPage
	{
		public AccountSettingsPage()
		{
			// Builds the layout from the compiled XAML; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
