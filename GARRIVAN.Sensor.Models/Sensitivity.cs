/*
 * OffFix at 0 and OnFix at 255 bracket the graded levels Low, Medium and High (1 to 3).
 */
namespace GARRIVAN.Sensor.Models
{
    public enum Sensitivity
    {
        OffFix  = 0,
        Low     = 1,
        Medium  = 2,
        High    = 3,
        OnFix   = 255
    }
}
