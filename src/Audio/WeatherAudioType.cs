/*
 * Weather sound kinds (wind, rain and thunder), with Unknown first.
 */
namespace IXNOREN.Audio
{
    public enum WeatherAudioType
    {
        Unknown,
        Wind,
        Rain,
        Thunder
    }
}
