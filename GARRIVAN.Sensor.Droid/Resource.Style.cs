/*
 * Calls ResourceIdManager.UpdateIdValues once, before Style is first used, and its private
 * constructor stops Style from being instantiated.
 */
using Android.Runtime;

namespace GARRIVAN.Sensor.Droid
{
    public partial class Resource
    {
        public partial class Style
        {
            static Style()
            {
                ResourceIdManager.UpdateIdValues();
            }
            private Style()
            {
            }
        }
    }
}
