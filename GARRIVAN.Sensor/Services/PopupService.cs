using GARRIVAN.Sensor.Views.Controls;
using Rg.Plugins.Popup.Services;

namespace GARRIVAN.Sensor.Services
{
    /// <summary>
    /// Popup Service
    /// </summary>
    public class PopupService : IPopupService
    {
        /// <summary>
        /// Show alert controller
        /// </summary>
        /// <param name="alert"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task ShowAlertAsync(Alert alert)
        {
            // The alert must not be null; its properties are read before the push. Title comes
            // before Message here, and AcceptText before CancelText.
            await PopupNavigation.Instance.PushAsync(new CustomAlert(alert.Title, alert.Message, alert.AcceptText, alert.CancelText, alert.AcceptCallback, alert.CancelCallback));
        }
        /// <summary>
        /// Show Error Controller
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task ShowErrorAsync(Error error)
        {
            // The error popup receives only the message and the cancel callback.
            await PopupNavigation.Instance.PushAsync(new CustomError(error.Message,error.CancelCallback));
        }
        /// <summary>
        ///  Show Custom Help Controller
        /// </summary>
        /// <param name="help"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task ShowHelpAsync(Help help)
        {
            // The help popup receives only the title, tip, documentation, range and increments;
            // DoneText and DoneCallback do not reach it.
            await PopupNavigation.Instance.PushAsync(new CustomHelpPopup(help.Title, help.QuickTip, help.Documentation, help.Range, help.Increments));
        }
    }
}
