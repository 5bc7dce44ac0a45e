/*
 * Toggles masking on both password entries together from one button, keeping the button glyph
 * matched to the masking state.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        private const string passwordShowIcon = "\ue8f4";
        private const string passwordHideIcon = "\ue8f5";

        public ChangePasswordPage()
        {
            InitializeComponent();

            // Show default icon
            Button_Clicked(this, null);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            // Each entry is negated separately, so they stay in step only if both start equal.
            RetypePasswordEntry.IsPassword = !RetypePasswordEntry.IsPassword;

            if (PasswordEntry.IsPassword == true)
            {
                PasswordButton.Text = passwordHideIcon;
            }
            else
            {
                PasswordButton.Text = passwordShowIcon;
            }
        }
    }
}
