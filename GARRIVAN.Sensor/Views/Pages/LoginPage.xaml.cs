/*
 * Login page without a navigation bar, where a button toggles the password entry between masked
 * and plain text and sets its own glyph to match.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private const string passwordShowIcon = "\uE8F4";
        private const string passwordHideIcon = "\uE8F5";

        public LoginPage()
        {
            InitializeComponent();

            // Runs the toggle once to give the button its first glyph, which also inverts whatever
            // IsPassword value the markup set.
            Button_Clicked(this, null);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            PasswordButton.Text = PasswordEntry.IsPassword ? passwordHideIcon : passwordShowIcon;
        }
    }
}
