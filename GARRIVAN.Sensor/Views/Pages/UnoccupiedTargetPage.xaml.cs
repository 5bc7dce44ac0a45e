/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its XAML, compiled at
 * build time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class UnoccupiedTargetPage : ContentPage
    {
        public UnoccupiedTargetPage()
        {
            try
            {
                // Creates the controls declared in the XAML; named elements exist only after this
                // returns.
                InitializeComponent();
            }
            catch(Exception ex)
			{
                
			}
        }
    }
}
