namespace GARRIVAN.Sensor.Views.Pages
{
    public partial class AccountSettingsPage
    {
    }
}
