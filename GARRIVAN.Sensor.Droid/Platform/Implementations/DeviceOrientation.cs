/*
 * Reports whether the display is in portrait or landscape by reading the default display's
 * rotation through the Android window manager service.
 */
using Android.Runtime;
using Android.Views;
using GARRIVAN.Sensor.Helpers.Devices;

namespace GARRIVAN.Sensor.Droid.Platform.Implementations
{
    public class DeviceOrientation : IDeviceOrientation
    {
        public DeviceOrientations GetOrientation()
        {
            var windowManager = Android.App.Application.Context.GetSystemService("window").JavaCast<IWindowManager>();
            var rotation = windowManager.DefaultDisplay.Rotation;
            // Rotation0 and Rotation180 count as portrait; Rotation90 and Rotation270 fall through
            // to landscape.
            bool isPortrait = rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180;

            return isPortrait ? DeviceOrientations.Portrait : DeviceOrientations.Landscape;
        }
    }
}
