// Stand-in for the device: a simulated GARRIVAN occupancy sensor of the FSP or FDP family, heard
// through SimulatedBluetoothLE. In sensor mode it advertises "<name>_a<type code>" with its address
// in the manufacturer data, authenticates against its password and keeps in memory what the app
// writes, answering the app's requests from that state. On "reboot to boot loader" it comes back,
// once the app drops the link, advertising "<name>_b<type code>"; its boot loader takes an image
// block by block (XOR check and sequence per block, ST BlueNRG OTA error codes) and, with the last
// block, drops the link and restarts in sensor mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Force.Crc32;
using GARRIVAN.Sensor.Models;
using Plugin.BLE.Abstractions;

namespace Plugin.BLE
{
    internal enum SimulatedRole
    {
        Notify,
        Write,
        Image,
        NewImage,
        TuContent,
        TuSequence
    }

    public class SimulatedSensor
    {
        /// <summary>
        /// 128 KB of flash from 0x08000000; the application starts after the boot loader.
        /// </summary>
        private const uint FlashEnd = 0x08020000;

        // Service then characteristics, as 16-bit UUIDs: sensor mode, FSP boot loader, FDP boot loader.
        private static readonly ushort[] SensorGatt = { 0xFFF0, 0xFFF1, 0xFFF2 };
        private static readonly ushort[] FSPBootLoaderGatt = { 0xF7C0, 0x8CC0, 0x99F0, 0xAA80, 0x5760 };
        private static readonly ushort[] FDPBootLoaderGatt = { 0x2572, 0xFF00, 0x05AE, 0x081A, 0x0A36 };

        private readonly object gate = new object();
        private readonly byte[] address;
        private byte[] password;
        private byte[] configuration;
        private byte[] continuousDimming;
        private DateTime testModeEnd = DateTime.MinValue;
        private long upc;
        private SimulatedAdapter owner;
        private SimulatedLink link;
        private bool authenticated;
        private bool? modeAfterLink;
        private bool announced;
        private ushort announceError;
        private byte[] image;
        private int nextBlock;

        /// <summary>
        /// The password is kept as the app sends it: right-padded with '0' to 16 characters.
        /// </summary>
        public SimulatedSensor(DeviceType deviceType, string name, string password = "FSP123", bool sensorMode = true, bool continuousDimming = false)
        {
            DeviceType = deviceType;
            Name = name;
            IsSensorMode = sensorMode;
            var bytes = Encoding.UTF8.GetBytes(password);
            this.password = bytes.Concat(Enumerable.Repeat((byte)'0', Math.Max(0, 16 - bytes.Length))).ToArray();
            // Factory settings (the profiles' defaults); continuous dimming off.
            configuration = IsFDP
                ? new byte[] { 0x64, 0x28, 0x05, 0x3D, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x5A }
                : new byte[] { 0x5A, 0x0A, 0x05, 0x3D, 0x03, 0x00, 0x00, 0x00, 0x00 };
            this.continuousDimming = continuousDimming ? new byte[] { 0x00, 0x1E, 0x05, 0xFF, 0x0A, 0x00, 0x1E, 0x05, 0xFF, 0x0A, 0x00 } : null;
            // The app makes the pairing PIN from the first 6 digits of the address's CRC-32.
            address = Guid.NewGuid().ToByteArray().Take(6).ToArray();
            while (Crc32Algorithm.Compute(address) < 100000)
                address[5]++;
            Id = new Guid(new byte[10].Concat(address).ToArray());
        }

        public Guid Id { get; }

        public DeviceType DeviceType { get; }

        public bool IsFDP => DeviceType.ToString().StartsWith("FDP");

        public string Name { get; private set; }

        public string Password
        {
            get { lock (gate) return Encoding.UTF8.GetString(password); }
        }

        /// <summary>
        /// False: boot-loader mode.
        /// </summary>
        public bool IsSensorMode { get; private set; }

        /// <summary>
        /// The FSP (9 bytes) or FDP (12 bytes) configuration as the app writes it.
        /// </summary>
        public byte[] Configuration
        {
            get { lock (gate) return (byte[])configuration.Clone(); }
        }

        /// <summary>
        /// The continuous-dimming configuration (11 bytes); null where it is not supported.
        /// </summary>
        public byte[] ContinuousDimming
        {
            get { lock (gate) return (byte[])continuousDimming?.Clone(); }
        }

        /// <summary>
        /// Seconds of test mode left.
        /// </summary>
        public int TestModeSeconds => Math.Max(0, (int)Math.Ceiling((testModeEnd - DateTime.UtcNow).TotalSeconds));

        public int LoadLevel { get; private set; } = 100;

        public int FlashCount { get; private set; }

        public string UPC
        {
            get { lock (gate) return upc.ToString(); }
        }

        public bool ZeroCrossCalibrated { get; private set; }

        public Version FirmwareVersion { get; } = new Version(1, 0);

        /// <summary>
        /// The image the boot loader last wrote to flash, as long as announced; null before.
        /// </summary>
        public byte[] Firmware { get; private set; }

