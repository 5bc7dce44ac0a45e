// Stand-in for Plugin.BLE's entry point: Bluetooth over simulated sensors (SimulatedBluetoothLE.cs).
using GARRIVAN.Sensor.Models;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        private static readonly object Gate = new object();
        private static IBluetoothLE current;

        /// <summary>
        /// Unless set, Bluetooth over the two default sensors, both in sensor mode with the factory
        /// password: "Office 1", an FSP-301 with continuous dimming, and "Hallway 2", an FDP-301
        /// without it.
        /// </summary>
        public static IBluetoothLE Current
        {
            get
            {
                lock (Gate)
                {
                    return current ?? (current = new SimulatedBluetoothLE(new[]
                    {
                        new SimulatedSensor(DeviceType.FSP301, "Office 1", continuousDimming: true),
                        new SimulatedSensor(DeviceType.FDP301, "Hallway 2")
                    }));
                }
            }
            set
            {
                lock (Gate)
                    current = value;
            }
        }
    }
}
