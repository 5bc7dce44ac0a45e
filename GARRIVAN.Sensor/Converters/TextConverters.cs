using System;
using System.Globalization;

namespace GARRIVAN.Sensor.Converters
{
    public class AutoManualConverter : BoolToTextConverter
    {
        public AutoManualConverter() : base("Automatic", "Manual") { }
    }

    public class BoolToEnableTextConverter : BoolToTextConverter
    {
        public BoolToEnableTextConverter() : base("Enabled", "Disabled") { }
    }

    /// <summary>
    /// The scan button's text while a scan runs, and before.
    /// </summary>
    public class BoolToScanTextConverter : BoolToTextConverter
    {
        public BoolToScanTextConverter() : base("Scanning", "Scan") { }
    }

    public class DeletingOrDoneConverter : BoolToTextConverter
    {
        public DeletingOrDoneConverter() : base("Done", "Delete") { }
    }

    /// <summary>
    /// The setting's switch: Enabled or Disabled.
    /// </summary>
    public class EnabledOrDisabledConverter : BoolToTextConverter
    {
        public EnabledOrDisabledConverter() : base("Enabled", "Disabled") { }
    }

    public class ExtendedOrNotConverter : BoolToTextConverter
    {
        public ExtendedOrNotConverter() : base("Extended", "Standard") { }
    }

    public class HoursOrMinutesConverter : BoolToTextConverter
    {
        public HoursOrMinutesConverter() : base("Hours", "Minutes") { }
    }

    public class RemovingJobsiteOrDoneConverter : BoolToTextConverter
    {
        public RemovingJobsiteOrDoneConverter() : base("Done", "Remove") { }
    }

    /// <summary>
    /// The name of a required field (the parameter is its resource key), marked with "*".
    /// </summary>
    public class ResourceKeyToRequiredFieldNameConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => $"{Translate(parameter as string)} *";
    }

    /// <summary>
    /// The test mode's time left in seconds, or Off when it is not running.
    /// </summary>
    public class SecondsOrOffConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToDouble(value, culture) > 0 ? WithUnit(value, "s", culture) : Translate("off");
    }
}
