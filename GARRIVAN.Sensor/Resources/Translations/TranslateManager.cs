namespace GARRIVAN.Sensor.Resources.Translations
{
    /// <summary>
    /// Gives the text of a key in the culture the language page chose (AppResources.Culture);
    /// a key with no text is returned as it is.
    /// </summary>
    public class TranslateManager : ITranslateManager
    {
        public string Translate(string key)
        {
            var text = AppResources.ResourceManager.GetString(key, AppResources.Culture);

            return string.IsNullOrWhiteSpace(text) ? key : text;
        }
    }
}
