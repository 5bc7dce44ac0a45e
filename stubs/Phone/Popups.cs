// Part of the phone stand-in: the popups open above the page. They come from Rg.Plugins.Popup's
// stand-in, which is not on this branch yet: until it is, no popup is open.
// Joined: Stack => PopupNavigation.Instance.PopupStack, Pop => PopAsync(false), Clear => PopAllAsync(false).
using System.Collections.Generic;
using Xamarin.Forms;

namespace PhoneStandIn
{
    static class Popups
    {
        /// <summary>The open popups, the top one last.</summary>
        public static IReadOnlyList<Page> Stack() => new Page[0];

        /// <summary>Closes the top popup.</summary>
        public static void Pop()
        {
        }

        /// <summary>Closes them all: the app's process has ended.</summary>
        public static void Clear()
        {
        }
    }
}
