/*
 * Account operations of the cloud service, each resolving to a CloudResponse whose runtime type
 * carries either the result or an error message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARRIVAN.Sensor.API.Cloud.Response;

namespace GARRIVAN.Sensor.API.Cloud
{
    /// <summary>
    /// The cloud account service. A failed call answers an ErrorCloudResponse.
    /// </summary>
    public interface ICloudConsumer
    {
        Task<CloudResponse> Register(RegisterContent content);

        Task<CloudResponse> Login(string email, string password);

        /// <summary>
        /// Each entry names one changed element with its new value.
        /// </summary>
        Task<CloudResponse> Update(List<CloudUpdate> updates);

        Task<CloudResponse> Info();

        Task<CloudResponse> Logout();

        Task<CloudResponse> ForgotPassword(string email);

        Task<CloudResponse> ResetPassword(string email, string code, string password);
    }
}
