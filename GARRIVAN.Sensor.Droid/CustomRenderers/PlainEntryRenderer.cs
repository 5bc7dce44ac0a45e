/*
 * Android entry renderer that adds no behavior of its own; element changes go straight to the base
 * EntryRenderer, so entries look like the default.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GARRIVAN.Sensor.Droid.CustomRenderers
{
    public class PlainEntryRenderer : EntryRenderer
    {
        public PlainEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
        }
    }
}
