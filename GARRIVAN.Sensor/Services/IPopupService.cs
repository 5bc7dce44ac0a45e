using System.Threading.Tasks;

namespace GARRIVAN.Sensor.Services
{
    /// <summary>
    /// Shows the app's popups above the current page.
    /// </summary>
    public interface IPopupService
    {
        Task ShowAlertAsync(Alert alert);
        Task ShowErrorAsync(Error error);
        Task ShowHelpAsync(Help help);
    }
}
