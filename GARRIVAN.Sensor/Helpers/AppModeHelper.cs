using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GARRIVAN.Sensor.Helpers
{
    public static class AppModeHelper
    {
        /// <summary>
        /// Whether engineering mode is on, as the About page stores it ("True"/"False").
        /// </summary>
        public static async Task<bool> IsEngineering()
            => bool.TryParse(await SecureStorage.GetAsync("Engineering"), out var isEngineering) && isEngineering;
    }
}
