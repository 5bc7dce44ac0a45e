/*
 * Turns a Plugin.BLE scan result into a DiscoveredDevice model. It reads the complete local name
 * advertisement record, whose last four bytes carry a mode letter and a hex device type. If a
 * manufacturer-specific record is present, it also derives a six-digit PIN from it. BLEDevice
 * keeps the latest scan result alongside the model. The firmware version is filled with a
 * placeholder after CreateDevice, which leaves it empty.
 */
using GARRIVAN.Sensor.BLE.Exception;
using GARRIVAN.Sensor.Models;
using Force.Crc32;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Reflection;



namespace GARRIVAN.Sensor.BLE
{

    class BLEDevice
    {
        public DiscoveredDevice Device { get; private set; }
        public IDevice ScanDevice { get; private set; }
        public Guid Id { get { return Device.Id; } }

        /// <summary>
        /// IsBootLoader has no storage of its own: it reads and writes the inverse of IsDevice, so
        /// the two can never disagree.
        /// </summary>
        public bool IsBootLoader
        {
            get
            {
                return this.IsDevice != true;
            }

            set
            {
                this.IsDevice = value != true;
            }
        }

        public bool IsDevice { get; set; } = true;


        public BLEDevice(IDevice device)
        {
            this.ScanDevice = device;
            this.Device = CreateDevice(this.ScanDevice);
            if (Device != null)
            {
                // apply placeholder attributes
                Device.FirmwareVersion = GenerateFirmwareVersionPlaceholder(Device);
            }
        }

        public void Update(IDevice device)
        {
            this.ScanDevice = device;
            // The model is built only while none exists, so a device whose name record was missing
            // or unrecognized gets another chance on each later scan.
            if (this.Device == null)
            {
                this.Device = CreateDevice(this.ScanDevice);
                if (Device != null)
                {
                    Device.FirmwareVersion = GenerateFirmwareVersionPlaceholder(Device);
                }
            } 
            else
            {
                // Once built, only signal strength is refreshed; name, PIN and mode from the first
                // successful parse are kept.
                this.Device.SignalStrength = CalculateSignalStrength(this.ScanDevice.Rssi);
            }
        }

        public static DiscoveredDevice CreateDevice(IDevice scanDevice)
        {
            try
            {
                // A scan result with no complete local name record yields null rather than an
                // exception.
                byte[] data = scanDevice.AdvertisementRecords.FirstOrDefault(x => x.Type == AdvertisementRecordType.CompleteLocalName)?.Data;
                if (data == null)
                    return null;

                // parse name
                string name = Encoding.UTF8.GetString(data.Take(data.Length - 4).ToArray()).Trim();

                // parse attributes
                string customData = Encoding.UTF8.GetString(data.Skip(data.Length - 4).ToArray());
                bool sensorMode = false;
                // The second of the four trailing characters sets the mode: 'a' means sensor mode,
                // 'b' means not, and any other letter rejects the device with null.
                switch (customData[1])
                {
                    case 'a':
                        sensorMode = true;
                        break;
                    case 'b':
                        sensorMode = false;
                        break;
                    default:
                        return null;
                }

                // parse hardware version
                DeviceType deviceType = (DeviceType)(int.Parse(customData.Substring(2, 2), NumberStyles.HexNumber));

                // parse pairing PIN
                string pin = null;

                if (scanDevice.AdvertisementRecords.Any(x => x.Type == AdvertisementRecordType.ManufacturerSpecificData))
                {
                    data = scanDevice.AdvertisementRecords.First(x => x.Type == AdvertisementRecordType.ManufacturerSpecificData).Data;

                    // The PIN is the CRC32 of the last six bytes of manufacturer data, in decimal
                    // padded to at least six digits, cut to the first six: 1234567890 gives
                    // "123456", 42 gives "000042".
                    pin = Crc32Algorithm.Compute(data.Skip(data.Count() - 6).ToArray()).ToString("D6").Substring(0, 6);

                    if (name.Length > 11)
                        name = name.Substring(0, 11);
                }

                return new DiscoveredDevice(deviceType)
                {
                    Id = scanDevice.Id,
                    Name = name,
                    SignalStrength = CalculateSignalStrength(scanDevice.Rssi),
                    FirmwareVersion = string.Empty,
                    Pin = pin,
                    IsSB327Appropriate = !string.IsNullOrWhiteSpace(pin),
                    IsSensorMode = sensorMode
                };
            }

            catch (System.Exception e)
            {
                // Any parsing failure, such as a non-hex type field, is rethrown with the device
                // Id attached.
                throw new DeviceNotRecognizedException(scanDevice.Id, e);
            }
    }



        public static int CalculateSignalStrength(int value)
        {
            // Maps RSSI in dBm linearly with no clamping: -100 gives 0, -70 gives 60, -50 gives
            // 100.
            return 2 * (value + 100);
        }


        public static string GenerateFirmwareVersionPlaceholder(DiscoveredDevice device)
        {
            // The device type is reinterpreted by numeric value as a PreSB327FirmwareVersion
            // member, and that member's Description attribute is used. The text gets a ">" prefix
            // when a PIN was derived and "<" otherwise.
            PreSB327FirmwareVersion version = (PreSB327FirmwareVersion)device.DeviceType;
            string description = ((DescriptionAttribute)typeof(PreSB327FirmwareVersion).GetField(version.ToString()).GetCustomAttribute(typeof(DescriptionAttribute))).Description;

            return ((device.IsSB327Appropriate) ? ">" : "<") + description;
        }
    }
}
