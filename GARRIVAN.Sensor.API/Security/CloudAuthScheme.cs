namespace GARRIVAN.Sensor.API.Security
{
    /// <summary>
    /// The JWT of the logged-in user, sent as a bearer with later cloud calls.
    /// </summary>
    public static class CloudAuthScheme
    {
        public static string JWTToken { get; set; }
    }
}
