namespace GARRIVAN.Sensor.API.Manager
{
    /// <summary>
    /// The outcome of a call to the cloud, with the service's message on failure.
    /// </summary>
    public class APIResult
    {
        public APIResult(bool isSuccess, string message)
        {
            IsSuccess = isSuccess;
            Message = message;
        }

        public bool IsSuccess { get; }

        public string Message { get; }
    }
}
