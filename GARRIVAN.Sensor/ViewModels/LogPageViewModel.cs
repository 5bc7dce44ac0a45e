/*
 * Shows the lines held in LogPageLogger.LogCatalog. Each OnNavigatedTo copies the catalog into a
 * new ObservableCollection. The list therefore reflects the log as it was on arrival, and later
 * entries appear only after navigating here again.
 */
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GARRIVAN.Sensor.ViewModels
{
    public class LogPageViewModel : BaseViewModel, INavigationAware
    {
        ObservableCollection<string> list;
        public ObservableCollection<string> List
        {
            get => list;
            set => SetProperty(ref list, value);
        }

        public LogPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            List = new ObservableCollection<string>(LogPageLogger.LogCatalog);
        }
    }
}
