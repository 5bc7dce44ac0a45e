using System.Threading.Tasks;

namespace GARRIVAN.Sensor.API.Manager
{
    /// <summary>
    /// The user's account: log in and out, register, update and reset it.
    /// </summary>
    public interface IUserManager
    {
        string RememberedEmail { get; }

        Task<LoginResult> Login(string email, string password, bool rememberMe);

        Task<LoginResult> AutoLogin();

        Task<RegistrationResult> Register(string email, string password, string firstName, string lastName, string phoneNumber);

        Task<UpdateResult> Update(string email, string firstName, string lastName, string mobilePhone, bool preferEmail);

        Task<UpdateResult> Update(string password);

        Task<UserInfoResult> GetUserInfo();

        Task Logout();

        Task<APIResult> ForgotPassword(string email);

        Task<APIResult> ResetPassword(string email, string code, string password);
    }

    /// <summary>
    /// What the app asks of its manager.
    /// </summary>
    public interface IAppManager : IUserManager
    {
    }
}
