/*
 * Turns each account call into one HTTP request through the shared Send method, which reads the
 * bearer token, serializes the body as JSON and maps the answer to a CloudResponse. The type
 * argument of Send picks the success shape: LoginCloudResponse for Login, UserInfoCloudResponse
 * for Info, and the plain base type for the others. The token is read from CloudAuthScheme each
 * time a request is built, so a token stored after login applies to every later call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GARRIVAN.Sensor.API.Cloud.Response;
using GARRIVAN.Sensor.API.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GARRIVAN.Sensor.API.Cloud
{
    /// <summary>
    /// The HTTP client of the cloud account service. Its base address is given by the app (the
    /// GARRIVAN_CLOUD_URL setting); the logged-in user's JWT (CloudAuthScheme) goes as a bearer.
    /// A refused call, or one that cannot reach the service, answers an ErrorCloudResponse with
    /// a message to show.
    /// </summary>
    public class CloudConsumer : ICloudConsumer
    {
        /// <summary>
        /// One client serves every call, and its BaseAddress is set only in the constructor.
        /// </summary>
        readonly HttpClient client = new HttpClient();

        public CloudConsumer(string baseAddress)
        {
            // A missing or malformed address leaves BaseAddress empty, so each call answers an
            // error instead of the app failing at start.
            if (Uri.TryCreate((baseAddress ?? string.Empty).TrimEnd('/') + "/", UriKind.Absolute, out var address))
            {
                client.BaseAddress = address;
            }
        }

        public Task<CloudResponse> Register(RegisterContent content) =>
            Send<CloudResponse>(HttpMethod.Post, "api/account/register", content);

        public Task<CloudResponse> Login(string email, string password) =>
            Send<LoginCloudResponse>(HttpMethod.Post, "api/account/login", new { email, password });

        public Task<CloudResponse> Update(List<CloudUpdate> updates) =>
            Send<CloudResponse>(new HttpMethod("PATCH"), "api/account", updates);

        public Task<CloudResponse> Info() =>
            Send<UserInfoCloudResponse>(HttpMethod.Get, "api/account", null);

        public Task<CloudResponse> Logout() =>
            Send<CloudResponse>(HttpMethod.Post, "api/account/logout", null);

        public Task<CloudResponse> ForgotPassword(string email) =>
            Send<CloudResponse>(HttpMethod.Post, "api/account/forgot-password", new { email });

        public Task<CloudResponse> ResetPassword(string email, string code, string password) =>
            Send<CloudResponse>(HttpMethod.Post, "api/account/reset-password", new { email, code, password });

        /// <summary>
        /// The method returns the base type so a failure can answer ErrorCloudResponse instead of
        /// T.
        /// </summary>
        async Task<CloudResponse> Send<T>(HttpMethod method, string path, object content) where T : CloudResponse, new()
        {
            try
            {
                using (var request = new HttpRequestMessage(method, path))
                {
                    if (!string.IsNullOrEmpty(CloudAuthScheme.JWTToken))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", CloudAuthScheme.JWTToken);
                    }
                    if (content != null)
                    {
                        request.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                    }

                    // With no BaseAddress, sending a relative path throws
                    // InvalidOperationException, which the second catch turns into an error
                    // response.
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            // Only a body starting with "{" is searched for a message. A missing
                            // field gives the fallback, such as "(401 Unauthorized)", and
                            // malformed JSON lands in the JsonException catch.
                            var message = body.TrimStart().StartsWith("{") ? (string)JObject.Parse(body)["message"] : null;
                            return new ErrorCloudResponse { Message = message ?? $"The cloud service refused the request ({(int)response.StatusCode} {response.ReasonPhrase})." };
                        }

                        // An empty success body still yields a T, and the flag is set after
                        // deserializing, so any value in the body is overwritten.
                        var result = string.IsNullOrWhiteSpace(body) ? new T() : JsonConvert.DeserializeObject<T>(body);
                        result.IsSuccessfulResponse = true;
                        return result;
                    }
                }
            }
            catch (JsonException)
            {
                return new ErrorCloudResponse { Message = "The cloud service gave an answer that cannot be read." };
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                // TaskCanceledException also covers the client's timeout.
                return new ErrorCloudResponse { Message = $"The cloud service cannot be reached: {e.Message}" };
            }
        }
    }
}
