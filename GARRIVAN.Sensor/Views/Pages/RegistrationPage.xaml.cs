using GARRIVAN.Sensor.Converters;
using GARRIVAN.Sensor.Extensions;
using Prism.Behaviors;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
            // Toggles both entries once after InitializeComponent, so each starts masked opposite
            // to its markup setting; this needs the controls created first, and passing null is
            // fine because the handler never reads its arguments.
            Button_Clicked(this, null);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        const string passwordShowIcon = "\uE8F4";
        const string passwordHideIcon = "\uE8F5";

        void Button_Clicked(object sender, System.EventArgs e)
        {
            // Both entries flip together, so they stay in the same masked or visible state.
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            RetypePasswordEntry.IsPassword = !RetypePasswordEntry.IsPassword;
        }
    }
}
