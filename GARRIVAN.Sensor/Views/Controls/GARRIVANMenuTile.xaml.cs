/*
 * A view with two bindable string properties, a title and an icon, both defaulting to an empty
 * string. It has no tap handling of its own, and InitializeComponent builds its layout from
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    /// <summary>
    /// A main menu tile: an icon glyph over a title; the page adds the tap.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GARRIVANMenuTile : ContentView
    {
        #region Bindable Properties

        public static BindableProperty TitleProperty = BindableProperty.Create(
                    propertyName: nameof(Title),
                    returnType: typeof(string),
                    declaringType: typeof(GARRIVANMenuTile),
                    defaultValue: string.Empty);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The icon is a plain string, such as a font glyph, not an image source.
        /// </summary>
        public static BindableProperty TitleIconProperty = BindableProperty.Create(
                    propertyName: nameof(TitleIcon),
                    returnType: typeof(string),
                    declaringType: typeof(GARRIVANMenuTile),
                    defaultValue: string.Empty);

        public string TitleIcon
        {
            get { return (string)GetValue(TitleIconProperty); }
            set { SetValue(TitleIconProperty, value); }
        }

        #endregion

        public GARRIVANMenuTile()
        {
            InitializeComponent();
        }
    }
}
