/*
 * A reusable view for one discovered device, whose bindable properties carry values from bindings
 * into named elements of its XAML layout. DeviceName, IsRecentUpload and Icon each have a change
 * callback that writes the new value straight into a label, so the visible text or visibility
 * follows the binding. SignalStrength, IconCommand and ClickedCommand have no callback here and
 * only hold their values for whatever binds to them. The change callbacks touch elements that
 * exist only after the constructor has built the XAML tree.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscoveredDeviceCell : ContentView
    {
        #region Bindable Properties

        public static BindableProperty DeviceNameProperty =
            BindableProperty.Create(propertyName: nameof(DeviceName),
                                         returnType: typeof(string),
                                         declaringType: typeof(DiscoveredDeviceCell),
                                         defaultValue: string.Empty,
                                         defaultBindingMode: BindingMode.OneWay,
                                         propertyChanged: OnDeviceNamePropertyChanged);
        public string DeviceName
        {
            get => (string)GetValue(DeviceNameProperty);
            set => SetValue(DeviceNameProperty, value);
        }

        /// <summary>
        /// A null name is shown as an empty string rather than passed to the label, so setting
        /// DeviceName to null blanks the label.
        /// </summary>
        static void OnDeviceNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DiscoveredDeviceCell ddc)
                ddc.DeviceNameLabel.Text = newValue?.ToString() ?? string.Empty;
        }

        public static BindableProperty IsRecentUploadProperty =
            BindableProperty.Create(propertyName: nameof(IsRecentUpload),
                                     returnType: typeof(bool),
                                     declaringType: typeof(DiscoveredDeviceCell),
                                     defaultValue: null,
                                     defaultBindingMode: BindingMode.OneWay,
                                     propertyChanged: IsRecentUploadPropertyChanged);
        public bool IsRecentUpload
        {
            get => (bool)GetValue(IsRecentUploadProperty);
            set => SetValue(IsRecentUploadProperty, value);
        }

        /// <summary>
        /// The label's visibility follows the new flag directly: true shows RecentUploadLabel and
        /// false hides it.
        /// </summary>
        static void IsRecentUploadPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DiscoveredDeviceCell ddc)
                ddc.RecentUploadLabel.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// No change callback is registered, so a new value is stored and readable through
        /// bindings, but nothing in this class redraws on a change.
        /// </summary>
        public static BindableProperty SignalStrengthProperty =
            BindableProperty.Create(propertyName: nameof(SignalStrength),
                                         returnType: typeof(float),
                                         declaringType: typeof(DiscoveredDeviceCell),
                                         defaultValue: null);
        public float SignalStrength
        {
            get => (float)GetValue(SignalStrengthProperty);
            set => SetValue(SignalStrengthProperty, value);
        }

        public static BindableProperty IconProperty =
            BindableProperty.Create(propertyName: nameof(Icon),
                                         returnType: typeof(string),
                                         declaringType: typeof(DiscoveredDeviceCell),
                                         defaultValue: string.Empty,
                                         defaultBindingMode: BindingMode.OneWay,
                                         propertyChanged: OnIconChanged);
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// The icon value becomes the text of the element named Arrow, with null mapped to an empty
        /// string as for the device name.
        /// </summary>
        static void OnIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DiscoveredDeviceCell ddc)
                ddc.Arrow.Text = newValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Only stored here; this class never executes the command.
        /// </summary>
        public static BindableProperty IconCommandProperty =
            BindableProperty.Create(propertyName: nameof(IconCommand),
                                         returnType: typeof(ICommand),
                                         declaringType: typeof(DiscoveredDeviceCell),
                                         defaultValue: null);
        public ICommand IconCommand
        {
            get => (ICommand)GetValue(IconCommandProperty);
            set => SetValue(IconCommandProperty, value);
        }

        /// <summary>
        /// Like IconCommand, the class only stores this value and never calls it.
        /// </summary>
        public static BindableProperty ClickedCommandProperty =
            BindableProperty.Create(propertyName: nameof(ClickedCommand),
                                         returnType: typeof(ICommand),
                                         declaringType: typeof(DiscoveredDeviceCell),
                                         defaultValue: null);
        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }

        #endregion

        /// <summary>
        /// InitializeComponent creates DeviceNameLabel, RecentUploadLabel and Arrow, which the
        /// change callbacks write to when a property changes.
        /// </summary>
        public DiscoveredDeviceCell()
        {
            InitializeComponent();
        }
    }
}
