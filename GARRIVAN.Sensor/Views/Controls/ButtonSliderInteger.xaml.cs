/*
 * Wraps a slider between a "less" and a "more" button in an integer-valued control whose range,
 * value and commands are bindable properties. Moving the slider refreshes which buttons are
 * enabled and then reports the slider's value through SliderChangedCommand. Button clicks only run
 * LessCommand or MoreCommand with a null parameter, so a bound view model must change the value
 * itself. UpdateButtons holds the enable rules and, at either end of the range, writes the
 * slider's limit back into SliderValue.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    public partial class ButtonSliderInteger : ContentView
    {
        /// <summary>
        /// Defaults to -1, so a freshly built control starts below the default minimum of 0 until a
        /// binding supplies a value.
        /// </summary>
        public static BindableProperty SliderValueProperty =
            BindableProperty.Create(
                propertyName: "SliderValue",
                returnType: typeof(int),
                declaringType: typeof(ButtonSlider),
                defaultValue: -1,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty SliderChangedCommandProperty =
            BindableProperty.Create(
                propertyName: "SliderChangedCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(ButtonSlider),
                defaultValue: null,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty SliderMinimumProperty =
            BindableProperty.Create(
                propertyName: "SliderMinimum",
                returnType: typeof(int),
                declaringType: typeof(ButtonSlider),
                defaultValue: 0,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty SliderMaximumProperty =
            BindableProperty.Create(
                propertyName: "SliderMaximum",
                returnType: typeof(int),
                declaringType: typeof(ButtonSlider),
                defaultValue: 10,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Both button commands start as null, and the click handlers skip them until one is bound.
        /// </summary>
        public static BindableProperty LessCommandProperty =
            BindableProperty.Create(
                propertyName: "LessCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(ButtonSlider),
                defaultValue: null,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty MoreCommandProperty =
            BindableProperty.Create(
                propertyName: "MoreCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(ButtonSlider),
                defaultValue: null,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty IncrementProperty =
            BindableProperty.Create(
                propertyName: "Increment",
                returnType: typeof(int),
                declaringType: typeof(ButtonSliderInteger),
                defaultValue: 1,
                propertyChanged: null,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Reads the stored int through a cast and writes whatever double it is given back to the
        /// same property.
        /// </summary>
        public double SliderValue
        {
            get => (int)GetValue(SliderValueProperty);
            set => SetValue(SliderValueProperty, value);
        }
        public ICommand SliderChangedCommand
        {
            get => (ICommand)GetValue(SliderChangedCommandProperty);
            set => SetValue(SliderChangedCommandProperty, value);
        }
        public int SliderMinimum
        {
            get => (int)GetValue(SliderMinimumProperty);
            set => SetValue(SliderMinimumProperty, value);
        }
        public int SliderMaximum
        {
            get => (int)GetValue(SliderMaximumProperty);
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
        public int Increment
        {
            get => (int)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        /// <summary>
        /// UpdateButtons must follow InitializeComponent because it reads and sets the named
        /// buttons and slider. With the default SliderValue of -1 and SliderMinimum of 0, the Less
        /// button starts disabled.
        /// </summary>
        public ButtonSliderInteger()
        {
            InitializeComponent();
            UpdateButtons();
        }

        /// <summary>
        /// Buttons are refreshed before the command runs, so handlers see the control already in
        /// its new enabled state.
        /// </summary>
        private void PropertySlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            UpdateButtons(e.NewValue);

            SliderChangedCommand?.Execute(PropertySlider.Value);
        }

        /// <summary>
        /// Raises the command without a parameter; the slider value is not changed here.
        /// </summary>
        private void LessButton_Clicked(object sender, EventArgs e)
        {
            LessCommand?.Execute(null);
        }

        private void MoreButton_Clicked(object sender, EventArgs e)
        {
            MoreCommand?.Execute(null);
        }

        /// <summary>
        /// A newValue of -1 means "no value passed" and falls back to SliderValue, so a real slider
        /// value of exactly -1 is treated the same way.
        /// </summary>
        private void UpdateButtons(double newValue = -1)
        {
            var thisValue = newValue == -1 ? SliderValue : newValue;
            // At or below the minimum only "more" makes sense. For example, with a range of 0 to
            // 10 and a value of 0, Less is disabled and SliderValue snaps to the slider's Minimum.
            if (thisValue <= SliderMinimum)
            {
                LessButton.IsEnabled = false;
                MoreButton.IsEnabled = true;
                SliderValue = PropertySlider.Minimum;
                return;
            }

            // Mirrors the minimum case. With a value of 10 or more, More is disabled and
            // SliderValue takes the slider's Maximum.
            if (thisValue >= SliderMaximum)
            {
                LessButton.IsEnabled = true;
                MoreButton.IsEnabled = false;
                SliderValue = PropertySlider.Maximum;
                return;
            }

            // Strictly inside the range, both directions stay available.
            LessButton.IsEnabled = true;
            MoreButton.IsEnabled = true;
        }
    }
}
