namespace GARRIVAN.Sensor.Helpers.Devices
{
    public enum DeviceOrientations
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// The phone's orientation, from the platform.
    /// </summary>
    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
