/*
 * Checks that Firmware's own ordering compares versions as numbers and puts an image without a
 * version first, for both Sort and Max.
 */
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

            // Compared as text, v1.10 would come before v1.9; here 10 ranks above 9.
            Assert.Equal(new[] { "none", "nine", "ten" }, images.Select(x => x.FileName));
            Assert.Equal("ten", images.Max().FileName);
        }
    }
}
