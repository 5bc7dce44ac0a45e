using System.Threading.Tasks;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.BLE.Interface
{
    /// <summary>
    /// High level sensor operations: authentication, renaming, reading and uploading profiles, and
    /// raw messages. Replies arrive through events rather than task results. The tasks only send,
    /// so callers wait for MessageReceivedEvent, ProfileUpdatedEvent or AuthenticationChangedEvent.
    /// After RebootToBootLoader the device reconnects as a boot loader, and updates then go through
    /// IBootLoaderService.
    /// </summary>
    public interface ISensorService
    {
        /// <summary>
        /// Device
        /// </summary>
        DiscoveredDevice Device { get; set; }

        /// <summary>
        /// Authentication changed
        /// </summary>
        event System.EventHandler<SensorDeviceEventArgs> AuthenticationChangedEvent;
        /// <summary>
        /// Profile updated event
        /// </summary>
        event System.EventHandler<SensorDeviceEventArgs> ProfileUpdatedEvent;
        /// <summary>
        /// Message received event
        /// </summary>
        event System.EventHandler<SensorMessageEventArgs> MessageReceivedEvent;

        /// <summary>
        /// Authenticate
        /// </summary>
        /// <param name="password">Password</param>
        /// <returns>Task</returns>
        Task Authenticate(string password);

        /// <summary>
        /// Change password
        /// </summary>
        /// <param name="newPassword">New password</param>
        /// <returns>Task</returns>
        Task ChangePassword(string newPassword);

        /// <summary>
        /// Change name
        /// </summary>
        /// <param name="newName">New name</param>
        /// <returns>Task</returns>
        Task ChangeName(string newName);

        /// <summary>
        /// Get profile
        /// </summary>
        /// <returns>Task</returns>
        Task GetProfile();

        /// <summary>
        /// Upload profile
        /// </summary>
        /// <param name="profile">Profile</param>
        /// <param name="cdSupport">CD support</param>
        /// <returns>Task</returns>
        Task UploadProfile(Profile profile, bool cdSupport = false);

        /// <summary>
        /// Request data
        /// </summary>
        /// <param name="messageID">Message ID</param>
        /// <returns>Task</returns>
        Task RequestData(SensorBLEMessageID messageID);

        /// <summary>
        /// Send message
        /// </summary>
        /// <param name="messageID">Message ID</param>
        /// <param name="value">Value</param>
        /// <returns>Task</returns>
        Task SendMessage(SensorBLEMessageID messageID, int value);

        /// <summary>
        /// Send message
        /// </summary>
        /// <param name="messageID">Message ID</param>
        /// <param name="bytes">Bytes</param>
        /// <returns>Task</returns>
        Task SendMessage(SensorBLEMessageID messageID, byte[] bytes);

        /// <summary>
        /// Reboot to Boot Loader
        /// </summary>
        /// <returns>Task</returns>
        Task RebootToBootLoader();
    }
}
