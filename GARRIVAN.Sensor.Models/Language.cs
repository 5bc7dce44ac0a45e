/*
 * Supported languages, each carrying its two-letter culture code in a Description attribute.
 */
using System.ComponentModel;

namespace GARRIVAN.Sensor.Models
{
    public enum LanguageName
    {
        [Description("en")]
        English,

        [Description("es")]
        Español,

        [Description("fr")]
        Français
    }

    public class Language
    {
        public LanguageName Name { get; set; }
    }
}
