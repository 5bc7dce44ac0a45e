/*
 * Code-behind for a compiled XAML page whose constructor only builds the markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelectPage : ContentPage
    {
        public LanguageSelectPage()
        {
            // Fields for named XAML elements stay null until this call assigns them.
            InitializeComponent();
        }
    }
}
