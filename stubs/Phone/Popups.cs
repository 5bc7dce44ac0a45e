// Part of the phone stand-in: the popups open above the page, from Rg.Plugins.Popup's stand-in.
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PhoneStandIn
{
    static class Popups
    {
        /// <summary>The open popups, the top one last.</summary>
        public static IReadOnlyList<Page> Stack() => PopupNavigation.Instance.PopupStack;

        /// <summary>Closes the top popup.</summary>
        public static void Pop() => PopupNavigation.Instance.PopAsync(false);

        /// <summary>Closes them all: the app's process has ended.</summary>
        public static void Clear() => PopupNavigation.Instance.PopAllAsync(false);
    }
}
