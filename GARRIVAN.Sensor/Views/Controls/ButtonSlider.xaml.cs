/*
 * Wraps a slider between Less and More buttons as a reusable view whose value, range and three
 * commands are set through bindable properties. When the slider moves, the handler refreshes which
 * buttons are enabled and then passes the slider's current value to SliderChangedCommand. The
 * buttons only run their own commands with a null parameter. Button state comes from comparing a
 * value with SliderMinimum and SliderMaximum, and at either limit the code also writes the inner
 * slider's limit back into SliderValue.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace GARRIVAN.Sensor.Views.Controls
{
    public partial class ButtonSlider : ContentView
    {
        /// <summary>
        /// The default of -1.0 is the same value UpdateButtons treats as "not given", and it lies
        /// below the default minimum of 0.0, so the constructor's first UpdateButtons call lands in
        /// the at-minimum branch.
        /// </summary>
        public static BindableProperty SliderValueProperty = BindableProperty.Create(propertyName: nameof(SliderValue),
                                               returnType: typeof(double),
                                               declaringType: typeof(ButtonSlider),
                                               defaultValue: -1.0,
                                               defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Receives the inner slider's Value as its parameter after each change.
        /// </summary>
        public static BindableProperty SliderChangedCommandProperty = BindableProperty.Create(propertyName: nameof(SliderChangedCommand),
                                       returnType: typeof(ICommand),
                                       declaringType: typeof(ButtonSlider),
                                       defaultValue: null,
                                       defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// No property-changed callback is registered here or for the maximum, so changing either
        /// limit does not re-evaluate the buttons until the slider next moves.
        /// </summary>
        public static BindableProperty SliderMinimumProperty = BindableProperty.Create(propertyName: nameof(SliderMinimum),
                                              returnType: typeof(double),
                                              declaringType: typeof(ButtonSlider),
                                              defaultValue: 0.0,
                                              defaultBindingMode: BindingMode.OneWay);

        public static BindableProperty SliderMaximumProperty = BindableProperty.Create(propertyName: nameof(SliderMaximum),
                                              returnType: typeof(double),
                                              declaringType: typeof(ButtonSlider),
                                              defaultValue: 10.0,
                                              defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Both Less and More commands run with a null parameter, and clicking them does not move
        /// the slider from within this view.
        /// </summary>
        public static BindableProperty LessCommandProperty = BindableProperty.Create(propertyName: nameof(LessCommand),
                                               returnType: typeof(ICommand),
                                               declaringType: typeof(ButtonSlider),
                                               defaultValue: null,
                                               defaultBindingMode: BindingMode.OneWay);

        public static BindableProperty MoreCommandProperty = BindableProperty.Create(propertyName: nameof(MoreCommand),
                                                returnType: typeof(ICommand),
                                                declaringType: typeof(ButtonSlider),
                                                defaultValue: null,
                                                defaultBindingMode: BindingMode.OneWay);

        public double SliderValue
        {
            get => (double)GetValue(SliderValueProperty);
            set => SetValue(SliderValueProperty, value);
        }

        public ICommand SliderChangedCommand
        {
            get => (ICommand)GetValue(SliderChangedCommandProperty);
            set => SetValue(SliderChangedCommandProperty, value);
        }

        public double SliderMinimum
        {
            get => (double)GetValue(SliderMinimumProperty);
            set => SetValue(SliderMinimumProperty, value);
        }

        public double SliderMaximum
        {
            get => (double)GetValue(SliderMaximumProperty);
            set => SetValue(SliderMaximumProperty, value);
        }

        public ICommand LessCommand
        {
            get => (ICommand)GetValue(LessCommandProperty);
            set => SetValue(LessCommandProperty, value);
        }

        public ICommand MoreCommand
        {
            get => (ICommand)GetValue(MoreCommandProperty);
            set => SetValue(MoreCommandProperty, value);
        }

        public ButtonSlider()
        {
            // Must run before UpdateButtons, which reads PropertySlider and the two buttons that
            // the XAML creates.
            InitializeComponent();

            UpdateButtons();
        }

        private void PropertySlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The button states are updated from the event's new value before the command runs.
            UpdateButtons(e.NewValue);
            SliderChangedCommand?.Execute(PropertySlider.Value);
        }

        private void LessButton_Clicked(object sender, EventArgs e)
        {
            LessCommand?.Execute(null);
        }

        private void MoreButton_Clicked(object sender, EventArgs e)
        {
            MoreCommand?.Execute(null);
        }

        private void UpdateButtons(double newValue = -1)
        {
            // -1 marks "no value passed", so a call without an argument falls back to the bound
            // SliderValue. For example, with SliderMinimum 0 and SliderMaximum 10, a new value of
            // 4 reaches the last branch and enables both buttons.
            double sliderValue = newValue == -1 ? SliderValue : newValue;

            // The limits are inclusive: a value equal to SliderMinimum already disables Less, and
            // one equal to SliderMaximum disables More.
            if (sliderValue <= SliderMinimum)
            {
                LessButton.IsEnabled = false;
                MoreButton.IsEnabled = true;
                // Snaps SliderValue to the inner slider's Minimum rather than to SliderMinimum.
                SliderValue = PropertySlider.Minimum;
            }
            else if (sliderValue >= SliderMaximum)
            {
                LessButton.IsEnabled = true;
                MoreButton.IsEnabled = false;
                // Likewise uses the inner slider's Maximum rather than SliderMaximum.
                SliderValue = PropertySlider.Maximum;
            }
            else
            {
                LessButton.IsEnabled = true;
                MoreButton.IsEnabled = true;
            }
        }
    }
}