        /// <summary>
        /// What the light sensor reads.
        /// </summary>
        public int LightLevel { get; } = 300;

        /// <summary>
        /// Non-zero: the boot loader answers an image announcement with this error code.
        /// </summary>
        public ushort RefuseUpdateWith { get; set; }

        /// <summary>
        /// Connection attempts still to fail with link error 133.
        /// </summary>
        public int LinkErrors { get; set; }

        /// <summary>
        /// True: the app's service discovery on a new link fails.
        /// </summary>
        public bool FailServiceDiscovery { get; set; }

        /// <summary>
        /// True: every write the app makes fails.
        /// </summary>
        public bool FailWrites { get; set; }

        /// <summary>
        /// True: the app cannot listen to a characteristic.
        /// </summary>
        public bool FailListening { get; set; }

        private uint ApplicationBase => IsFDP ? 0x08008000u : 0x08002C00u;

        #region radio

        internal void Attach(SimulatedAdapter adapter)
        {
            SimulatedLink old;
            lock (gate)
            {
                old = link;
                owner = adapter;
            }
            old?.Drop(false);
        }

        internal void Advertise()
        {
            SimulatedAdapter adapter;
            lock (gate)
                adapter = owner;
            adapter?.Hear(this);
        }

        /// <summary>
        /// Null unless it advertises to that adapter: heard by it and not linked.
        /// </summary>
        internal IReadOnlyList<AdvertisementRecord> AdvertisementFor(SimulatedAdapter adapter)
        {
            lock (gate)
            {
                if (owner != adapter || link != null)
                    return null;
                var localName = Name + "_" + (IsSensorMode ? "a" : "b") + ((int)DeviceType).ToString("X2");
                return new[]
                {
                    new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(localName)),
                    new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, new byte[] { 0xFF, 0xFF }.Concat(address).ToArray())
                };
            }
        }

        internal SimulatedLink LinkWith(SimulatedAdapter adapter)
        {
            lock (gate)
                return link?.Adapter == adapter ? link : null;
        }

        internal SimulatedLink Connect(SimulatedAdapter adapter, SimulatedDevice device)
        {
            lock (gate)
            {
                if (owner != adapter || link != null)
                    throw new InvalidOperationException($"{Name} is not advertising");
                if (LinkErrors > 0)
                {
                    LinkErrors--;
                    throw new InvalidOperationException("GattCallback error: 133");
                }
                link = new SimulatedLink(this, adapter, device);
                var gatt = IsSensorMode ? SensorGatt : IsFDP ? FDPBootLoaderGatt : FSPBootLoaderGatt;
                var roles = IsSensorMode
                    ? new[] { SimulatedRole.Notify, SimulatedRole.Write }
                    : new[] { SimulatedRole.Image, SimulatedRole.NewImage, SimulatedRole.TuContent, SimulatedRole.TuSequence };
                // The image characteristic holds the free flash range.
                var range = BitConverter.GetBytes(ApplicationBase).Concat(BitConverter.GetBytes(FlashEnd)).ToArray();
                var characteristics = roles
                    .Select((role, i) => new SimulatedCharacteristic(link, role, Uuid(gatt[i + 1]), role == SimulatedRole.Image ? range : null))
                    .ToList();
                link.Services = new[] { new SimulatedService(Uuid(gatt[0]), characteristics) };
                return link;
            }
        }

        /// <summary>
        /// The link is gone: the login ends, and a pending restart happens.
        /// </summary>
        internal bool Release(SimulatedLink released)
        {
            lock (gate)
            {
                if (link != released)
                    return false;
                link = null;
                authenticated = false;
                announced = false;
                image = null;
                if (modeAfterLink.HasValue)
                    IsSensorMode = modeAfterLink.Value;
                modeAfterLink = null;
                return true;
            }
        }

        internal void ListeningStarted(SimulatedLink from)
        {
            lock (gate)
            {
                if (from == link)
                    StartUpdate();
            }
        }

        internal void Receive(SimulatedLink from, SimulatedRole role, byte[] value)
        {
            lock (gate)
            {
                if (from != link)
                    throw new InvalidOperationException($"{Name} is not connected");
                if (FailWrites)
                    throw new InvalidOperationException($"{Name} did not take the write");
                switch (role)
                {
                    case SimulatedRole.Write:
                        Message(value);
                        break;
                    case SimulatedRole.NewImage:
                        Announce(value);
                        break;
                    case SimulatedRole.TuContent:
                        Block(value);
                        break;
                }
            }
        }

        private static Guid Uuid(ushort code) => new Guid($"0000{code:x4}-0000-1000-8000-00805f9b34fb");

        #endregion

        #region sensor mode: [sequence][message id][payload]

        private void Message(byte[] frame)
        {
            if (frame.Length < 2)
                return;
            var sequence = frame[0];
            var payload = frame.Skip(2).ToArray();
            if (frame[1] == 0x0A)
            {
                authenticated = payload.SequenceEqual(password);
                Reply(sequence, 0x0B, (byte)(authenticated ? 1 : 0));
                return;
            }
            if (!authenticated)
                return;
            switch (frame[1])
            {
                case 0x00 when payload.Length > 0:
                    Answer(sequence, payload[0]);
                    break;
                case 0x01 when !IsFDP && payload.Length == 9:
                case 0x16 when IsFDP && payload.Length == 12:
                    configuration = payload;
                    break;
                case 0x18 when continuousDimming != null && payload.Length == 11:
                    continuousDimming = payload;
                    break;
                case 0x02:
                    Name = Encoding.UTF8.GetString(payload).Trim();
                    break;
                case 0x0C:
                    password = payload;
                    break;
                case 0x04 when payload.Length >= 2:
                    testModeEnd = DateTime.UtcNow.AddSeconds(payload[1] * 255 + payload[0]);
                    break;
                case 0x08 when payload.Length >= 1:
                    LoadLevel = payload[0];
                    break;
                case 0x0D when payload.Length >= 1:
                    FlashCount = payload[0];
                    break;
                case 0x06:
                    ZeroCrossCalibrated = true;
                    break;
                case 0x17 when payload.Length >= 6:
                    upc = payload.Take(6).Aggregate(0L, (value, b) => value << 8 | b);
                    break;
                case 0x05 when payload.Length >= 1 && payload[0] == 1:
                    modeAfterLink = false;
                    break;
            }
        }

        private void Answer(byte sequence, byte requested)
        {
            switch (requested)
            {
                case 0x01 when !IsFDP:
                case 0x16 when IsFDP:
                    Reply(sequence, requested, configuration);
                    break;
                case 0x18 when continuousDimming != null:
                    Reply(sequence, requested, continuousDimming);
                    break;
                case 0x03:
                    // Type, class, date code (year, week), hardware, firmware, 6 reserved, boot code.
                    Reply(sequence, requested, (byte)DeviceType, 1, 21, 7, 3, (byte)FirmwareVersion.Major, (byte)FirmwareVersion.Minor, 0, 0, 0, 0, 0, 0, 2, 0);
                    break;
                case 0x04:
                    var seconds = TestModeSeconds;
                    Reply(sequence, requested, (byte)(seconds % 255), (byte)(seconds / 255));
                    break;
                case 0x08:
                    Reply(sequence, requested, (byte)LoadLevel);
                    break;
                case 0x09:
                    Reply(sequence, requested, (byte)(LightLevel % 255), (byte)(LightLevel / 255));
                    break;
                case 0x17:
                    Reply(sequence, requested, Enumerable.Range(0, 6).Select(i => (byte)(upc >> (40 - 8 * i))).ToArray());
                    break;
                case 0x02:
                    // A zero-filled 18-byte field, with at least one terminating zero.
                    var name = Encoding.UTF8.GetBytes(Name);
                    Reply(sequence, requested, name.Concat(new byte[Math.Max(1, 18 - name.Length)]).ToArray());
                    break;
            }
        }

        private void Reply(byte sequence, byte id, params byte[] payload)
        {
            link.Notify(SimulatedRole.Notify, new[] { sequence, id }.Concat(payload).ToArray());
        }

        #endregion

        #region boot-loader mode

        /// <summary>
        /// [window][length u32][base address u32]; answered once the app listens to the sequence.
        /// </summary>
        private void Announce(byte[] value)
        {
            if (value.Length < 9)
                return;
            var length = BitConverter.ToUInt32(value, 1);
            var start = BitConverter.ToUInt32(value, 5);
            announceError = RefuseUpdateWith != 0 ? RefuseUpdateWith
                : start != ApplicationBase ? (ushort)0x00C6 // image base error
                : start + (ulong)length > FlashEnd ? (ushort)0x00FF // flash write failed: past the flash
                : (ushort)0;
            image = announceError == 0 ? new byte[length] : null;
            nextBlock = 0;
            announced = true;
            StartUpdate();
        }

        private void StartUpdate()
        {
            if (!announced || !link.Characteristic(SimulatedRole.TuSequence).Notifying)
                return;
            announced = false;
            Sequence(0, announceError);
        }

        /// <summary>
        /// [XOR of the other 19 bytes][16 data bytes][needs ack][block number u16].
        /// </summary>
        private void Block(byte[] value)
        {
            if (image == null)
                return;
            if (value.Length != 20 || value.Aggregate(0, (x, b) => x ^ b) != 0)
            {
                Sequence(nextBlock, 0x000F); // checksum error: send it again
                return;
            }
            if ((value[18] | value[19] << 8) != nextBlock)
            {
                Sequence(nextBlock, 0x00F0); // sequence error
                return;
            }
            var at = nextBlock * 16;
            Array.Copy(value, 1, image, at, Math.Min(16, image.Length - at));
            nextBlock++;
            Sequence(nextBlock, 0);
            if (nextBlock * 16 >= image.Length)
            {
                Firmware = image;
                image = null;
                modeAfterLink = true;
                link.Drop(true);
            }
        }

        private void Sequence(int next, ushort error)
        {
            link.Notify(SimulatedRole.TuSequence, new[] { (byte)next, (byte)(next >> 8), (byte)error, (byte)(error >> 8) });
        }

        #endregion
    }
}
