/*
 * Abstract base for the page view models. It keeps the navigation, popup and translation services
 * that subclasses pass to its constructor, and it exposes two bindable properties whose setters
 * raise change notifications through SetProperty.
 */
using Prism.Mvvm;
using Prism.Navigation;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.Resources.Translations;

namespace GARRIVAN.Sensor.ViewModels.Base
{
    public abstract class BaseViewModel : BindableBase
    {
        protected IPopupService PopupService;
        protected ITranslateManager TranslateManager;
        protected INavigationService NavigationService;

        bool isActivity;
        /// <summary>
        /// Derived view models set this to true before an awaited sensor call and back to false
        /// after it finishes.
        /// </summary>
        public bool IsActivity
        {
            get { return isActivity; }
            set { SetProperty(ref isActivity, value); }
        }

        string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        
        public BaseViewModel(
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager)
        {
            PopupService = popupService;
            TranslateManager = translateManager;
            NavigationService = navigationService;
        }
    }
}
