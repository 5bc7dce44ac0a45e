/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Styling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Layout : ResourceDictionary
    {
        public Layout()
        {
            InitializeComponent();
        }
    }
}
