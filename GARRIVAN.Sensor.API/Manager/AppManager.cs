/*
 * Wraps a cloud API consumer to handle account registration, login, auto-login, profile and
 * password updates, password reset and logout, turning each raw cloud response into a small result
 * object with a success flag and an error message. Login state is kept in three places: the
 * settings engine holds the remembered email, SecureStorage holds email, password and token, and
 * CloudAuthScheme.JWTToken holds the token for the current session. Login either remembers or
 * forgets the user depending on rememberMe, and AutoLogin later reads the saved token back and
 * checks its expiry before installing it. API and Settings are assigned from outside and must be
 * set before any method that uses them runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Acr.Settings;
using Xamarin.Essentials;
using GARRIVAN.Sensor.API.Cloud;
using GARRIVAN.Sensor.API.Security;

namespace GARRIVAN.Sensor.API.Manager
{
    public class AppManager : IAppManager, IUserManager, INotifyPropertyChanged
    {

        //
        // The user name with which the user last logged in.
        //
        public string RememberedEmail
        {
            get
            {
                // Returns null when no email has been remembered; the entry is written by
                // RememberUser and by a successful profile Update, and removed by ForgetUser.
                if (Settings.Contains("Email"))
                {
                    return Settings.Get<string>("Email");
                }

                return null;
            }
        }

        //
        // Reference to the cloud API layer.
        //
        public ICloudConsumer API { get; set; }

        //
        // Reference to the app settings engine
        //
        public ISettings Settings { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        //
        // This method will register a new user account on the cloud.
        //
        public async Task<RegistrationResult> Register(string email, string password, string firstName, string lastName, string phoneNumber)
        {
            var response = await API.Register(new RegisterContent
            {
                Email = email,
                Password = password,
                FirstName = firstName,
                LastName = lastName,
                MobilePhone = phoneNumber
            });

            // On success the message is empty; on failure the response is cast to
            // ErrorCloudResponse to read its Message, so a failed response is expected to be of
            // that type, a pattern every result-building line below repeats.
            return new RegistrationResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
        }

        //
        // This method will attempt to login with the given credentials.
        //
        public async Task<LoginResult> Login(string email, string password, bool rememberMe)
        {
            var loginResult = await API.Login(email, password);

            if (loginResult.IsSuccessfulResponse)
            {
                // A successful login response is cast to LoginCloudResponse to reach the issued
                // token.
                var login = loginResult as Cloud.Response.LoginCloudResponse;
                // With rememberMe off, any stored credentials are cleared, so a later AutoLogin
                // finds no token and fails.
                if (rememberMe)
                {
                    await RememberUser(email, password, login.Token);
                }
                else
                {
                    ForgetUser(email);
                }

                // The token becomes the session authentication for later cloud calls, whether or
                // not it was saved.
                CloudAuthScheme.JWTToken = login.Token;
            }

            return new LoginResult(loginResult.IsSuccessfulResponse, loginResult.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)loginResult).Message);
        }

        //
        // Attempt to automatically login with the token that has been saved.
        //
        public async Task<LoginResult> AutoLogin()
        {
            // The token read here is the one stored by RememberUser; an empty or missing value
            // ends auto-login at once.
            var token = await SecureStorage.GetAsync("Token");

            if (string.IsNullOrWhiteSpace(token))
            {
                return new LoginResult(false, "No token found.");
            }

            // The token is only decoded here so its expiry can be read; no call is made to the
            // cloud.
            var securityToken = new JwtSecurityTokenHandler().ReadJwtToken(token);

            // ValidTo is in UTC, so a token expiring at 10:00 UTC checked at 10:05 UTC is
            // rejected.
            if (securityToken.ValidTo < DateTime.UtcNow)
            {
                return new LoginResult(false, "Token has expired.");
            }

            CloudAuthScheme.JWTToken = token;

            return new LoginResult(true, string.Empty);
        }

        //
        // Update the account information.
        //
        public async Task<UpdateResult> Update(string email, string firstName, string lastName,
                                               string mobilePhone, bool preferEmail)
        {
            // All five fields are sent on every call, whether or not they changed.
            var updates = new List<CloudUpdate>();
            updates.Add(new CloudUpdate() { Element = "email", Value = email });
            updates.Add(new CloudUpdate() { Element = "firstname", Value = firstName });
            updates.Add(new CloudUpdate() { Element = "lastname", Value = lastName });
            updates.Add(new CloudUpdate() { Element = "mobilePhone", Value = mobilePhone });
            // Lowercasing turns the boolean into "true" or "false" rather than "True" or "False".
            updates.Add(new CloudUpdate() { Element = "preferEmail", Value = preferEmail.ToString().ToLower() });

            var response = await API.Update(updates);

            if (response.IsSuccessfulResponse)
            {
                // The remembered email follows the new address, so RememberedEmail and a later
                // ForgetUser match it; a SecureStorage failure is swallowed and does not change
                // the reported success.
                Settings.Set("Email", email);
                try
                {
                    await SecureStorage.SetAsync("Email", email);
                }
                catch (Exception)
                {
                }
            }

            return new UpdateResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
        }

        //
        // Update the user password
        //
        public async Task<UpdateResult> Update(string password)
        {
            // A password change sends a single update element named "password".
            var updates = new List<CloudUpdate>() { new CloudUpdate() { Element = "password", Value = password } };
            var response = await API.Update(updates);
            return new UpdateResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
        }

        //
        // Get back the User Profile from the cloud.
        //
        public async Task<UserInfoResult> GetUserInfo()
        {
            var response = await API.Info();

            if (!response.IsSuccessfulResponse)
            {
                // This branch runs only on failure, so the condition always picks the error
                // message.
                return new UserInfoResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
            }

            // A successful info response is cast to UserInfoCloudResponse so its fields can be
            // copied into the result.
            var info = response as Cloud.Response.UserInfoCloudResponse;

            return new UserInfoResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message)
            {
                Email = info.Email,
                FirstName = info.Firstname,
                LastName = info.Lastname,
                PhoneNumber = info.MobilePhone,
                PreferEmail = info.PreferEmail
            };
        }

        //
        // Log the user out and remove any saved credentials and such.
        //
        public async Task Logout()
        {
            // The work runs on the thread pool: saved credentials for the current remembered email
            // are cleared first, then the API logout is called.
            await Task.Run(() =>
            {
                ForgetUser(RememberedEmail);
                API.Logout();
            });
        }

        //
        // Initiate the forgot password process. A code to reset the user password is sent 
        // via e-mail.
        //
        public async Task<APIResult> ForgotPassword(string email)
        {
            var response = await API.ForgotPassword(email);

            return new APIResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
        }

        //
        // Reset a user password after the code has been obtained.
        //
        public async Task<APIResult> ResetPassword(string email, string code, string password)
        {
            var response = await API.ResetPassword(email, code, password);

            return new APIResult(response.IsSuccessfulResponse, response.IsSuccessfulResponse ? string.Empty : ((Cloud.Response.ErrorCloudResponse)response).Message);
        }

        //
        // Remenber and save the user crednatial and such. This is to enable auto-login the 
        // the machine is restarted.
        //
        async Task RememberUser(string email, string password, string token)
        {
            // The settings entry is written before the try, so the email is still remembered if
            // SecureStorage throws.
            Settings.Set("Email", email);
            try
            {
                await SecureStorage.SetAsync("Email", email);
                await SecureStorage.SetAsync("Password", password);
                await SecureStorage.SetAsync("Token", token);
            }
            catch (Exception)
            {
            }
        }

        //
        // Forget a remembered user.
        //
        void ForgetUser(string email)
        {
            if (Settings.Contains("Email"))
            {
                var savedEmail = Settings.Get<string>("Email");
                if (savedEmail.Equals(email, StringComparison.OrdinalIgnoreCase))
                {
                    Settings.Remove("Email");
                }

                try
                {
                    // Exceptions from SecureStorage are swallowed so forgetting a user never fails
                    // the calling login or logout.
                    SecureStorage.Remove("Email");
                    SecureStorage.Remove("Password");
                    SecureStorage.Remove("Token");
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// LoginResult, RegistrationResult and UpdateResult add no members to APIResult; only
    /// UserInfoResult below carries extra data.
    /// </summary>
    public class LoginResult : APIResult
    {
        //
        // Wrap a login-result
        //
        public LoginResult(bool isSuccess, string message) : base(isSuccess, message)
        {
        }
    }

    public class RegistrationResult : APIResult
    {
        //
        // Wrap a registration result
        //
        public RegistrationResult(bool isSuccess, string message) : base(isSuccess, message)
        {
        }
    }

    public class UpdateResult : APIResult
    {
        //
        // Wrap an update result
        //
        public UpdateResult(bool isSuccess, string message) : base(isSuccess, message)
        {
        }
    }

    public class UserInfoResult : APIResult
    {
        //
        // Wrap an query result for a user profile
        //
        public UserInfoResult(bool isSuccess, string message) : base(isSuccess, message)
        {
        }

        /// <summary>
        /// These profile fields are filled only when GetUserInfo succeeds; a failed result leaves
        /// them at their defaults.
        /// </summary>
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public bool PreferEmail { get; set; }
    }
}
