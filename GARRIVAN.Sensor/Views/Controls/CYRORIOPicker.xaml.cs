/*
 * Shows a selected value and an icon in two labels and opens ThePicker when OpenPickerButton is
 * clicked. Changes to the bindable properties reach the labels through static callbacks:
 * SelectedItem goes to PickerNameLabel and Icon goes to PickerIconLabel. On a click, both labels
 * are made transparent, ThePicker is focused, and the labels get their colors back after a
 * platform-dependent delay.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CYRORIOPicker : ContentView
    {
        /// <summary>
        /// Two-way by default, so a binding that names no mode also writes the control's value back
        /// to its source.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
            "SelectedItem", typeof(object),
            typeof(CYRORIOPicker), default(object), BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public static BindableProperty IconProperty = BindableProperty.Create(
            "Icon", typeof(string),
            typeof(CYRORIOPicker), "", BindingMode.OneWay, propertyChanged: OnIconChanged);

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource", typeof(IEnumerable<object>),
            typeof(CYRORIOPicker), default(IEnumerable<object>), BindingMode.TwoWay, propertyChanged: default);

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        static void OnIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cyrorioPicker = bindable as CYRORIOPicker;
            if (cyrorioPicker != null)
            {
                var iconLabel = cyrorioPicker.PickerIconLabel;
                // A null icon sets the label text to null rather than throwing.
                iconLabel.Text = newValue?.ToString();
            }
        }

        static void OnSelectedItemChanged (BindableObject bindable, object oldValue, object newValue)
        {
            var cyrorioPicker = bindable as CYRORIOPicker;
            if (cyrorioPicker != null)
            {
                var nameLabel = cyrorioPicker.PickerNameLabel;
                // Null becomes the empty string so that ToString cannot throw, and clearing the
                // selection blanks the label.
                if (newValue == null)
                    newValue = "";
                nameLabel.Text = newValue.ToString();
            }
        }

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public CYRORIOPicker()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, because the button only exists once the XAML
            // is loaded.
            OpenPickerButton.Clicked += OpenPickerButton_Clicked;
        }

        private void OpenPickerButton_Clicked(object sender, EventArgs e)
        {
            // StartAnimation runs synchronously until its await, so the labels are already
            // transparent when ThePicker gets focus.
            StartAnimation();
            ThePicker.Focus();
        }

        private async void StartAnimation()
        {
            // The current colors are kept so they can be restored after the delay, rather than
            // reset to a fixed color.
            var pickerNameLabelprevColor = PickerNameLabel.TextColor;
            var pickerIconLabelprevColor = PickerIconLabel.TextColor;
            PickerNameLabel.TextColor = Color.Transparent;
            PickerIconLabel.TextColor = Color.Transparent;
            int deviceDelaySetting = 0;
            switch(Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    deviceDelaySetting = 240;
                    break;
                case Xamarin.Forms.Device.Android:
                    deviceDelaySetting = 30;
                    break;
                // Other platforms keep a delay of 0, so the labels get their colors back almost at
                // once.
                default:
                    break;
            }
            await Task.Delay(deviceDelaySetting);
            PickerNameLabel.TextColor = pickerNameLabelprevColor;
            PickerIconLabel.TextColor = pickerIconLabelprevColor;
        }
    }
}
