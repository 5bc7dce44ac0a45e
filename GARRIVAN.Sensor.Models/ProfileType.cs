/*
 * Profile kinds FSP and FDP, with Unknown as the third value.
 */
namespace GARRIVAN.Sensor.Models
{
    public enum ProfileType
    {
        FSP,
        FDP,
        Unknown
    }
}
