/*
 * Shows a normally hidden picker when a click handler runs and hides it again once the picker
 * loses focus, so it only appears while a choice is being made.
 */
using GARRIVAN.Sensor.Views.ViewCells;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceProfilePage : ContentPage
    {
        public DeviceProfilePage()
        {
            InitializeComponent();
            // Keeps page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            ProfileTypePicker.IsVisible = true;
            // The picker is made visible first because focusing it opens its selection list.
            ProfileTypePicker.Focus();
        }

        void ProfileTypePicker_Unfocused(object sender, FocusEventArgs e)
        {
            ProfileTypePicker.IsVisible = false;
        }

    }
}
