/*
 * Code-behind for a settings page whose button flips a password entry between masked and plain
 * text and swaps the button glyph to match.
 */
using GARRIVAN.Sensor.Views.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobsiteSettingsPage : ContentPage
    {
        private const string passwordShowIcon = "\xE8F4";
        private const string passwordHideIcon = "\xE8F5";

        public JobsiteSettingsPage()
        {
            InitializeComponent();
            
            // Runs the toggle once so the button glyph is set at startup; this also inverts the
            // masking the markup set.
            Button_Clicked(this, null);

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
        
        private void Button_Clicked(object sender, EventArgs e)
        {
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            // Masked entry shows the hide glyph; unmasked shows the show glyph.
            PasswordButton.Text = (PasswordEntry.IsPassword) ? passwordHideIcon : passwordShowIcon;
        }
    }
}
