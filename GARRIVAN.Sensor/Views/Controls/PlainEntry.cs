/*
 * Derives from Entry without adding members, so it is a plain Entry under its own type name.
 */
using Xamarin.Forms;

namespace GARRIVAN.Sensor.Views.Controls
{
    public class PlainEntry: Entry
    {
    }
}
