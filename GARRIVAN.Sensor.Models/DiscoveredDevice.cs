/*
 * Holds the state of one discovered sensor for data binding, and every property setter raises
 * PropertyChanged. A constructor picks the settings profile, either from a device type mapped to
 * the FSP or FDP profile, or from a profile type given directly. IsSensorMode and IsBootLoaderMode
 * share one field. DeviceTypeName and TestModeEnabled are computed on each read from other
 * properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace GARRIVAN.Sensor.Models
{
    public class DiscoveredDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// DeviceType is set before the switch because the switch reads the property. Each listed
        /// FSP model gets a new FSPProfile and both FDP models get a new FDPProfile. Any other
        /// value throws, so no instance is created without a Profile.
        /// </summary>
        public DiscoveredDevice(DeviceType deviceType)
        {
            DeviceType = deviceType;

            switch (DeviceType)
            {
                case DeviceType.FSP201:
                case DeviceType.FSP211:
                case DeviceType.FSP301:
                case DeviceType.FSP311:
                case DeviceType.FSP301B:
                case DeviceType.FSP311B:
                case DeviceType.FSP321B:
                case DeviceType.FSP321:
                case DeviceType.FSP221:
                    ProfileType = ProfileType.FSP;
                    Profile = new FSPProfile();
                    break;

                case DeviceType.FDP301SR:
                case DeviceType.FDP301:
                    ProfileType = ProfileType.FDP;
                    Profile = new FDPProfile();
                    break;
                default:
                    throw new System.Exception($"Device Type {deviceType} is not identified");
            }
        }

        /// <summary>
        /// Sets only ProfileType and Profile. DeviceType keeps its enum's default value, so
        /// DeviceTypeName reflects that default rather than a chosen model. An unlisted profile
        /// type throws.
        /// </summary>
        public DiscoveredDevice(ProfileType profileType)
        {
            ProfileType = profileType;

            switch(ProfileType)
            {
                case ProfileType.FSP:
                    Profile = new FSPProfile();
                    break;

                case ProfileType.FDP:
                    Profile = new FDPProfile();
                    break;
                default:
                    throw new System.Exception($"Profile Type {profileType} is not recognized");
            }

        }

        private bool isAuthenticated;
        public bool IsAuthenticated
        {
            get => isAuthenticated;
            set => SetProperty(ref isAuthenticated, value);
        }

        private Guid id;
        public Guid Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        private string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private bool recentUpload;
        public bool RecentUpload
        {
            get => recentUpload;
            set => SetProperty(ref recentUpload, value);
        }

        private float signalStrength;
        public float SignalStrength
        {
            get => signalStrength;
            set => SetProperty(ref signalStrength, value);
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get => firmwareVersion;
            set => SetProperty(ref firmwareVersion, value);
        }
          
        private ProfileType profileType;
        public ProfileType ProfileType
        {
            get => profileType;
            set => SetProperty(ref profileType, value);
        }

        private Profile profile;
        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        /// <summary>
        /// Backs both IsSensorMode and IsBootLoaderMode; false means boot loader mode.
        /// </summary>
        private bool isSensorMode;
        public bool IsSensorMode
        {
            get => isSensorMode;
            set
            {
                // IsBootLoaderMode has no field of its own, so its change must be raised here for
                // bound views to refresh.
                SetProperty(ref isSensorMode, value);
                OnPropertyChanged(nameof(IsBootLoaderMode));
            }
        }

        public bool IsBootLoaderMode
        {
            get => !isSensorMode;
            // Writes through IsSensorMode so that both change notifications fire.
            set => IsSensorMode = !value;
        }

        private bool isSB327Appropriate;
        public bool IsSB327Appropriate
        {
            get => isSB327Appropriate;
            set => SetProperty(ref isSB327Appropriate, value);
        }

        public bool TestModeEnabled
        {
            // Computed on each read, and a TestModeTime of zero or below means off. For example,
            // 30 gives true and 0 gives false.
            get { return TestModeTime > 0; }
        }

        private int testModeTime;
        public int TestModeTime
        {
            get => testModeTime;
            set => SetProperty(ref testModeTime, value);
        }

        private int dimmerLevel;
        public int DimmerLevel
        {
            get => dimmerLevel;
            set => SetProperty(ref dimmerLevel, value);
        }

        /// <summary>
        /// Starts at 1, unlike the other numeric fields, which start at zero.
        /// </summary>
        private int dimmerFlashCount = 1;
        public int DimmerFlashCount
        {
            get => dimmerFlashCount;
            set => SetProperty(ref dimmerFlashCount, value);
        }


        private int sensorLevel;
        public int SensorLevel
        {
            get => sensorLevel;
            set => SetProperty(ref sensorLevel, value);
        }

        private DeviceType deviceType;
        public DeviceType DeviceType
        {
            get => deviceType;
            set => SetProperty(ref deviceType, value);
        }

        public string DeviceTypeName
        {
            // Inserts a hyphen after the third character of the enum name, so FSP201 becomes
            // FSP-201 and FDP301SR becomes FDP-301SR. A name shorter than three characters would
            // make Insert throw.
            get => DeviceType.ToString().Insert(3, "-");
        }

        private string deviceClass;
        public string DeviceClass
        {
            get => deviceClass;
            set => SetProperty(ref deviceClass, value);
        }

        private string dateCode;
        public string DateCode
        {
            get => dateCode;
            set => SetProperty(ref dateCode, value);
        }

        private string hardwareVersion;
        public string HardwareVersion
        {
            get => hardwareVersion;
            set => SetProperty(ref hardwareVersion, value);
        }

        private string bootCodeVersion;
        public string BootCodeVersion
        {
            get => bootCodeVersion;
            set => SetProperty(ref bootCodeVersion, value);
        }

        private string upc;
        public string UPC
        {
            get => upc;
            set => SetProperty(ref upc, value);
        }

        private bool cdSupport;
        public bool CDSupport
        {
            get => cdSupport;
            set => SetProperty(ref cdSupport, value);
        }

        private string pin;
        public string Pin
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unlike Profile.SetProperty, this assigns and raises PropertyChanged even when the value
        /// is unchanged, and it records no changes. The property name comes from CallerMemberName,
        /// so it must be called from inside the property's setter.
        /// </summary>
        private void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Public so callers can raise notifications for computed properties such as
        /// IsBootLoaderMode. With no subscribers, the null-conditional call does nothing.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
