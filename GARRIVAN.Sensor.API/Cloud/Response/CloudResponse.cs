/*
 * Result shapes of cloud calls. IsSuccessfulResponse is set true only after a success status, and
 * each subclass adds either the returned fields or the error text.
 */
namespace GARRIVAN.Sensor.API.Cloud.Response
{
    public class CloudResponse
    {
        public bool IsSuccessfulResponse { get; set; }
    }

    public class ErrorCloudResponse : CloudResponse
    {
        public string Message { get; set; }
    }

    public class LoginCloudResponse : CloudResponse
    {
        public string Token { get; set; }
    }

    public class UserInfoCloudResponse : CloudResponse
    {
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string MobilePhone { get; set; }
        public bool PreferEmail { get; set; }
    }
}
