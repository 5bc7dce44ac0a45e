/*
 * Drives a connected sensor over BLE through an IBLEService. Public methods build frames and write
 * them to the write characteristic. The service's events report connection state, the discovered
 * characteristic ids and incoming notifications. Each outgoing frame is a sequence byte, a message
 * id byte and a payload. Notifications on the notify characteristic are split the same way,
 * decoded into Device and its Profile, and announced through this class's events. Commands need a
 * connected Device and both characteristic ids first, while RebootToBootLoader starts a
 * disconnect, rescan and reconnect chain across three handlers that share BootLoaderDeviceName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Exception;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using Microsoft.Extensions.Logging;

namespace GARRIVAN.Sensor.BLE
{
    public class SensorService : ISensorService
    {
        #region private members

        /// <summary>
        /// Backing field for BLEService; set it through the property so event subscriptions move
        /// with it.
        /// </summary>
        private IBLEService bleService;
        /// <summary>
        /// Name to look for when rescanning after a reboot into the boot loader. RebootToBootLoader
        /// sets it, BLEService_DeviceDiscoveredEvent matches against it, and ConnectToBootLoader
        /// clears it. While it is null or whitespace, discovered devices are ignored.
        /// </summary>
        private string BootLoaderDeviceName { get; set; }

        #endregion

        #region properties

        public ILogger Logger { get; set; }

        /// <summary>
        /// The setter detaches all five handlers from the previous service before attaching them to
        /// the new one, so one service never calls a handler twice. Assigning null only detaches.
        /// </summary>
        public IBLEService BLEService
        {
            get => bleService;
            set
            {
                if (bleService != null)
                {
                    this.BLEService.DeviceConnectedEvent -= Bluetooth_DeviceConnectedEvent;
                    this.BLEService.CharacteristicDiscoveredEvent -= Bluetooth_CharacteristicDiscoveredEvent;
                    this.BLEService.CharacteristicValueUpdatedEvent -= Bluetooth_CharacteristicValueUpdatedEvent;
                    this.BLEService.DeviceDisconnectedEvent -= Bluetooth_DeviceDisconnectedEvent;
                    this.BLEService.DeviceDiscoveredEvent -= BLEService_DeviceDiscoveredEvent;
                }
                bleService = value;
                if (bleService != null)
                {
                    this.BLEService.DeviceConnectedEvent += Bluetooth_DeviceConnectedEvent;
                    this.BLEService.CharacteristicDiscoveredEvent += Bluetooth_CharacteristicDiscoveredEvent;
                    this.BLEService.CharacteristicValueUpdatedEvent += Bluetooth_CharacteristicValueUpdatedEvent;
                    this.BLEService.DeviceDisconnectedEvent += Bluetooth_DeviceDisconnectedEvent;
                    this.BLEService.DeviceDiscoveredEvent += BLEService_DeviceDiscoveredEvent;
                }
            }
        }

        /// <summary>
        /// Set by Bluetooth_DeviceConnectedEvent and nulled on disconnect. Most methods dereference
        /// it without a check, so they throw NullReferenceException when no device is connected.
        /// </summary>
        public DiscoveredDevice Device { get; set; }

        /// <summary>
        /// The FDP configuration byte at payload index 9 is a position in this table. On read,
        /// index 0 is never looked up and instead marks an extended fade time. On upload the
        /// position is found with Array.IndexOf, so FadeTime must equal an entry exactly.
        /// </summary>
        private static double[] FadeTimeSteps { get; } = {
            0, 0.7, 1, 1.4, 2, 2.8, 4, 5.7, 8, 11.3, 16, 22.6, 32, 45.3, 64, 90.5
        };

        /// <summary>
        /// The FDP configuration byte at payload index 10 is a position in this table, read
        /// directly. A byte of 16 or more throws IndexOutOfRangeException, which ReadMessage wraps.
        /// On upload, FadeRate must equal an entry exactly for Array.IndexOf to find it.
        /// </summary>
        private static double[] FadeRateSteps { get; } = {
            0, 358, 253, 179, 127, 89.4, 63.3, 44.7, 31.6, 22.4, 15.8, 11.2, 7.9, 5.6, 4, 2.8
        };

        /// <summary>
        /// Both ids stay null until Bluetooth_CharacteristicDiscoveredEvent reports them and become
        /// null again on disconnect. Reading .Value while null throws InvalidOperationException, so
        /// every send fails before discovery.
        /// </summary>
        private Guid? NotifyCharacteristicId { get; set; }
        private Guid? WriteCharacteristicId { get; set; }

        #endregion

        #region events
        /// <summary>
        /// Raised when Authenticate finds the device already authenticated and whenever an
        /// AuthenticationGranted reply is parsed.
        /// </summary>
        public event EventHandler<SensorDeviceEventArgs> AuthenticationChangedEvent;
        /// <summary>
        /// Raised after an FDP or FSP configuration reply has been copied into Device.Profile; not
        /// raised for the continuous dimming reply.
        /// </summary>
        public event EventHandler<SensorDeviceEventArgs> ProfileUpdatedEvent;
        /// <summary>
        /// Raised after every notification that parses without throwing, including ids the parser
        /// does not handle.
        /// </summary>
        public event EventHandler<SensorMessageEventArgs> MessageReceivedEvent;
        #endregion

        #region public methods

        /// <summary>
        /// Only sends the request. The outcome arrives later as an AuthenticationGranted
        /// notification, which sets Device.IsAuthenticated and raises AuthenticationChangedEvent.
        /// If already authenticated, that event is raised at once and nothing is sent.
        /// </summary>
        public async Task Authenticate(string password)
        {
            Logger?.LogInformation("BLE: Authenticate to connected device...");
            if (Device.IsAuthenticated)
            {
                AuthenticationChangedEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                Logger?.LogInformation("BLE: Already authenticated to connected device!");
                return;
            }
            try
            {
                Logger?.LogInformation("BLE: Start listening to Notification Characteristic");
                // Listening must start before the request goes out, or the AuthenticationGranted
                // reply would arrive on a characteristic nobody is watching.
                await this.BLEService.ListenToCharacteristic(NotifyCharacteristicId.Value);
                // A password shorter than 16 UTF-8 bytes is padded to 16; a longer one is sent
                // whole.
                var passwordBytes = CompletePassword(password);
                var messageBytes = GenerateMessage(SensorBLEMessageID.AuthenticationRequest, passwordBytes);
                Logger?.LogDebug("BLE: Message is generated: {0}", BitConverter.ToString(messageBytes));
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to Authenticate", string.Empty);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to Authenticate - {0}", ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Sends the new password padded as in Authenticate. It does not start listening, so any
        /// reply is only seen if Authenticate or another call already did.
        /// </summary>
        public async Task ChangePassword(string newPassword)
        {
            Logger?.LogInformation("BLE: Change password for Device");
            var passwordBytes = CompletePassword(newPassword);
            var messageBytes = GenerateMessage(SensorBLEMessageID.AuthenticationSetPassword, passwordBytes);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to change password", string.Empty);
                throw ex;
            }
        }

        /// <summary>
        /// Asks the device to send its configuration. The reply comes back as a notification that
        /// ReadMessagePayload decodes into Device.Profile before raising ProfileUpdatedEvent.
        /// </summary>
        public async Task GetProfile()
        {
            // The request names the FSP configuration message for FSP, the FDP one otherwise.
            var profileMessageId = SensorBLEMessageID.FDPSensorConfigurationInfo;
            if (Device.ProfileType == ProfileType.FSP)
                profileMessageId = SensorBLEMessageID.FSPSensorConfigurationInfo;

            // A request frame carries the wanted message id as its single payload byte;
            // RequestData builds the same shape.
            var messageBytes = GenerateMessage(SensorBLEMessageID.RequestMessage, new byte[] { (byte)profileMessageId });
            Logger?.LogInformation("BLE: Request {0} Profile data", Device.ProfileType);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to request Profile", string.Empty);
                throw ex;
            }
        }

        /// <summary>
        /// Chooses the frame layout by the runtime type of profile. A Profile that is neither
        /// FSPProfile nor FDPProfile sends no configuration frame, but the continuous dimming frame
        /// is still sent when cdSupport is true.
        /// </summary>
        public async Task UploadProfile(Profile profile, bool cdSupport = false)
        {
            switch (profile)
            {
                case FSPProfile fsp:
                    Logger?.LogInformation("BLE: Upload FSP Profile");
                    await UploadFSPProfile(fsp);
                    break;
                case FDPProfile fdp:
                    Logger?.LogInformation("BLE: Upload FDP Profile");
                    await UploadFDPProfile(fdp);
                    break;
            }

            // The continuous dimming settings travel as a separate CDConfigurationInfo frame after
            // the main profile frame.
            if (cdSupport)
            {
                await UploadCDProfile(profile);
            }
        }

        /// <summary>
        /// Any reply arrives as a notification and is decoded by ReadMessagePayload according to
        /// its message id.
        /// </summary>
        public async Task RequestData(SensorBLEMessageID messageID)
        {
            var messageBytes = GenerateMessage(SensorBLEMessageID.RequestMessage, new byte[] { (byte)messageID });
            Logger?.LogInformation(
                "BLE: Request data with Message = [{0}]",
                BitConverter.ToString(messageBytes)
            );

            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, string.Format("BLE: Failed to request data {0}", messageID), string.Empty);
                throw ex;
            }
        }

        /// <summary>
        /// Converts value into the payload layout of messageID. Ids not listed below send an empty
        /// payload and ignore value.
        /// </summary>
        public async Task SendMessage(SensorBLEMessageID messageID, int value)
        {
            var bytes = new List<byte>();
            switch (messageID)
            {
                case SensorBLEMessageID.LoadLevel:
                    // LoadLevel and LoadFlash keep only the low 8 bits of value.
                    bytes.Add((byte)(value));
                    break;
                case SensorBLEMessageID.TestMode:
                    // Splits by 255, low byte first. For value 600: upper = 2, lower = 600 - 510 =
                    // 90, payload [90, 2]. ReadMessagePayload reverses this as 2 * 255 + 90 = 600.
                    var upper = (byte)(value / 255);
                    var lower = (byte)(value - (upper * 255));
                    bytes.Add(lower);
                    bytes.Add(upper);
                    break;
                case SensorBLEMessageID.LoadFlash:
                    bytes.Add((byte)(value));
                    break;
                case SensorBLEMessageID.EnableAutoNotification:
                    var byteArray = new byte[1];
                    // BitArray.CopyTo packs the first element into the lowest bit, so bits 0 and 1
                    // set give one payload byte of 0x03; value is ignored.
                    var bitArray = new BitArray(new bool[8] { true, true, false, false, false, false, false, false });
                    bitArray.CopyTo(byteArray, 0);
                    bytes = byteArray.OfType<byte>().ToList();
                    break;
            }

            await SendMessage(messageID, bytes.ToArray());
        }

        /// <summary>
        /// Has no catch, so a SendBytesException reaches the caller without being logged here.
        /// </summary>
        public async Task SendMessage(SensorBLEMessageID messageID, byte[] bytes)
        {
            var messageBytes = GenerateMessage(messageID, bytes);
            Logger?.LogInformation("BLE: Send bytes [{0}]", BitConverter.ToString(messageBytes));
            await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
        }

        /// <summary>
        /// Starts a chain that ends with a connection to the boot loader. This method disconnects;
        /// BLEService_DeviceDisconnectedEvent then waits and rescans;
        /// BLEService_DeviceDiscoveredEvent finds a device with the remembered name;
        /// ConnectToBootLoader connects to it. If the send fails, the exception leaves before the
        /// one-shot handler is attached, so the chain never starts.
        /// </summary>
        public async Task RebootToBootLoader()
        {
            var message = GenerateMessage(SensorBLEMessageID.BootLoaderMode, new byte[] { 1 });
            // Saved before the send because Bluetooth_DeviceDisconnectedEvent nulls Device once
            // the link drops.
            BootLoaderDeviceName = Device.Name;
            Logger?.LogDebug("BLE: Stop listening to Notify Characteristic");
            // Notifications are stopped first so nothing from the rebooting device is parsed.
            await this.BLEService.StopListeningToCharacteristic(NotifyCharacteristicId.Value);
            try
            {
                Logger?.LogInformation("BLE: Reboot device to Boot Loader mode");
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, message);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to switch to Boot Loader mode", string.Empty);
                throw ex;
            }

            Device.IsSensorMode = false;

            // The 500 ms pause comes before the disconnect request.
            await Task.Delay(500);

            // Attached only now so that it reacts only to this disconnect; the handler removes
            // itself when it runs.
            this.BLEService.DeviceDisconnectedEvent += BLEService_DeviceDisconnectedEvent;

            await this.BLEService.Disconnect();
        }


        /// <summary>
        /// Names shorter than 16 UTF-8 bytes are padded with spaces; longer names are sent whole.
        /// </summary>
        public async Task ChangeName(string newName)
        {
            Logger?.LogInformation("BLE: Change name for Device");
            var nameBytes = CompleteName(newName);
            var messageBytes = GenerateMessage(SensorBLEMessageID.DeviceName, nameBytes);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to change device name", string.Empty);
                throw ex;
            }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// The boot loader connection made by ConnectToBootLoader also lands here, so Device then
        /// describes that device.
        /// </summary>
        void Bluetooth_DeviceConnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            Device = e.Device;
        }

        /// <summary>
        /// Records the ids that all sends and the notification filter use. Other characteristic
        /// types are ignored.
        /// </summary>
        void Bluetooth_CharacteristicDiscoveredEvent(object sender, SensorCharacteristicEventArgs e)
        {
            switch (e.Type)
            {
                case SensorBLECharacteristicType.Notify:
                    Logger?.LogDebug("BLE: Notification Characteristic is identified!");
                    NotifyCharacteristicId = e.Id;
                    break;
                case SensorBLECharacteristicType.Write:
                    Logger?.LogDebug("BLE: Write Characteristic is identified!");
                    WriteCharacteristicId = e.Id;
                    break;
            }
        }

        void Bluetooth_CharacteristicValueUpdatedEvent(object sender, SensorCharacteristicEventArgs e)
        {
            // Comparison is with the nullable id, so nothing is parsed while
            // NotifyCharacteristicId is null.
            if (!e.Id.Equals(NotifyCharacteristicId))
                return;
            // An exception from parsing escapes this handler as ReadMessageException.
            ReadMessage(e.Value);
        }

        /// <summary>
        /// Clears all per-connection state, so after any disconnect the ids must be discovered
        /// again before sending.
        /// </summary>
        void Bluetooth_DeviceDisconnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            Device = null;
            NotifyCharacteristicId = null;
            WriteCharacteristicId = null;
        }

        /// <summary>
        /// One-shot handler attached by RebootToBootLoader. It detaches first so a later disconnect
        /// does not start another scan. The 2 s wait precedes the rescan that
        /// BLEService_DeviceDiscoveredEvent watches.
        /// </summary>
        async void BLEService_DeviceDisconnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            this.BLEService.DeviceDisconnectedEvent -= BLEService_DeviceDisconnectedEvent;

            await Task.Delay(2000);
            await this.BLEService.StartScan();
        }

        async void BLEService_DeviceDiscoveredEvent(object sender, SensorDeviceEventArgs e)
        {
            // Only reacts between RebootToBootLoader and the end of ConnectToBootLoader, the span
            // in which BootLoaderDeviceName is set.
            if (string.IsNullOrWhiteSpace(e.Device.Name) || string.IsNullOrWhiteSpace(BootLoaderDeviceName))
                return;
            // Matching is exact, case-sensitive string equality with the name the device had
            // before the reboot.
            if (e.Device.Name.Equals(BootLoaderDeviceName))
            {
                // Scanning stops before connecting so no further discovery re-enters this branch.
                await this.BLEService.StopScan();
                await ConnectToBootLoader(e.Id);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Waits 2 s before connecting. The name is cleared only after Connect returns, so later
        /// discoveries are ignored from then on.
        /// </summary>
        private async Task ConnectToBootLoader(Guid id)
        {
            await Task.Delay(2000);
            await this.BLEService.Connect(id);
            BootLoaderDeviceName = null;
        }

        /// <summary>
        /// Pads with 0x30 bytes up to 16. For "abc", the result is 3 password bytes followed by 13
        /// bytes of 0x30. The device name uses the same scheme with 0x20.
        /// </summary>
        private byte[] CompletePassword(string password)
        {
            var messageBytes = new List<byte>();

            messageBytes.AddRange(Encoding.UTF8.GetBytes(password));

            if (messageBytes.Count < 16)
                messageBytes.AddRange(Enumerable.Repeat<byte>(0x30, 16 - messageBytes.Count));

            return messageBytes.ToArray();
        }

        private byte[] CompleteName(string name)
        {
            var messageBytes = new List<byte>();
            messageBytes.AddRange(Encoding.UTF8.GetBytes(name));
            if (messageBytes.Count < 16)
                messageBytes.AddRange(Enumerable.Repeat<byte>(0x20, 16 - messageBytes.Count));
            return messageBytes.ToArray();
        }

        /// <summary>
        /// Frame layout shared by every send: byte 0 is BLEService.MessageSequenceNumber, byte 1
        /// the message id, then the payload unchanged. ReadMessage expects the same layout in
        /// replies.
        /// </summary>
        private byte[] GenerateMessage(SensorBLEMessageID id, IEnumerable<byte> payload)
        {
            var result = new List<byte>
            {
                BLEService.MessageSequenceNumber,
                (byte) id
            };

            result.AddRange(payload);
            return result.ToArray();
        }

        private void ReadMessage(byte[] bytes)
        {
            try
            {
                // Byte 0 is not read; byte 1 selects the decoder and the rest is the payload. A
                // notification shorter than 2 bytes throws here.
                var messageId = (SensorBLEMessageID)bytes[1];
                var payload = bytes.Skip(2).ToArray();
                Logger?.LogDebug("BLE: Message [{0}] - {1}", messageId, BitConverter.ToString(payload));
                ReadMessagePayload(messageId, payload);
            }
            catch (System.Exception ex)
            {
                // Any failure, including a payload too short for its id or a missing profile, is
                // rethrown as ReadMessageException carrying the raw bytes and the original
                // exception.
                Logger?.LogError("BLE: Can't read message [{0}]", BitConverter.ToString(bytes));
                throw new ReadMessageException(bytes, ex);
            }
        }

        /// <summary>
        /// Decodes each known message id into Device or Device.Profile by fixed byte positions,
        /// then raises MessageReceivedEvent. Values are read in the same positions and encodings
        /// that the upload methods write, so the two must change together.
        /// </summary>
        private void ReadMessagePayload(SensorBLEMessageID messageId, byte[] payload)
        {
            switch (messageId)
            {
                case SensorBLEMessageID.DeviceUPCCode:
                    // The first 6 bytes are most significant first. They are reversed and padded
                    // with two zeros to 8 bytes for BitConverter. On a little-endian platform, 00
                    // 00 00 00 01 02 becomes 0x0102, giving "258".
                    var deviceUPC = payload.Take(6).Reverse().ToList();
                    deviceUPC.Add(0);
                    deviceUPC.Add(0);
                    Device.UPC = BitConverter.ToInt64(deviceUPC.ToArray(), 0).ToString();
                    break;
                case SensorBLEMessageID.AuthenticationGranted:
                    // Only a first payload byte of exactly 1 counts as granted; any other value
                    // marks the device unauthenticated.
                    Device.IsAuthenticated = payload[0] == 1;
                    Logger?.LogInformation("BLE: Authentication {0}", Device.IsAuthenticated ? "successful" : "failed");
                    AuthenticationChangedEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                    break;
                case SensorBLEMessageID.LoadLevel:
                    Device.DimmerLevel = payload[0];
                    break;
                case SensorBLEMessageID.LightSensorLevel:
                    var lsLower = payload[0];
                    var lsUpper = payload[1];
                    // Same low-then-high split by 255 as TestMode: bytes 90 and 2 give 600.
                    Device.SensorLevel = lsUpper * 255 + lsLower;
                    break;
                case SensorBLEMessageID.DeviceName:
                    var index = 0;
                    var indexFound = false;

                    // The loop stops at the first 0x00 in the payload, where the name ends.
                    // If there is no zero byte, index stays 0.
                    for (int i = 0; i < payload.Length; i++)
                    {
                        if (payload[i] == 0x00)
                        {
                            index = i;
                            indexFound = true;
                            break;
                        };
                    }


                    // This branch takes bytes up to the first zero. The other branch uses the
                    // first 16 bytes when no zero is present. Both trim the padding spaces that
                    // CompleteName adds.
                    if (Device.IsSB327Appropriate)
                    {
                        Device.Name = Encoding.UTF8.GetString(payload
                            .Take(index)
                            .ToArray()).Trim();
                    }
                    else
                    {
                        Device.Name = Encoding.UTF8.GetString(payload
                            .Take(indexFound ? index : 16)
                            .ToArray()).Trim();
                    }

                    Logger?.LogInformation("BLE: Device Name Updated to " + Device.Name);
                    break;
                // The date code joins two decimal byte values with no padding, so bytes 3 and 12
                // give "312". Firmware and boot code versions are "major.minor" from bytes 5–6 and
                // 13–14.
                case SensorBLEMessageID.FSPDeviceParameters:
                    Device.DeviceType = (DeviceType)payload[0];
                    Device.DeviceClass = payload[1].ToString();
                    Device.DateCode = $"{payload[2]}{payload[3]}";
                    Device.HardwareVersion = payload[4].ToString();
                    Device.FirmwareVersion = $"{payload[5]}.{payload[6]}";
                    Device.BootCodeVersion = $"{payload[13]}.{payload[14]}";
                    break;
                case SensorBLEMessageID.TestMode:
                    var tmLower = payload[0];
                    var tmUpper = payload[1];
                    Device.TestModeTime = tmUpper * 255 + tmLower;
                    break;
                case SensorBLEMessageID.FDPSensorConfigurationInfo:
                    // Device.Profile must already be an FDPProfile; otherwise the cast gives null,
                    // the next line throws, and ReadMessage wraps the error.
                    var fdpProfile = Device.Profile as FDPProfile;
                    fdpProfile.HighModeFDP = payload[0];
                    fdpProfile.LowModeEnabledFDP = !(payload[1] == 0xff);
                    if (fdpProfile.LowModeEnabledFDP)
                        fdpProfile.LowModeFDP = payload[1];
                    // 0xff marks the DALI delay as disabled; the minutes and seconds then keep
                    // their previous values.
                    fdpProfile.TimeDelayDALIEnabled = !(payload[11] == 0xff);
                    if (fdpProfile.TimeDelayDALIEnabled)
                    {
                        // The byte counts 10-second steps, six per minute. For 14: minutes = 2,
                        // seconds = (14 - 12) * 10 = 20. UploadFDPProfile packs it back as 2 * 6 +
                        // 20 / 10 = 14.
                        fdpProfile.TimeDelayDALIMinutes = payload[11] / 6;
                        fdpProfile.TimeDelayDALISeconds = (payload[11] - (fdpProfile.TimeDelayDALIMinutes * 6)) * 10;
                    }
                    fdpProfile.TimeDelay10VMinutes = payload[2];
                    // The 10 V delay is enabled for 1 to 30 minutes, the 10 V maximum.
                    fdpProfile.TimeDelay10VEnabled = fdpProfile.TimeDelay10VMinutes > 0 && (fdpProfile.TimeDelay10VMinutes <= 30);
                    fdpProfile.CutOffEnabled = payload[3] != 0;
                    if (fdpProfile.CutOffEnabled)
                    {
                        // Cut-off values above 60 encode whole hours offset by 60, so 62 is 2
                        // hours. Values from 1 to 60 are minutes, so 45 is 45 minutes. The other
                        // unit is zeroed so upload picks the right branch.
                        if (payload[3] > 60)
                        {
                            fdpProfile.CutOffHours = payload[3] - 60;
                            fdpProfile.CutOffMinutes = 0;
                        }
                        else
                        {
                            fdpProfile.CutOffMinutes = payload[3];
                            fdpProfile.CutOffHours = 0;
                        }
                    }
                    fdpProfile.Sensitivity = (Sensitivity)payload[4];
                    fdpProfile.HoldOffEnabled = payload[5] != 0;
                    // 0 disables hold-off and 0xff enables it without a set value. Any other byte
                    // is the value itself. With 0xff, HoldOff keeps whatever it held before.
                    if (fdpProfile.HoldOffEnabled)
                    {
                        fdpProfile.HoldOffAutoDisabled = !(payload[5] == 0xff);
                        if (fdpProfile.HoldOffAutoDisabled)
                            fdpProfile.HoldOff = payload[5];
                    }
                    fdpProfile.RampUpEnabled = payload[6] != 0;
                    if (fdpProfile.RampUpEnabled)
                        fdpProfile.RampUp = payload[6];
                    fdpProfile.FadeDownEnabled = payload[7] != 0;
                    if (fdpProfile.FadeDownEnabled)
                        fdpProfile.FadeDown = payload[7];
                    fdpProfile.PhotoCellEnabled = payload[8] != 0;
                    if (fdpProfile.PhotoCellEnabled)
                        fdpProfile.PhotoCell = payload[8];
                    // 0 marks an extended fade time and leaves FadeTime unchanged. Any other byte
                    // is a position in FadeTimeSteps.
                    fdpProfile.FadeTimeExtended = payload[9] == 0;
                    if (!fdpProfile.FadeTimeExtended)
                        fdpProfile.FadeTime = FadeTimeSteps[payload[9]];
                    fdpProfile.FadeRate = FadeRateSteps[payload[10]];

                    ProfileUpdatedEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                    break;
                case SensorBLEMessageID.FSPSensorConfigurationInfo:
                    var fspProfile = Device.Profile;
                    // The FSP high and low levels are carried in tenths, so a byte of 25 becomes
                    // 2.5. UploadFSPProfile multiplies by 10 and rounds back.
                    fspProfile.HighMode = Math.Round(payload[0] / 10.0f, 1);
                    fspProfile.LowModeEnabled = !(payload[1] == 0xff);
                    if (fspProfile.LowModeEnabled)
                        fspProfile.LowMode = Math.Round(payload[1] / 10.0f, 1);
                    // Unlike the FDP layout, the FSP frame ends after byte 8, and the time delay
                    // byte is copied as is.
                    fspProfile.TimeDelay = payload[2];
                    fspProfile.CutOffEnabled = payload[3] != 0;
                    if (fspProfile.CutOffEnabled)
                    {
                        if (payload[3] > 60)
                        {
                            fspProfile.CutOffHours = payload[3] - 60;
                            fspProfile.CutOffMinutes = 0;
                        }
                        else
                        {
                            fspProfile.CutOffMinutes = payload[3];
                            fspProfile.CutOffHours = 0;
                        }
                    }
                    fspProfile.Sensitivity = (Sensitivity)payload[4];
                    fspProfile.HoldOffEnabled = payload[5] != 0;
                    if (fspProfile.HoldOffEnabled)
                    {
                        fspProfile.HoldOffAutoDisabled = !(payload[5] == 0xff);
                        if (fspProfile.HoldOffAutoDisabled)
                            fspProfile.HoldOff = payload[5];
                    }
                    fspProfile.RampUpEnabled = payload[6] != 0;
                    if (fspProfile.RampUpEnabled)
                        fspProfile.RampUp = payload[6];
                    fspProfile.FadeDownEnabled = payload[7] != 0;
                    if (fspProfile.FadeDownEnabled)
                        fspProfile.FadeDown = payload[7];
                    fspProfile.PhotoCellEnabled = payload[8] != 0;
                    if (fspProfile.PhotoCellEnabled)
                        fspProfile.PhotoCell = payload[8];

                    ProfileUpdatedEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                    break;
                // Updates the profile fields only when byte 0 is 1. When it is not, only the flag
                // changes and the stored targets are left untouched. ProfileUpdatedEvent is not
                // raised here.
                case SensorBLEMessageID.CDConfigurationInfo:
                    var profile = Device.Profile;
                    profile.ContinuousDimmingEnabled = payload[0] == 1;

                    if (profile.ContinuousDimmingEnabled)
                    {
                        profile.DayOccupiedTarget = payload[1];
                        profile.DayOccupiedTimeDelay = payload[2];
                        // For each day and night setting, 0xff in the light-level byte selects the
                        // fixed level in the next byte, which is in tenths. The unused alternative
                        // is reset to FSPProfile.DefaultProfile so both fields always hold a
                        // value.
                        profile.DayUnoccupiedTargetLightLevelEnabled = payload[3] != 0xff;
                        if (profile.DayUnoccupiedTargetLightLevelEnabled)
                        {
                            profile.DayUnoccupiedTargetLightLevel = payload[3];
                            profile.DayUnoccupiedTargetFixedLevel = FSPProfile.DefaultProfile.DayUnoccupiedTargetFixedLevel;
                        }
                        else
                        {
                            profile.DayUnoccupiedTargetFixedLevel = Math.Round(payload[4] / 10.0f, 1);
                            profile.DayUnoccupiedTargetLightLevel = FSPProfile.DefaultProfile.DayUnoccupiedTargetLightLevel;
                        }
                        profile.DayUnoccupiedCutOffEnabled = payload[5] != 0;
                        // A cut-off byte of 0 disables it and keeps the previous minutes;
                        // otherwise the byte is the minutes.
                        if (profile.DayUnoccupiedCutOffEnabled)
                        {
                            profile.DayUnoccupiedCutOffMinutes = payload[5];
                        }
                        profile.NightOccupiedTarget = payload[6];
                        profile.NightOccupiedTimeDelay = payload[7];
                        profile.NightUnoccupiedTargetLightLevelEnabled = payload[8] != 0xff;
                        if (profile.NightUnoccupiedTargetLightLevelEnabled)
                        {
                            profile.NightUnoccupiedTargetLightLevel = payload[8];
                            profile.NightUnoccupiedTargetFixedLevel = FSPProfile.DefaultProfile.NightUnoccupiedTargetFixedLevel;
                        }
                        else
                        {
                            profile.NightUnoccupiedTargetFixedLevel = Math.Round(payload[9] / 10.0f, 1);
                            profile.NightUnoccupiedTargetLightLevel = FSPProfile.DefaultProfile.NightUnoccupiedTargetLightLevel;
                        }
                        profile.NightUnoccupiedCutOffEnabled = payload[10] != 0;
                        if (profile.NightUnoccupiedCutOffEnabled)
                        {
                            profile.NightUnoccupiedCutOffMinutes = payload[10];
                        }
                    }
                    break;
                // These ids change no state but still fall through to MessageReceivedEvent below.
                case SensorBLEMessageID.BootLoaderMode:
                    break;
                case SensorBLEMessageID.SensorZeroCrossingCalibration:
                    break;
                case SensorBLEMessageID.SensorDLCalibration:
                    break;
                case SensorBLEMessageID.AuthenticationRequest:
                    break;
            }

            // Also reached for ids that no case handles, so listeners see every message that
            // parsed without throwing.
            MessageReceivedEvent?.Invoke(this, new SensorMessageEventArgs(messageId));
        }

        /// <summary>
        /// Encodes the nine-byte FSP configuration in the order ReadMessagePayload decodes it.
        /// Disabled options are sent as 0, except the low level, which uses 0xff.
        /// </summary>
        private async Task UploadFSPProfile(FSPProfile profile)
        {
            var highLevel = (byte)Math.Round(profile.HighMode * 10);
            // A low level of 1.5 is sent as 15; a disabled low level is sent as 0xff.
            var lowLevel = (byte)(profile.LowModeEnabled ? Math.Round(profile.LowMode * 10) : 0xff);
            var timeDelay = (byte)profile.TimeDelay;
            byte cut_off;
            // Hours take priority over minutes. Two hours are sent as 62, and minutes are only
            // used when hours are 0.
            if (!profile.CutOffEnabled)
            {
                cut_off = 0;
            }
            else if (profile.CutOffHours > 0)
            {
                cut_off = (byte)(profile.CutOffHours + 60);
            }
            else
            {
                cut_off = (byte)profile.CutOffMinutes;
            }
            var sensitivity = (byte)profile.Sensitivity;
            byte holdOff;
            // Hold-off is 0 when disabled and 0xff when enabled but not auto-disabled. Otherwise
            // the HoldOff value is sent.
            if (!profile.HoldOffEnabled)
            {
                holdOff = 0;
            }
            else if (profile.HoldOffAutoDisabled)
            {
                holdOff = (byte)profile.HoldOff;
            }
            else
            {
                holdOff = 0xff;
            }
            var rampUp = (byte)(profile.RampUpEnabled ? profile.RampUp : 0);
            var fadeDown = (byte)(profile.FadeDownEnabled ? profile.FadeDown : 0);
            var photoCell = (byte)(profile.PhotoCellEnabled ? profile.PhotoCell : 0);

            var payload = new byte[] { highLevel, lowLevel, timeDelay, cut_off, sensitivity, holdOff, rampUp, fadeDown, photoCell };
            var messageBytes = GenerateMessage(SensorBLEMessageID.FSPSensorConfigurationInfo, payload);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to upload profile", string.Empty);
                throw ex;
            }
        }

        /// <summary>
        /// Encodes the twelve-byte FDP configuration in the order ReadMessagePayload decodes it.
        /// Unlike FSP, the high and low levels are sent as whole values, not tenths.
        /// </summary>
        private async Task UploadFDPProfile(FDPProfile profile)
        {
            var highLevel = (byte)profile.HighModeFDP;
            var lowLevel = (byte)(profile.LowModeEnabledFDP ? profile.LowModeFDP : 0xff);
            // 0 doubles as "disabled", matching the read side, which treats only 1 to 30 as
            // enabled.
            var timeDelay10V = (byte)(profile.TimeDelay10VEnabled ? profile.TimeDelay10VMinutes : 0);
            byte timeCutOff;
            if (!profile.CutOffEnabled)
            {
                timeCutOff = 0;
            }
            else if (profile.CutOffHours > 0)
            {
                timeCutOff = (byte)(profile.CutOffHours + 60);
            }
            else
            {
                timeCutOff = (byte)profile.CutOffMinutes;
            }
            var sensitivity = (byte)profile.Sensitivity;
            byte holdOff;
            if (!profile.HoldOffEnabled)
            {
                holdOff = 0;
            }
            else if (profile.HoldOffAutoDisabled)
            {
                holdOff = (byte)profile.HoldOff;
            }
            else
            {
                holdOff = 0xff;
            }
            var rampUp = (byte)(profile.RampUpEnabled ? profile.RampUp : 0);
            var fadeDown = (byte)(profile.FadeDownEnabled ? profile.FadeDown : 0);
            var photoCell = (byte)(profile.PhotoCellEnabled ? profile.PhotoCell : 0);
            // An extended fade time is sent as 0; otherwise FadeTime is replaced by its position
            // in FadeTimeSteps.
            var fadeTime = (byte)(profile.FadeTimeExtended ? 0 : Array.IndexOf(FadeTimeSteps, profile.FadeTime));

            // Sent as the position of FadeRate in FadeRateSteps; Array.IndexOf returns -1 when the
            // value is not an entry.
            var fadeRate = (byte)(Array.IndexOf(FadeRateSteps, profile.FadeRate));

            // Packs minutes and seconds into 10-second steps: 2 minutes 20 seconds gives 2 * 6 + 2
            // = 14. A disabled DALI delay is sent as 0xff.
            var timeDelayDALI = (byte)(profile.TimeDelayDALIEnabled ? (profile.TimeDelayDALIMinutes * 6) + profile.TimeDelayDALISeconds / 10 : 0xff);

            var payload = new byte[] { highLevel, lowLevel, timeDelay10V, timeCutOff, sensitivity, holdOff, rampUp, fadeDown, photoCell, fadeTime, fadeRate, timeDelayDALI };
            var messageBytes = GenerateMessage(SensorBLEMessageID.FDPSensorConfigurationInfo, payload);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to upload profile", string.Empty);
                throw ex;
            }
        }

        /// <summary>
        /// Builds the eleven-byte continuous dimming frame, byte for byte the layout
        /// ReadMessagePayload decodes for CDConfigurationInfo.
        /// </summary>
        private async Task UploadCDProfile(Profile profile)
        {
            // When the light-level target is enabled, its byte carries the level and the
            // fixed-level byte is 0. When disabled, the light-level byte is 0xff and the fixed
            // level goes in tenths, so 2.5 becomes 25.
            var dayUnoccupiedTargetLightLevel = profile.DayUnoccupiedTargetLightLevelEnabled ? (byte)profile.DayUnoccupiedTargetLightLevel : (byte)0xff;
            var dayUnoccupiedTargetFixedLevel = profile.DayUnoccupiedTargetLightLevelEnabled ? (byte)0 : (byte)Math.Round(profile.DayUnoccupiedTargetFixedLevel * 10);
            var dayUnoccupiedCutOffTime = profile.DayUnoccupiedCutOffEnabled ? (byte)profile.DayUnoccupiedCutOffMinutes : (byte)0;
            var nightUnoccupiedTargetLightLevel = profile.NightUnoccupiedTargetLightLevelEnabled ? (byte)profile.NightUnoccupiedTargetLightLevel : (byte)0xff;
            var nightUnoccupiedTargetFixedLevel = profile.NightUnoccupiedTargetLightLevelEnabled ? (byte)0 : (byte)Math.Round(profile.NightUnoccupiedTargetFixedLevel * 10);
            var nightUnoccupiedCutOffTime = profile.NightUnoccupiedCutOffEnabled ? (byte)profile.NightUnoccupiedCutOffMinutes : (byte)0;
            // Byte 0 is 1 or 0 for continuous dimming. Day fields take bytes 1 to 5 and night
            // fields bytes 6 to 10, each as target, delay, light level, fixed level and cut-off.
            var payload = new byte[] { (byte)(profile.ContinuousDimmingEnabled ? 1 : 0), (byte)profile.DayOccupiedTarget, (byte)profile.DayOccupiedTimeDelay, dayUnoccupiedTargetLightLevel, dayUnoccupiedTargetFixedLevel, dayUnoccupiedCutOffTime, (byte)profile.NightOccupiedTarget, (byte)profile.NightOccupiedTimeDelay, nightUnoccupiedTargetLightLevel, nightUnoccupiedTargetFixedLevel, nightUnoccupiedCutOffTime };
            var messageBytes = GenerateMessage(SensorBLEMessageID.CDConfigurationInfo, payload);
            try
            {
                await this.BLEService.SendBytes(WriteCharacteristicId.Value, messageBytes);
            }
            catch (SendBytesException ex)
            {
                Logger?.LogError(ex, "BLE: Failed to upload profile", string.Empty);
                throw ex;
            }
        }
        #endregion
    }
}
