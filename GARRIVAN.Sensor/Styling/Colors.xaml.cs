/*
 * Resource dictionary compiled from its paired XAML, with entries loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Styling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Colors : ResourceDictionary
	{
        public Colors()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
