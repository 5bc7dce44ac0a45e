/*
 * Each time the page appears, it builds a list of menu entries pairing a translated label with a
 * page type name, adds an advanced-settings entry only when the app runs in engineering mode, and
 * binds the list to MenuList.
 */
using GARRIVAN.Sensor.BLE.Interface;
using System.Collections.Generic;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Helpers;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConfigurationListPage
    {
        readonly ITranslateManager translateManager;
        readonly ISensorService sensorService;

        public DeviceConfigurationListPage(ITranslateManager translateManager, ISensorService sensorService)
        {
            this.translateManager = translateManager;
            this.sensorService = sensorService;

            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // Key is the translated label and value is the page class name as a string, e.g.
            // "DeviceControlsPage"; rebuilding here re-translates labels on every appearance.
            var menuItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string,string>(translateManager.Translate("Configuration"), $"{nameof(DeviceConfigurationPage)}"),
                new KeyValuePair<string,string>(translateManager.Translate("Controls"), $"{nameof(DeviceControlsPage)}"),
                new KeyValuePair<string,string>(translateManager.Translate("UpdateFirmware"), $"{nameof(DeviceUpdateFirmwarePage)}"),
                new KeyValuePair<string,string>(translateManager.Translate("ChangeJobsite"), $"{nameof(DeviceChangeJobsitePage)}")
            };

            // The method is async void, so the caller resumes at this await, and base.OnAppearing
            // runs only after the mode check finishes.
            var isEngineering = await AppModeHelper.IsEngineering();

            if (isEngineering)
            {
                menuItems.Add(new KeyValuePair<string, string>(translateManager.Translate("Advanced"), $"{nameof(AdvancedSettingsPage)}"));
            }

            // Assigning a new list replaces the whole previous menu.
            MenuList.ItemsSource = menuItems;

            base.OnAppearing();
        }
    }

}
