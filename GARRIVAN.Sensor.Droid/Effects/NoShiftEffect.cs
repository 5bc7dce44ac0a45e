/*
 * Platform effect that makes the Android bottom navigation bar show a label on every item, not
 * just the selected one, provided the expected bottom navigation view is present.
 */
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Platform.Android;

namespace GARRIVAN.Sensor.Droid.Effects
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var viewGroup = Container.GetChildAt(0) as ViewGroup;

            // Looks for the bar as the second child of the container's first child; if the layout
            // differs, either cast yields null and the effect does nothing.
            var bottomNavigationView = viewGroup?.GetChildAt(1) as BottomNavigationView;

            if (bottomNavigationView == null)
                return;

            bottomNavigationView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached()
        {
        }
    }
}
