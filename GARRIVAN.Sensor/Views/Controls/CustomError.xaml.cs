/*
 * Shows an error message in a popup with a cancel button. Setting the Message property writes its
 * value straight into the label. Tapping cancel closes every open popup and then awaits the
 * optional callback. Leaving through the back button or a background tap detaches the cancel
 * handler, and the callback does not run on those paths.
 */
using System;
using System.Threading.Tasks;
using GARRIVAN.Sensor.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomError : PopupPage
    {
        /// <summary>
        /// The default is an empty string. Each change is copied into MessageLabel by
        /// OnMessageChanged.
        /// </summary>
        public static BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(string), typeof(CustomError), "", propertyChanged: OnMessageChanged);

        public Func<Task> CancelCallback { get; set; }

        private static void OnMessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as CustomError;

            if (control != null)
            {
                control.MessageLabel.Text = (string)newValue;
            }
        }

        public string Message { get { return (string)GetValue(MessageProperty); } set { SetValue(MessageProperty, value); } }

        public CustomError()
        {
            InitializeComponent();

            CancelButton.Clicked += CancelButton_Clicked;
        }

        public CustomError(string message, Func<Task> cancelCallback)
        {
            InitializeComponent();

            CancelButton.Clicked += CancelButton_Clicked;

            // This runs after InitializeComponent because OnMessageChanged writes to MessageLabel,
            // which is only created there.
            Message = message;
            CancelCallback = cancelCallback;
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Detaching first means a second tap cannot pop the popups or run the callback again.
            CancelButton.Clicked -= CancelButton_Clicked;

            // All popups are closed before the callback runs.
            await PopupNavigation.Instance.PopAllAsync(true);

            if (CancelCallback != null)
            {
                await CancelCallback();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            CancelButton.Clicked -= CancelButton_Clicked;

            return false;
        }

        protected override bool OnBackgroundClicked()
        {
            // Detaching the handler here, as on back press, means the callback never runs after
            // the popup is dismissed this way.
            CancelButton.Clicked -= CancelButton_Clicked;

            return true;
        }
    }
}
