namespace GARRIVAN.Sensor.Helpers
{
    /// <summary>
    /// Navigation names of pages; each name is the page's registered name.
    /// </summary>
    public enum PageName
    {
        LoginPage,
        LogPage,
        AccountSettingsPage,
        LanguageSelectPage,
        AboutPage
    }
}
