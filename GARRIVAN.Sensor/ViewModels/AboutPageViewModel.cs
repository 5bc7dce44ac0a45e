/*
 * Stores an engineering-mode flag in secure storage and shows the app's version on the about page.
 * Each time the page is navigated to, the stored flag is read back into IsEngineering and the
 * version text is rebuilt. Any later change to IsEngineering writes the new value back to storage.
 */
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.Helpers;
using Xamarin.Essentials;

namespace GARRIVAN.Sensor.ViewModels
{
	public class AboutPageViewModel : BaseViewModel, INavigationAware
	{
        #region properties
        private string version;
        public string Version
        {
            get { return version; }
            set { SetProperty(ref version, value); }
        }

        private bool isEngineering;
        public bool IsEngineering
        {
            get { return isEngineering; }
            set { 
                // The old value is captured before SetProperty so that storage is written only on
                // a real change. Assigning the same value again skips the write.
                var oldValue = isEngineering;
                SetProperty(ref isEngineering, value);
                if (oldValue != value)
                {
                    UpdateAppMode();
                }
            }
        }

        #endregion
        #region constructors
        public AboutPageViewModel(INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
		{
        }

        /// <summary>
        /// This is async void, so the setter does not wait for the write. bool.ToString stores
        /// "True" or "False", which bool.TryParse in OnNavigatedTo reads back.
        /// </summary>
        private async void UpdateAppMode()
        {
            await SecureStorage.SetAsync("Engineering", IsEngineering.ToString());
        }

        #endregion

        #region interfaces
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or unparsable stored value leaves storedIsEngineering false, so engineering
            // mode defaults to off.
            bool.TryParse(await SecureStorage.GetAsync("Engineering"), out bool storedIsEngineering);
            IsEngineering = storedIsEngineering;
            // For example, version 1.2 with build 34 gives "1.2 (Build 34)".
            Version = VersionTracking.CurrentVersion + " (Build " + VersionTracking.CurrentBuild + ")";
        }
        #endregion
    }
}
