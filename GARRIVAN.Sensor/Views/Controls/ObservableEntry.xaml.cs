/*
 * Forwards text changes handled by Handle_TextChanged to a bindable command, so a view model can
 * react to typed text without subscribing to events.
 */
using GARRIVAN.Sensor.Extensions;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObservableEntry : ContentView
    {
        /// <summary>
        /// Defaults to null, and one-way binding means the control reads the command from its
        /// source but never writes one back.
        /// </summary>
        public static BindableProperty TextChangedCommandProperty = BindableProperty.Create(
            "TextChangedCommand",
            typeof(ICommand),
            typeof(ObservableEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
        );

        public ICommand TextChangedCommand
        {
            get => (ICommand)GetValue(TextChangedCommandProperty);
            set => SetValue(TextChangedCommandProperty, value);
        }

        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The new text is the command parameter; with no command bound, the null-conditional
            // call does nothing.
            TextChangedCommand?.Execute(e.NewTextValue);
        }

        public ObservableEntry()
        {
            InitializeComponent();
        }
    }
}
