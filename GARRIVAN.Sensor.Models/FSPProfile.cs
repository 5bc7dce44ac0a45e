/*
 * Profile subclass for FSP devices that adds no settings of its own and only supplies a default
 * password and a shared default profile. DefaultProfile builds one instance on first read, using
 * the inherited HighMode, LowMode and single TimeDelay rather than the FDP-specific fields. It
 * then empties ChangedProperties, so the factory values do not show as pending changes, and later
 * reads return that same object.
 */
namespace GARRIVAN.Sensor.Models
{
    public class FSPProfile : Profile
    {
        private string defaultPassword = "FSP123";

        public override string DefaultPassword => defaultPassword;

        private static FSPProfile defaultProfile;

        public static FSPProfile DefaultProfile
        {
            get
            {
                // The initializer runs only on the first read. Cut-off, photocell and daylight
                // settings match the FDP default, while high mode is 9, low mode 1 and the time
                // delay 5.
                if (defaultProfile == null)
                {
                    defaultProfile = new FSPProfile
                    {
                        Name = string.Empty,
                        CutOffEnabled = true,
                        CutOffHours = 1,
                        CutOffMinutes = 0,
                        FadeDownEnabled = false,
                        FadeDown = 10,
                        HighMode = 9,
                        HoldOffEnabled = false,
                        HoldOffAutoDisabled = false,
                        HoldOff = 10,
                        LowModeEnabled = true,
                        LowMode = 1,
                        PhotoCellEnabled = false,
                        PhotoCell = 10,
                        RampUpEnabled = false,
                        RampUp = 10,
                        Sensitivity = Sensitivity.High,
                        TimeDelay = 5,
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

                    defaultProfile.ChangedProperties.Clear();
                }

                return defaultProfile;
            }
        }
    }
}
