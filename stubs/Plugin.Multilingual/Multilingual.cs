// Stand-in for Plugin.Multilingual: the app's current culture, the device's until the app sets
// one (English where the device names none).
using System.Globalization;

namespace Plugin.Multilingual
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
    }

    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();

        class Multilingual : IMultilingual
        {
            public CultureInfo CurrentCultureInfo { get; set; } =
                CultureInfo.CurrentUICulture.Name == "" ? new CultureInfo("en") : CultureInfo.CurrentUICulture;
        }
    }
}
