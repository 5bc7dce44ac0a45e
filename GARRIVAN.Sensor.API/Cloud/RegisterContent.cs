/*
 * The registration body, sent as JSON with these property names as its keys.
 */
namespace GARRIVAN.Sensor.API.Cloud
{
    public class RegisterContent
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
    }
}
