/*
 * A view with four bindable properties: a title, a detail text, an icon string and an ICommand.
 * Only the icon has a change callback, which writes the new text straight into IconLabel. The
 * label shows the new text instead of whatever InitializeComponent first gave it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.ViewCells
{
    /// <summary>
    /// A row of the app's lists and menus: a title, an optional detail, and an icon (a right arrow
    /// unless Icon is set) that runs IconCommand with the row's item.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GARRIVANCell : ContentView
    {
        #region Bindable Properties

        public static BindableProperty TitleTextProperty =
            BindableProperty.Create(propertyName: nameof(TitleText),
                                         returnType: typeof(string),
                                         declaringType: typeof(GARRIVANCell),
                                         defaultValue: string.Empty);
        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public static BindableProperty DetailsTextProperty =
            BindableProperty.Create(propertyName: nameof(DetailsText),
                                         returnType: typeof(string),
                                         declaringType: typeof(GARRIVANCell),
                                         defaultValue: string.Empty);
        public string DetailsText
        {
            get => (string)GetValue(DetailsTextProperty);
            set => SetValue(DetailsTextProperty, value);
        }

        /// <summary>
        /// The default is an empty string, and the callback runs only when the value actually
        /// changes. Setting Icon to "" on a new cell does nothing, so the label keeps its arrow.
        /// </summary>
        public static BindableProperty IconProperty =
            BindableProperty.Create(propertyName: nameof(Icon),
                                         returnType: typeof(string),
                                         declaringType: typeof(GARRIVANCell),
                                         defaultValue: string.Empty,
                                         propertyChanged: OnIconChanged);
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// The icon label keeps the RightArrow resource until Icon changes.
        /// </summary>
        static void OnIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static and shared by all cells, so it finds its cell through the
            // bindable argument. A null Icon becomes an empty label. For example, setting Icon to
            // "X" and then back to "" leaves the label empty, not showing the arrow.
            if (bindable is GARRIVANCell cell)
                cell.IconLabel.Text = newValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// This class never runs IconCommand itself, and the default is null.
        /// </summary>
        public static BindableProperty IconCommandProperty =
            BindableProperty.Create(propertyName: nameof(IconCommand),
                                         returnType: typeof(ICommand),
                                         declaringType: typeof(GARRIVANCell),
                                         defaultValue: null);
        public ICommand IconCommand
        {
            get => (ICommand)GetValue(IconCommandProperty);
            set => SetValue(IconCommandProperty, value);
        }

        #endregion

        /// <summary>
        /// OnIconChanged writes to IconLabel, which exists only after InitializeComponent has run
        /// here.
        /// </summary>
        public GARRIVANCell()
        {
            InitializeComponent();
        }
    }
}
