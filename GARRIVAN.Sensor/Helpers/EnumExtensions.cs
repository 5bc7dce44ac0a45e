using System;
using System.ComponentModel;
using System.Reflection;

namespace GARRIVAN.Sensor.Helpers
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description] text, else its name.
        /// </summary>
        public static string ToDescription(this Enum value)
            => value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }
}
