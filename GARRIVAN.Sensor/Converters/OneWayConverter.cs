using System;
using System.Globalization;
using GARRIVAN.Sensor.Extensions;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.Converters
{
    /// <summary>
    /// Base of the app's converters, which all bind one way.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        /// <summary>
        /// The key's text in the app's language, through the same path as {trans:Translate} in XAML.
        /// </summary>
        protected static string Translate(string key)
            => (string)new TranslateExtension { Text = key }.ProvideValue(null);

        /// <summary>
        /// A number with its unit, such as "5 min" or "2.5 min".
        /// </summary>
        protected static string WithUnit(object value, string unit, CultureInfo culture, string format = "0.#")
            => string.Format(culture, "{0:" + format + "} {1}", value, unit);
    }

    /// <summary>
    /// Shows a bool as the text of one of two resource keys.
    /// </summary>
    public abstract class BoolToTextConverter : OneWayConverter
    {
        readonly string trueKey, falseKey;

        protected BoolToTextConverter(string trueKey, string falseKey)
        {
            this.trueKey = trueKey;
            this.falseKey = falseKey;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Translate(value is bool flag && flag ? trueKey : falseKey);
    }
}
