/*
 * Offers a fixed list of three languages and applies the one the user picks. Picking a language
 * stores its name in secure storage under "Language". It then switches the current culture through
 * CrossMultilingual, points AppResources at that culture and returns to the root page.
 */
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Plugin.Multilingual;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class LanguageSelectPageViewModel : BaseViewModel, INavigationAware
    {
        ObservableCollection<Language> languageList;

        public ObservableCollection<Language> LanguageList
        {
            get => languageList;
            set => SetProperty(ref languageList, value);

        }

        public ICommand SelectLanguageCommand => new Command<Language>(async (Language language) => await SelectLanguage(language));

        public LanguageSelectPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) 
            : base(navigationService, popupService, translateManager)
        {

        }

        async Task SelectLanguage(Language language)
        {
           // Any failure, such as a storage error or a culture name that CultureInfo rejects,
           // falls into the empty catch. In that case the page stays where it is.
           try
            {
                // ToString stores the enum member name, while the culture below is built from the
                // ToDescription result instead.
                await SecureStorage.SetAsync("Language", language.Name.ToString()); 

                CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(language.Name.ToDescription());
                // AppResources gets the same CultureInfo, so resource lookups follow the new
                // language.
                AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
                await NavigationService.GoBackToRootAsync();
            }
            catch
            {

            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Rebuilt on each arrival, and this order is the order in which the languages are
            // offered.
            LanguageList = new ObservableCollection<Language>()
            {
                new Language { Name = LanguageName.English },
                new Language { Name = LanguageName.Español },
                new Language { Name = LanguageName.Français }
            };
        }
    }
}
