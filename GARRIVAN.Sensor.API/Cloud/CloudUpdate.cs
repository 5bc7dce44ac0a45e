namespace GARRIVAN.Sensor.API.Cloud
{
    /// <summary>
    /// One changed element of the account, such as "email" or "password".
    /// </summary>
    public class CloudUpdate
    {
        public string Element { get; set; }
        public string Value { get; set; }
    }
}
