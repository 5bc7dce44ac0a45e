/*
 * Resource dictionary whose XAML is compiled at build time and loaded when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GARRIVAN.Sensor.Styling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlobalStyles : ResourceDictionary
    {
        public GlobalStyles()
        {
            InitializeComponent();
        }
    }
}
