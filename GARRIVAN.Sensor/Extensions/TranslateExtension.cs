using System;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Extensions
{
    using System.Globalization;

    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private string _text;
        readonly CultureInfo _ci;
        readonly string _resourceName;

        const string _resManager = "MultiLanguageResource.AppResources";

        /// <summary>
        /// The culture is fixed here, so a later culture change does not reach an existing
        /// instance; the text comes from AppResources in that culture. The resource name built here
        /// (for "fr", "MultiLanguageResource.AppResources.fr") is not read.
        /// </summary>
        public TranslateExtension()
        {
            var CurrentLanguageCode = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;
            _ci = CrossMultilingual.Current.CurrentCultureInfo;

            _resourceName = string.Format($"{_resManager}.{CurrentLanguageCode}");
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_text == null)
                return "";

            // A missing resource or key either throws or yields null; both cases show the key
            // itself instead.
            try
            {
                var resourceManager = Resources.Translations.AppResources.ResourceManager;

                var translateText = resourceManager.GetString(_text, _ci);

                return string.IsNullOrWhiteSpace(translateText) ? _text : translateText;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error {0}", ex.ToString());
                return _text;
            }

        }
    }
}
