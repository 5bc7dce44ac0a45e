/*
 * A logout control exposes a bindable LogoutCommand and a UserRole string to whatever page hosts
 * it. In this code-behind, a button click only makes the button text blink briefly; the command is
 * never invoked here.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CYRORIOLogout : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// OneWay means a bound source, such as a view model, supplies the command and the control
        /// never writes it back; it is null until bound or set.
        /// </summary>
        public static BindableProperty LogoutCommandProperty = BindableProperty.Create(
                    propertyName: "LogoutCommand",
                    returnType: typeof(ICommand),
                    declaringType: typeof(CYRORIOLogout),
                    defaultValue: default(ICommand),
                    defaultBindingMode: BindingMode.OneWay);

        public ICommand LogoutCommand
        {
            get { return (ICommand)GetValue(LogoutCommandProperty); }
            set { SetValue(LogoutCommandProperty, value); }
        }

        /// <summary>
        /// Reads "Admin" when nothing is bound or set.
        /// </summary>
        public static BindableProperty UserRoleProperty = BindableProperty.Create(
                    propertyName: "UserRole",
                    returnType: typeof(string),
                    declaringType: typeof(CYRORIOLogout),
                    defaultValue: "Admin",
                    defaultBindingMode: BindingMode.OneWay);

        public string UserRole
        {
            get { return (string)GetValue(UserRoleProperty); }
            set { SetValue(UserRoleProperty, value); }
        }

        #endregion
        public CYRORIOLogout()
        {
            // Must run before any click so LogoutButton exists when StartAnimation reads it.
            InitializeComponent();
        }

        private void LogoutButton_Clicked(object sender, EventArgs e)
        {

            StartAnimation();
        }


        /// <summary>
        /// Declared async void, so the click handler returns at once and nothing awaits the blink.
        /// </summary>
        async void StartAnimation()
        {
            // Keep the current color so the label returns to it after the 120 ms blink; a tap
            // during a blink starts none.
            if (LogoutButton.TextColor == Color.Transparent)
                return;
            Color previousLogoutButtonColor = LogoutButton.TextColor;
            LogoutButton.TextColor = Color.Transparent;
            // Awaiting frees the UI thread during the delay; the restore then continues on the
            // captured UI context.
            await System.Threading.Tasks.Task.Delay(120);
            LogoutButton.TextColor = previousLogoutButtonColor;
        }


    }
}
