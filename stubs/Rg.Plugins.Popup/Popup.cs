// Stand-in for Rg.Plugins.Popup: popup pages kept in a stack above the page on screen. A pushed
// popup belongs to the application (its resources and bindings resolve) and is not part of the
// page navigation. The phone's back button reaches the top popup through SendBackButtonPressed:
// false pops it.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>True closes the popup when the user taps outside it.</summary>
        protected virtual bool OnBackgroundClicked() => true;
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>The open popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack.ToArray();

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                page.Parent = Application.Current;
                _stack.Add(page);
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (_stack.Count > 0)
                    Remove(_stack[_stack.Count - 1]);
                return Task.CompletedTask;
            }

            public Task PopAllAsync(bool animate = true)
            {
                while (_stack.Count > 0)
                    Remove(_stack[_stack.Count - 1]);
                return Task.CompletedTask;
            }

            void Remove(PopupPage page)
            {
                _stack.Remove(page);
                page.Parent = null;
            }
        }
    }
}
