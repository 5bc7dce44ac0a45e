/*
 * Code-behind that fills a resource dictionary from its XAML when constructed.
 */
using Xamarin.Forms;
namespace GARRIVAN.Sensor.Styling
{
    public partial class Icons : ResourceDictionary
    {
        public Icons()
        {
            InitializeComponent();
        }
    }
}
