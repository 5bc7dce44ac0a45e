/*
 * Base class for a device's settings profile that tracks which settings have been edited. Each
 * property setter goes through SetProperty, which adds the property's name to ChangedProperties
 * the first time its value differs from the stored one and then raises PropertyChanged. The
 * constructor assigns a fresh Id, so every new profile starts with Id already recorded as changed.
 * Two profiles are equal when their Ids match, and the hash code is derived from Id alone to agree
 * with that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GARRIVAN.Sensor.Models
{
    public abstract class Profile : INotifyPropertyChanged
    {
        /// <summary>
        /// Each concrete profile supplies its own value; the base class declares no storage for it.
        /// </summary>
        public abstract string DefaultPassword { get; }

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

        private bool cutOffEnabled;
        public bool CutOffEnabled
        {
            get => cutOffEnabled;
            set => SetProperty(ref cutOffEnabled, value);
        }

        private int cutOffHours;
        public int CutOffHours
        {
            get => cutOffHours;
            set => SetProperty(ref cutOffHours, value);
        }

        private int cutOffMinutes;
        public int CutOffMinutes
        {
            get => cutOffMinutes;
            set => SetProperty(ref cutOffMinutes, value);
        }

        private bool fadeDownEnabled;
        public bool FadeDownEnabled
        {
            get => fadeDownEnabled;
            set => SetProperty(ref fadeDownEnabled, value);
        }

        private int fadeDown;
        public int FadeDown
        {
            get => fadeDown;
            set => SetProperty(ref fadeDown, value);
        }

        private double highMode;
        public double HighMode
        {
            get => highMode;
            set => SetProperty(ref highMode, value);
        }

        private bool holdOffEnabled;
        public bool HoldOffEnabled
        {
            get => holdOffEnabled;
            set => SetProperty(ref holdOffEnabled, value);
        }

        private bool holdOffAutoDisabled;
        public bool HoldOffAutoDisabled
        {
            get => holdOffAutoDisabled;
            set => SetProperty(ref holdOffAutoDisabled, value);
        }

        private int holdOff;
        public int HoldOff
        {
            get => holdOff;
            set => SetProperty(ref holdOff, value);
        }

        private bool lowModeEnabled;
        public bool LowModeEnabled
        {
            get => lowModeEnabled;
            set => SetProperty(ref lowModeEnabled, value);
        }

        private double lowMode;
        public double LowMode
        {
            get => lowMode;
            set => SetProperty(ref lowMode, value);
        }

        private bool photoCellEnabled;
        public bool PhotoCellEnabled
        {
            get => photoCellEnabled;
            set => SetProperty(ref photoCellEnabled, value);
        }

        private int photoCell;
        public int PhotoCell
        {
            get => photoCell;
            set => SetProperty(ref photoCell, value);
        }

        private bool rampUpEnabled;
        public bool RampUpEnabled
        {
            get => rampUpEnabled;
            set => SetProperty(ref rampUpEnabled, value);
        }

        private int rampUp;
        public int RampUp
        {
            get => rampUp;
            set => SetProperty(ref rampUp, value);
        }

        private Sensitivity sensitivity;
        public Sensitivity Sensitivity
        {
            get => sensitivity;
            set => SetProperty(ref sensitivity, value);
        }

        private double timeDelay;
        public double TimeDelay
        {
            get => timeDelay;
            set => SetProperty(ref timeDelay, value);
        }

        // Continous Dimming Profile Values

        private bool continuousDimmingEnabled;
        /// <summary>
        /// The day and night settings below mirror each other field for field. Each has an occupied
        /// target and time delay, an unoccupied target light level with its own enable flag, an
        /// unoccupied fixed level, and an unoccupied cut-off with an enable flag and minutes.
        /// </summary>
        public bool ContinuousDimmingEnabled
        {
            get => continuousDimmingEnabled;
            set => SetProperty(ref continuousDimmingEnabled, value);
        }

        private int dayOccupiedTarget;
        public int DayOccupiedTarget
        {
            get => dayOccupiedTarget;
            set => SetProperty(ref dayOccupiedTarget, value);
        }

        private int dayOccupiedTimeDelay;
        public int DayOccupiedTimeDelay
        {
            get => dayOccupiedTimeDelay;
            set => SetProperty(ref dayOccupiedTimeDelay, value);
        }

        private bool dayUnoccupiedTargetLightLevelEnabled;
        public bool DayUnoccupiedTargetLightLevelEnabled
        {
            get => dayUnoccupiedTargetLightLevelEnabled;
            set => SetProperty(ref dayUnoccupiedTargetLightLevelEnabled, value);
        }

        private int dayUnoccupiedTargetLightLevel;
        public int DayUnoccupiedTargetLightLevel
        {
            get => dayUnoccupiedTargetLightLevel;
            set => SetProperty(ref dayUnoccupiedTargetLightLevel, value);
        }

        private double dayUnoccupiedTargetFixedLevel;
        public double DayUnoccupiedTargetFixedLevel
        {
            get => dayUnoccupiedTargetFixedLevel;
            set => SetProperty(ref dayUnoccupiedTargetFixedLevel, value);
        }

        private bool dayUnoccupiedCutOffEnabled;
        public bool DayUnoccupiedCutOffEnabled
        {
            get => dayUnoccupiedCutOffEnabled;
            set => SetProperty(ref dayUnoccupiedCutOffEnabled, value);
        }

        private int dayUnoccupiedCutOffMinutes;
        public int DayUnoccupiedCutOffMinutes
        {
            get => dayUnoccupiedCutOffMinutes;
            set => SetProperty(ref dayUnoccupiedCutOffMinutes, value);
        }

        private int nightOccupiedTarget;
        public int NightOccupiedTarget
        {
            get => nightOccupiedTarget;
            set => SetProperty(ref nightOccupiedTarget, value);
        }

        private int nightOccupiedTimeDelay;
        public int NightOccupiedTimeDelay
        {
            get => nightOccupiedTimeDelay;
            set => SetProperty(ref nightOccupiedTimeDelay, value);
        }

        private bool nightUnoccupiedTargetLightLevelEnabled;
        public bool NightUnoccupiedTargetLightLevelEnabled
        {
            get => nightUnoccupiedTargetLightLevelEnabled;
            set => SetProperty(ref nightUnoccupiedTargetLightLevelEnabled, value);
        }

        private int nightUnoccupiedTargetLightLevel;
        public int NightUnoccupiedTargetLightLevel
        {
            get => nightUnoccupiedTargetLightLevel;
            set => SetProperty(ref nightUnoccupiedTargetLightLevel, value);
        }

        private double nightUnoccupiedTargetFixedLevel;
        public double NightUnoccupiedTargetFixedLevel
        {
            get => nightUnoccupiedTargetFixedLevel;
            set => SetProperty(ref nightUnoccupiedTargetFixedLevel, value);
        }

        private bool nightUnoccupiedCutOffEnabled;
        public bool NightUnoccupiedCutOffEnabled
        {
            get => nightUnoccupiedCutOffEnabled;
            set => SetProperty(ref nightUnoccupiedCutOffEnabled, value);
        }

        private int nightUnoccupiedCutOffMinutes;
        public int NightUnoccupiedCutOffMinutes
        {
            get => nightUnoccupiedCutOffMinutes;
            set => SetProperty(ref nightUnoccupiedCutOffMinutes, value);
        }

        // Change Tracking

        private ICollection<string> changedProperties = new List<string>();
        /// <summary>
        /// Holds the names of properties set to a new value since construction or since this
        /// collection was last replaced. A property set back to its earlier value stays listed.
        /// Assigning a new collection, for example an empty list, clears it, and that assignment is
        /// not itself recorded.
        /// </summary>
        public ICollection<string> ChangedProperties
        {
            get => changedProperties;
            set => SetProperty(ref changedProperties, value);
        }

        /// <summary>
        /// Field initializers, including the empty ChangedProperties list, run before this body, so
        /// the Add inside SetProperty has a list to use. Id is still Guid.Empty at this point, so a
        /// new Guid is assigned. Because the new Guid differs from Empty, ChangedProperties holds
        /// "Id" once construction ends.
        /// </summary>
        public Profile()
        {
            if (this.Id == Guid.Empty)
            {
                this.Id = Guid.NewGuid();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T storage, T value, [CallerMemberName]string propertyName = null)
        {
            // Counts as a change when either side is non-null and not equal to the other; two
            // nulls count as unchanged. Value types are never null, so for them this is a plain
            // Equals check. For example, setting CutOffHours from 0 to 2 is recorded, and setting
            // 2 again is not.
            if ((storage != null && !storage.Equals(value)) || value != null && !value.Equals(storage))
            {
                // Contains keeps each name listed once. The ChangedProperties property itself is
                // excluded so that replacing the list does not add its own name.
                if (!ChangedProperties.Contains(propertyName) && !propertyName.Equals(nameof(ChangedProperties)))
                {
                    ChangedProperties.Add(propertyName);
                }
            }

            // The assignment and the notification happen whether or not the value changed, so
            // setting an equal value still raises PropertyChanged.
            storage = value;
            OnPropertyChanged(propertyName);
        }

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Identity rests on Id alone, so two profiles with different settings but the same Id are
        /// equal. A null or non-Profile argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Profile profile)
            {
                if (this.Id.Equals(profile.Id))
                    return true;
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Uses only Id so that equal profiles hash the same. Changing Id on a profile held in
            // a hash-based collection would leave it filed under the old hash.
            return 2108858624 + EqualityComparer<Guid>.Default.GetHashCode(this.Id);
        }
    }
}
