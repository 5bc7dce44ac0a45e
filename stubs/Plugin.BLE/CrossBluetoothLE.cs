// Stand-in for Plugin.BLE's entry point. The adapter over simulated sensors comes with the
// simulated sensor.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; set; }
    }
}
