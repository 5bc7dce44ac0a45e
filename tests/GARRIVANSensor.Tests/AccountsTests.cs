using System.Threading.Tasks;
using CloudService;
using GARRIVAN.Sensor.API.Cloud;
using GARRIVAN.Sensor.API.Manager;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// AppManager as the app joins it, when the account service cannot be reached (the jobs through
    /// the started app run beside a running service).
    /// </summary>
    [Collection("Process")]
    public class AccountsTests
    {
        [Fact]
        public async Task ALoginWhileTheServiceCannotBeReachedCarriesAMessage()
        {
            var (address, service) = await AccountService.Start();
            await service.DisposeAsync();

            var unreachable = await new AppManager { API = new CloudConsumer(address) }.Login("ada@example.com", "first-pass", false);
            Assert.False(unreachable.IsSuccess);
            Assert.StartsWith("The cloud service cannot be reached", unreachable.Message);
        }
    }
}
