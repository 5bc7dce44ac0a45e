/*
 * Profile subclass for FDP devices that adds its own high and low mode levels, a DALI time delay
 * kept as whole minutes plus seconds, a 0-10V delay in fractional minutes, and fade time, an
 * extended-fade flag and a fade rate. Every added property stores its value through the base
 * SetProperty, so it goes through the same change handling as the inherited settings. The static
 * DefaultProfile builds one shared instance with factory values on first read and then empties its
 * ChangedProperties. Because the same object is returned on every read, edits any caller makes to
 * it are seen by all later callers.
 */
namespace GARRIVAN.Sensor.Models
{
    public class FDPProfile : Profile
    {
        /// <summary>
        /// FDP-specific levels, separate from the inherited HighMode and LowMode that the FSP
        /// default uses. The FDP default sets 100 for high and 40 for low.
        /// </summary>
        private int highModeFDP;
        private bool lowModeEnabledFDP;
        private int lowModeFDP;

        /// <summary>
        /// The DALI delay is split across two ints and is never folded into one value here. The
        /// default is 15 minutes and 0 seconds.
        /// </summary>
        private bool timeDelayDALIEnabled;
        private int timeDelayDALIMinutes;
        private int timeDelayDALISeconds;
        private bool timeDelay10VEnabled;
        /// <summary>
        /// A double, so the 0-10V delay can hold part minutes such as 0.5. The default is 5.
        /// </summary>
        private double timeDelay10VMinutes;

        /// <summary>
        /// Fade time and fade rate are doubles, as is the 0-10V delay (it can be half a minute); the
        /// default fade time is 0.7.
        /// </summary>
        private double fadeTime;
        private bool fadeTimeExtended;
        private double fadeRate;

        /// <summary>
        /// Cache behind DefaultProfile. It is null until the first read, and every later read
        /// reuses it.
        /// </summary>
        private static FDPProfile defaultProfile;

        public int HighModeFDP
        {
            get => highModeFDP;
            set => SetProperty(ref highModeFDP, value);
        }

        public bool LowModeEnabledFDP
        {
            get =>lowModeEnabledFDP;
            set => SetProperty(ref lowModeEnabledFDP, value);
        }

        public int LowModeFDP
        {
            get => lowModeFDP;
            set => SetProperty(ref lowModeFDP, value);
        }

        public bool TimeDelayDALIEnabled
        {
            get => timeDelayDALIEnabled;
            set => SetProperty(ref timeDelayDALIEnabled, value);
        }

        public int TimeDelayDALIMinutes
        {
            get => timeDelayDALIMinutes;
            set => SetProperty(ref timeDelayDALIMinutes, value);
        }

        public int TimeDelayDALISeconds
        {
            get => timeDelayDALISeconds;
            set => SetProperty(ref timeDelayDALISeconds, value);
        }

        public bool TimeDelay10VEnabled
        {
            get => timeDelay10VEnabled;
            set => SetProperty(ref timeDelay10VEnabled, value);
        }

        public double TimeDelay10VMinutes
        {
            get => timeDelay10VMinutes;
            set => SetProperty(ref timeDelay10VMinutes, value);
        }

        public double FadeTime
        {
            get => fadeTime;
            set => SetProperty(ref fadeTime, value);
        }

        public bool FadeTimeExtended
        {
            get => fadeTimeExtended;
            set => SetProperty(ref fadeTimeExtended, value);
        }

        public double FadeRate
        {
            get => fadeRate;
            set => SetProperty(ref fadeRate, value);
        }

        private string defaultPassword = "FSP123";

        public override string DefaultPassword => defaultPassword;

        public static FDPProfile DefaultProfile
        {
            get
            {
                // Only the first read builds the object, so the values assigned below are applied
                // once.
                if (defaultProfile == null)
                {
                    defaultProfile = new FDPProfile
                    {
                        Name = string.Empty,
                        CutOffEnabled = true,
                        CutOffHours = 1,
                        CutOffMinutes = 0,
                        FadeDownEnabled = false,
                        FadeDown = 10,
                        HighModeFDP = 100,
                        HoldOffEnabled = false,
                        HoldOffAutoDisabled = false,
                        HoldOff = 10,
                        LowModeEnabledFDP = true,
                        LowModeFDP = 40,
                        PhotoCellEnabled = false,
                        PhotoCell = 10,
                        RampUpEnabled = false,
                        RampUp = 10,
                        Sensitivity = Sensitivity.High,
                        TimeDelayDALIEnabled = true,
                        TimeDelayDALIMinutes = 15,
                        TimeDelayDALISeconds = 0,
                        TimeDelay10VEnabled = true,
                        TimeDelay10VMinutes = 5,
                        FadeTime = 0.7,
                        FadeTimeExtended = true,
                        FadeRate = 358,
                        ContinuousDimmingEnabled = false,
                        DayOccupiedTarget = 30,
                        DayOccupiedTimeDelay = 5,
                        DayUnoccupiedTargetLightLevelEnabled = false,
                        DayUnoccupiedTargetFixedLevel = 1,
                        DayUnoccupiedTargetLightLevel = 30,
                        DayUnoccupiedCutOffEnabled = false,
                        DayUnoccupiedCutOffMinutes = 5,
                        NightOccupiedTarget = 30,
                        NightOccupiedTimeDelay = 5,
                        NightUnoccupiedTargetLightLevelEnabled = false,
                        NightUnoccupiedTargetFixedLevel = 1,
                        NightUnoccupiedTargetLightLevel = 30,
                        NightUnoccupiedCutOffEnabled = false,
                        NightUnoccupiedCutOffMinutes = 5
                    };

                    // Runs after the initializer and drops whatever the setters above put in
                    // ChangedProperties. The default therefore starts with that collection empty.
                    defaultProfile.ChangedProperties.Clear();
                }

                return defaultProfile;
            }
        }
    }
}
