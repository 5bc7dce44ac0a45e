/*
 * A reusable Xamarin.Forms view that shows a title, a content text and a font size through three
 * bindable properties. Each property has a static change callback that copies the new value
 * straight onto a named child element built from the XAML. The children change only when a
 * property's value changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceInfoLabel : ContentView
    {
        /// <summary>
        /// Forms runs the callback only when the stored value changes, so the empty-string default
        /// is never copied over; TitleLabel keeps its XAML text until a different title is set.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DeviceInfoLabel), "", propertyChanged: OnTitleChanged);
        public static BindableProperty LabelContentProperty = BindableProperty.Create(nameof(LabelContent), typeof(string), typeof(DeviceInfoLabel), "", propertyChanged: OnContentChanged);
        /// <summary>
        /// The 18.0 default likewise never reaches DeviceLabel; its size changes only once another
        /// value is assigned.
        /// </summary>
        public static BindableProperty LabelFontSizeProperty = BindableProperty.Create(nameof(LabelFontSize), typeof(double), typeof(DeviceInfoLabel), 18.0, propertyChanged: OnLabelFontSizeChanged);

        public DeviceInfoLabel()
        {
            // Builds TitleLabel, ContentLabel and DeviceLabel, the children the callbacks below
            // write to.
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DeviceInfoLabel;
            if (view != null)
            {
                // A null title casts cleanly and clears the label's text.
                view.TitleLabel.Text = (string)newValue;
            }
        }

        public string LabelContent
        {
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DeviceInfoLabel;
            if (view != null)
            {
                view.ContentLabel.Text = (string)newValue;
            }
        }

        public double LabelFontSize
        {
            get { return (double)GetValue(LabelFontSizeProperty); }
            set { SetValue(LabelFontSizeProperty, value); }
        }

        static void OnLabelFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DeviceInfoLabel;
            if (view != null)
            {
                // Only DeviceLabel is resized; TitleLabel and ContentLabel keep their own font
                // sizes.
                view.DeviceLabel.FontSize = (double)newValue;
            }
        }
    }
}
