using System.Collections.Generic;
using System.Linq;
using GARRIVAN.Sensor.Models;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void FirmwareImagesOrderByParsedVersionAndMissingVersionFirst()
        {
            var images = new List<Firmware>
            {
                new Firmware { Version = "v1.10", FileName = "ten" },
                new Firmware { FileName = "none" },
                new Firmware { Version = "v1.9", FileName = "nine" },
            };

            images.Sort();

            Assert.Equal(new[] { "none", "nine", "ten" }, images.Select(x => x.FileName));
            Assert.Equal("ten", images.Max().FileName);
        }

        [Fact]
        public void UpcKeepsItsLowSixBytesBigEndian()
        {
            var code = new UPCCode(DeviceType.FSP301, "FSP-301", "784276123456");

            Assert.Equal(new byte[] { 0x00, 0xB6, 0x9A, 0x7F, 0xEF, 0x40 }, code.Bytes);
        }
    }
}
