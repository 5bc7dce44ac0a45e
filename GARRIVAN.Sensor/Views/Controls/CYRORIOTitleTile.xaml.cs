/*
 * A view with four bindable properties: a title string, the title bar's background colour, the
 * title font size and a View for the body. Each property just reads and writes the value stored by
 * Xamarin.Forms, with no change callbacks. InitializeComponent builds the view from its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    /// <summary>
    /// The frame of the app's popups: a title bar over the popup's own content (TileContent).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CYRORIOTitleTile : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// Registered once, when the type is first used. The default is an empty string, so an
        /// unset Title reads as "" rather than null.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(
                    propertyName: nameof(Title),
                    returnType: typeof(string),
                    declaringType: typeof(CYRORIOTitleTile),
                    defaultValue: string.Empty);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Color.Default leaves the colour to the platform until a real colour is bound.
        /// </summary>
        public static BindableProperty TitleBackgroundColorProperty = BindableProperty.Create(
                    propertyName: nameof(TitleBackgroundColor),
                    returnType: typeof(Color),
                    declaringType: typeof(CYRORIOTitleTile),
                    defaultValue: Color.Default);

        public Color TitleBackgroundColor
        {
            get { return (Color)GetValue(TitleBackgroundColorProperty); }
            set { SetValue(TitleBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The default is written as 20.0 so that it matches the double returnType that the
        /// property is declared with.
        /// </summary>
        public static BindableProperty TitleFontSizeProperty = BindableProperty.Create(
                    propertyName: nameof(TitleFontSize),
                    returnType: typeof(double),
                    declaringType: typeof(CYRORIOTitleTile),
                    defaultValue: 20.0);

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        /// <summary>
        /// There is no body until TileContent is set, because the default is null.
        /// </summary>
        public static BindableProperty TileContentProperty = BindableProperty.Create(
                    propertyName: nameof(TileContent),
                    returnType: typeof(View),
                    declaringType: typeof(CYRORIOTitleTile),
                    defaultValue: null);

        public View TileContent
        {
            get { return (View)GetValue(TileContentProperty); }
            set { SetValue(TileContentProperty, value); }
        }

        #endregion

        public CYRORIOTitleTile()
        {
            InitializeComponent();
        }
    }
}
