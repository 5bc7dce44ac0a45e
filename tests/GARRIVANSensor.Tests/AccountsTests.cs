using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.Settings;
using CloudService;
using GARRIVAN.Sensor.API.Cloud;
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.API.Security;
using Xamarin.Essentials;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The account jobs through AppManager as the app joins it, against the account service
    /// stand-in started in this process, each test with a fresh data folder and one account.
    /// </summary>
    [Collection("Process")]
    public class AccountsTests : IAsyncLifetime
    {
        const string Email = "ada@example.com", Password = "first-pass";

        readonly string data = Path.Combine(Path.GetTempPath(), "garrivan-" + Guid.NewGuid());
        readonly StringWriter log = new StringWriter();
        string address;
        IAsyncDisposable service;
        AppManager manager;

        AppManager Started() => new AppManager { Settings = CrossSettings.Current, API = new CloudConsumer(address) };

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("GARRIVAN_DATA", Directory.CreateDirectory(data).FullName);
            CloudAuthScheme.JWTToken = null;
            (address, service) = await AccountService.Start(log: log);
            manager = Started();
            Assert.True((await manager.Register(Email, Password, "Ada", "Lovelace", "555-0100")).IsSuccess);
        }

        public async Task DisposeAsync()
        {
            await (service?.DisposeAsync() ?? default);
            Environment.SetEnvironmentVariable("GARRIVAN_DATA", null);
            Directory.Delete(data, true);
        }

        [Fact]
        public async Task RememberedLoginAutoLogsInAtTheNextStartUntilTheTokenExpires()
        {
            Assert.True((await manager.Login(Email, Password, true)).IsSuccess);

            CloudAuthScheme.JWTToken = null;
            var next = Started();
            Assert.Equal(Email, next.RememberedEmail);
            Assert.True((await next.AutoLogin()).IsSuccess);
            Assert.Equal("Lovelace", (await next.GetUserInfo()).LastName);

            var now = DateTime.UtcNow;
            await SecureStorage.SetAsync("Token", new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(notBefore: now.AddHours(-2), expires: now.AddHours(-1))));
            Assert.Equal("Token has expired.", (await next.AutoLogin()).Message);
        }

        [Fact]
        public async Task FailedLoginsCarryAMessage()
        {
            var wrong = await manager.Login(Email, "wrong", false);
            Assert.False(wrong.IsSuccess);
            Assert.Equal("The email or password is wrong.", wrong.Message);

            await service.DisposeAsync();
            service = null;
            var unreachable = await manager.Login(Email, Password, false);
            Assert.False(unreachable.IsSuccess);
            Assert.StartsWith("The cloud service cannot be reached", unreachable.Message);
        }

        [Fact]
        public async Task UpdatedDetailsReadBack()
        {
            await manager.Login(Email, Password, false);

            Assert.True((await manager.Update("grace@example.com", "Grace", "Hopper", "555-0199", true)).IsSuccess);

            var info = await manager.GetUserInfo();
            Assert.Equal(("grace@example.com", "Grace", "Hopper", "555-0199", true), (info.Email, info.FirstName, info.LastName, info.PhoneNumber, info.PreferEmail));
            Assert.Equal("grace@example.com", manager.RememberedEmail);
        }

        [Fact]
        public async Task PasswordChangesByUpdateAndByResetCode()
        {
            await manager.Login(Email, Password, false);
            Assert.True((await manager.Update("second-pass")).IsSuccess);
            Assert.False((await manager.Login(Email, Password, false)).IsSuccess);
            Assert.True((await manager.Login(Email, "second-pass", false)).IsSuccess);

            Assert.True((await manager.ForgotPassword(Email)).IsSuccess);
            var code = Regex.Match(log.ToString(), @"Reset code for \S+: (\d+)").Groups[1].Value;
            Assert.True((await manager.ResetPassword(Email, code, "third-pass")).IsSuccess);
            Assert.True((await manager.Login(Email, "third-pass", false)).IsSuccess);
        }

        [Fact]
        public async Task LogoutForgetsTheRememberedUser()
        {
            await manager.Login(Email, Password, true);

            await manager.Logout();

            Assert.Null(manager.RememberedEmail);
            Assert.Equal("No token found.", (await manager.AutoLogin()).Message);
        }
    }
}
