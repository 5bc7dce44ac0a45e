/*
 * Firmware image record that keeps the version string next to a parsed System.Version, so
 * instances sort numerically.
 */
using System;
namespace GARRIVAN.Sensor.Models
{
    public class Firmware : IComparable<Firmware>
    {
        private string stringVersion;
        public string DeviceType { get; set; }

        public string Version {
            get
            {
                return stringVersion;
            }
            set
            {
                stringVersion = value;
                // Drops the first character and parses the rest, so "v1.2.3" yields 1.2.3. Null or
                // unparsable text throws here.
                NumericVersion = new Version(value.Substring(1));
            }
        }

        public Version NumericVersion { get; private set; }

        public string FileName { get; set; }

        public byte[] Image { get; set; }

        public int CompareTo(Firmware other)
        {
            // A null other, or one without a version, makes this instance greater, even when this
            // one also has no version.
            if (other?.NumericVersion == null)
                return 1;

            if (NumericVersion == null)
                return -1;

            return NumericVersion.CompareTo(other.NumericVersion);
        }
    }
}
