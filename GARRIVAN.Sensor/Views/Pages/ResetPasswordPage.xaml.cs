/*
 * Builds this page from its compiled XAML, then hides the bar of the NavigationPage that hosts it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
