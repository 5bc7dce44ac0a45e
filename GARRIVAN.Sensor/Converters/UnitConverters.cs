/*
 * Format bound numbers as text with a unit for display, each in the binding's culture. Most
 * converters go through WithUnit with the "0.#" format, which shows at most one decimal and drops
 * a trailing zero. Percentages and flash counts build their own format strings, and volts always
 * keep one decimal.
 */
using System;
using System.Globalization;

namespace GARRIVAN.Sensor.Converters
{
    /// <summary>
    /// Light levels in foot-candles.
    /// </summary>
    public class FootCandlesConverter : OneWayConverter
    {
        /// <summary>
        /// With "0.#", 2.54 shows as "2.5 fc" and 3 as "3 fc"; a culture with a comma separator
        /// gives "2,5 fc".
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => WithUnit(value, "fc", culture);
    }

    public class HoursConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => WithUnit(value, "h", culture);
    }

    public class MinutesConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => WithUnit(value, "min", culture);
    }

    public class SecondsConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => WithUnit(value, "s", culture);
    }

    public class PercentageConverter : OneWayConverter
    {
        /// <summary>
        /// There is no space before the sign: 42.26 gives "42.3%" and 42 gives "42%".
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Format(culture, "{0:0.#}%", value);
    }

    /// <summary>
    /// How many times the load flashes.
    /// </summary>
    public class TimesConverter : OneWayConverter
    {
        /// <summary>
        /// The format "0" rounds to a whole count, so 3 gives "3×".
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Format(culture, "{0:0}×", value);
    }

    /// <summary>
    /// Output levels of the 0–10 V dimming line.
    /// </summary>
    public class VoltsConverter : OneWayConverter
    {
        /// <summary>
        /// The format "0.0" keeps one decimal, so 5 gives "5.0 V" and 7.25 gives "7.3 V".
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => WithUnit(value, "V", culture, "0.0");
    }
}
