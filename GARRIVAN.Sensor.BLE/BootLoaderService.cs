/*
 * Runs an over-the-air firmware update through a BLE bootloader, driven by events from the
 * assigned IBLEService. Connection, service and characteristic events fill in the device and five
 * ids, and the bootloader counts as connected once all five are known. UpdateFirmware announces
 * the padded image length and subscribes to the sequence characteristic. Each sequence
 * notification carries the next 16-byte block the device wants plus a status code, and the handler
 * answers by sending that block until the last one is acknowledged. Image, block count, percent,
 * ids and OTA state live in private properties shared by these handlers, and the ids are cleared
 * on disconnect.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARRIVAN.Sensor.BLE.Exception;
using System.Diagnostics.CodeAnalysis;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.BLE.EventArgs;

namespace GARRIVAN.Sensor.BLE
{
    public class BootLoaderService : IBootLoaderService
    {
        #region Properties

        public ILogger Logger { get; set; }

        private IBLEService bleService;
        public IBLEService BLEService
        {
            get
            {
                return this.bleService;
            }
            // Handlers are detached from the previous service before the new one is stored, so
            // swapping services never leaves this object subscribed to two services or subscribed
            // twice; assigning null just detaches.
            set
            {
                if (this.bleService != null)
                {
                    this.BLEService.DeviceConnectedEvent -= Bluetooth_DeviceConnectedEvent;
                    this.BLEService.ServiceIdentifiedEvent -= Bluetooth_ServiceIdentifiedEvent;
                    this.BLEService.CharacteristicDiscoveredEvent -= Bluetooth_CharacteristicDiscoveredEvent;
                    this.BLEService.CharacteristicValueUpdatedEvent -= Bluetooth_CharacteristicValueUpdatedEvent;
                    this.BLEService.DeviceDisconnectedEvent -= Bluetooth_DeviceDisconnectedEvent;
                }

                this.bleService = value;

                if (this.bleService != null)
                {
                    this.BLEService.DeviceConnectedEvent += Bluetooth_DeviceConnectedEvent;
                    this.BLEService.ServiceIdentifiedEvent += Bluetooth_ServiceIdentifiedEvent;
                    this.BLEService.CharacteristicDiscoveredEvent += Bluetooth_CharacteristicDiscoveredEvent;
                    this.BLEService.CharacteristicValueUpdatedEvent += Bluetooth_CharacteristicValueUpdatedEvent;
                    this.BLEService.DeviceDisconnectedEvent += Bluetooth_DeviceDisconnectedEvent;
                }
            }
        }

        public DiscoveredDevice Device { get; set; }

        public bool BootLoaderLoaded { get; private set; }

        // OTA update Parameters
        private byte[] Image { get; set; }
        private int TotalSequences { get; set; }
        private int Percent { get; set; }
        private Guid? BootLoaderServiceId { get; set; }
        private Guid? ImageCharacteristicId { get; set; }
        private Guid? NewImageCharacteristicId { get; set; }
        private Guid? TuContentCharacteristicId { get; set; }
        private Guid? TuSequenceCharacteristicId { get; set; }

        #endregion

        #region Accessor

        public event EventHandler<SensorDeviceEventArgs> BootLoaderConnectedEvent;
        public event EventHandler<SensorDeviceEventArgs> FirmwareUpdateCompleteEvent;
        public event EventHandler<SensorDeviceEventArgs> FirmwareUpdateErrorEvent;
        public event EventHandler<FirmwareUpdateEventArgs> FirmwareUpdateProgressChangedEvent;

        /// <summary>
        /// Precondition: Device and every characteristic id must be set (BootLoaderLoaded true),
        /// otherwise Device.ProfileType or the .Value reads throw. Blocks are sent later from the
        /// sequence notifications, not from here; a failed announcement or subscription raises the
        /// error event.
        /// </summary>
        public async Task UpdateFirmware(byte[] image)
        {
            // Wait necessary on OTA for Out of Band login to ongoing login process
            Logger?.LogDebug("BLE: Waiting 2 seconds for Out of Band Login");
            await Task.Delay(2000);

            Image = image;
            Percent = 0;
            uint dataLen = (uint)image.Length;
            // Block count rounds up to whole 16-byte blocks, e.g. a 100-byte image gives
            // ceil(6.25) = 7 sequences.
            TotalSequences = (int)Math.Ceiling((float)dataLen / 16);
            // The announced length is the padded size, 7 × 16 = 112 bytes in that example,
            // matching the zero-padded last block that SendSequence sends.
            dataLen = (uint)(TotalSequences * 16);

            List<byte> newImageInfo = new List<byte>();
            // Message layout: op code, then announced length as 4 bytes, then for FSP and
            // FDP profiles a 4-byte address, all in the machine's byte order from
            // BitConverter.
            newImageInfo.Add((byte)BootLoaderBLEMessageID.NewImageInfo); // Op code
            newImageInfo.AddRange(BitConverter.GetBytes(dataLen));

            // Any profile other than FSP or FDP gets no address, so the message is then only 5
            // bytes long.
            if (Device.ProfileType == ProfileType.FSP)
            {
                newImageInfo.AddRange(BitConverter.GetBytes((uint)BootLoaderBLEMessageID.FSPBaseAddress));
            }
            else if (Device.ProfileType == ProfileType.FDP)
            {
                newImageInfo.AddRange(BitConverter.GetBytes((uint)BootLoaderBLEMessageID.FDPBaseAddress));
            }

            Logger?.LogDebug("BLE: Initiate Firmware Update with message = [{0}]", BitConverter.ToString(newImageInfo.ToArray()));

            // The state must be Erasing before the first sequence notification arrives, because
            // that notification is what moves it to Programming and sends the first block.
            OTAState = BootLoaderOTAState.Erasing;

            try
            {
                await this.BLEService.SendBytes(NewImageCharacteristicId.Value, newImageInfo.ToArray());
            }
            catch (SendBytesException e)
            {
                Logger?.LogError(e, "BLE: UpdateFirmware Failed to start - error: {0}", e.Message);
                OTAState = BootLoaderOTAState.Error;
                FirmwareUpdateErrorEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                return;
            }

            try
            {
                // Subscribing comes after the announcement; from here on the update is carried
                // entirely by notifications handled in Bluetooth_CharacteristicValueUpdatedEvent.
                await this.BLEService.ListenToCharacteristic(TuSequenceCharacteristicId.Value);
            }
            catch (System.Exception e)
            {
                Logger?.LogError(e, "BLE: UpdateFirmware Failed to ListenToCharacteristic error: {0}", e.Message);
                OTAState = BootLoaderOTAState.Error;
                FirmwareUpdateErrorEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
            }
        }

        #endregion

        #region Event handler

        /// <summary>
        /// Clears BootLoaderLoaded and every id, so it cannot be met again until the bootloader
        /// service and characteristics are found anew.
        /// </summary>
        private void Bluetooth_DeviceDisconnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            BootLoaderLoaded = false;
            Device = null;
            BootLoaderServiceId = null;
            ImageCharacteristicId = null;
            NewImageCharacteristicId = null;
            TuContentCharacteristicId = null;
            TuSequenceCharacteristicId = null;
        }

        /// <summary>
        /// Only the sequence characteristic affects the update; notifications from the other three
        /// characteristics are only logged.
        /// </summary>
        private async void Bluetooth_CharacteristicValueUpdatedEvent(object sender, SensorCharacteristicEventArgs e)
        {
            if (e.Id.Equals(this.ImageCharacteristicId))
            {
                Logger?.LogDebug("BLE: Image Characteristic notified: [{0}]", BitConverter.ToString(e.Value), "");
            }
            else if (e.Id.Equals(this.NewImageCharacteristicId))
            {
                Logger?.LogDebug("BLE: New Image Characteristic notified: [{0}]", BitConverter.ToString(e.Value), "");
            }
            else if (e.Id.Equals(TuContentCharacteristicId))
            {
                Logger?.LogDebug("BLE: Tu Content Characteristic notified: [{0}]", BitConverter.ToString(e.Value), "");
            }
            else if (e.Id.Equals(TuSequenceCharacteristicId))
            {
                try
                {
                    if (e.Value == null)
                    {
                        Logger?.LogDebug("BLE Firmware Updater expected 4 bytes, received none");
                        return;
                    }

                    Logger?.LogDebug("BLE: Tu Sequence Characteristic notified: [{0}]", BitConverter.ToString(e.Value), "");

                    // A value longer than 4 bytes is logged but still parsed from its first four
                    // bytes; a shorter one is dropped.
                    if (e.Value.Length != 4)
                    {
                        Logger?.LogDebug("BLE Firmware Updater expected 4 bytes, received {0}", e.Value.Length);

                        if (e.Value.Length < 4)
                        {
                            return;
                        }
                    }

                    // Bytes 0–1 hold the next sequence number and bytes 2–3 the status code, read
                    // in the machine's byte order; on a little-endian machine 03-00-00-00 gives
                    // sequence 3, status 0.
                    var nextSequenceNumber = BitConverter.ToUInt16(e.Value.Take(2).ToArray(), 0);
                    var errorCode = BitConverter.ToUInt16(e.Value.Skip(2).ToArray(), 0);

                    Logger?.LogDebug("BLE nextSequenceNumber:{0}  errorCode:{1} from bytes:[{2}]", nextSequenceNumber, errorCode, BitConverter.ToString(e.Value));

                    switch (errorCode)
                    {
                        // Status 0x00 and 0x0F both count as success and continue the transfer;
                        // any other value ends it.
                        case 0x00:
                        case 0x0F:
                            // Integer percent of blocks already taken, truncated: sequence 3 of 7
                            // gives 300 / 7 = 42.
                            var percent = (int)(((double)nextSequenceNumber / TotalSequences) * 100);
                            // The progress event fires only when the whole-number percent changes,
                            // not on every block.
                            if (percent != Percent)
                            {
                                Percent = percent;
                                FirmwareUpdateProgressChangedEvent?.Invoke(this, new FirmwareUpdateEventArgs(percent, null));
                            }
                            switch (OTAState)
                            {
                                // The first success notification after the announcement marks the
                                // end of erasing; the block it asks for is sent and the state
                                // moves to Programming.
                                case BootLoaderOTAState.Erasing:
                                    Logger?.LogDebug("BLE: Firmware Update Start...");
                                    OTAState = BootLoaderOTAState.Programming;
                                    await SendSequence(nextSequenceNumber);
                                    break;

                                case BootLoaderOTAState.Programming:
                                    // A request for sequence TotalSequences means blocks 0 to
                                    // TotalSequences − 1 are all accepted, e.g. 7 with 7 blocks,
                                    // so nothing more is sent.
                                    if (nextSequenceNumber == TotalSequences)
                                    {
                                        Logger?.LogDebug("BLE: Firmware Update Success");
                                        FirmwareUpdateCompleteEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
                                    }
                                    else
                                    {
                                        await SendSequence(nextSequenceNumber);
                                    }
                                    break;

                                // In Idle, Upgraded or Error state a success notification only
                                // updates progress; no block is sent.
                                default:
                                    break;
                            }
                            break;

                        // An error code ends the update with the error event; no further block is
                        // sent.
                        default:
                            string description = ParseError(errorCode);
                            Logger?.LogInformation("BLE: Firmware Update Error: {0} - {1}", errorCode.ToString("X"), description);
                            await BreakFirmwareUpdate();
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger?.LogError("BLE: Error while trying to update firmware. Exception: {0}", ex);

                    // After any exception the whole handler runs again on a worker thread after
                    // 100 ms with the same sender and arguments, so the same notification is
                    // processed anew.
                    await Task.Run(() =>
                    {
                        Thread.Sleep(100);
                        Bluetooth_CharacteristicValueUpdatedEvent(sender, e);
                    });
                }
            }
        }

        private void Bluetooth_CharacteristicDiscoveredEvent(object sender, SensorCharacteristicEventArgs e)
        {
            // FSP and FDP variants of each characteristic fill the same id, so whichever is
            // discovered last wins.
            switch (e.Type)
            {
                case SensorBLECharacteristicType.ImageFDP:
                case SensorBLECharacteristicType.ImageFSP:
                    Logger?.LogDebug("BLE: Image Characteristic is identified!");
                    this.ImageCharacteristicId = e.Id;
                    CheckCharacteristicsDiscovered();
                    break;

                case SensorBLECharacteristicType.NewImageFDP:
                case SensorBLECharacteristicType.NewImageFSP:
                    Logger?.LogDebug("BLE: New Image Characteristic is identified!");
                    this.NewImageCharacteristicId = e.Id;
                    CheckCharacteristicsDiscovered();
                    break;

                case SensorBLECharacteristicType.TuContentFDP:
                case SensorBLECharacteristicType.TuContentFSP:
                    Logger?.LogDebug("BLE: Tu Content Characteristic is identified!");
                    this.TuContentCharacteristicId = e.Id;
                    CheckCharacteristicsDiscovered();
                    break;

                case SensorBLECharacteristicType.TuSequenceFDP:
                case SensorBLECharacteristicType.TuSequenceFSP:
                    Logger?.LogDebug("BLE: Tu Sequence Characteristic is identified!");
                    this.TuSequenceCharacteristicId = e.Id;
                    CheckCharacteristicsDiscovered();
                    break;

                default:
                    break;
            }
        }

        private void Bluetooth_ServiceIdentifiedEvent(object sender, SensorServiceEventArgs e)
        {
            // An identified service of any other mode clears the service id, so the following
            // check reports the bootloader as not loaded.
            if (e.Mode == SensorBLECharacteristicType.BootLoaderServiceFSP || e.Mode == SensorBLECharacteristicType.BootLoaderServiceFDP)
            {
                BootLoaderServiceId = e.Id;
            }
            else
            {
                BootLoaderServiceId = null;
            }

            CheckCharacteristicsDiscovered();
        }

        /// <summary>
        /// The stored device is what every event raised by this class passes on, and its
        /// ProfileType picks the address in UpdateFirmware.
        /// </summary>
        private void Bluetooth_DeviceConnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            this.Device = e.Device;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Runs after every id change; each call that finds all five ids set raises
        /// BootLoaderConnectedEvent, so the event can fire more than once for one connection.
        /// </summary>
        private void CheckCharacteristicsDiscovered()
        {
            BootLoaderLoaded = BootLoaderServiceId.HasValue
                               && NewImageCharacteristicId.HasValue
                               && ImageCharacteristicId.HasValue
                               && TuContentCharacteristicId.HasValue
                               && TuSequenceCharacteristicId.HasValue;

            if (BootLoaderLoaded)
            {
                BootLoaderConnectedEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
            }
        }

        /// <summary>
        /// Starts Idle; UpdateFirmware sets Erasing, the first success notification sets
        /// Programming, a failed start sets Error and a device error code sets Upgraded.
        /// </summary>
        private BootLoaderOTAState OTAState { get; set; } = BootLoaderOTAState.Idle;

        /// <summary>
        /// Stopping the sequence notifications first means no later notification can trigger
        /// another block; the image is dropped and the block count set to −1 before the error event
        /// is raised.
        /// </summary>
        private async Task BreakFirmwareUpdate()
        {
            await this.BLEService.StopListeningToCharacteristic(TuSequenceCharacteristicId.Value);
            Image = null;
            TotalSequences = -1;
            OTAState = BootLoaderOTAState.Upgraded;

            Logger?.LogDebug("BLE: Firmware Update Failure");

            FirmwareUpdateErrorEvent?.Invoke(this, new SensorDeviceEventArgs(Device));
        }

        /// <summary>
        /// Builds a 20-byte frame: one check byte, then 16 data bytes, the 0xFF command byte and
        /// the 2-byte sequence number.
        /// </summary>
        private async Task SendSequence(ushort sequenceToSend)
        {
            // First add the command code.
            List<byte> command = new List<byte>();
            command.Add(0xFF);

            // Get the 16 byte sequence.
            List<byte> nextSequence = new List<byte>();
            // Block n starts at byte n × 16; for a 100-byte image block 6 starts at 96 and yields
            // 4 bytes, padded below with 12 zeros.
            int start = sequenceToSend * 16;
            nextSequence.AddRange(Image.Skip(start).Take(Math.Min(Image.Count() - start, 16)));
            if (nextSequence.Count < 16)
            {
                nextSequence.AddRange(Enumerable.Repeat<byte>(0x00, 16 - nextSequence.Count));
            }

            // Get the sequence number, least significant byte first.
            List<byte> sequenceNumber = new List<byte>();
            sequenceNumber.AddRange(BitConverter.GetBytes(sequenceToSend));

            List<byte> message = new List<byte>();
            message.AddRange(nextSequence);
            message.AddRange(command);
            message.AddRange(sequenceNumber);

            // The check byte is the XOR of all 19 message bytes, so XOR over the whole 20-byte
            // frame gives zero.
            byte validationByte = 0;
            foreach (byte b in message)
            {
                validationByte ^= b;
            }

            List<byte> check = new List<byte>();
            check.Add(validationByte);
            check.AddRange(message);

            Logger?.LogDebug("BLE: Firmware Update: Send sequence [{0}]", BitConverter.ToString(check.ToArray()), "");

            await this.BLEService.SendBytes(TuContentCharacteristicId.Value, check.ToArray());
        }

        /// <summary>
        /// Maps the device status codes to text for the log; unknown codes fall back to their hex
        /// value, e.g. 0x5A becomes "Error: 5A".
        /// </summary>
        private string ParseError(UInt16 errorCode)
        {
            switch (errorCode)
            {
                case 0xFF: return "Flash Write Failed";
                case 0x3C: return "Flash Verify Error";
                case 0xC3: return "Flash 1st Half Page Error";
                case 0xC4: return "Flash 1st Half Page CRC Error";
                case 0xC5: return "App Address Write Error";
                case 0xC6: return "Image Base Error (Invalid start point)";
                case 0xC7: return "Global Checksum Error";
                case 0x01: return "Firmware Service Scan Failure";
                case 0x02: return "Firmware Update Failed";

                default:
                    return "Error: " + errorCode.ToString("X");
            }
        }

        #endregion
    }
}
