/*
 * DeviceType maps model names to codes 160 to 170, with a Description naming the family.
 * PreSB327FirmwareVersion repeats those names and codes and holds a version string in each
 * Description. UPCCode pairs a catalog number and a device type with a UPC, and assigning UPC
 * recomputes Bytes from it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace GARRIVAN.Sensor.Models
{
    public enum DeviceType
    {
        [Description("FSP")]
        FSP201 = 160,

        [Description("FSP")]
        FSP211 = 161,

        [Description("FSP")]
        FSP301 = 162,

        [Description("FSP")]
        FSP311 = 163,

        [Description("FSP")]
        FSP301B = 164,

        [Description("FSP")]
        FSP311B = 165,

        [Description("FSP")]
        FSP321B = 166,

        [Description("FDP Series")]
        FDP301SR = 167,

        [Description("FDP Series")]
        FDP301 = 168,

        [Description("FSP")]
        FSP321 = 169,

        [Description("FSP")]
        FSP221 = 170
    }

    public enum PreSB327FirmwareVersion
    {
        [Description("-1")]
        FSP201 = 160,

        [Description("-1")]
        FSP211 = 161,

        [Description("1.2")]
        FSP301 = 162,

        [Description("1.2")]
        FSP311 = 163,

        [Description("1.1")]
        FSP301B = 164,

        [Description("1.1")]
        FSP311B = 165,

        [Description("1.1")]
        FSP321B = 166,

        [Description("1.5")]
        FDP301SR = 167,

        [Description("1.5")]
        FDP301 = 168,

        [Description("1.2")]
        FSP321 = 169,

        [Description("-1")]
        FSP221 = 170
    }

    public class UPCCode
    {
        public string CatalogNumber { get; set; }

        private string upc;

        public string UPC
        {
            get
            {
                return upc;
            }
            set
            {
                upc = value;
                Bytes = UPC2Bytes();
            }
        }

        public byte[] Bytes { get; set; }

        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Leaves every property unset, so Bytes stays null until UPC is assigned.
        /// </summary>
        public UPCCode()
        {
        }

        public UPCCode(DeviceType deviceType, string catalogNumber, string upc)
        {
            CatalogNumber = catalogNumber;
            // Assigning through the property runs UPC2Bytes, so upc must parse as a long or the
            // constructor throws.
            UPC = upc;
            this.DeviceType = deviceType;
            Bytes = UPC2Bytes();
        }

        /// <summary>
        /// Parses the UPC as a long and keeps its low six bytes in big-endian order on
        /// little-endian hosts. For example, 258 (0x0102) gives 00 00 00 00 01 02. A 12-digit UPC
        /// stays below 2^48, so no digits are lost, and text that is not numeric throws from
        /// long.Parse.
        /// </summary>
        private byte[] UPC2Bytes() => BitConverter.GetBytes(long.Parse(UPC))
                                                  .Take(6)
                                                  .Reverse()
                                                  .ToArray();
    }
}
