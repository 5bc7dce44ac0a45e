/*
 * Android activity that hosts the Forms app, loading App with the Android platform registrations.
 */
using Android.App;
using Android.OS;
using GARRIVAN.Sensor.Droid.Platform.Registrations;
using Xamarin.Forms.Platform.Android;

namespace GARRIVAN.Sensor.Droid
{
    // started by SplashActivity; hosts the Forms app
    [Activity(Label = "Sensor Configuration")]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms must be initialized before App and its pages are created.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new PlatformRegistrations()));
        }
    }
}
