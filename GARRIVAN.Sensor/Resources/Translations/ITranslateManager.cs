namespace GARRIVAN.Sensor.Resources.Translations
{
    /// <summary>
    /// Gives the text of a resource key in the app's current language.
    /// </summary>
    public interface ITranslateManager
    {
        string Translate(string key);
    }
}
