/*
 * Registers Android-specific services with the Prism container, mapping IDeviceOrientation to
 * DeviceOrientation as a transient registration that creates a new instance on every resolve.
 */
using GARRIVAN.Sensor.Droid.Platform.Implementations;
using GARRIVAN.Sensor.Helpers.Devices;
using Prism;
using Prism.Ioc;

namespace GARRIVAN.Sensor.Droid.Platform.Registrations
{
    public class PlatformRegistrations : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDeviceOrientation, DeviceOrientation>();
        }
    }
}
