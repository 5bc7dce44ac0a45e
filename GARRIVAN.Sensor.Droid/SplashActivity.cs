/*
 * Launcher activity shown with the splash theme that does no work itself: it starts MainActivity
 * and then finishes right away.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace GARRIVAN.Sensor.Droid
{
    // launcher activity
    [Activity(Label = "Sensor Configuration", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Theme = "@style/SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop with SingleTop reuses a MainActivity already running in the task,
            // delivering the intent to it and closing any activities above it.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.SingleTop);
            StartActivity(intent);

            // Removes the splash from the back stack, so pressing back never returns to it.
            Finish();
        }
    }
}
