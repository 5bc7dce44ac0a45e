/*
 * Edits the connected sensor's profile and writes it back to the sensor. The constructor takes the
 * device from the sensor service and, when continuous dimming is off, fills in fixed day and night
 * values without recording them as changes. Each property command opens a settings page and passes
 * it the same Profile object. OnNavigatedTo puts in place any profile handed back and subscribes
 * to its PropertyChanged, which re-raises ConnectedDevice. Upload sends any name change, then the
 * profile, then two data requests; only when all of them succeed does it clear the change list and
 * go back with the jobsite.
 */
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceConfigurationPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        IProfileService profileService;
        /// <summary>
        /// Set once from SensorService.Device in the constructor; the methods below assume that it
        /// and its Profile are present.
        /// </summary>
        DiscoveredDevice device;
        /// <summary>
        /// Filled only when a navigation brings a Jobsite parameter; Upload passes it back when it
        /// is present.
        /// </summary>
        Jobsite jobsite;
        ISensorService sensorService;
        /// <summary>
        /// Toggled by EnableNameEditing: false means the next tap opens the name field, and true
        /// means the next tap sends the name.
        /// </summary>
        bool isNameEditable;
        public DiscoveredDevice ConnectedDevice
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }
        public Jobsite Jobsite
        {
            get { return jobsite; }
            set { SetProperty(ref jobsite, value); }
        }
        public ISensorService SensorService
        {
            get { return sensorService; }
            set { SetProperty(ref sensorService, value); }
        }
        public bool IsNameEditable
        {
            get { return isNameEditable; }
            set { SetProperty(ref isNameEditable, value); }
        }
        /// <summary>
        /// Each read of a command property builds a new Command; the commands hold no state of
        /// their own.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return new Command(async () => { await SaveTapped(); }); }
        }
        public ICommand UploadCommand
        {
            get { return new Command(async () => { await Upload(); }); }
        }
        public ICommand EnableNameEditingCommand
        {
            get { return new Command(async () => { await EnableNameEditing(); }); }
        }
        /// <summary>
        /// Each property command below opens one settings page; the FDP, DALI and 10V variants
        /// differ only in the page they open.
        /// </summary>
        public ICommand HighModeFDPCommand
        {
            get { return new Command(async () => { await HighModeFDPProperty(); }); }
        }
        public ICommand HighModeCommand
        {
            get { return new Command(async () => { await HighModeProperty(); }); }
        }
        public ICommand LowModeCommand
        {
            get { return new Command(async () => { await LowModeProperty(); }); }
        }
        public ICommand LowModeFDPCommand
        {
            get { return new Command(async () => { await LowModeFDPProperty(); }); }
        }
        public ICommand TimeDelayCommand
        {
            get { return new Command(async () => { await TimeDelayProperty(); }); }
        }
        public ICommand TimeDelayDALICommand
        {
            get { return new Command(async () => { await TimeDelayDALIProperty(); }); }
        }
        public ICommand TimeDelay10VCommand
        {
            get { return new Command(async () => { await TimeDelay10VProperty(); }); }
        }
        public ICommand CutOffCommand
        {
            get { return new Command(async () => { await CutOffProperty(); }); }
        }
        public ICommand SensitivityCommand
        {
            get { return new Command(async () => { await SensitivityProperty(); }); }
        }
        public ICommand HoldOffCommand
        {
            get { return new Command(async () => { await HoldOffProperty(); }); }
        }
        public ICommand RampUpCommand
        {
            get { return new Command(async () => { await RampUpProperty(); }); }
        }
        public ICommand FadeDownCommand
        {
            get { return new Command(async () => { await FadeDownProperty(); }); }
        }
        public ICommand PhotoCellCommand
        {
            get { return new Command(async () => { await PhotoCellProperty(); }); }
        }
        public ICommand FadeTimeCommand
        {
            get { return new Command(async () => { await FadeTimeProperty(); }); }
        }
        public ICommand FadeRateCommand
        {
            get { return new Command(async () => { await FadeRateProperty(); }); }
        }
        /// <summary>
        /// Day and night commands share four pages and tell them apart by the IsDay parameter.
        /// </summary>
        public ICommand DayOccupiedTargetCommand
        {
            get { return new Command(async () => { await DayOccupiedTarget(); }); }
        }
        public ICommand DayOccupiedTimeDelayCommand
        {
            get { return new Command(async () => { await DayOccupiedTimeDelay(); }); }
        }
        public ICommand DayUnoccupiedTargetCommand
        {
            get { return new Command(async () => { await DayUnoccupiedTarget(); }); }
        }
        public ICommand DayUnoccupiedCutOffCommand
        {
            get { return new Command(async () => { await DayUnoccupiedCutOff(); }); }
        }
        public ICommand NightOccupiedTargetCommand
        {
            get { return new Command(async () => { await NightOccupiedTarget(); }); }
        }
        public ICommand NightOccupiedTimeDelayCommand
        {
            get { return new Command(async () => { await NightOccupiedTimeDelay(); }); }
        }
        public ICommand NightUnoccupiedTargetCommand
        {
            get { return new Command(async () => { await NightUnoccupiedTarget(); }); }
        }
        public ICommand NightUnoccupiedCutOffCommand
        {
            get { return new Command(async () => { await NightUnoccupiedCutOff(); }); }
        }

        public DeviceConfigurationPageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager, IProfileService profileService)
            : base(navigationService, popupService, translateManager)
        {
            this.profileService = profileService;
            SensorService = sensor;
            ConnectedDevice = SensorService.Device;
            // The profile name starts as the device's current name, so Upload sees no difference
            // until the user edits it.
            ConnectedDevice.Profile.Name = ConnectedDevice.Name;
            // Only a profile with continuous dimming off gets the fixed day and night values
            // below.
            if (!ConnectedDevice.Profile.ContinuousDimmingEnabled)
            {
                // Records the length of the change list so the entries for the default assignments
                // can be trimmed off afterwards.
                int oldChangeCount = ConnectedDevice.Profile.ChangedProperties.Count;
                ConnectedDevice.Profile.ContinuousDimmingEnabled = false;
                // Day and night both get a target of 30, a time delay of 5 and a fixed unoccupied
                // level of 1, with the light-level and cut-off options off.
                ConnectedDevice.Profile.DayOccupiedTarget = 30;
                ConnectedDevice.Profile.DayOccupiedTimeDelay = 5;
                ConnectedDevice.Profile.DayUnoccupiedTargetLightLevelEnabled = false;
                ConnectedDevice.Profile.DayUnoccupiedTargetFixedLevel = 1;
                ConnectedDevice.Profile.DayUnoccupiedCutOffEnabled = false;

                ConnectedDevice.Profile.NightOccupiedTarget = 30;
                ConnectedDevice.Profile.NightOccupiedTimeDelay = 5;
                ConnectedDevice.Profile.NightUnoccupiedTargetLightLevelEnabled = false;
                ConnectedDevice.Profile.NightUnoccupiedTargetFixedLevel = 1;
                ConnectedDevice.Profile.NightUnoccupiedCutOffEnabled = false;
                // Keeping only the first oldChangeCount entries drops anything the setters above
                // appended, so these defaults are not counted as user edits; if the list grew from
                // 2 to 13 entries, Take(2) keeps the original 2.
                ConnectedDevice.Profile.ChangedProperties = ConnectedDevice.Profile.ChangedProperties.Take(oldChangeCount).ToList();
            }
        }
        /// <summary>
        /// The first tap opens the name field; the second trims the name, sends it to the sensor
        /// and closes the field.
        /// </summary>
        async Task EnableNameEditing()
        {
            // A blank name is never sent; the device's current name is put back and the editing
            // state stays as it was.
            if (String.IsNullOrWhiteSpace(ConnectedDevice.Profile.Name))
            {
                ConnectedDevice.Profile.Name = ConnectedDevice.Name;
                await PopupService.ShowAlertAsync(new Alert() { Title = TranslateManager.Translate("DeviceName"), Message = TranslateManager.Translate("DeviceNameEmptyAlert"), CancelText = TranslateManager.Translate("Done") });
                return;
            }
            // Only the closing tap writes the name to the sensor.
            if (IsNameEditable)
            {
                // Names longer than 11 characters are cut, e.g. "Hallway Sensor 2" (16 characters)
                // becomes "Hallway Sen".
                if (ConnectedDevice.Profile.Name.Length > 11)
                    ConnectedDevice.Profile.Name = ConnectedDevice.Profile.Name.Substring(0, 11);
                // The old name is kept so the catch block can restore it.
                var name = ConnectedDevice.Name;
                // The device name is set before the call and restored on failure, so after a
                // success the device and profile names agree when Upload compares them.
                ConnectedDevice.Name = ConnectedDevice.Profile.Name;
                try
                {
                    await SensorService.ChangeName(ConnectedDevice.Name);
                }
                catch (Exception)
                {
                    // The sensor keeps its name, and the field stays open to try again.
                    ConnectedDevice.Name = name;
                    await PopupService.ShowErrorAsync(new Error() { Message = TranslateManager.Translate("ChangeNameFail") });
                    return;
                }
                // Notifies on the whole device so views bound through ConnectedDevice read its new
                // Name again.
                RaisePropertyChanged("ConnectedDevice");
            }
            // Reached when the field opens, or after the name was sent successfully.
            IsNameEditable = !IsNameEditable;
        }
        /// <summary>
        /// Passes the device and its profile type to the new-profile page; nothing is uploaded
        /// here.
        /// </summary>
        async Task SaveTapped()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Device", ConnectedDevice);
            parameters.Add("ProfileType", ConnectedDevice.ProfileType);
            await NavigationService.NavigateAsync("DeviceNewProfilePage", parameters);
        }
        async Task Upload() //send profile parameters to sensor
        {
            // Without continuous dimming support the user sees a warning, but the upload still
            // goes ahead, with CDSupport passed to UploadProfile.
            if (!ConnectedDevice.CDSupport)
                await PopupService.ShowAlertAsync(new Alert() { Title = TranslateManager.Translate("ContinuousDimming"), Message = TranslateManager.Translate("CDNoSupportMessage"), CancelText = TranslateManager.Translate("Done") });
            // After a successful upload this stays true until OnNavigatedFrom resets it; the
            // failure path resets it itself.
            IsActivity = true;

            try
            {
                // The name is sent when it is marked as changed or when the profile name differs
                // from the device name, such as a name typed while the field is still open.
                if (ConnectedDevice.Profile.ChangedProperties.Contains("Name") || !ConnectedDevice.Name.Equals(ConnectedDevice.Profile.Name))
                {
                    // The device name is updated only after the sensor has accepted the new name.
                    await SensorService.ChangeName(ConnectedDevice.Profile.Name);
                    ConnectedDevice.Name = ConnectedDevice.Profile.Name;
                }
                // The profile is sent before the data requests; an exception from any call skips
                // the remaining ones and goes to the catch block.
                await SensorService.UploadProfile(ConnectedDevice.Profile, ConnectedDevice.CDSupport);
                // Load and light sensor levels are requested after the upload so the device state
                // reflects the new profile.
                await SensorService.RequestData(SensorBLEMessageID.LoadLevel);
                await SensorService.RequestData(SensorBLEMessageID.LightSensorLevel);
            }
            catch (Exception)
            {
                // ChangedProperties is left as it is, so a retry sends the same changes.
                await PopupService.ShowErrorAsync(new Error() { Message = TranslateManager.Translate("UploadProfileFail") });
                IsActivity = false;
                return;
            }
            NavigationParameters parameters = new NavigationParameters();
            // A jobsite is passed back only if one was received.
            if (Jobsite != null)
                parameters.Add("Jobsite", Jobsite);
            // Cleared only after every step has succeeded, just before leaving the page.
            ConnectedDevice.Profile.ChangedProperties.Clear();
            await NavigationService.GoBackAsync(parameters);
        }
        /// <summary>
        /// The two High mode pages get ShowTestLevel; the other property pages do not.
        /// </summary>
        async Task HighModeProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            // The page receives this same Profile object, and a profile it hands back is put in
            // place by OnNavigatedTo.
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            parameters.Add("ShowTestLevel", true);
            await NavigationService.NavigateAsync("HighModePropertyPage", parameters);
        }
        async Task HighModeFDPProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            parameters.Add("ShowTestLevel", true);
            await NavigationService.NavigateAsync("HighModePropertyPageFDP", parameters);
        }
        async Task LowModeProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("LowModePropertyPage", parameters);
        }
        async Task LowModeFDPProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("LowModePropertyPageFDP", parameters);
        }
        async Task TimeDelayProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("TimeDelayPropertyPage", parameters);
        }
        async Task TimeDelayDALIProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("TimeDelayDALIPropertyPage", parameters);
        }
        async Task TimeDelay10VProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("TimeDelay10VPropertyPage", parameters);
        }
        async Task CutOffProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("CutOffPropertyPage", parameters);
        }
        async Task SensitivityProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("SensitivityPropertyPage", parameters);
        }
        async Task HoldOffProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("HoldOffPropertyPage", parameters);
        }
        async Task RampUpProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("RampUpPropertyPage", parameters);
        }
        async Task FadeDownProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("FadeDownPropertyPage", parameters);
        }
        async Task PhotoCellProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("PhotoCellPropertyPage", parameters);
        }
        async Task FadeTimeProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("FadeTimePropertyPage", parameters);
        }
        async Task FadeRateProperty()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice?.Profile);
            parameters.Add("Title", ConnectedDevice.Name);
            await NavigationService.NavigateAsync("FadeRatePropertyPage", parameters);
        }
        /// <summary>
        /// IsDay true selects the day settings; the Night methods open the same page with false.
        /// </summary>
        async Task DayOccupiedTarget()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", true);
            await NavigationService.NavigateAsync("OccupiedTargetPage", parameters);
        }
        async Task DayOccupiedTimeDelay()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", true);
            await NavigationService.NavigateAsync("OccupiedTimeDelayPage", parameters);
        }
        async Task DayUnoccupiedTarget()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", true);
            await NavigationService.NavigateAsync("UnoccupiedTargetPage", parameters);
        }
        async Task DayUnoccupiedCutOff()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", true);
            await NavigationService.NavigateAsync("UnoccupiedCutOffPage", parameters);
        }

        async Task NightOccupiedTarget()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", false);
            await NavigationService.NavigateAsync("OccupiedTargetPage", parameters);
        }
        async Task NightOccupiedTimeDelay()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", false);
            await NavigationService.NavigateAsync("OccupiedTimeDelayPage", parameters);
        }
        async Task NightUnoccupiedTarget()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", false);
            await NavigationService.NavigateAsync("UnoccupiedTargetPage", parameters);
        }
        async Task NightUnoccupiedCutOff()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Profile", ConnectedDevice.Profile);
            parameters.Add("IsDay", false);
            await NavigationService.NavigateAsync("UnoccupiedCutOffPage", parameters);
        }
        /// <summary>
        /// Any profile property change re-raises ConnectedDevice, so bindings that go through
        /// ConnectedDevice.Profile refresh.
        /// </summary>
        void Profile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ConnectedDevice");
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Clears the busy flag that a successful Upload leaves on.
            IsActivity = false;
            // Detaches from the profile currently held, which is the one OnNavigatedTo attached
            // to, since only OnNavigatedTo replaces it here.
            ConnectedDevice.Profile.PropertyChanged -= Profile_PropertyChanged;
        }
        /// <summary>
        /// The handler is attached to the profile held once a returned profile has replaced it.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The busy flag covers the reading of the incoming parameters.
            IsActivity = true;
            // Jobsite is overwritten only when the parameter is present, so one from an earlier
            // visit is kept.
            if (parameters.ContainsKey("Jobsite"))
                Jobsite = parameters.GetValue<Jobsite>("Jobsite");
            if (parameters.ContainsKey("Profile"))
            {
                // A returned profile replaces the device's profile.
                ConnectedDevice.Profile = parameters.GetValue<Profile>("Profile");
                // Raised so views read the device's new Profile.
                RaisePropertyChanged("ConnectedDevice");
            }
            // Attached on every arrival; the detach in OnNavigatedFrom keeps this to one
            // subscription per visit.
            ConnectedDevice.Profile.PropertyChanged += Profile_PropertyChanged;
            IsActivity = false;
        }
    }
}
